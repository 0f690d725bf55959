/*
 * Immutable lookup key for a font, made of a family name plus DirectWrite weight, stretch and
 * style, all fixed at construction and compared field by field for equality.
 */
using System;

internal sealed class FontKey : IEquatable<FontKey>
{
    #region Field
    public readonly String familyName;
    public readonly Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight weight;
    public readonly Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch stretch;
    public readonly Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle style;
    #endregion
    #region Constructor
    public FontKey(String fontFamilyName, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontWeight fontWeight, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStretch fontStretch, Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle fontStyle)
    {
        this.familyName = fontFamilyName;
        this.weight = fontWeight;
        this.stretch = fontStretch;
        this.style = fontStyle;
    }
    #endregion
    #region IEquatable Members
    /// <summary>
    /// Two keys are equal only when all four fields match, and a null other gives false. The family
    /// name uses string inequality, so the comparison is ordinal and case-sensitive, and two null
    /// names count as equal.
    /// </summary>
    public bool Equals(FontKey other)
    {
        if (other == null)
        {
            return false;
        }
        if (this.familyName != other.familyName)
        {
            return false;
        }
        if (this.weight != other.weight)
        {
            return false;
        }
        if (this.stretch != other.stretch)
        {
            return false;
        }
        if (this.style != other.style)
        {
            return false;
        }
        return true;
    }
    #endregion
}
