/*
 * Shows a slide site in a web view and keeps browsing on that site: links to any other host are
 * cancelled and opened in a NewStories page. While the page is visible, each navigation that goes
 * ahead shows a loading popup. The matching Navigated event closes that popup and ends a
 * pull-to-refresh. Failed loads and caught exceptions send the user to the PoorNetworkPage route.
 */
using System;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Solsavex.PopUp;
using Solsavex.Views;

namespace Solsavex;

public partial class MainPage : ContentPage
{
    private int currentIndex = 0;
    /// <summary>
    /// Shared by OnNavigating and OnNavigated; it is true from the moment a loading popup is queued
    /// until OnNavigated closes it.
    /// </summary>
    private bool isPopupVisible = false;
    private Popup? currentPopup;

    public MainPage()
    {
        InitializeComponent();
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
        try
        {
            webView.Source = "https://www.slides.solsavex.example";
            // These handlers are attached before OnAppearing adds OnNavigating and OnNavigated, so
            // they run first for each event.
            webView.Navigating += OnWebViewNavigating;
            webView.Navigated += OnWebViewNavigated;
        }
        catch (Exception ex)
        {
            string message = ex.Message;
            ShowErrorPopup();
        }
    }

    private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            var url = e.Url?.ToString() ?? "";

            // Prevent navigation if it's not a slides site URL
            if (!url.Contains("slides.solsavex.example", StringComparison.OrdinalIgnoreCase))
            {
                // Cancel is set before the first await, so it is already in place when
                // OnNavigating reads it. For example, a link to another host is stopped and its
                // URL is handed to NewStories.
                e.Cancel = true;
                await Navigation.PushAsync(new NewStories(url));
            }
        }
        catch (Exception)
        {

        }
    }

    private async void OnWebViewNavigated(object sender, WebNavigatedEventArgs e)
    {
        try
        {
            // On a failed load the alert is shown instead of running the link script.
            if (e.Result != WebNavigationResult.Success)
            {
                await DisplayAlert("Error", "Failed to load page", "OK");
                return;
            }

            // Replaces each anchor's default click with a plain location change, so link clicks
            // become WebView navigations that OnWebViewNavigating can check. It runs after every
            // successful load because each page has new anchors.
            var script = @"
                        document.querySelectorAll('a').forEach(a => {
                            a.addEventListener('click', function(event) {
                                event.preventDefault();
                                window.location.href = a.href;
                            });
                        });
                    ";
            await webView.EvaluateJavaScriptAsync(script);
        }
        catch (Exception ex)
        {
            string message = ex.Message;
            ShowErrorPopup();
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        webView.Navigating += OnNavigating;
        webView.Navigated += OnNavigated;
    }

    private void OnRefresh(object sender, EventArgs e)
    {
        // The reload runs a full Navigating and Navigated cycle, and OnNavigated is what clears
        // the refresh indicator.
        webView.Reload();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Detaching here stops the loading popup from opening while another page, such as
        // NewStories, is on top.
        webView.Navigating -= OnNavigating;
        webView.Navigated -= OnNavigated;
    }

    private void OnNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            // The flag stops redirects from opening a second popup. It is set before the popup is
            // queued to the main thread, so a second navigation that arrives before the callback
            // runs fails this check. A link cancelled by OnWebViewNavigating never loads here,
            // so it opens no popup.
            if (!isPopupVisible && !e.Cancel)
            {
                isPopupVisible = true;
                MainThread.BeginInvokeOnMainThread(() =>
                {
                    currentPopup = new PopupPage();
                    this.ShowPopup(currentPopup);
                });
            }
        }
        catch (Exception ex)
        {
            string message = ex.Message;
            ShowErrorPopup();
        }
    }

    private async void OnNavigated(object sender, WebNavigatedEventArgs e)
    {
        try
        {
            if (e.Result != WebNavigationResult.Success)
            {
                // The method does not return here, so the loading popup below is still closed
                // after a failure.
                ShowErrorPopup();
            }

            if (isPopupVisible && currentPopup != null)
            {
                await currentPopup.CloseAsync();
                isPopupVisible = false;
                currentPopup = null;
            }
        }
        catch (Exception ex)
        {
            string message = ex.Message;
            ShowErrorPopup();
        }
        // This sits outside the try so the refresh indicator is cleared even when closing the
        // popup throws.
        refreshView.IsRefreshing = false;
    }

    /// <summary>
    /// Because this is async void, callers continue at once without waiting for the route change.
    /// </summary>
    private async void ShowErrorPopup()
    {
        // Navigate to PoorNetowork screen
        await Shell.Current.GoToAsync("PoorNetworkPage");
    }

    private async void Login(object sender, EventArgs e)
    {
        // The popup stays open until the route change completes and is closed afterwards.
        PopupPage popup = new PopupPage();
        this.ShowPopup(popup);

        // Navegate to signup screen
        await Shell.Current.GoToAsync("SignupPage");

        await popup.CloseAsync();
    }

    private async void GotoFaceBook(object sender, EventArgs e)
    {
        // The finally block closes the popup whether the launcher succeeds or throws and the alert
        // is shown.
        var popup = new PopupPage();
        try
        {
            this.ShowPopup(popup);
            string facebookUrl = "https://www.facebook.com/solsavexofficial";
            await Launcher.Default.OpenAsync(facebookUrl);
        }
        catch (Exception)
        {
            await Shell.Current.DisplayAlert("Error", "Unable to load facebook page due to incompactible app viewer", "OK");
        }
        finally
        {
            await popup.CloseAsync();
        }
    }

    private async void Stories(object sender, EventArgs e)
    {
        PopupPage popup = new PopupPage();
        this.ShowPopup(popup);

        // Navegate to stories screen
        await Shell.Current.GoToAsync("ReadStories");

        await popup.CloseAsync();
    }
}
