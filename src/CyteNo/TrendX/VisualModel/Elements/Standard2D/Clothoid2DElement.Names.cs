namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    public partial class Clothoid2DElement
    {
        // 保存する属性の名前です。
        private const string PenThicknessAttributeName = "PenThickness";
        private const string PenDashStyleAttributeName = "PenDashStyle";
        private const string PenColorAttributeName = "PenColor";
        private const string ClothoidAttributeName = "Clothoid";

        // デバッグ用の文書の見出しと、情報の見出しです。
        private const string PenDebugFormat = "Pen";
        private const string ClothoidDebugFormat = "Clothoid";
        private const string InformationTitle = "種類";
        private const string InformationDescription = "クロソイド";
    }
}
