/*
 * Creates PolyBezier2DElement objects through a single shared factory that the static constructor
 * builds. It overrides no UI methods, so the inherited ones apply.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// PolyBezier2次元要素ファクトリークラス
    /// </summary>
    public class PolyBezier2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="PolyBezier2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected PolyBezier2DElementFactory()
            :base()
        {
            // Sets Overall, Movable and Apperance, without Editable. The area variant of this
            // factory uses the same three flags.
            this.Behavior = ElementBehavior.Overall	| ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static PolyBezier2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="PolyBezier2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="PolyBezier2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new PolyBezier2DElement();
        }
        #endregion
        #region 内部変数
        private static PolyBezier2DElementFactory instance;
        #endregion
        static PolyBezier2DElementFactory()
        {
            // The runtime runs this once before the type is first used, so the protected
            // constructor's flag setup is done before any caller reads Instance.
            instance = new PolyBezier2DElementFactory();
        }
    }
}
