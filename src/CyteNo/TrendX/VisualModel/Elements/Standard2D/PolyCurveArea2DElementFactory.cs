/*
 * Creates PolyCurveArea2DElement objects and their editing UI, a PropertyCommandView2 and the
 * material general UI, through one shared factory that the static constructor builds. Flags are
 * set once in the protected constructor. Each UI call returns a new array, and the individual UI
 * call also makes a new view object.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// PolyCurve面2次元要素ファクトリークラス
    /// </summary>
    public class PolyCurveArea2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="PolyCurveArea2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected PolyCurveArea2DElementFactory()
            :base()
        {
            // Same flags as PolyCurve2DElementFactory, without Editable.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static PolyCurveArea2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="PolyCurveArea2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="PolyCurveArea2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new PolyCurveArea2DElement();
        }
        /// <summary>
        /// 独自の編集UIを取得します。
        /// </summary>
        /// <returns>生成されたUIの配列を取得します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array is typed PropertyCommandView2[] at run time, so writing another kind of
            // CommandUI into it throws ArrayTypeMismatchException.
            return new PropertyCommandView2[] { new PropertyCommandView2()};
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            // Returns a new one-entry array on each call, with the Material entry read from
            // Standard2DGeneralUIs.
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material};
        }
        #endregion
        #region 内部変数
        private static PolyCurveArea2DElementFactory instance;
        #endregion
        static PolyCurveArea2DElementFactory()
        {
            instance = new PolyCurveArea2DElementFactory();
        }
    }
}
