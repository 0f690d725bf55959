/*
 * Creates Rect2DElement objects and their editing UI, a PropertyCommandView17 and the material
 * general UI, through one shared factory held in the static field declared first. The static
 * constructor fills that field before Instance is first read, and each UI method builds a new
 * array per call.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI2D;
using System.Xaml;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Rect2D要素ファクトリクラスです。
    /// </summary>
    public class Rect2DElementFactory : ElementFactory
    {
        /// <summary>
        /// Starts null and is set only by the static constructor at the end of the class.
        /// </summary>
        private static Rect2DElementFactory instance;

        #region 構築と破棄

        /// <summary>
        /// <see cref="Rect2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Rect2DElementFactory()
            : base()
        {
            // Same four flags as the rotated rectangle factory.
            this.Behavior = ElementBehavior.Overall | ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Rect2DElementFactory Instance
        {
            get 
            { 
                return instance; 
            }
        }
        /// <summary>
        /// Rect2D要素を生成して返します。
        /// </summary>
        /// <returns>生成されたRect2D要素が返却されます。</returns>
        public override Element CreateElement()
        {
            return new Rect2DElement();
        }
        /// <summary>
        /// 独自の編集UIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列が返却されます。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // The array's element type is PropertyCommandView17, so storing another CommandUI into
            // it throws ArrayTypeMismatchException.
            return new PropertyCommandView17[] { new PropertyCommandView17() };
        }
        /// <summary>
        /// 一般UIを取得します。
        /// </summary>
        /// <returns>生成されたUI要素の配列が返却されます。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { 
                Standard2DGeneralUIs.Material };
        }
        static Rect2DElementFactory()
        {
            instance = new Rect2DElementFactory();
        }
    }
}
