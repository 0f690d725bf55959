/*
 * Closed polygon given by its vertices, in order, as a plain point array.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcPolygon2D 多角形
    //---------------------------------------------------
    [Serializable]
    public struct dcPolygon2D
    {
        public dcVector2[] Points;
    }
}
