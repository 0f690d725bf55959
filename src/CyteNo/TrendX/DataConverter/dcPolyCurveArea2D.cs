/*
 * Region bounded by a path of mixed segments, with each vertex typed as in dcPolyCurve2D.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyCurveArea2D 折れ曲線で表現した領域
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyCurveArea2D
    {
        public dcPolyCurvePoint2D[] Points;
    }
}
