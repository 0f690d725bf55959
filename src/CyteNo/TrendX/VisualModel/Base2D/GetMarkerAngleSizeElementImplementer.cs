/*
 * Passes the marker angle and size to the operation, each only when it has a value. Returns true
 * if at least one was added, and false when both are null.
 */
using System;
using CyteNo.TrendX.Data.Core;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Core.Base2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public static class GetMarkerAngleSizeElementImplementer
    {
        public static Boolean Operate( GetMarkerAngleSizeElementOperation operation, Double? angle, Double? size )
        {
            var result = false;

            if( angle.HasValue )
            {
                operation.AddMarkerAngle( angle.Value );
                result = true;
            }

            if( size.HasValue )
            {
                operation.AddMarkerSize( size.Value );
                result = true;
            }

            return result;
        }
    }
}
