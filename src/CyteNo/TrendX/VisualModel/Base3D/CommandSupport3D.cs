using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using System.Diagnostics.CodeAnalysis;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 3次元ベースビジュアルモデルのコマンド機能を提供します。
    /// </summary>
    /// <remarks>
    /// <para>v3.0.0</para>
    /// </remarks>
    public class CommandSupport3D : CommandSupportBase
    {
        /// <summary>
        /// 形状の挿入に使用されるコマンドのパラメータを取得します。
        /// </summary>
        /// <returns>形状の挿入に使用されるコマンドのパラメータです。取得に失敗した場合は <B>null</B> を返します。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public Insert3DCommandParameter InsertParameter { get { return GetParameter<Insert3DCommandParameter>(); } }

        /// <summary>
        /// コマンドアイテムのループ内で繰り返し使用が想定されるUIアイテムを作成して返します。
        /// </summary>
        /// <returns>作成に成功した場合はUIアイテム、作成できなかった場合は <B>null</B> を返します。</returns>
        /// <remarks>
        /// <para>v3.0.0</para>
        /// </remarks>
        public virtual ICommandUIItem[] CreateInsertUIItems(string setName)
        {
            // The base class returns null, so callers must treat null as meaning there are no
            // items for the named set.
            return null;
        }
    }
}
