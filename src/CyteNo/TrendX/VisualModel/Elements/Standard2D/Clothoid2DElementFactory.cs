using CyteNo.TrendX.VisualModel;

 
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Clothoid2次元要素ファクトリークラス
    /// </summary>
    public class Clothoid2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="Clothoid2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Clothoid2DElementFactory()
            :base()
        {
            // Like the other curves, a clothoid takes its handling
            // from Movable and Apperance.
            this.Behavior = ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion
        #region プロパティ

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Clothoid2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion
        #region メソッド
        /// <summary>
        /// <see cref="Clothoid2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Clothoid2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            // Neither panel method is overridden, so the base ElementFactory's panels apply.
            return new Clothoid2DElement();
        }
        #endregion
        #region 内部変数
        private static Clothoid2DElementFactory instance;
        #endregion
        static Clothoid2DElementFactory()
        {
            // Runs once before first use, so Instance never returns null.
            instance = new Clothoid2DElementFactory();
        }
    }
}
