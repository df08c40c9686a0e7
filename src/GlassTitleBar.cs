/*
 * Asks the Desktop Window Manager to draw a window's title bar dark, in the windows' background
 * colour. Where dwmapi.dll or the call does not exist it does nothing, so the window still opens.
 */
using System.Runtime.InteropServices;

namespace SayTheTime;

internal static class GlassTitleBar
{
    private const int UseImmersiveDarkMode = 20;
    private const int CaptionColor = 35;

    [DllImport("dwmapi.dll")]
    private static extern int DwmSetWindowAttribute(IntPtr handle, int attribute, ref int value, int size);

    public static void Apply(IntPtr handle)
    {
        try
        {
            int dark = 1;
            // The caption colour is a COLORREF (0x00BBGGRR) for the palette's background 8, 12, 18.
            int caption = ColorTranslator.ToWin32(Color.FromArgb(8, 12, 18));
            DwmSetWindowAttribute(handle, UseImmersiveDarkMode, ref dark, sizeof(int));
            DwmSetWindowAttribute(handle, CaptionColor, ref caption, sizeof(int));
        }
        catch (DllNotFoundException) { }
        catch (EntryPointNotFoundException) { }
    }
}
