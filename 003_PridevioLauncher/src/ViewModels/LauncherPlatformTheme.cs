/*
 * Supplies the set of display strings, style resource keys and brushes that the launcher UI uses
 * for each platform, with two fixed themes built once from hex colour strings. Resolve picks a
 * theme by platform name, while Solid and Fade turn hex strings into brushes through Parse.
 */
namespace Pridevio.Launcher.ViewModels;

public sealed record LauncherPlatformTheme(
    string Platform,
    string DisplayName,
    string FallbackLogoUri,
    string AvailableInstallStyleKey,
    string UnavailableInstallStyleKey,
    string SocialButtonStyleKey,
    Microsoft.UI.Xaml.Media.Brush LibrarySelectionBrush,
    Microsoft.UI.Xaml.Media.Brush NewsBorderBrush,
    Microsoft.UI.Xaml.Media.Brush NewsFadeBrush);

public static class LauncherPlatformThemes
{
    private static readonly LauncherPlatformTheme Mta = new(
        "MTA",
        "Multi Theft Auto 1.7",
        "ms-appx:///Assets/Home/logo_mta.png",
        "PridevioInstallAvailableButtonStyle",
        "PridevioInstallUnavailableButtonStyle",
        "PridevioSocialButtonStyle",
        Solid("#FFF2A246"),
        Solid("#80484848"),
        Fade("#00111111", "#F2111111"));

    private static readonly LauncherPlatformTheme Gta6 = new(
        "GTA6",
        "Grand Theft Auto VI",
        "ms-appx:///Assets/Home/logo_gta6.png",
        "Gta6InstallAvailableButtonStyle",
        "Gta6InstallUnavailableButtonStyle",
        "Gta6SocialButtonStyle",
        Fade("#FFFFFFFF", "#FFD3A9FF"),
        Solid("#40CFA3FF"),
        Fade("#00372748", "#FF372748"));

    /// <summary>
    /// Matching ignores case, and anything other than GTA6, including null or empty, yields the MTA
    /// theme.
    /// </summary>
    public static LauncherPlatformTheme Resolve(string platform) =>
        string.Equals(platform, Gta6.Platform, StringComparison.OrdinalIgnoreCase) ? Gta6 : Mta;

    private static Microsoft.UI.Xaml.Media.SolidColorBrush Solid(string value) =>
        new(Parse(value));

    /// <summary>
    /// StartPoint and EndPoint are relative to the brushed area, giving a top-to-bottom fade from
    /// the start colour to the end colour.
    /// </summary>
    private static Microsoft.UI.Xaml.Media.LinearGradientBrush Fade(string start, string end) => new()
    {
        StartPoint = new(0, 0),
        EndPoint = new(0, 1),
        GradientStops =
        {
            new Microsoft.UI.Xaml.Media.GradientStop { Color = Parse(start), Offset = 0 },
            new Microsoft.UI.Xaml.Media.GradientStop { Color = Parse(end), Offset = 1 }
        }
    };

    private static Windows.UI.Color Parse(string value)
    {
        var hex = value.TrimStart('#');
        // Eight hex digits carry alpha first, so the colour pairs start at index 2, and six digits
        // get opaque alpha. For "#80484848", alpha is 0x80 and red, green and blue are each 0x48.
        var offset = hex.Length == 8 ? 2 : 0;
        return Windows.UI.Color.FromArgb(
            hex.Length == 8 ? Convert.ToByte(hex[..2], 16) : (byte)0xFF,
            Convert.ToByte(hex.Substring(offset, 2), 16),
            Convert.ToByte(hex.Substring(offset + 2, 2), 16),
            Convert.ToByte(hex.Substring(offset + 4, 2), 16));
    }
}
