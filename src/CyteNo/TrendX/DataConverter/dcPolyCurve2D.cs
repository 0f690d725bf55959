/*
 * Open path of mixed segments, where each vertex carries its position and a segment type.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyCurve2D 折れ曲線データ
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyCurve2D
    {
        public dcPolyCurvePoint2D[] Points;
    }
}
