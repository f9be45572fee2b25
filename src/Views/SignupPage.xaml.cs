/*
 * Signup screen hosting a web view, with the same load-popup flow as the story reader: handlers
 * are attached on appearing and removed on disappearing, each load shows one popup until it
 * finishes, and a failed load or an exception goes to the login error route.
 */
using CommunityToolkit.Maui.Views;
using Solsavex.Models;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class SignupPage : ContentPage
{

    private bool isPopupVisible = false;
    private Popup currentPopup;

	public SignupPage()
	{
		InitializeComponent();
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Paired with the removals in OnDisappearing so repeated visits don't attach the handlers
        // twice.
        webView.Navigating += OnNavigating;
        webView.Navigated += OnNavigated;

    }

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

    private void OnNavigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            // The flag is set before the callback is queued, so a second quick Navigating event
            // queues no second popup.
            if (!isPopupVisible)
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
            var error = ex.Message;

            ShowErrorPopup();

        }
    }

    private async void OnNavigated(object sender, WebNavigatedEventArgs e)
    {
        try
        {
            if (e.Result != WebNavigationResult.Success)
            {
                ShowErrorPopup();
            }

            // Reached even after a failed result, because the error route call above is neither
            // awaited nor followed by a return.
            if (isPopupVisible && currentPopup is not null)
            {
                await currentPopup.CloseAsync();

                isPopupVisible = false;
                currentPopup = null;
            }
        }
        catch (Exception ex)
        {
            var error = ex.Message;

            ShowErrorPopup();
        }
        refreshView.IsRefreshing = false;
    }

    private async void ShowErrorPopup()
    {

        // The leading /// makes this an absolute Shell route, so it replaces the navigation stack
        // instead of pushing a page onto it.
        await Shell.Current.GoToAsync("///LoginErrorPage");


    }
}
