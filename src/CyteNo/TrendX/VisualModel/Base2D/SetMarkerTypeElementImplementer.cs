/*
 * Copies the operation's marker type into the referenced variable when the operation carries one,
 * and returns whether it did.
 */
using System;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// <see cref="ElementOperationImplementer"/>が持つマーカー形状を設定する操作を行うメソッドを登録します。
    /// </summary>
    public static class SetMarkerTypeElementImplementer
    {
        public static Boolean Operate(SetMarkerTypeElementOperation operation, ref MarkerType markerType)
        {
            if (operation.MarkerType.HasValue)
            {
                markerType = operation.MarkerType.Value;
                return true;
            }
            // Without a value, the variable keeps its previous marker type and false is returned.
            return false;
        }
    }
}
