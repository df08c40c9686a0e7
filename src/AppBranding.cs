/*
 * Loads the program's logo, a placeholder image embedded in the assembly as SayTheTime.logo.png.
 * Each call returns a new Image that the caller disposes.
 */
namespace SayTheTime;

internal static class AppBranding
{
    public static Image LoadLogoImage()
    {
        using var stream = typeof(AppBranding).Assembly.GetManifestResourceStream("SayTheTime.logo.png")!;
        using var image = Image.FromStream(stream);
        // The copy keeps no link to the stream, which is closed here.
        return new Bitmap(image);
    }
}
