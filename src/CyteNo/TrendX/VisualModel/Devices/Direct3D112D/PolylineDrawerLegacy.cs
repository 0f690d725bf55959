using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using D3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// ジオメトリ シェーダーのない機能レベル 9.x で、長方形、円、楕円、ベジエ曲線、折れ線、多角形を描画する描画クラスです。
	/// 曲線は 1 ピクセルの誤差の折れ線に分け、輪郭は線分の並び、塗りは三角形の扇で描きます。凸でない形や単色でないブラシは、
	/// 形をステンシルに描いて切り抜き、その中をブラシの素材で塗ります。
	/// </summary>
	internal class PolylineDrawerLegacy : GeometryDrawerBase2, IGeometryDrawer2, IGeometryDrawer3, CircleEdgeDrawer, EllipseEdgeDrawer, BezierDrawer, GeometryDrawerBase
	{
		/// <summary>一回の描画で書き込む頂点の最大数。</summary>
		private const uint MaximumVertexCount = 999;

		private const string EffectName = "LegacyGeometry.fxo";

		private Effect effect;
		private EffectPass strokePass;
		private EffectPass brushPass;
		private EffectPass fillPass;
		private InputLayout inputLayout;

		/// <summary>描画クラスの集合を指定して初期化します。</summary>
		public PolylineDrawerLegacy(GeometryDrawers drawers)
			: base(drawers)
		{
		}

		private void CreateInputLayout()
		{
			if (this.inputLayout != null)
				return;

			this.effect = ShaderUtility.CreateEffect(this.FragmentContext.D3d11Device, this.GetType(), EffectName, EffectFlags.None);
			this.strokePass = this.effect.Techniques[0].Passes[0];
			this.brushPass = this.effect.Techniques[0].Passes[1];
			this.fillPass = this.effect.Techniques[0].Passes[2];
			this.effect.ConstantBuffers[typeof(ElementDrawFragmentContextDirect3D112D.CommonParameter).Name].ConstantBuffer = this.ConstantBuffer;
			this.effect.Variables["PatternTexture"].AsShaderResource.Resource = this.RenderContext.DashStyleTexture;
			this.effect.Optimize();

			var elements = new[]
			{
				new InputElementDescription { SemanticName = "POSITION", Format = Format.R32G32B32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
				new InputElementDescription { SemanticName = "TEXCOORD", Format = Format.R32G32Float, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
				new InputElementDescription { SemanticName = "COLOR", Format = Format.B8G8R8A8UNorm, AlignedByteOffset = Direct3DConstants.AppendAlignedElement },
			};
			var description = this.strokePass.Description;
			this.inputLayout = this.FragmentContext.D3d11Device.CreateInputLayout(elements, description.IAInputSignature, description.IAInputSignatureSize);
		}

		/// <summary>エフェクトと入力レイアウトを解放します。</summary>
		public override void ReleaseResources()
		{
			if (this.inputLayout != null)
			{
				this.inputLayout.Dispose();
				this.inputLayout = null;
			}

			if (this.effect != null)
			{
				this.effect.Dispose();
				this.effect = null;
			}
		}

		#region 描画の手順

		/// <summary>
		/// 頂点の列を線分の組（線リスト）にして、ペンで描画します。背景色があれば先に実線で、前景色は点線の模様で重ねます。
		/// </summary>
		/// <param name="pen">ペン。</param>
		/// <param name="points">頂点の列。</param>
		/// <param name="closes">最後の頂点から最初の頂点へ閉じるかどうか。</param>
		protected void DrawStroke(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			if (points.Length < 2)
				return;

			var segments = new List<Line2D>(points.Length);
			for (int index = 1; index < points.Length; index++)
				segments.Add(new Line2D(points[index - 1], points[index] - points[index - 1]));
			if (closes)
				segments.Add(new Line2D(points[points.Length - 1], points[0] - points[points.Length - 1]));

			this.DrawSegments(pen, segments, true);
		}

		/// <summary>線分の組をペンで描画します。</summary>
		/// <param name="pen">ペン。</param>
		/// <param name="segments">線分。</param>
		/// <param name="continues">点線の模様を線分をまたいで続けるかどうか。</param>
		protected unsafe void DrawSegments(ElementPenDirect3D112D pen, IList<Line2D> segments, bool continues)
		{
			this.CreateInputLayout();
			DeviceContext context = this.FragmentContext.D3d11Context;
			this.SetBlendMode(pen);
			if (this.ChangeStage(RenderStage.LegacyStroke, true, null))
			{
				context.IA.InputLayout = this.inputLayout;
				context.IA.PrimitiveTopology = PrimitiveTopology.LineList;
				this.strokePass.Apply(0, context);
			}

			CachedEntry dash = pen.GetCachedStrokeStyle(this.FragmentContext);
			var dashOrigin = dash != null ? new D3DVector2(dash.OriginX, dash.OriginY) : D3DVector2.Zero;
			// The background goes under the dashes as a solid line; a pen without a visible
			// background colour draws only the foreground.
			if ((pen.BackgroundColor & 0xFF000000u) != 0u)
				this.WriteSegments(context, segments, continues, D3DVector2.Zero, pen.BackgroundColor);
			this.WriteSegments(context, segments, continues, dashOrigin, pen.ForegroundColor);
		}

		private unsafe void WriteSegments(DeviceContext context, IList<Line2D> segments, bool continues, D3DVector2 dash, uint color)
		{
			double distance = 0d;
			int next = 0;
			while (next < segments.Count)
			{
				uint count = (uint)System.Math.Min(segments.Count - next, (int)(MaximumVertexCount / 2));
				var vertex = (LegacyVertex*)this.MapVertices<LegacyVertex>(count * 2).ToPointer();
				for (int index = 0; index < count; index++, next++)
				{
					Line2D segment = segments[next];
					double length = segment.Vector.Length;
					if (!continues)
						distance = 0d;
					*vertex++ = new LegacyVertex(segment.Start, distance, dash, color);
					*vertex++ = new LegacyVertex(segment.End, distance + length, dash, color);
					distance += length;
				}

				uint start = this.UnmapVertices();
				context.Draw(count * 2, start);
			}
		}

		/// <summary>多角形を三角形の扇（三角形リスト）にして、色ごとに塗ります。色が 0 なら形だけを描きます。</summary>
		private unsafe void DrawFan(Vector2[] points, uint[] colors, RenderStage stage)
		{
			this.CreateInputLayout();
			DeviceContext context = this.FragmentContext.D3d11Context;
			if (this.ChangeStage(stage, true, null))
			{
				context.IA.InputLayout = this.inputLayout;
				context.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;
				(stage == RenderStage.LegacyBrush ? this.brushPass : this.fillPass).Apply(0, context);
			}

			foreach (uint color in colors)
			{
				int next = 1;
				while (next < points.Length - 1)
				{
					uint count = (uint)System.Math.Min(points.Length - 1 - next, (int)(MaximumVertexCount / 3));
					var vertex = (LegacyVertex*)this.MapVertices<LegacyVertex>(count * 3).ToPointer();
					for (int index = 0; index < count; index++, next++)
					{
						*vertex++ = new LegacyVertex(points[0], 0d, D3DVector2.Zero, color);
						*vertex++ = new LegacyVertex(points[next], 0d, D3DVector2.Zero, color);
						*vertex++ = new LegacyVertex(points[next + 1], 0d, D3DVector2.Zero, color);
					}

					uint start = this.UnmapVertices();
					context.Draw(count * 3, start);
				}
			}
		}

		/// <summary>多角形の形だけを描きます（切り抜きの形になります）。</summary>
		protected void DrawShape(Vector2[] points)
		{
			if (points.Length < 3)
				return;

			this.DrawFan(points, new[] { 0u }, RenderStage.LegacyFill);
		}

		/// <summary>多角形をブラシで塗ります。凸な多角形を単色で塗る場合はそのまま、そうでなければ形で切り抜いて塗ります。</summary>
		protected void DrawFill(ElementBrushDirect3D112D brush, Vector2[] points)
		{
			if (points.Length < 3)
				return;

			if (brush.CanDrawWithSolid && IsConvex(points))
			{
				this.SetBlendMode(true);
				this.DrawFan(points, brush.SolidColors.ToArray(), RenderStage.LegacyBrush);
				return;
			}

			this.BeginStencil(() => this.DrawShape(points), false);
			try
			{
				this.FillBounds(brush, GetBounds(points));
			}
			finally
			{
				this.EndStencil();
			}
		}

		/// <summary>多角形をブラシで塗り、ペンで縁取ります。</summary>
		protected void DrawFigure(ElementBrushAndPenDirect3D112D brushAndPen, Vector2[] points)
		{
			if (brushAndPen.Brush != null)
				this.DrawFill(brushAndPen.Brush, points);
			if (brushAndPen.Pen != null)
				this.DrawStroke(brushAndPen.Pen, points, true);
		}

		private static bool IsConvex(Vector2[] points)
		{
			int sign = 0;
			for (int index = 0; index < points.Length; index++)
			{
				Vector2 a = points[index];
				Vector2 b = points[(index + 1) % points.Length];
				Vector2 c = points[(index + 2) % points.Length];
				double cross = (b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X);
				// Straight corners turn neither way and are skipped; one turn against the others
				// makes the polygon concave.
				if (cross == 0d)
					continue;
				int current = cross > 0d ? 1 : -1;
				if (sign != 0 && sign != current)
					return false;
				sign = current;
			}

			return true;
		}

		private static Rect2D GetBounds(Vector2[] points)
		{
			return points.Aggregate(Rect2D.Empty, (bounds, point) => Rect2D.Unite(bounds, point));
		}

		private static Vector2[] GetRectPoints(Rect2D rect, double angle)
		{
			return angle != 0d ? new RotatedRect2D(rect, angle).Points : rect.Points;
		}

		/// <summary>曲線を分けた頂点のうち、始点と終点を除いた分割点を加えます。</summary>
		private static void AddInnerVertices(Vector2[] vertices, ICollection<Vector2> collection)
		{
			for (int index = 1; index < vertices.Length - 1; index++)
				collection.Add(vertices[index]);
		}

		#endregion

		#region IGeometryDrawer2

		void IGeometryDrawer2.Draw(ElementPenDirect3D112D pen, Vector2[] points, bool closes)
		{
			this.DrawStroke(pen, points, closes);
		}

		void IGeometryDrawer2.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Vector2[] points)
		{
			this.DrawFigure(brushAndPen, points);
		}

		void IGeometryDrawer2.Draw(Vector2[] points)
		{
			this.DrawShape(points);
		}

		#endregion

		#region IGeometryDrawer3

		void IGeometryDrawer3.Draw(ElementBrushDirect3D112D brush, Rect2D rect)
		{
			this.DrawFill(brush, rect.Points);
		}

		void IGeometryDrawer3.Draw(ElementPenDirect3D112D pen, Rect2D rect, double angle)
		{
			this.DrawStroke(pen, GetRectPoints(rect, angle), true);
		}

		void IGeometryDrawer3.Draw(ElementBrushDirect3D112D brush, Rect2D rect, double angle)
		{
			this.DrawFill(brush, GetRectPoints(rect, angle));
		}

		void IGeometryDrawer3.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Rect2D rect, double angle)
		{
			this.DrawFigure(brushAndPen, GetRectPoints(rect, angle));
		}

		#endregion

		#region CircleEdgeDrawer, EllipseEdgeDrawer, BezierDrawer

		void CircleEdgeDrawer.Draw(ElementPenDirect3D112D pen, Arc2D arc)
		{
			this.DrawStroke(pen, this.GetVertices(arc), false);
		}

		void CircleEdgeDrawer.Draw(Arc2D arc, ICollection<Vector2> vertices)
		{
			AddInnerVertices(this.GetVertices(arc), vertices);
		}

		void CircleEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Circle2D circle)
		{
			this.DrawFigure(brushAndPen, this.GetVertices(circle));
		}

		void EllipseEdgeDrawer.Draw(ElementPenDirect3D112D pen, EllipticalArc2D ellipticalArc)
		{
			this.DrawStroke(pen, this.GetVertices(ellipticalArc), false);
		}

		void EllipseEdgeDrawer.Draw(EllipticalArc2D ellipticalArc, ICollection<Vector2> vertices)
		{
			AddInnerVertices(this.GetVertices(ellipticalArc), vertices);
		}

		void EllipseEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Ellipse2D ellipse)
		{
			this.DrawFigure(brushAndPen, this.GetVertices(ellipse));
		}

		void BezierDrawer.Draw(ElementPenDirect3D112D pen, Bezier2D bezier)
		{
			this.DrawStroke(pen, this.GetVertices(bezier), false);
		}

		void BezierDrawer.Draw(Bezier2D bezier, ICollection<Vector2> vertices)
		{
			AddInnerVertices(this.GetVertices(bezier), vertices);
		}

		#endregion

		/// <summary>機能レベル 9.x の頂点です。共通の頂点バッファの 1 頂点の大きさ（32 バイト）に合わせます。</summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct LegacyVertex
		{
			public D3DVector2 Position;
			public float Distance;
			public D3DVector2 Dash;
			public uint Color;
			private float reserved0;
			private float reserved1;

			public LegacyVertex(Vector2 position, double distance, D3DVector2 dash, uint color)
			{
				this.Position = GeometryConverter.ToDirect3D(position);
				this.Distance = (float)distance;
				this.Dash = dash;
				this.Color = color;
				this.reserved0 = 0f;
				this.reserved1 = 0f;
			}
		}
	}
}
