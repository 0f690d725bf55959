/*
 * Builds Circle2DElement objects and the UI that edits them, all from one shared factory instance
 * that the static constructor sets up. The protected constructor fixes the behavior flags for that
 * instance. CreateIndividualUIs and GetGeneralUIs then give the editing UI a fresh array on each
 * call, holding one property view and the material entry respectively.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 円2次元要素ファクトリークラス
    /// </summary>
    public class Circle2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Circle2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Circle2DElementFactory()
            :base()
        {
            // The flags are OR-ed into one value. Because the constructor is protected, this runs
            // only for the shared instance and for any derived factory.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Circle2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="Circle2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Circle2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new Circle2DElement();
        }
        /// <summary>
        /// 独自の編集UIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列を取得します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's runtime element type is PropertyCommandView10, so writing a different
            // CommandUI into the returned array throws ArrayTypeMismatchException.
            return new PropertyCommandView10[] { new PropertyCommandView10()};
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを取得します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material};
        }
        #endregion
        #region 内部変数
        private static Circle2DElementFactory instance;
        #endregion

        static Circle2DElementFactory()
        {
            instance = new Circle2DElementFactory();
        }
    }
}
