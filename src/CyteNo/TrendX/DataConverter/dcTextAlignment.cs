/*
 * Text alignment packed into one byte: bits 0 and 1 hold the horizontal choice and bits 2 and 3
 * the vertical one, with Left and Bottom both zero.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcTextAlignment テキストの整列方法
    //---------------------------------------------------
    [Flags]
    public enum dcTextAlignment : byte
    {
        Left = 0x00,
        HorizontalCenter = 0x01,
        Right = 0x02,
        Justification = 0x03,
        HorizontalMask = 0x03,

        Bottom = 0x00,
        VerticalCenter = 0x04,
        Top = 0x08,
        /// <summary>
        /// Mask each part separately: TopRight is 0x0A, &amp; HorizontalMask gives 2 (Right), and
        /// &amp; VerticalMask gives 8 (Top).
        /// </summary>
        VerticalMask = 0x0c,

        /// <summary>
        /// BottomLeft is 0, so it is also the default value.
        /// </summary>
        BottomLeft = Bottom | Left,
        CenterLeft = VerticalCenter | Left,
        TopLeft = Top | Left,

        BottomCenter = Bottom | HorizontalCenter,
        Center = VerticalCenter | HorizontalCenter,
        TopCenter = Top | HorizontalCenter,

        BottomRight = Bottom | Right,
        CenterRight = VerticalCenter | Right,
        TopRight = Top | Right,

        BottomJustification = Bottom | Justification,
        CenterJustification = VerticalCenter | Justification,
        TopJustification = Top | Justification
    }
}
