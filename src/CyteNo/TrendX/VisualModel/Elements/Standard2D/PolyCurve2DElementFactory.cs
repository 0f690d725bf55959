/*
 * Builds PolyCurve2DElement objects from a single factory instance that the static constructor
 * creates. It has no UI methods of its own, so the inherited ones are used.
 */
using CyteNo.TrendX.VisualModel;
using System.Xaml;
 
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// PolyCurve2次元要素ファクトリークラス
    /// </summary>
    public class PolyCurve2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="PolyCurve2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected PolyCurve2DElementFactory()
            :base()
        {
            // Three flags combined by bitwise OR. Editable is absent, unlike the polyline and
            // polygon factories.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static PolyCurve2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="PolyCurve2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="PolyCurve2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new PolyCurve2DElement();
        }
        #endregion
        #region 内部変数
        private static PolyCurve2DElementFactory instance;
        #endregion
        static PolyCurve2DElementFactory()
        {
            // The runtime runs this once before the type is first used, so Instance always returns
            // this object.
            instance = new PolyCurve2DElementFactory();
        }
    }
}
