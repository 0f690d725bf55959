/*
 * Creates LineDimension2DElement objects with the flags and UI of Dimension2DElementFactory. The
 * class declares no constructor, so its implicit one calls the base constructor that sets those
 * flags.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 直線寸法要素生成用のクラスです。
    /// </summary>
    public class LineDimension2DElementFactory : Dimension2DElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスの唯一インスタンスを取得します。
        /// </summary>
        public static LineDimension2DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion
        #region メソッド

        /// <summary>
        /// オブジェクトを生成します。
        /// </summary>
        /// <returns>生成されたeElementオブジェクトです。</returns>
        public override Element CreateElement()
        {
            return new LineDimension2DElement();
        }

        #endregion
        #region 内部変数
        private static LineDimension2DElementFactory instance;
        #endregion

        static LineDimension2DElementFactory()
        {
            // The runtime runs this once before Instance is first read, so every read returns this
            // same object.
            instance = new LineDimension2DElementFactory();
        }
    }
}
