// Stand-in for the phone itself: Android's launcher, its one UI thread, the renderer that puts pages and
// web views on the screen, alerts, the browser and the network, driven by a user's actions one a line.
using System.Reflection;
using Android.App;
using Android.Runtime;
using CommunityToolkit.Maui.Views;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Handlers;

namespace Android;

public sealed class Phone : SynchronizationContext, IDispatcher, IDispatcherProvider, IKeyedServiceProvider, ILauncher
{
    readonly Queue<Action> queue = new();
    readonly Thread uiThread = Thread.CurrentThread;
    readonly List<string> happened = new(); // scripts run and addresses opened since the last screen
    IServiceProvider services = null!;
    MauiContext context = null!;
    AlertArguments? alert;
    int delayed;

    Phone()
    {
        Current = this;
        SetSynchronizationContext(this);
        DispatcherProvider.SetCurrent(this);
        typeof(Launcher).GetMethod("SetDefault", BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, [this]);
    }

    public static Phone Current { get; private set; } = null!;

    public Window Window { get; private set; } = null!;

    public bool Network { get; set; } = true;

    /// <summary>Set by a test's own call: the browser then fails to open an address.</summary>
    public bool BrowserFails { get; set; }

    /// <summary>What Android does when the app's icon is tapped.</summary>
    public static Phone Launch(Assembly app)
    {
        var phone = new Phone();
        foreach (var popup in Popup.Open.ToList())
            popup.Close(); // left by an app that ran before, in this process
        var types = app.GetTypes();
        var application = types.Single(t => t.IsDefined(typeof(ApplicationAttribute)));
        var activity = types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        ((MauiApplication)Activator.CreateInstance(application, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)!).OnCreate();
        ((MauiAppCompatActivity)Activator.CreateInstance(activity)!).OnCreate(null);
        phone.RunUntilIdle();
        return phone;
    }

    internal void Show(MauiApplication app)
    {
        services = app.Services;
        context = new MauiContext(this);
        Window = (Window)app.Application.CreateWindow(new ActivationState(context));
        Window.Handler = new WindowRenderer(context);
        Render();
    }

    public Page OnScreen => (Window.Page as Shell)?.CurrentPage ?? Window.Page!;

    /// <summary>Does one action; returns why it could not be done, or null.</summary>
    public string? Do(string action)
    {
        var words = action.Split(' ', 2);
        var (verb, rest) = (words[0], words.Length > 1 ? words[1].Trim() : "");
        var popup = Popup.Open.LastOrDefault();
        if (alert is not null && verb is not ("ok" or "network"))
            return "an alert is open: tap ok";
        if (popup is not null && verb is "tap" or "link" or "refresh")
            return "a popup covers the page: tap outside it";
        switch (verb)
        {
            case "tap" when Find<Button>(OnScreen).FirstOrDefault(b => b.Text == rest && b.IsEnabled) is { } button:
                button.SendClicked();
                break;
            case "link" when Find<WebView>(OnScreen).FirstOrDefault()?.Handler is WebViewRenderer web:
                web.Load(rest, WebNavigationEvent.NewPage);
                break;
            case "refresh" when Find<RefreshView>(OnScreen).FirstOrDefault() is { } refreshView:
                refreshView.IsRefreshing = true;
                break;
            case "outside" when popup is not null:
                popup.TapOutside();
                break;
            case "ok" when alert is not null:
                alert.SetResult(false);
                alert = null;
                break;
            case "back":
                if (!Window.Page!.SendBackButtonPressed())
                    return "nothing to go back to";
                break;
            case "network" when rest is "on" or "off":
                Network = rest == "on";
                break;
            default:
                return $"can't do that here: {action}";
        }
        RunUntilIdle();
        return null;
    }

