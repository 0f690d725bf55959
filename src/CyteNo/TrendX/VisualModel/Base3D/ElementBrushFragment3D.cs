using CyteNo.TrendX.VisualModel;
using System.Collections.Generic;

namespace CyteNo.TrendX.VisualModel.Base3D
{
    /// <summary>
    /// 要素を描画する能力を格納するための抽象クラスです。
    /// </summary>
    /// <remarks>
    /// <para>v2.2.0</para>
    /// </remarks>
    public abstract class ElementBrushFragment3D : ElementBrush
    {
        /// <summary>
        /// <see cref="ElementDrawCondition3D"/>を設定します。
        /// </summary>
        readonly ElementDrawCondition3D condition;
        /// <summary>
        /// <see cref="Material"/>を設定します。
        /// </summary>
        readonly MaterialFeel feel;

        /// <summary>
        /// 指定された<paramref name="condition"/>および<paramref name="feel"/>を使用して<see cref="ElementBrushFragment3D"/>クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="condition">使用される<see cref="ElementDrawCondition3D"/>です。</param>
        /// <param name="feel">使用される<see cref="Material"/>です。</param>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        protected ElementBrushFragment3D(ElementDrawCondition3D condition, MaterialFeel feel)
        {
            // Only the reference is kept, so equality later compares conditions with the !=
            // operator.
            this.condition = condition;
            // The feel is cloned so that later changes to the caller's object cannot alter this
            // brush. A null feel stays null and is never cloned.
            this.feel = feel == null ? null : feel.Clone();
        }

        /// <summary>
        /// 取扱い要素の描画条件を取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public ElementDrawCondition3D Condition { get { return this.condition; } }

        /// <summary>
        /// 素材の手触りを取得します。
        /// </summary>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public MaterialFeel Feel { get { return this.feel; } }

        /// <summary>
        /// 現在のオブジェクトが指定したオブジェクトと等価であるかどうかを示す値を返します。
        /// </summary>
        /// <param name="other">等価性の比較対象となるオブジェクトです。</param>
        /// <returns>現在のオブジェクトが指定したオブジェクトと等価であるかどうかを示す値です。判定できない場合は <B>false</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        protected bool Equals(ElementBrushFragment3D other)
        {
            // Conditions are compared first because this check is cheaper than comparing
            // materials.
            if (this.condition != other.condition)
                return false;
            // A new comparer is made on each call. The feels compare by that comparer's rules, not
            // by reference.
            IEqualityComparer<MaterialFeel> comparer = new ObviousMaterialFeelEqualityComparer();
            if (comparer.Equals(this.Feel, other.Feel) == false)
                return false;

            return true;
        }

        /// <summary>
        /// 現在のオブジェクトが指定したオブジェクトと等価であるかどうかを示す値を返します。
        /// </summary>
        /// <param name="obj">等価性の比較対象となるオブジェクトです。</param>
        /// <returns>現在のオブジェクトが指定したオブジェクトと等価であるかどうかを示す値です。判定できない場合は <B>false</B> を返します。</returns>
        /// <remarks>
        /// <para>v2.2.0</para>
        /// </remarks>
        public override bool Equals(object obj)
        {
            // Both the base equality and this class's fields must match. A base mismatch returns
            // early, before the cast below.
            if (!base.Equals(obj))
                return false;

            var other = obj as ElementBrushFragment3D;
            // An object of another type is simply unequal; no exception is thrown.
            if (other == null)
                return false;

            return Equals(other);
        }
    }
}
