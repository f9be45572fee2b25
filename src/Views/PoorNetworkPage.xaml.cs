/*
 * Full-screen page with bars hidden; retrying shows a popup while Shell navigates to MainPage.
 */
using System;
using CommunityToolkit.Maui.Views;
using Solsavex.PopUp;


namespace Solsavex.Views;

public partial class PoorNetworkPage : ContentPage
{
	public PoorNetworkPage()
	{
		InitializeComponent();
		Shell.SetNavBarIsVisible(this, false);
		Shell.SetTabBarIsVisible(this, false);
	}

	private async void TryAgain(object sender, EventArgs e)
	{
        var popup = new PopupPage();
        this.ShowPopup(popup);
        // The /// prefix makes this an absolute route, replacing the Shell navigation stack.
        await Shell.Current.GoToAsync("///MainPage");
		await popup.CloseAsync();
    }
}
