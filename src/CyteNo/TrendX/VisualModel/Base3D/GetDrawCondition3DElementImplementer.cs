using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 要素として素材の描画特性を読むためのクラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public static class GetDrawCondition3DElementImplementer
    {
        /// <summary>
        /// 指定した要素の操作の基になった要素の描画特性を更新します。
        /// </summary>
        /// <param name="operation">更新する<see cref="GetDrawCondition3DElementOperation"/>です。</param>
        /// <param name="material">要素描画時に使用する<see cref="Material"/>です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Obsolete("GetDrawCondition3DElementOperation.Update")]
        public static void Update(GetDrawCondition3DElementOperation operation, Material material)
        {
            // Obsolete forwarding wrapper; a null material is ignored by operation.Update.
            operation.Update(material);
        }
    }
}
