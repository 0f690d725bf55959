/*
 * Bit flags for text styling, one bit per style, so styles combine; for example, Bold | Italic is
 * 0x03.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcFontStyle 文字スタイル
    //---------------------------------------------------
    [Flags]
    public enum dcFontStyle : byte
    {
        None = 0x00,            //標準
        Bold = 0x01,            //太字
        Italic = 0x02,          //斜体
        Underline = 0x04,       //アンダーライン
        Strikethrough = 0x08,   //打ち消し線
        Vertical = 0x10,        //縦書き

        Orientative = 0x20,     //おうへい
        Zenkaku = 0x40,         //全角指定
        Background = 0x80,      //背景付き

        /// <summary>
        /// All is 0x7F, which covers every style bit except Background; Background has to be added
        /// separately.
        /// </summary>
        All = (Bold | Italic | Underline | Strikethrough | Vertical | Orientative | Zenkaku)
    }
}
