/*
 * Bezier line whose whole shape is given by a single flat array of points.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyBezier2D ベジエ線
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyBezier2D
    {
        public dcVector2[] Points;
    }
}
