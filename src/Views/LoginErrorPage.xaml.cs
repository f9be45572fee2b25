/*
 * Shows a full-screen login error page. Its retry handler opens a PopupPage while navigating to
 * the "SignupPage" route, then closes the popup once that navigation completes.
 */
using System;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class LoginErrorPage : ContentPage
{
    public LoginErrorPage()
    {
        InitializeComponent();
        
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
    }
    private async void TryAgain(object sender, EventArgs e)
    {
        var popup = new PopupPage();
        this.ShowPopup(popup);

        await Shell.Current.GoToAsync("SignupPage");

        await popup.CloseAsync();
    }
}
