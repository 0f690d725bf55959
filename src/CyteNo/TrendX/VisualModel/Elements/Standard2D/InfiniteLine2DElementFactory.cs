/*
 * Builds InfiniteLine2DElement objects through one shared factory, which the static constructor
 * creates and Instance returns. It adds no UI methods of its own.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// 無限直線要素生成用のファクトリークラスです。
    /// </summary>
    public class InfiniteLine2DElementFactory : ElementFactory 
    {
        #region 構築と破棄

        /// <summary>
        /// <see cref="InfiniteLine2DElementFactory"/>クラスのインスタンスを初期化します。
        /// </summary>
        protected InfiniteLine2DElementFactory()
            :base()
        {
            // Sets Movable and Apperance together with Overall, but not Editable, which
            // Line2DElementFactory also sets.
            this.Behavior =ElementBehavior.Overall
                | ElementBehavior.Movable | ElementBehavior.Apperance;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// このクラスのインスタンスを取得します。
        /// </summary>
        public static InfiniteLine2DElementFactory Instance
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
        /// <returns>生成されたInfiniteLine要素です。</returns>
        public override Element CreateElement()
        {
            return new InfiniteLine2DElement();
        }
        #endregion

        #region 内部変数

        private static InfiniteLine2DElementFactory instance;

        #endregion
        static InfiniteLine2DElementFactory()
        {
            // The protected constructor can be called here because this code is inside the class,
            // and this is the instance that every read of Instance returns.
            instance = new InfiniteLine2DElementFactory();
        }
    }
}
