/*
 * Copies the operation's marker angle and size into the caller's variables, each only when it has
 * a value. A null value leaves its variable as it was. Returns true when at least one variable was
 * written.
 */
using System;
using CyteNo.TrendX.Data.Core;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Core.Base2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public static class SetMarkerAngleSizeElementImplementer
    {
        public static Boolean Operate( SetMarkerAngleSizeElementOperation operation, ref Double markerAngle, ref Double markerSize )
        {
            var result = false;

            // The nullable is read once into a local, and that local is both checked and
            // unwrapped.
            var angleValue = operation.MarkerAngle;
            if( angleValue.HasValue )
            {
                markerAngle = angleValue.Value;
                result = true;
            }

            var sizeValue = operation.MarkerSize;
            if( sizeValue.HasValue )
            {
                markerSize = sizeValue.Value;
                result = true;
            }
            
            return result;
        }
    }
}
