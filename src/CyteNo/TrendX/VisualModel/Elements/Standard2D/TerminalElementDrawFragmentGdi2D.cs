using System.Drawing.Drawing2D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 端点要素の図形フラグメントのための GDI の抽象クラスです。
	/// </summary>
	public abstract class TerminalElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		/// <summary>
		/// 指定した端点を描くかどうかを返します。端点がビューポートのクリップ矩形にかかるときに描きます。
		/// </summary>
		/// <param name="context">図形フラグメントのコンテキスト。</param>
		/// <param name="pen">ペンの図形フラグメント。</param>
		/// <param name="type">描かれる端点。</param>
		/// <param name="point">描かれる点。</param>
		/// <param name="size">点のサイズ。</param>
		/// <returns>指定した端点を描く場合は true。それ以外の場合は false。</returns>
		protected static bool DrawsTerminal(ElementDrawFragmentContextGdi2D context, ElementPenFragmentGdi2D pen, TerminalType type, Vector2 point, double size)
		{
			if (type == TerminalType.None)
			{
				return false;
			}
			var clipRect = context.GetViewportClipRect(pen);
			if (clipRect == null)
			{
				return true;
			}
			var terminalRect = new Rect2D(point, Vector2.Zero);
			terminalRect.Inflate(size);
			return clipRect.Value.IntersectsWith(terminalRect);
		}

		/// <summary>
		/// 大きさ 1 の端点のパスを、指定した大きさと角度で指定した点に置きます。パスがない場合は何もしません。
		/// </summary>
		/// <param name="path">端点のパス。その場で変換されます。</param>
		/// <param name="point">端点の位置。</param>
		/// <param name="size">端点の大きさ。</param>
		/// <param name="angle">端点の角度（ラジアン）。</param>
		protected static void TransformTerminal(GraphicsPath path, Vector2 point, double size, double angle)
		{
			if (path == null)
			{
				return;
			}
			// 拡大、回転、移動の順に点に掛かります（GDI の行列は前から掛けて積みます）。
			using (var matrix = new Matrix())
			{
				matrix.Translate((float)point.X, (float)point.Y);
				if (angle != 0.0)
				{
					matrix.Rotate((float)AngleType.ToDegree(angle));
				}
				matrix.Scale((float)size, (float)size);
				path.Transform(matrix);
			}
		}
	}
}
