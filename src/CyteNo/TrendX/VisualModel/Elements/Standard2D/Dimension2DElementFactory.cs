/*
 * Abstract base for the dimension factories. Its constructor sets behavior flags that include
 * Text, and its two UI methods give every derived dimension factory the same property panels plus
 * the font and text general UIs. CreateElement is left for each subclass to override.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 2次元の寸法要素生成用の基底クラスです。
    /// </summary>
    public abstract class Dimension2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Dimension2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Dimension2DElementFactory()
        {
            this.Behavior = ElementBehavior.Overall | ElementBehavior.Apperance | ElementBehavior.Movable | ElementBehavior.Text;
        }

        #endregion
        /// <summary>
        /// 個別のUI要素を取得します。
        /// </summary>
        /// <returns>生成されたUI要素のコレクションです。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // Builds two new UI objects on each call, panel first and then view. The array is a
            // plain CommandUI[], so callers may store any CommandUI in it.
            return new CommandUI [] {new PropertyCommandPanel(), new PropertyCommandView0()};
        }

        /// <summary>
        /// 各種オブジェクトの一般UIを生成します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] {Standard2DGeneralUIs.Font,
                Standard2DGeneralUIs.Text};
        }
     }
}
