/*
 * Creates Part2DElement objects, with a PropertyCommandViewer as their own UI, from one shared
 * factory instance that the static constructor builds. Its behavior is the single ByChildIntrinsic
 * value, as for the figure factory.
 */
using CyteNo.TrendX.VisualModel.Elements;
using CyteNo.TrendX.Collections;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 部品要素のファクトリークラスです。
    /// </summary>
    public class Part2DElementFactory : ElementFactory
    {
        /// <summary>
        /// <see cref="Part2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Part2DElementFactory()
            :base()
        {
            // This value is set alone, rather than combined with the Overall, Movable or Apperance
            // flags that the shape factories use.
            this.Behavior = ElementBehavior.ByChildIntrinsic;
        }
        #region プロパティ

        /// <summary>
        /// このクラスのインスタンスを取得します。
        /// </summary>
        public static Part2DElementFactory Instance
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
            return new Part2DElement();
        }
        /// <summary>
        /// 編集用UIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列を取得します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // GetGeneralUIs is not overridden, so this view is the only part-specific UI, and a
            // new viewer is made for each call.
            return new PropertyCommandViewer[] { new PropertyCommandViewer() };
        }
        #endregion
        #region 変数
        private static Part2DElementFactory instance;
        #endregion
        static Part2DElementFactory()
        {
            instance = new Part2DElementFactory();
        }
    }
}
