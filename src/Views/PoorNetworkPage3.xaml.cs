/*
 * Retry page with the Shell nav and tab bars hidden; TryAgain shows a popup, goes to the signup
 * route and closes the popup once that navigation has finished.
 */
using System.Diagnostics.Tracing;
using CommunityToolkit.Maui.Views;
using Solsavex.Models;
using Solsavex.PopUp;

namespace Solsavex.Views;

public partial class PoorNetworkPage3 : ContentPage
{
    public PoorNetworkPage3()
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
