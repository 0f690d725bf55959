/*
 * Supplies the single-line text element through a shared singleton factory that creates
 * Text2DElement instances. It also provides one individual command UI and the font and
 * fittable-text general UIs. Text2DElement's parameterless constructor uses this Instance, so each
 * refers to the other.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    using CyteNo.TrendX.VisualModel.UI;
    using CyteNo.TrendX.VisualModel.UI2D;

    /// <summary>文字列2D要素のファクトリです。</summary>
    public class Text2DElementFactory : BaseText2DElementFactory
    {
        /// <summary>文字列2D要素のファクトリのインスタンスを取得します。</summary>
        public static Text2DElementFactory Instance { get; } = new Text2DElementFactory();

        /// <summary>要素のインスタンスを作成します。継承先でオーバーライドします。</summary>
        /// <returns>要素のインスタンスを返します。</returns>
        public override Element CreateElement()
        {
            return new Text2DElement();
        }

        /// <summary>要素を対象とした個別UIの配列を作成します。</summary>
        /// <returns>要素を対象とした個別UIの配列を返します。</returns>
        public override CommandUI[] CreateIndividualUIs()
        {
            // A new array and view are built per call; the view type differs from the one the
            // multiline factory returns.
            return new[] { new PropertyCommandView11Second() };
        }

        /// <summary>要素を対象とした汎用UIの配列を作成します。</summary>
        /// <returns>要素を対象とした汎用UIの配列を返します。</returns>
        public override GeneralElementUI[] GetGeneralUIs()
        {
            return new GeneralElementUI[] { Standard2DGeneralUIs.Font, Standard2DGeneralUIs.FittableText };
        }
    }
}
