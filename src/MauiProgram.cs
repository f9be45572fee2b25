/*
 * Builds the MAUI app with App as its root, enables the Community Toolkit that MainPage's popups
 * use, and registers two OpenSans fonts under alias names.
 */
using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;

namespace Solsavex;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureFonts(fonts =>
			{
				fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
				fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
			});

		return builder.Build();
	}
}
