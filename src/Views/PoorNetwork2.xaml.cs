/*
 * Full-screen page with nav and tab bars hidden; retrying shows a popup while navigating to
 * ReadStories.
 */
using CommunityToolkit.Maui.Views;
using System;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class PoorNetwork2 : ContentPage
{
	public PoorNetwork2()
	{
		InitializeComponent();
		Shell.SetNavBarIsVisible(this, false);
		Shell.SetTabBarIsVisible(this, false);
	}

	private async void TryAgain(object sender, EventArgs e)
	{
		var popup = new PopupPage();
		this.ShowPopup(popup);
		await Shell.Current.GoToAsync("ReadStories");
		// The popup is closed only after navigation finishes.
		await popup.CloseAsync();
	}
}
