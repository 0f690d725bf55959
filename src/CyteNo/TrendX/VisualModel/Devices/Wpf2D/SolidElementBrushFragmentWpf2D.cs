using System.Windows.Media;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF の単色の要素の描画で使用されるブラシの断片を表します。
	/// このクラスは継承できません。
	/// </summary>
	public sealed class SolidElementBrushFragmentWpf2D : ElementBrushFragmentWpf2D
	{
		readonly uint fillColor;

		/// <summary>状態色と塗りの色から新しい断片を初期化します。</summary>
		/// <param name="stateColor">0xAARRGGBB 形式の状態色。</param>
		/// <param name="color">塗りの色。</param>
		public SolidElementBrushFragmentWpf2D(uint stateColor, Color color)
			: base(stateColor)
		{
			this.fillColor = ColorType.ToArgb(color);
		}

		/// <summary>状態色と塗りの色から新しい断片を初期化します。</summary>
		/// <param name="stateColor">0xAARRGGBB 形式の状態色。</param>
		/// <param name="color">0xAARRGGBB 形式の塗りの色。</param>
		public SolidElementBrushFragmentWpf2D(uint stateColor, uint color)
			: base(stateColor)
		{
			this.fillColor = color;
		}

		/// <summary>塗りの色か状態色が見える場合にブラシを作成します。</summary>
		public override ElementBrushWpf2D CreateBrush(ElementDrawFragmentContextWpf2D context, Vector2 elementPosition, Vector2? translation)
		{
			if ((this.fillColor & 0xFF000000U) == 0U && (this.StateColor & 0xFF000000U) == 0U)
				return null;
			return new ElementBrushWpf2D(this, this.fillColor);
		}

		/// <summary>塗りの色で見本を塗るブラシを作成します。塗りの色が透明なら <see langword="null"/>。</summary>
		/// <param name="model">見本を描くモデル。</param>
		public override ElementPreviewBrush CreatePreviewBrush(Model model)
		{
			if ((this.fillColor & 0xFF000000U) == 0U)
				return null;
			var brush = new SolidColorBrush(ColorType.ArgbToColor(this.fillColor));
			brush.Freeze();
			return new ElementPreviewBrush(brush);
		}
	}
}