    /// <summary>Runs the UI thread's work until nothing is left, putting what comes on screen in place.</summary>
    public void RunUntilIdle()
    {
        while (true)
        {
            Action? next;
            lock (queue)
                next = queue.Count > 0 ? queue.Dequeue() : null;
            if (next is not null)
                next();
            else if (Volatile.Read(ref delayed) > 0)
                Thread.Sleep(1);
            else if (!Render())
                return;
        }
    }

    /// <summary>Creates the Shell's current page and gives a renderer to what is on screen; true when that queued work.</summary>
    bool Render()
    {
        if (Window.Page is Shell shell && shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            content.GetOrCreateContent();
        foreach (var element in new Element[] { Window.Page!, OnScreen }.Concat(Find<Element>(OnScreen)))
        {
            if (element.Handler is null && element is Page or WebView)
                element.Handler = element is WebView ? new WebViewRenderer(context) : new PageRenderer(context);
        }
        lock (queue)
            return queue.Count > 0;
    }

    public string Screen()
    {
        var lines = new List<string> { $"== {(Window.Page as Shell)?.CurrentState.Location} ({OnScreen.GetType().Name})" };
        foreach (var element in Find<Element>(OnScreen))
        {
            switch (element)
            {
                case Label { Text: { } text }:
                    lines.Add($"  label: {text}");
                    break;
                case Button button:
                    lines.Add($"  button: [{button.Text}]");
                    break;
                case WebView { Handler: WebViewRenderer web }:
                    lines.Add($"  web: {web.Address} ({web.State})");
                    break;
                case RefreshView { IsRefreshing: true }:
                    lines.Add("  refreshing");
                    break;
                case ItemsView { ItemsSource: { } items, ItemTemplate: { } template }:
                    var slides = items.Cast<object>().Select(item =>
                    {
                        var slide = (View)template.CreateContent();
                        slide.BindingContext = item;
                        return string.Join(" ", Find<Element>(slide).Select(view => view switch
                        {
                            Label label => label.Text,
                            Image { Source: FileImageSource image } => $"({image.File})",
                            _ => null,
                        }).OfType<string>());
                    });
                    lines.Add($"  slides: {string.Join(" | ", slides)}");
                    break;
            }
        }
        lines.AddRange(Popup.Open.Select(popup => $"  popup: {popup.GetType().Name} open over {popup.Anchor!.GetType().Name}"));
        if (alert is not null)
            lines.Add($"  alert: {alert.Title} / {alert.Message} [{alert.Cancel}]");
        lines.AddRange(happened.Select(line => "  " + line));
        happened.Clear();
        return string.Join(Environment.NewLine, lines);
    }

    static IEnumerable<T> Find<T>(Element root)
    {
        foreach (var child in ((IVisualTreeElement)root).GetVisualChildren().OfType<Element>())
        {
            if (child is T found)
                yield return found;
            foreach (var inner in Find<T>(child))
                yield return inner;
        }
    }

    // The UI thread's loop: the dispatcher, MainThread and await continuations all queue here.
    public bool IsDispatchRequired => Thread.CurrentThread != uiThread;

    public bool Dispatch(Action action)
    {
        lock (queue)
            queue.Enqueue(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref delayed);
        Task.Delay(delay).ContinueWith(_ =>
        {
            Dispatch(action);
            Interlocked.Decrement(ref delayed);
        });
        return true;
    }

    /// <summary>
    /// In this stub any request for a timer throws, unlike MAUI's dispatcher, which returns a
    /// working dispatcher timer.
    /// </summary>
    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("the phone has no timers");

    public IDispatcher? GetForCurrentThread() => IsDispatchRequired ? null : this;

    public override void Post(SendOrPostCallback callback, object? state) => Dispatch(() => callback(state));

    // The app's services, with the phone's alert dialog beside them.
    public object? GetService(Type serviceType) => services.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey is "Microsoft.Maui.Controls.DisplayAlert" && serviceType == typeof(Func<Page, AlertArguments, Task<bool>>)
            ? (Func<Page, AlertArguments, Task<bool>>)ShowAlert
            : ((IKeyedServiceProvider)services).GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"no service {serviceType}");

