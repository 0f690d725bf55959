/*
 * Three-dimensional point or vector with double precision X, Y and Z components.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcVector3 3次元座標
    //---------------------------------------------------
    [Serializable]
    public struct dcVector3
    {
        public double X;
        public double Y;
        public double Z;
    }
}
