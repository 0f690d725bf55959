/*
 * Makes Line2DElement objects from one shared factory whose behavior flags are set in the
 * protected constructor and whose instance the static constructor creates.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 直線要素のファクトリークラスです。
    /// </summary>
    public class Line2DElementFactory : ElementFactory 
    {
        #region プロパティ

        /// <summary>
        /// このクラスの唯一のインスタンスを取得します。
        /// </summary>
        public static Line2DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }
        #endregion
        #region 構築と破棄

        /// <summary>
        /// <see cref="Line2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected Line2DElementFactory()
            :base()
        {
            // Editable is added to the three flags used by the infinite line and dot factories. No
            // UI methods are overridden, so the inherited ones apply.
            this.Behavior = ElementBehavior.Overall 
                | ElementBehavior.Movable | ElementBehavior.Apperance | ElementBehavior.Editable;
        }

        #endregion
        #region メソッド

        /// <summary>
        /// 直線要素オブジェクトを生成します。
        /// </summary>
        /// <returns>生成された直線要素です。</returns>
        public override Element CreateElement()
        {
            return new Line2DElement();
        }


        #endregion
        #region 内部変数

        private static Line2DElementFactory instance;

        #endregion
        static Line2DElementFactory()
        {
            // The runtime runs this once before the type is first used.
            instance = new Line2DElementFactory();
        }
    }
}