    Task<bool> ShowAlert(Page page, AlertArguments arguments)
    {
        alert = arguments;
        return arguments.Result.Task;
    }

    // The phone's browser.
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(!BrowserFails);

    /// <summary>
    /// CanOpenAsync above ignores its address and answers from BrowserFails alone, unlike the MAUI
    /// launcher, which asks whether an installed app can handle the address; OpenAsync here only
    /// records the address for the next screen instead of opening anything.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri)
    {
        if (BrowserFails)
            throw new InvalidOperationException($"no app can open {uri}");
        happened.Add($"browser: {uri}");
        return Task.FromResult(true);
    }

    /// <summary>
    /// Opening a file always throws here, unlike the MAUI launcher, which hands the file to another
    /// app.
    /// </summary>
    public Task<bool> OpenAsync(OpenFileRequest request) => throw new NotSupportedException("the phone opens no files");

    public async Task<bool> TryOpenAsync(Uri uri) => await CanOpenAsync(uri) && await OpenAsync(uri);

    /// <summary>The renderer of the window: gives it the MauiContext.</summary>
    class WindowRenderer : ElementHandler<IWindow, object>
    {
        public WindowRenderer(IMauiContext context) : base(new PropertyMapper<IWindow>())
        {
            SetMauiContext(context);
        }

        protected override object CreatePlatformElement() => new();
    }

    /// <summary>The renderer of a page: alerts and popups need one.</summary>
    class PageRenderer : ViewHandler<IView, object>
    {
        public PageRenderer(IMauiContext context) : base(new PropertyMapper<IView>())
        {
            SetMauiContext(context);
        }

        protected override object CreatePlatformView() => new();
    }

    /// <summary>The web view: loads its Source when it first comes on screen, and again on Reload or a new Source.</summary>
    class WebViewRenderer : ViewHandler<IWebView, object>, IWebViewDelegate
    {
        static readonly PropertyMapper<IWebView, WebViewRenderer> Mapper = new()
        {
            [nameof(IWebView.Source)] = (web, view) => view.Source?.Load(web),
        };

        static readonly CommandMapper<IWebView, WebViewRenderer> Commands = new()
        {
            [nameof(IWebView.Reload)] = (web, view, _) => web.Load(web.Address, WebNavigationEvent.Refresh),
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (web, view, request) =>
            {
                // A script is only recorded and answered with null, unlike a real web view, which
                // runs it in the page and returns its result.
                Current.happened.Add("script run: " + string.Join(" ", ((EvaluateJavaScriptAsyncRequest)request!).Script.Replace("\\n", " ").Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)));
                ((EvaluateJavaScriptAsyncRequest)request).SetResult(null!);
            },
        };

        public WebViewRenderer(IMauiContext context) : base(Mapper, Commands)
        {
            SetMauiContext(context);
        }

        public string? Address { get; private set; }

        public string State { get; private set; } = "blank";

        protected override object CreatePlatformView() => new();

        public void LoadUrl(string? url) => Load(url, WebNavigationEvent.NewPage);

        /// <summary>
        /// The HTML argument is ignored and only baseUrl is loaded, unlike a real web view, which
        /// shows the given HTML.
        /// </summary>
        public void LoadHtml(string? html, string? baseUrl) => Load(baseUrl, WebNavigationEvent.NewPage);

        /// <summary>Navigating first; unless the app cancels, the load ends as the phone's network allows.</summary>
        public void Load(string? url, WebNavigationEvent how) => Current.Dispatch(() =>
        {
            if (url is null || VirtualView.Navigating(how, url))
                return;
            (Address, State) = (url, "loading");
            Current.Dispatch(() =>
            {
                var loaded = Current.Network;
                // No page is fetched: the load succeeds or fails by the Network flag alone.
                State = loaded ? "loaded" : "failed";
                VirtualView.Navigated(how, url, loaded ? WebNavigationResult.Success : WebNavigationResult.Failure);
            });
        });
    }
}
