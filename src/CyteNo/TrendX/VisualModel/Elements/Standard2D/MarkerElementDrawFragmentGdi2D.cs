using System.Drawing.Drawing2D;
using CyteNo.TrendX.Graphics.Gdi;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	/// <summary>
	/// 指定した種類のマーカーを、大きさと角度を付けて点に描く GDI の図形フラグメントです。
	/// </summary>
	public sealed class MarkerElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
		private readonly ElementPenFragmentGdi2D pen;
		private readonly MarkerType type;
		private readonly Vector2 point;
		private readonly double size;
		private readonly double angle;

		/// <summary>
		/// 指定した値でインスタンスを初期化します。
		/// </summary>
		/// <param name="pen">ペンの図形フラグメント。</param>
		/// <param name="type">マーカーの種類。</param>
		/// <param name="point">マーカーの位置。</param>
		/// <param name="size">マーカーの大きさ。</param>
		/// <param name="angle">マーカーの角度（ラジアン）。</param>
		public MarkerElementDrawFragmentGdi2D(ElementPenFragmentGdi2D pen, MarkerType type, Vector2 point, double size, double angle)
		{
			this.pen = pen;
			this.type = type;
			this.point = point;
			this.size = size;
			this.angle = angle;
		}

		private void Draw(ElementDrawFragmentContextGdi2D context, Vector2? translation)
		{
			var template = context.RenderContext.GetMarkerDeviceGeometry(this.type);
			if (template == null)
			{
				return;
			}
			var point = this.point;
			if (translation.HasValue)
			{
				point += translation.Value;
			}
			// 拡大、回転、移動の順に掛けます。
			var matrix = Matrix2D.Identity;
			if (this.size != 1.0)
			{
				matrix *= Matrix2D.Scaling(this.size);
			}
			if (this.angle != 0.0)
			{
				matrix *= Matrix2D.Rotation(this.angle);
			}
			matrix *= Matrix2D.Translation(point);
			// 描画コンテキストの持つパスは共有なので、複製を変換します。
			using (var path = (GraphicsPath)template.Clone())
			{
				using (var gdiMatrix = matrix.ToGdi())
				{
					path.Transform(gdiMatrix);
				}
				var bounds = path.GetBounds();
				using (var elementPen = context.CreatePen(this.pen, context.GetDrawRestriction(new Vector2(bounds.Width, bounds.Height))))
				{
					if (elementPen == null)
					{
						return;
					}
					context.BeginEraser(this.pen.IsEraser);
					try
					{
						elementPen.Draw(context, path);
					}
					finally
					{
						context.EndEraser();
					}
				}
			}
		}

		/// <summary>
		/// マーカーを描きます。
		/// </summary>
		/// <param name="context">図形フラグメントのコンテキスト。</param>
		public override void Draw(ElementDrawFragmentContextGdi2D context)
		{
			Vector2 translation;
			var drawingMatrix = context.GetSuitableTranslation(this.point, out translation);
			if (drawingMatrix == null)
			{
				this.Draw(context, null);
				return;
			}
			context.PushTransform(drawingMatrix.Value);
			try
			{
				this.Draw(context, translation);
			}
			finally
			{
				context.PopTransform();
			}
		}
	}
}
