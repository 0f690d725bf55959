/*
 * Wraps a DirectWrite FontFace as a resource cache value. Dispose frees the face only when called
 * with disposing true, then clears the reference so that a repeated call does nothing.
 */
using CyteNo.TrendX.Framework;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using DWrite=Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

/// <summary>
///	Cache-Eintrag --> zugehöriges Font
/// </summary>
internal sealed class CachedFontFace : ResourceCacherValue
{
    private FontFace _fontFace;

    internal CachedFontFace(FontFace fontFace)
    {
        this.FontFace = fontFace;
    }

    public FontFace FontFace
    {
        get
        {
            return _fontFace;
        }

        private set
        {
            _fontFace = value;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.FontFace != null)
            {
                this.FontFace.Dispose();
                this.FontFace = null;
            }
        }
    }
}
