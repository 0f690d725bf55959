/*
 * Creates Figure2DElement objects from a single shared factory that the static constructor makes.
 * Its behavior is the single ByChildIntrinsic value rather than an OR of several flags.
 */
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 図面要素のファクトリークラスです。
    /// </summary>
    public class Figure2DElementFactory : ElementFactory
    {
        #region プロパティ
        /// <summary>
        /// このクラスのユニークなインスタンスを取得します。
        /// </summary>
        public static Figure2DElementFactory Instance
        {
            get { return instance; }
        }
        #endregion
        #region 構築と破棄

        /// <summary>
        /// <see cref="Figure2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Figure2DElementFactory()
            :base()
        {
            this.Behavior = ElementBehavior.ByChildIntrinsic;
        }
        /// <summary>
        /// <see cref="Figure2DElement"/>オブジェクトを生成します。
        /// </summary>
        /// <returns><see cref="Figure2DElement"/>オブジェクトです。</returns>
        public override Element CreateElement()
        {
            // Figure2DElementFactory overrides neither UI method, so it uses the inherited
            // versions of CreateIndividualUIs and GetGeneralUIs.
            return new Figure2DElement();
        }
        #endregion
        #region 内部変数

        private static Figure2DElementFactory instance;
        #endregion
        static Figure2DElementFactory()
        {
            // The runtime runs this once before the type is first used, and Instance returns this
            // object on every read.
            instance = new Figure2DElementFactory();
        }
    }
}
