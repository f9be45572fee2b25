// Stand-in for CommunityToolkit.Maui's builder extension: the stand-in popups need no services.
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
