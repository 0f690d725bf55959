/*
 * Makes Marker2DElement objects and their editing UI, a PropertyCommandView11 and the marker
 * general UI, from one shared factory that the static constructor creates. The protected
 * constructor sets the behavior once for that instance, and each UI call returns a newly built
 * array.
 */
using CyteNo.TrendX.VisualModel.UI2D;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Marker要素のファクトリークラスです。
    /// </summary>
    public class Marker2DElementFactory : ElementFactory
    {
        #region プロパティ

        /// <summary>
        /// このクラスの唯一インスタンスを取得します。
        /// </summary>
        public static Marker2DElementFactory Instance
        {
            get { return instance; }
        }
        #endregion

        #region 構築と破棄

        /// <summary>
        /// <see cref="Marker2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Marker2DElementFactory()
        {
            this.Behavior = ElementBehavior.Overall | ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// Marker2D要素を生成します。
        /// </summary>
        /// <returns>生成されたMarker2D</returns>
        public override Element CreateElement()
        {
            return new Marker2DElement();
        }
        /// <summary>
        /// UIを生成します。
        /// </summary>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's element type is PropertyCommandView11, so storing any other CommandUI
            // into it throws ArrayTypeMismatchException.
            return new PropertyCommandView11[] { new PropertyCommandView11() };
        }

        /// <summary>
        /// 一般UIを生成します。
        /// </summary>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            // Returns a new array on each call, holding the Marker entry of Standard2DGeneralUIs
            // rather than the MarkerType entry that the dot factory uses.
            return new GeneralElementUI[] { Standard2DGeneralUIs.Marker };
        }
        #endregion
        #region 内部変数

        private static Marker2DElementFactory instance;

        #endregion
        static Marker2DElementFactory()
        {
            instance = new Marker2DElementFactory();
        }
    }
}
