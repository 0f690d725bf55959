/*
 * One vertex of a polycurve: its position, and a dcPolyCurvePointType2D value that gives the shape
 * of the segment.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyCurvePoint2D　折れ曲線を構成する頂点
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyCurvePoint2D
    {
        public dcVector2 Position;              //座標
        public dcPolyCurvePointType2D Type;     //線の種類
    }
}
