/*
 * Drives the app from the phone one action at a time and checks the printed screen, the open
 * popups and web view events for each user job. xUnit builds a new instance for every test, so
 * each test starts from a freshly launched phone. Phone.Current and Popup.Open are static and
 * shared by every test, so parallel test runs are turned off below.
 */
using Android;
using CommunityToolkit.Maui.Views;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solsavex.Tests;

/// <summary>Each job of the app, run from the phone as a user would, reading the screen after.</summary>
public class JobTests
{
    readonly Phone phone = Phone.Launch(typeof(MainApplication).Assembly);

    /// <summary>
    /// Fails the test on the first action the phone refuses, then returns the screen; reading the
    /// screen also empties the phone's list of scripts run and addresses opened, so each screen
    /// shows only what the latest actions caused.
    /// </summary>
    string Do(params string[] actions)
    {
        foreach (var action in actions)
            Assert.Null(phone.Do(action));
        return phone.Screen();
    }

    /// <summary>
    /// Single throws unless exactly one web view is on the current page, so every use also checks
    /// that.
    /// </summary>
    WebView WebView => phone.OnScreen.GetVisualTreeDescendants().OfType<WebView>().Single();

    [Fact]
    public void Start_ShowsHomeWithSlidesAndTheSlidesSiteLoaded()
    {
        var screen = phone.Screen();

        Assert.StartsWith("== //MainPage (MainPage)", screen);
        Assert.Contains("slides: (slide1.jpg) Thousands of stories | (slide5.jpg) Endless Adventures | (slide2.jpg) Discover your favourites"
            + " | (slide6.jpg) Activate your fantasies | (slide3.jpg) Bring your passion to life", screen);
        Assert.Contains("web: https://www.slides.solsavex.example (loaded)", screen);
        Assert.Contains("script run: ", screen);
        Assert.Empty(Popup.Open);
    }

    [Fact]
    public void HomeLoadFails_AlertsAndOpensPoorNetworkPage_TryAgainGoesHome()
    {
        var home = phone.OnScreen;
        // With the network off, the refresh makes the home page's load end in failure.
        var screen = Do("network off", "refresh");

        Assert.StartsWith("== //MainPage/PoorNetworkPage (PoorNetworkPage)", screen);
        Assert.Contains("alert: Error / Failed to load page [OK]", screen);
        Assert.False(home.GetVisualTreeDescendants().OfType<RefreshView>().Single().IsRefreshing);
        Assert.Empty(Popup.Open);
        // The alert is dismissed first, since the phone refuses taps while an alert is open.
        Assert.StartsWith("== //MainPage (MainPage)", Do("ok", "network on", "tap Try again"));
    }

    [Fact]
    public void Links_OnTheSlidesHostStayHome_OthersOpenInNewStories()
    {
        var screen = Do("link https://www.slides.solsavex.example/about");
        Assert.StartsWith("== //MainPage (MainPage)", screen);
        Assert.Contains("web: https://www.slides.solsavex.example/about (loaded)", screen);

        screen = Do("link https://www.stories.example/story/7");

        // The route segment before NewStories is matched by \w+ rather than a fixed name.
        Assert.Matches(@"^== //MainPage/\w+ \(NewStories\)", screen);
        Assert.Contains("web: https://www.stories.example/story/7 (loaded)", screen);
        Assert.Empty(Popup.Open);
    }

    [Fact]
    public void NewStoriesLoadFails_OpensPoorNetworkPage3_TryAgainGoesToSignup()
    {
        Do("link https://www.stories.example/story/7");

        Assert.Matches(@"^== //MainPage/\w+/PoorNetworkPage3 \(PoorNetworkPage3\)", Do("network off", "refresh"));
        Assert.Empty(Popup.Open);
        Assert.Matches(@"^== //MainPage/\w+/PoorNetworkPage3/SignupPage \(SignupPage\)", Do("network on", "tap Try again"));
    }

    [Fact]
    public void Login_LoadsSignup_AFailedLoadOpensLoginErrorPage_TryAgainGoesToSignup()
    {
        var screen = Do("tap Login");
        Assert.StartsWith("== //MainPage/SignupPage (SignupPage)", screen);
        Assert.Contains("web: https://www.stories.example/account (loaded)", screen);
        Assert.Empty(Popup.Open);

        Assert.StartsWith("== //LoginErrorPage (LoginErrorPage)", Do("network off", "refresh"));
        Assert.Empty(Popup.Open);
        Assert.StartsWith("== //LoginErrorPage/SignupPage (SignupPage)", Do("network on", "tap Try again"));
    }

    [Fact]
    public void ReadStories_LoadsStories_AFailedLoadOpensPoorNetwork2Once_TryAgainGoesToStories()
    {
        var screen = Do("tap Read stories");
        Assert.StartsWith("== //MainPage/ReadStories (ReadStories)", screen);
        Assert.Contains("web: https://www.stories.example (loaded)", screen);

        Assert.StartsWith("== //MainPage/ReadStories/PoorNetwork2 (PoorNetwork2)", Do("network off", "refresh"));
        Assert.StartsWith("== //MainPage/ReadStories/PoorNetwork2/ReadStories (ReadStories)", Do("network on", "tap Try again"));
    }

    [Fact]
    public void Facebook_OpensTheBrowser_OrAlertsWhenItCannot_AndThePopupCloses()
    {
        Assert.Contains("browser: https://www.facebook.com/solsavexofficial", Do("tap Facebook"));
        Assert.Empty(Popup.Open);

        // From here the phone's OpenAsync throws, and the test expects the app's error alert
        // instead of a browser line.
        phone.BrowserFails = true;
        var screen = Do("tap Facebook");

        Assert.Contains("alert: Error / Unable to load facebook page due to incompactible app viewer [OK]", screen);
        // The phone accepts ok only while an alert is open, so Do passing here also proves the
        // alert was shown.
        Do("ok");
        Assert.Empty(Popup.Open);
    }

    [Fact]
    public void Refresh_LoadsEachWebPageAgain_AndTheSpinnerStops()
    {
        // Each step lands on a page with a web view: home, Read stories, home again after back,
        // sign-up, home again, then a story; each page is then refreshed once.
        foreach (var goThere in new[] { "refresh", "tap Read stories", "back", "tap Login", "back", "link https://www.stories.example/story/7" })
        {
            Do(goThere);
            var loads = 0;
            // Subscribed only after arriving, so the arrival's own load is not counted.
            WebView.Navigated += (sender, e) => loads++;

            var screen = Do("refresh");

            // Exactly one Navigated means a refresh loads the page once, not twice.
            Assert.Equal(1, loads);
            // A RefreshView still spinning would print a refreshing line.
            Assert.DoesNotContain("refreshing", screen);
        }
    }

    [Fact]
    public void ThePopup_IsOpenWhileALoadRuns_AndClosedWhenItEnds()
    {
        Do("tap Read stories");
        var openDuringLoad = -1;
        // The phone raises Navigating before it dispatches the load's result, so this captures how
        // many popups are open while the load runs.
        WebView.Navigating += (sender, e) => openDuringLoad = Popup.Open.Count;

        Do("refresh");

        Assert.Equal(1, openDuringLoad);
        Assert.Empty(Popup.Open);
    }
}
