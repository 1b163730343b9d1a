/*
 * Loads an OpenType font stored as a manifest resource into a process-wide PrivateFontCollection
 * the first time a font is requested, then builds Font objects from the collection's first family.
 * The font bytes are copied into unmanaged memory that is freed only at process exit. On Mono, one
 * extra native call refreshes the collection's Pango font map.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

public class CustomFontLoader
{
    private static PrivateFontCollection privateFonts = new PrivateFontCollection();
    private static Font? customFont;

    /// <summary>
    /// The import is resolved only when the Mono branch calls it, so other runtimes never load this
    /// library.
    /// </summary>
    [DllImport("libpangoft2-1.0.so.0")]
    private static extern void pango_fc_font_map_config_changed(IntPtr fontMap);

    public static Font GetCustomFont(float size, FontStyle style = FontStyle.Regular)
    {
        // customFont is used here only as the loaded flag, so the resource is read just once.
        if (customFont == null)
        {
            LoadFontFromResource();
        }

        // Each call returns a new Font that the caller owns. Size and style come from the
        // arguments, not from the cached 14-point font.
        return new Font(privateFonts.Families[0], size, style);
    }

    private static void LoadFontFromResource()
    {
        string resourceName = "EVLAZA.MEFnt.otf";
        using (Stream? fontStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
        {
            if (fontStream == null)
            {
                throw new Exception("❌ Font resource not found! Check the resource name.");
            }

            byte[] fontData = new byte[fontStream.Length];
            fontStream.Read(fontData, 0, (int)fontStream.Length);

            IntPtr fontPtr = Marshal.AllocCoTaskMem(fontData.Length);
            Marshal.Copy(fontData, 0, fontPtr, fontData.Length);
            privateFonts.AddMemoryFont(fontPtr, fontData.Length);
            // The collection keeps using this memory after AddMemoryFont, so it is freed only when
            // the process exits.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Marshal.FreeCoTaskMem(fontPtr);
            // Mono's libgdiplus gives the collection's Pango font map its FcConfig before the font is added,
            // so Pango keeps the empty font list and draws boxes: tell the map (third field) its config changed.
            if (Type.GetType("Mono.Runtime") != null)
            {
                IntPtr collection = (IntPtr)typeof(FontCollection).GetField("_nativeFontCollection", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(privateFonts)!;
                pango_fc_font_map_config_changed(Marshal.ReadIntPtr(collection, 2 * IntPtr.Size));
            }

            customFont = new Font(privateFonts.Families[0], 14, FontStyle.Regular);
        }
    }
}
