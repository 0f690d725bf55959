/*
 * Creates LeaderDimension2DElement objects, taking its behavior flags and UI from
 * Dimension2DElementFactory, and keeps one shared instance that the static constructor builds.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// マルチリーダー寸法要素生成用のクラスです。
    /// </summary>
    public class LeaderDimension2DElementFactory : Dimension2DElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスの唯一のインスタンスを取得します。
        /// </summary>
        public static LeaderDimension2DElementFactory Instance
        {
            get { return instance; }
        }
        #endregion
        #region メソッド

        /// <summary>
        /// オブジェクトを生成します。
        /// </summary>
        /// <returns>生成されたeElementオブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new LeaderDimension2DElement();
        }

        #endregion
        #region 内部変数

        private static LeaderDimension2DElementFactory instance;
        #endregion
        #region 構築と破棄

        /// <summary>
        /// <see cref="LeaderDimension2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        public LeaderDimension2DElementFactory() 
        { 
        }

        /// <summary>
        /// The public constructor above adds nothing beyond the base constructor's flag setup.
        /// Because it is public, other code can create further factories besides this shared one.
        /// </summary>
        static LeaderDimension2DElementFactory()
        {
            instance = new LeaderDimension2DElementFactory();
        }
        #endregion
     }
}
