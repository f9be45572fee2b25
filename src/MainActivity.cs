/*
 * Declares the Android launcher activity, which starts the MAUI app under a splash theme.
 */
using Android.App;
using Android.Content.PM;

namespace Solsavex;

/// <summary>
/// The listed configuration changes are handled in place rather than by recreating the activity.
/// </summary>
[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
public class MainActivity : MauiAppCompatActivity
{

}
