/*
 * Open polyline given by its vertices, in order, as a plain point array.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolyline2D ポリライン
    //---------------------------------------------------
    [Serializable]
    public struct dcPolyline2D
    {
        public dcVector2[] Points;
    }
}
