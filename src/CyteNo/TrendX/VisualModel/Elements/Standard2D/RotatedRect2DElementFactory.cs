/*
 * Builds RotatedRect2DElement objects and, for editing them, a PropertyCommandView15Third and the
 * material general UI, all from one shared factory instance that the static constructor sets up.
 * The protected constructor fixes the behavior flags once, and the UI methods return a fresh array
 * on every call.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 回転付2次元要素ファクトリークラス
    /// </summary>
    public class RotatedRect2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="RotatedRect2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected RotatedRect2DElementFactory()
            :base()
        {
            // Editable is set along with Overall, Movable and Apperance, as in the plain rectangle
            // factory. Rotatable is not set, although the coordinate system factory uses it.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static RotatedRect2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion

        #region メソッド

        /// <summary>
        /// <see cref="RotatedRect2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="RotatedRect2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new RotatedRect2DElement();
        }
        /// <summary>
        /// 独自の編集UIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列です。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The element type is PropertyCommandView15Third, so only that type fits the returned
            // array, and writing another CommandUI into it throws ArrayTypeMismatchException.
            return new PropertyCommandView15Third[] { new PropertyCommandView15Third()};
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            // Material is the only general UI entry.
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material};
        }
        #endregion
        #region 内部変数
        private static RotatedRect2DElementFactory instance;
        #endregion
        static RotatedRect2DElementFactory()
        {
            instance = new RotatedRect2DElementFactory();
        }
    }
}
