/*
 * Shows a web view with pull-to-refresh and puts a popup over each page load. Navigation handlers
 * are attached on appearing and detached on disappearing, so they run only while the page is
 * shown; OnNavigating opens the popup and sets the shared flag, while OnNavigated closes it,
 * clears the flag and stops the refresh spinner.
 */
using CommunityToolkit.Maui.Views;
using Solsavex.Models;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class ReadStories : ContentPage
{
    private bool isPopupVisible = false;
    private Popup currentPopup;

    public ReadStories()
    {
        InitializeComponent();
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
    }

	protected override void OnAppearing()
	{
		base.OnAppearing();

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

	/// <summary>
	/// Only the first navigation opens a popup; isPopupVisible is set before the main-thread
	/// callback is queued, so a second event before it runs opens no other.
	/// </summary>
	private void OnNavigating(object sender, WebNavigatingEventArgs e)
	{
		try
		{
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
			// A failed load starts the PoorNetwork2 route but does not return, so the popup below
			// is still closed.
			if (e.Result != WebNavigationResult.Success)
			{
    			ShowErrorPopup();
			}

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
        // This sits outside the try, so the spinner stops after success, failure or an exception.
        refreshView.IsRefreshing = false;
    }

	private async void ShowErrorPopup()
	{

		await Shell.Current.GoToAsync("PoorNetwork2");
		

	}

}
