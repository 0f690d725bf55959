/*
 * Bit flags that select which parts of a dimension are drawn, combined with |; for example,
 * Terminals | DimensionLine gives 0x13.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcDimensionComponents 寸法線構成要素
    //---------------------------------------------------
    [Flags]
    public enum dcDimensionComponents2D : ushort
    {
        None = 0x00,

        Terminal0 = 0x01,       //先端線（始点側）
        Terminal1 = 0x02,       //先端線（終点側）

        Reference0 = 0x04,      //補助線（始点側）
        Reference1 = 0x08,      //補助線（終点側）

        DimensionLine = 0x10,   //寸法線
        Leader = 0x20,          //引出線

        //--- 内部的な値 ---
        TextFrame = 0x100,      //寸法値の枠
        Text = 0x200,           //寸法値文字列
        //--- ---

        ClippedLine = 0x1000,   //寸法情報を描く際に補助線を伸ばすためのデータを記録
        Terminals = Terminal0 | Terminal1,                          //先端線
        References = Reference0 | Reference1,                      //補助線
        /// <summary>
        /// Standard equals 0x20F: both terminals, both reference lines and the text, but not the
        /// dimension line itself.
        /// </summary>
        Standard = Terminals | References | Text        //入力方向 or 寸法情報取得方向によって補助線が変わるのでこの形にしておく
    }
}
