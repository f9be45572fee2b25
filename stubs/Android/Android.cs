// Stand-in for the Android and MAUI-on-Android types that src/MainActivity.cs, src/MainApplication.cs
// and src/DordeRen/Resource.cs use: no Android workload exists here. The Phone launches them.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string? Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.LaunchMode LaunchMode { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple,
        SingleTop,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef,
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>The generated resource constants; this app's resources define none.</summary>
    public class ResourceConstant
    {
    }
}

namespace Microsoft.Maui
{
    /// <summary>The Android application: builds the MauiApp when the phone creates it.</summary>
    public abstract class MauiApplication
    {
        protected MauiApplication(IntPtr handle, Android.Runtime.JniHandleOwnership ownership)
        {
        }

        public static MauiApplication Current { get; private set; } = null!;

        public IServiceProvider Services { get; private set; } = null!;

        public IApplication Application { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public virtual void OnCreate()
        {
            Current = this;
            Services = CreateMauiApp().Services;
            Application = Services.GetRequiredService<IApplication>();
        }
    }

    /// <summary>The Android activity: has the app create its window and puts it on the phone's screen.</summary>
    public class MauiAppCompatActivity
    {
        protected internal virtual void OnCreate(object? savedInstanceState)
        {
            Android.Phone.Current.Show(MauiApplication.Current);
        }
    }
}
