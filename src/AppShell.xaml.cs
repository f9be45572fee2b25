/*
 * Builds the app shell and registers seven page types under string routes, so that other pages can
 * reach them by name with Shell.Current.GoToAsync.
 */
using Microsoft.Maui.Controls;
using Solsavex.Views;

namespace Solsavex;

public partial class AppShell : Shell
{
    public AppShell()
    {
        InitializeComponent();
        Routing.RegisterRoute("MainPage", typeof(MainPage));
        Routing.RegisterRoute("ReadStories", typeof(ReadStories));
        Routing.RegisterRoute("SignupPage", typeof(SignupPage));
        Routing.RegisterRoute("NewStories", typeof(NewStories));
        Routing.RegisterRoute("PoorNetworkPage", typeof(PoorNetworkPage));
        Routing.RegisterRoute("PoorNetwork2", typeof(PoorNetwork2));
        Routing.RegisterRoute("PoorNetworkPage3", typeof(PoorNetworkPage3));
    }
}
