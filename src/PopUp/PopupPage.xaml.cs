/*
 * A toolkit popup built from its XAML markup, which callers can dismiss through ClosePopup.
 */
using CommunityToolkit.Maui.Views;

namespace Solsavex.PopUp;

public partial class PopupPage : Popup
{
    public PopupPage()
    {
        InitializeComponent();
    }

    public void ClosePopup()
    {
        Close();
    }
}
