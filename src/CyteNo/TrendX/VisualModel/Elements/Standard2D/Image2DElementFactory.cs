/*
 * Exposes one shared factory through Instance that creates Image2DElement objects and declares
 * their behavior flags. Because the constructor is protected, outside code gets the factory only
 * through Instance or a derived class.
 */
using System.Windows.Input;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// <see cref="Image2DElement"/> を作成するファクトリです。
    /// </summary>
    public class Image2DElementFactory : ElementFactory
    {
        /// <summary>
        /// インスタンスです。
        /// </summary>
        private static Image2DElementFactory instance = new Image2DElementFactory();

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        protected Image2DElementFactory()
        {
            // The flags are combined bitwise: the element has an angle, supports input and has an
            // output color.
            Behavior = ElementBehavior.HasAngle | ElementBehavior.IsInputSupported | ElementBehavior.HasOutputColor;
        }

        /// <summary>
        /// インスタンスを取得します。
        /// </summary>
        public static Image2DElementFactory Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 要素を作成します。
        /// </summary>
        public override Element CreateElement()
        {
            return new Image2DElement();
        }

        /// <summary>
        /// 個別登録されるユーザーインターフェイスの配列を作成します。
        /// </summary>
        public override CommandUI[] CreateIndividualUIs()
        {
            // Each call returns a new array holding one new PropertyCommandEditor.
            return new CommandUI[]
            {
                new PropertyCommandEditor()
            };
        }
    }
}
