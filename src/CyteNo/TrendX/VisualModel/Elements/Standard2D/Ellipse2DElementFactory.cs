/*
 * Creates Ellipse2DElement objects and, for editing them, a PropertyCommandView15 and the material
 * general UI, all through one factory instance that the static constructor builds. The behavior
 * value is set once in the protected constructor. Each UI method returns a newly built array per
 * call, so the arrays callers keep are not shared with later calls.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 楕円2次元要素ファクトリークラス
    /// </summary>
    public class Ellipse2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Ellipse2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Ellipse2DElementFactory()
            :base()
        {
            // Editable is not in this set, unlike the circle factory, which shares the other three
            // flags.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Ellipse2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="Ellipse2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Ellipse2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new Ellipse2DElement();
        }
        /// <summary>
        /// 個別のUIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列です。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's element type is PropertyCommandView15, so only that view type can be
            // stored into it.
            return new PropertyCommandView15[] { new PropertyCommandView15()};
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material };
        }
        #endregion
        #region 内部変数
        private static Ellipse2DElementFactory instance;
        #endregion

        static Ellipse2DElementFactory()
        {
            instance = new Ellipse2DElementFactory();
        }
    }
}
