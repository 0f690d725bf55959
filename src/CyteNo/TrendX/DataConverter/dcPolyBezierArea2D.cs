/*
 * Closed region whose boundary is a Bezier path given by one flat array of points.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyBezierArea2D ベジエ曲線で表現した領域
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyBezierArea2D
    {
        public dcVector2[] Points;
    }
}
