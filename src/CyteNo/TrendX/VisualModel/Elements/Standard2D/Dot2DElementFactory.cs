/*
 * Produces Dot2DElement objects, together with their property view and the marker-type general UI,
 * through a single shared factory that the static constructor creates. The behavior flags are
 * fixed in the protected constructor, so code outside the class hierarchy reaches the factory only
 * through Instance.
 */
using CyteNo.TrendX.VisualModel.UI2D;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 点要素のファクトリークラスです。
    /// </summary>
    public class Dot2DElementFactory : ElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスのインスタンスを取得します。
        /// </summary>
        public static Dot2DElementFactory Instance
        {
            get 
            {
                return instance; 
            }
        }
        #endregion

        #region 構築と破棄

        /// <summary>
        /// <see cref="Dot2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Dot2DElementFactory()
        {
            // Three flags OR-ed together, the same set used by the ellipse, marker and infinite
            // line factories.
            this.Behavior = ElementBehavior.Overall 
                | ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Dot要素を生成します。
        /// </summary>
        /// <returns>生成されたDot要素を取得します。</returns>
        public override Element CreateElement()
        {
            return new Dot2DElement();
        }
        /// <summary>
        /// UIを生成します。
        /// </summary>
        /// <returns>生成されたUIを取得します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // Each call makes a new PropertyCommandView1 inside an array whose element type is
            // that class, so storing another CommandUI in it throws ArrayTypeMismatchException.
            return new PropertyCommandView1[] { new PropertyCommandView1() };
        }
        /// <summary>
        /// 各種オブジェクトの一般UIを生成します。
        /// </summary>
        /// <returns>生成された一般UIの配列です。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { Standard2DGeneralUIs.MarkerType };
        }
        #endregion
        #region 内部変数

        private static Dot2DElementFactory instance;
        #endregion        
        static Dot2DElementFactory()
        {
            instance = new Dot2DElementFactory();
        }
    }
}
