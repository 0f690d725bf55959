/*
 * Creates CoordinateSystem2DElement objects from a single factory instance that the static
 * constructor builds before Instance is first read.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 座標系の要素生成用のクラスです。
    /// </summary>
    public class CoordinateSystem2DElementFactory : ElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスのインスタンスを取得します。
        /// </summary>
        public static CoordinateSystem2DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion

        #region 構築と破棄

        /// <summary>
        /// <see cref="CoordinateSystem2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected CoordinateSystem2DElementFactory()
        {
            // Only Overall and Rotatable are set. Unlike the shape factories here it has no
            // Movable or Apperance flag, and it is the only factory among them with Rotatable.
            this.Behavior = ElementBehavior.Overall | ElementBehavior.Rotatable;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// オブジェクトを生成します。
        /// </summary>
        /// <returns>生成されたeElementオブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new CoordinateSystem2DElement();
        }
        #endregion

        #region 変数

        private static CoordinateSystem2DElementFactory instance;
        #endregion
        static CoordinateSystem2DElementFactory()
        {
            // The runtime runs this once before the type is first used, so this class holds one
            // shared instance.
            instance = new CoordinateSystem2DElementFactory();
        }
    }
}
