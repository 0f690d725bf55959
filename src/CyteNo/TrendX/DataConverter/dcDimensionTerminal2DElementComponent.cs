/*
 * One end mark of a dimension line: its shape, its distance from the start of the line, and its
 * size.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    // 先端線
    //---------------------------------------------------
    [Serializable]
    public struct dcDimensionTerminal2DElementComponent
    {
        public dcTerminalType Type;     //先端線の形状
        public double Position;         //寸法線上での座標（始点からの距離）
        public double Size;             //サイズ（太さやの大きさやの広がり）
    }
}
