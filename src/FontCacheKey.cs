/*
 * Identifies a font for cache lookups by family name, weight, stretch and style. All four fields
 * are fixed at construction. Equals compares them one by one and returns false at the first
 * difference or when the other key is null.
 */
using System;
using DWrite=Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

/// <summary>
/// Kennzeichende Elemente einer Schriftart - wird für Cachezwecke verwendet.
/// </summary>
internal sealed class FontCacheKey : IEquatable<FontCacheKey>
{
    public readonly string FamilyName;
    public readonly DWrite.FontWeight Weight;
    public readonly DWrite.FontStretch Stretch;
    public readonly DWrite.FontStyle Style;


    public FontCacheKey(string fontFamilyName, DWrite.FontWeight fontWeight, DWrite.FontStretch fontStretch, DWrite.FontStyle fontStyle)
    {
        this.FamilyName = fontFamilyName;
        this.Weight = fontWeight;
        this.Stretch = fontStretch;
        this.Style = fontStyle;
    }

    public bool Equals(FontCacheKey other)
    {
        if (other == null)
        {
            return false;
        }

        // The string != operator compares ordinally and case-sensitively, so "Arial" and "arial"
        // give different keys, while two null names count as equal.
        if (this.FamilyName != other.FamilyName)
        {
            return false;
        }

        if (Weight != other.Weight)
        {
            return false;
        }

        if (Stretch != other.Stretch)
        {
            return false;
        }

        if (Style != other.Style)
        {
            return false;
        }

        return true;
    }

}
