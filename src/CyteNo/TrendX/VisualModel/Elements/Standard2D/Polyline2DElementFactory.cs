/*
 * Creates Polyline2DElement objects from one shared factory instance that the static constructor
 * builds. It overrides no UI methods.
 */
using CyteNo.TrendX.VisualModel;
using System.Xaml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 折れ線要素2次元要素ファクトリークラス
    /// </summary>
    public class Polyline2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Polyline2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Polyline2DElementFactory()
            :base()
        {
            // Editable joins the three shape flags here, as it does for the polygon factory, while
            // the poly-curve factories leave it out.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Polyline2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="Polyline2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Polyline2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new Polyline2DElement();
        }
        #endregion
        #region 内部変数
        private static Polyline2DElementFactory instance;
        #endregion
        static Polyline2DElementFactory()
        {
            // The runtime runs this once before the type is first used, so every read of Instance
            // returns this object and the flags above are already set.
            instance = new Polyline2DElementFactory();
        }
    }
}
