/*
 * Supplies PointEditDimension2DElement objects from one factory instance that the static
 * constructor creates. Apart from CreateElement, all of its behavior comes from
 * EditDimension2DElementFactory.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 点長寸法要素の生成します。
    /// </summary>
    public class PointEditDimension2DElementFactory : EditDimension2DElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスの唯一インスタンスを取得します。
        /// </summary>
        public static EditDimension2DElementFactory Instance
        {
            // The property is typed as the base EditDimension2DElementFactory, so members added
            // only to this class cannot be reached through Instance without a cast.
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
            return new PointEditDimension2DElement();
        }

        #endregion
        #region 内部変数
        private static PointEditDimension2DElementFactory instance;
        #endregion

        static PointEditDimension2DElementFactory()
        {
            instance = new PointEditDimension2DElementFactory();
        }
    }
}
