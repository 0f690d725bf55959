/*
 * Reports a marker type to a GetMarkerTypeElementOperation when one is present and returns whether
 * it was added.
 */
using System;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// <see cref="ElementOperationImplementer"/>が持つマーカー形状を調査する操作を行うメソッドを登録します。
    /// </summary>
    public static class GetMarkerTypeElementImplementer
    {
        public static Boolean Operate(GetMarkerTypeElementOperation operation, MarkerType? markerType)
        {
            if (markerType.HasValue)
            {
                operation.AddMarkerType(markerType.Value);
                return true;
            }
            // A null marker type adds nothing to the operation and returns false.
            return false;
        }
    }
}
