/*
 * Two-dimensional point or offset, used both for positions and for vectors such as
 * dcLine2D.Vector.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcVector2 2次元座標
    //---------------------------------------------------
    [Serializable]
    public struct dcVector2
    {
        public double X;
        public double Y;
    }
}
