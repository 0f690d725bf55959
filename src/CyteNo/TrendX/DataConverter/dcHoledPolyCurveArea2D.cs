/*
 * Area bounded by an outer polycurve frame, with any number of polycurve holes cut out of it.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcHoledPolyCurveArea2D	折れ曲線で表現した穴開き領域
    //---------------------------------------------------
    [Serializable]
    public struct dcHoledPolyCurveArea2D
    {
        public dcPolyCurveArea2D Frame; //外枠
        public dcPolyCurveArea2D[] Holes;
    }
}
