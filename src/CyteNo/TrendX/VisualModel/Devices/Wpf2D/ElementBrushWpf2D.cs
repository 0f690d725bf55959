using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	/// <summary>
	/// WPF の要素の描画で使用されるブラシを表します。要素は塗りのブラシ（重ねる順）の上に、状態色を重ねて塗ります。
	/// </summary>
	public sealed class ElementBrushWpf2D : ElementBrush
	{
		/// <summary>ジオメトリをブラシで塗るメソッドを表します。</summary>
		/// <param name="brush">塗るブラシ。</param>
		public delegate void FillGeometry(Brush brush);

		readonly ElementBrushFragmentWpf2D source;
		readonly Brush[] brushes;
		readonly uint color;

		/// <summary>断片と塗りのブラシから新しいブラシを初期化します。</summary>
		/// <param name="source">元の断片。</param>
		/// <param name="brush">塗りのブラシ。塗らない場合は <see langword="null"/>。</param>
		public ElementBrushWpf2D(ElementBrushFragmentWpf2D source, Brush brush)
			: this(source, new[] { brush })
		{
		}

		/// <summary>断片と、重ねて塗るブラシから新しいブラシを初期化します。</summary>
		/// <param name="source">元の断片。</param>
		/// <param name="brushes">下から順に重ねて塗るブラシ。</param>
		public ElementBrushWpf2D(ElementBrushFragmentWpf2D source, IEnumerable<Brush> brushes)
		{
			this.source = source;
			this.brushes = brushes.Where(brush => brush != null).ToArray();
		}

		/// <summary>断片と塗りの色から新しいブラシを初期化します。</summary>
		/// <param name="source">元の断片。</param>
		/// <param name="color">0xAARRGGBB 形式の塗りの色。透明なら塗りません。</param>
		public ElementBrushWpf2D(ElementBrushFragmentWpf2D source, uint color)
		{
			this.source = source;
			this.color = color;
		}

		/// <summary>塗る順に、塗りのブラシと状態色のブラシを集めます。</summary>
		List<Brush> GetLayers(ElementDrawFragmentContextWpf2D context)
		{
			var layers = new List<Brush>();
			if (this.brushes != null)
				layers.AddRange(this.brushes);
			else if ((this.color & 0xFF000000U) != 0U)
				layers.Add(CreateSolidBrush(context, this.color));
			if ((this.source.StateColor & 0xFF000000U) != 0U)
				layers.Add(CreateSolidBrush(context, this.source.StateColor));
			return layers;
		}

		static Brush CreateSolidBrush(ElementDrawFragmentContextWpf2D context, uint color)
		{
			return context.RenderContext.CreateSolidColorBrush(Framework.ColorType.ArgbToColor(color)).Value;
		}

		/// <summary>塗りのブラシ、状態色のブラシの順にジオメトリを塗ります。</summary>
		/// <param name="context">描画状態。</param>
		/// <param name="fillGeometry">ジオメトリを塗るメソッド。</param>
		public void Draw(ElementDrawFragmentContextWpf2D context, FillGeometry fillGeometry)
		{
			foreach (var layer in this.GetLayers(context))
				fillGeometry(layer);
		}

		/// <summary>
		/// ジオメトリを塗るブラシを順に渡します。最後のブラシだけをペンと一緒に描き、線が塗りの上に来るようにします。
		/// 塗るブラシがなければ、ペンだけで描きます。
		/// </summary>
		/// <param name="context">描画状態。</param>
		/// <param name="pen">線を描くペン。ない場合は <see langword="null"/>。</param>
		/// <param name="fill">ブラシだけで塗るメソッド。</param>
		/// <param name="fillWithPen">ブラシで塗ってペンで描くメソッド。</param>
		public void GetBrushes(ElementDrawFragmentContextWpf2D context, Pen pen, FillGeometry fill, FillGeometry fillWithPen)
		{
			var layers = this.GetLayers(context);
			if (layers.Count == 0)
			{
				if (pen != null)
					fillWithPen(null);
				return;
			}
			for (var i = 0; i < layers.Count - 1; i++)
				fill(layers[i]);
			fillWithPen(layers[layers.Count - 1]);
		}
	}
}
