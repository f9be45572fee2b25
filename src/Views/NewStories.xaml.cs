/*
 * Hosts a full-screen WebView for a given URL and covers each page load with a PopupPage. The
 * Navigating handler opens the popup once, using isPopupVisible as a guard. The Navigated handler
 * closes it and resets the state. Failed loads or exceptions go to the "PoorNetworkPage3" route.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using System;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class NewStories : ContentPage
{
    /// <summary>
    /// Stays true from the first Navigating event until Navigated closes the popup, so several
    /// Navigating events in one load share a single popup.
    /// </summary>
    private bool isPopupVisible = false;
    private Popup? currentPopup;

    public NewStories(string url)
    {
        InitializeComponent();

        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);

        webView.Source = url;
    }

    /// <summary>
    /// Handlers are attached here and detached on disappearing, so a hidden page stops reacting.
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();
        webView.Navigating += OnNavigating;
        webView.Navigated += OnNavigated;
    }

    /// <summary>
    /// The reload passes through OnNavigating and OnNavigated like any other load, and OnNavigated
    /// is where IsRefreshing is cleared.
    /// </summary>
    private void OnRefresh(object sender, EventArgs e)
    {
        webView.Reload();
    }


    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        webView.Navigating -= OnNavigating;
        webView.Navigated -= OnNavigated;
    }

    private void OnNavigating(object? sender, WebNavigatingEventArgs e)
    {
        try
        {
            if(!isPopupVisible)
            {
                // The flag is set before the main-thread callback is queued, so a second quick
                // Navigating event fails the check and opens no second popup.
                isPopupVisible = true;
                MainThread.BeginInvokeOnMainThread(() => {
                    currentPopup = new PopupPage();
                    this.ShowPopup(currentPopup);
                });
            }
        }
        catch(Exception)
        {
            ShowErrorPopup();
        }
    }
    private async void OnNavigated(object? sender, WebNavigatedEventArgs e)
    {
        try
        {
            if(isPopupVisible && currentPopup != null)
            {
                await MainThread.InvokeOnMainThreadAsync(async () => {
                    await currentPopup.CloseAsync();
                    isPopupVisible = false;
                    currentPopup = null;
                });
            }

            // Any result other than Success, such as Cancel, Timeout or Failure, routes to the
            // poor-network page after the popup has already been closed.
            if(e.Result != WebNavigationResult.Success)
            {
                ShowErrorPopup();
            }
        }
        catch(Exception)
        {
            ShowErrorPopup();
        }
        finally
        {
            // Runs on success, failure and exception alike, so the refresh indicator always stops
            // once a load ends.
            refreshView.IsRefreshing = false;
        }
    }

    private async void ShowErrorPopup()
    {
        await Shell.Current.GoToAsync("PoorNetworkPage3");
    }

}
