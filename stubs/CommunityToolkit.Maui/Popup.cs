// Stand-in for CommunityToolkit.Maui's Popup, which no registry here serves: a view shown over a
// page until it is closed, or tapped outside where CanBeDismissedByTappingOutsideOfPopup allows.
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]

namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(nameof(Color), typeof(Color), typeof(Popup), Colors.White);

    static readonly List<Popup> open = new();
    TaskCompletionSource<object?> closed = new();

    /// <summary>The popups open now, oldest first, each over its Anchor page.</summary>
    public static IReadOnlyList<Popup> Open => open;

    public Color Color
    {
        get => (Color)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

    /// <summary>The page the popup is open over; null while it is closed.</summary>
    public Page? Anchor { get; private set; }

    internal Task<object?> Show(Page page)
    {
        if (Anchor is null)
        {
            closed = new();
            Anchor = page;
            open.Add(this);
        }
        return closed.Task;
    }

    /// <summary>Closing a popup that is not open does nothing.</summary>
    public void Close(object? result = null)
    {
        if (Anchor is null)
            return;
        Anchor = null;
        open.Remove(this);
        closed.TrySetResult(result);
    }

    public Task CloseAsync(object? result = null, CancellationToken token = default)
    {
        Close(result);
        return Task.CompletedTask;
    }

    /// <summary>A tap outside the popup, as the user's finger gives it.</summary>
    public void TapOutside()
    {
        if (CanBeDismissedByTappingOutsideOfPopup)
            Close();
    }
}

public static class PopupExtensions
{
    public static void ShowPopup(this Page page, Popup popup) => popup.Show(page);

    /// <summary>The task completes with the close result, when the popup is closed.</summary>
    public static Task<object?> ShowPopupAsync(this Page page, Popup popup) => popup.Show(page);
}
