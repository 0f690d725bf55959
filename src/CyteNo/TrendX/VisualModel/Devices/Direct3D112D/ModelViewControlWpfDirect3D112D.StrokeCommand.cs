/*
 * Draws the outlines of circles and arcs with Direct3D 11 by splitting each shape into angular
 * segments, writing one record per segment (or per segment and color) into mapped vertex memory,
 * and issuing point-list draws in batches. A lazily created effect supplies three passes of its
 * first technique, and two lazily created input layouts describe the ArcVertex and CircleVertex
 * records; these are kept across calls until ReleaseResources disposes them. The three
 * CircleEdgeDrawer.Draw methods route to pen arcs, to plain arcs that also record their center,
 * and to circles drawn with a brush, a pen or both. Brushes that cannot draw as solid colors are
 * drawn through a stencil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using GeometryVector2 = CyteNo.TrendX.Math.Geometry.Vector2;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// 円と円弧の輪郭を Direct3D 11 で描画するクラスです。
	/// </summary>
	internal sealed class Direct3D11GeometryDrawer : GeometryDrawerBase2, CircleEdgeDrawer, GeometryDrawerBase
	{
		#region フィールド

		/// <summary>
		/// Both input layouts and the effect are created on first use and set back to null by
		/// ReleaseResources, so a later draw creates them again.
		/// </summary>
		private InputLayout m_Standard_InputLayout;
		private InputLayout m_Instancing_InputLayout;
		private Effect m_Effect;
		/// <summary>
		/// The three passes are indices 0, 1 and 2 of the effect's first technique; they are
		/// reassigned whenever the effect is recreated.
		/// </summary>
		private EffectPass m_StandardPass;
		private EffectPass m_InstancingPassWithSolidColor;
		private EffectPass m_InstancingPass;

		#endregion

		#region コンストラクタ

		/// <summary>
		/// Direct3D11GeometryDrawer クラスの新しいインスタンスを生成します。
		/// </summary>
		/// <param name="drawers">描画クラスの集合です。</param>
		public Direct3D11GeometryDrawer(GeometryDrawers drawers) : base(drawers)
		{
		}

		#endregion

		#region メソッド

		/// <summary>
		/// エフェクトを初期化します。
		/// </summary>
		private void m_InitializeEffect()
		{
			// Returning early keeps one effect per instance, so the input layout initializers can
			// call this every time.
			if (m_Effect != null)
				return;
			var context = RenderContext;
			var d3d11Device = FragmentContext.D3d11Device;
			var thisType = GetType();
			var header = ModelViewControlDirect3D112D.ConvertCharacters("", 4);
			m_Effect = ShaderUtility.CreateEffect(d3d11Device, thisType, header, EffectFlags.None);
			// The pass fields must be set before either input layout is built, because each layout
			// is validated against a pass's input signature.
			m_StandardPass = m_Effect.Techniques[0].Passes[0];
			m_InstancingPassWithSolidColor = m_Effect.Techniques[0].Passes[1];
			m_InstancingPass = m_Effect.Techniques[0].Passes[2];

			var cbuffer = m_Effect.ConstantBuffers[ModelViewControlDirect3D112D.ConvertCharacters("", 4)];
			var dashStyleTexture = m_Effect.Variables[ModelViewControlDirect3D112D.ConvertCharacters("", 4)].AsShaderResource;
			// The shared constant buffer and the context's dash style texture are bound to effect
			// variables before Optimize is called.
			cbuffer.ConstantBuffer = ConstantBuffer;
			dashStyleTexture.Resource = context.DashStyleTexture;
			m_Effect.Optimize();
		}

		/// <summary>
		/// 標準のインプットレイアウトを初期化します。
		/// </summary>
		private void m_InitializeStandardInputLayout()
		{
			if (m_Standard_InputLayout != null)
				return;
			// The effect must exist first, because the layout below reads the input signature of
			// m_StandardPass.
			m_InitializeEffect();

			var device = FragmentContext.D3d11Device;
			var elements = new[]
			{
				new InputElementDescription
				{
					// The five elements add up to 36 bytes in ArcVertex order: three floats for
					// Center and Radius together, two for Trim, one uint for Color, two floats for
					// Origin and four bytes for Index.
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 7),
					SemanticIndex = 0,
					Format = Format.R32G32B32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 7),
					SemanticIndex = 1,
					Format = Format.R32G32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 7),
					SemanticIndex = 2,
					Format = Format.R32UInt,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 7),
					Format = Format.R32G32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 7),
					Format = Format.B8G8R8A8UNorm,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				}
			};
			// The standard layout is checked against pass 0, the pass m_StrokeArc with a pen
			// applies.
			var signature = m_StandardPass.Description;
			m_Standard_InputLayout = device.CreateInputLayout(elements, signature.IAInputSignature,
				signature.IAInputSignatureSize);
		}

		/// <summary>
		/// インスタンッシング用のインプットレイアウトを初期化します。
		/// </summary>
		private void m_InitializeInstancingInputLayout()
		{
			if (m_Instancing_InputLayout != null)
				return;
			m_InitializeEffect();

			var device = FragmentContext.D3d11Device;
			var elements = new[]
			{
				new InputElementDescription
				{
					// The four elements add up to 28 bytes of CircleVertex: three floats for
					// Center and Radius, two for Trim, one uint for Color and four bytes for
					// Flags.
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 15),
					SemanticIndex = 0,
					Format = Format.R32G32B32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 15),
					SemanticIndex = 1,
					Format = Format.R32G32Float,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 15),
					SemanticIndex = 2,
					Format = Format.R32UInt,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				},
				new InputElementDescription
				{
					SemanticName = ModelViewControlDirect3D112D.ConvertCharacters("", 15),
					Format = Format.B8G8R8A8UNorm,
					AlignedByteOffset = Direct3DConstants.AppendAlignedElement
				}
			};
			// The instancing layout is checked against pass 1, but m_StrokeCircle(Circle2D) and
			// m_StrokeArc(Arc2D, points) also use it with pass 2.
			var signature = m_InstancingPassWithSolidColor.Description;
			m_Instancing_InputLayout = device.CreateInputLayout(elements, signature.IAInputSignature,
				signature.IAInputSignatureSize);
		}

		/// <summary>
		/// Each resource is disposed only if present and then nulled, so calling this twice does
		/// nothing the second time.
		/// </summary>
		public override void ReleaseResources()
		{
			if (m_Effect != null)
			{
				m_Effect.Dispose();
				m_Effect = null;
			}
			if (m_Standard_InputLayout != null)
			{
				m_Standard_InputLayout.Dispose();
				m_Standard_InputLayout = null;
			}
			if (m_Instancing_InputLayout != null)
			{
				m_Instancing_InputLayout.Dispose();
				m_Instancing_InputLayout = null;
			}
		}

		private unsafe void m_StrokeCircle(ElementBrushDirect3D112D brush, Circle2D circle)
		{
			m_InitializeInstancingInputLayout();
			var deviceContext = FragmentContext.D3d11Context;
			SetBlendMode(true);
			// The layout, topology and pass are bound only when ChangeStage returns true;
			// otherwise the state already on the device context is kept.
			if (ChangeStage(RenderStage.SolidColorCircleStroke, true, null))
			{
				deviceContext.IA.InputLayout = m_Instancing_InputLayout;
				deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
				m_InstancingPassWithSolidColor.Apply(0, deviceContext);
			}
			var colors = brush.SolidColors.ToArray();
			int vertexCount;
			int vertexInfo;
			// The circle is split into vertexCount equal segments, and each segment gets one
			// record per solid color.
			CalculateVertexInfo(circle, true, out vertexCount, out vertexInfo);
			var colorCount = (uint) colors.Length;
			var vertexCountPerArc = (uint) vertexCount;
			// Each batch holds at most 1000 records in total. For example, 2500 segments with 3
			// colors gives 1000 / 3 = 333 segments per batch, so eight batches are drawn, the last
			// with 169 segments and 507 records.
			var actualVertexCountPerInstancing = System.Math.Min(vertexCountPerArc, 1000U / colorCount);
			var center = GeometryConverter.ToDirect3D(circle.Center);
			var radius = (float) circle.Radius;
			// The trim starts at angle 0 and spans 2π / vertexCount. With 4 segments the origins
			// go 0, π/2, π, 3π/2, each spanning π/2.
			var trim = new AngleRange(0d, AngleType.Pi * 2d / vertexCount);
			for (var st = 0U; st < vertexCountPerArc; st += actualVertexCountPerInstancing)
			{
				var n = System.Math.Min(vertexCountPerArc - st, actualVertexCountPerInstancing);
				var dataLength = colorCount * n;
				// Exactly dataLength records must be written between MapVertices and
				// UnmapVertices, and UnmapVertices returns the start vertex that Draw needs.
				var pVerticesRaw = MapVertices<CircleVertex>(dataLength);
				var pVertices = (CircleVertex*) pVerticesRaw.ToPointer();
				for (var st2 = 0; st2 < n; st2++)
				{
					// Every color in one segment shares the same trim, so each segment writes
					// colorCount records before the origin moves on.
					var trim2 = new Vector2((float) trim.Origin, (float) trim.Size);
					foreach (var color in colors)
					{
						(*pVertices).Center = center;
						(*pVertices).Radius = radius;
						(*pVertices).Trim = trim2;
						(*pVertices).Color = (uint) vertexInfo;
						(*pVertices).Flags = color;
						pVertices++;
					}
					trim.Origin = trim.Origin + trim.Size;
				}
				// One draw per batch covers all records written since the map.
				var startVertex = UnmapVertices();
				deviceContext.Draw(dataLength, startVertex);
			}
		}

		private unsafe void m_StrokeCircle(Circle2D circle)
		{
			m_InitializeInstancingInputLayout();
			var deviceContext = FragmentContext.D3d11Context;
			if (ChangeStage(RenderStage.CircleStroke, true, null))
			{
				deviceContext.IA.InputLayout = m_Instancing_InputLayout;
				deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
				m_InstancingPass.Apply(0, deviceContext);
			}
			int vertexCount;
			int vertexInfo;
			CalculateVertexInfo(circle, true, out vertexCount, out vertexInfo);
			var vertexCountPerArc = (uint) vertexCount;
			// With no colors to multiply by, batches hold up to 1000 segments. For example, 2500
			// segments are drawn as 1000, 1000 and 500.
			var vertexCountPerInstancing = System.Math.Min(vertexCountPerArc, 1000U);
			var center = GeometryConverter.ToDirect3D(circle.Center);
			var radius = (float) circle.Radius;
			var trim = new AngleRange(0d, AngleType.Pi * 2d / vertexCount);
			for (var st = 0U; st < vertexCountPerArc; st += vertexCountPerInstancing)
			{
				var n = System.Math.Min(vertexCountPerArc - st, vertexCountPerInstancing);
				var pVerticesRaw = MapVertices<CircleVertex>(n);
				var pVertices = (CircleVertex*) pVerticesRaw.ToPointer();
				for (var st2 = 0; st2 < n; st2++)
				{
					(*pVertices).Center = center;
					(*pVertices).Radius = radius;
					(*pVertices).Trim.X = (float) trim.Origin;
					(*pVertices).Trim.Y = (float) trim.Size;
					(*pVertices).Color = (uint) vertexInfo;
					(*pVertices).Flags = 0;
					pVertices++;
					// The origin moves one segment after each record, so the records tile the full
					// turn.
					trim.Origin = trim.Origin + trim.Size;
				}
				var startVertex = UnmapVertices();
				deviceContext.Draw(n, startVertex);
			}
		}

		private unsafe void m_StrokeArc(ElementPenDirect3D112D pen, Arc2D arc)
		{
			m_InitializeStandardInputLayout();
			var deviceContext = FragmentContext.D3d11Context;
			// Blending comes from the pen here, where the brush overload passes a fixed true.
			SetBlendMode(pen);
			if (ChangeStage(RenderStage.ArcStroke, true, null))
			{
				deviceContext.IA.InputLayout = m_Standard_InputLayout;
				deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
				m_StandardPass.Apply(0, deviceContext);
			}
			var zeroOrigin = Vector2.Zero;
			// The dash pattern origin comes from the pen's cached stroke style, and zero is used
			// when there is none.
			var strokeStyle = pen.GetCachedStrokeStyle(FragmentContext);
			Vector2 strokeOrigin;
			if (strokeStyle != null)
				strokeOrigin = new Vector2(strokeStyle.OriginX, strokeStyle.OriginY);
			else
				strokeOrigin = zeroOrigin;
			var backgroundColor = pen.BackgroundColor;
			var foregroundColor = pen.ForegroundColor;
			int vertexCount;
			int vertexInfo;
			CalculateVertexInfo(arc, out vertexCount, out vertexInfo);
			// A background record is written only when the top byte of BackgroundColor is nonzero.
			var hasBackground = (pen.BackgroundColor & 0xFF000000u) != 0u;
			var vertexCountPerArc = hasBackground ? 2U : 1U;
			var segmentCount = (uint) vertexCount;
			// With a background each segment takes two records, so batches hold up to 500
			// segments. For example, 1200 segments are drawn as 500, 500 and 200 segments, which
			// is 1000, 1000 and 400 records.
			var segmentCountPerInstancing = System.Math.Min(segmentCount, 1000U / vertexCountPerArc);
			var center = GeometryConverter.ToDirect3D(arc.Center);
			var radius = (float) arc.Radius;
			// The arc's trim size becomes the angle of one segment. For example, a span of π over
			// 4 segments gives π/4 per segment.
			arc.Trim.Size = arc.Trim.Size / vertexCount;
			for (var st = 0U; st < segmentCount; st += segmentCountPerInstancing)
			{
				var n = System.Math.Min(segmentCount - st, segmentCountPerInstancing);
				var dataLength = vertexCountPerArc * n;
				var pVerticesRaw = MapVertices<ArcVertex>(dataLength);
				var pVertices = (ArcVertex*) pVerticesRaw.ToPointer();
				for (var st2 = 0; st2 < n; st2++)
				{
					var trim2 = new Vector2((float) arc.Trim.Origin, (float) arc.Trim.Size);
					// The background record comes before the foreground record of the same segment
					// and uses a zero origin, while the foreground record uses the stroke origin.
					if (hasBackground)
					{
						(*pVertices).Center = center;
						(*pVertices).Radius = radius;
						(*pVertices).Trim = trim2;
						(*pVertices).Color = (uint) vertexInfo;
						(*pVertices).Origin = zeroOrigin;
						(*pVertices).Index = backgroundColor;
						pVertices++;
					}
					(*pVertices).Center = center;
					(*pVertices).Radius = radius;
					(*pVertices).Trim = trim2;
					(*pVertices).Color = (uint) vertexInfo;
					(*pVertices).Origin = strokeOrigin;
					(*pVertices).Index = foregroundColor;
					pVertices++;
					arc.Trim.Origin = arc.Trim.Origin + arc.Trim.Size;
				}
				var startVertex = UnmapVertices();
				deviceContext.Draw(dataLength, startVertex);
			}
		}

		/// <summary>
		/// This overload draws with the instancing layout and pass 2, like the brushless circle,
		/// and needs no pen.
		/// </summary>
		private unsafe void m_StrokeArc(Arc2D arc, ICollection<GeometryVector2> points)
		{
			m_InitializeInstancingInputLayout();
			var deviceContext = FragmentContext.D3d11Context;
			if (ChangeStage(RenderStage.CircleStroke, true, null))
			{
				deviceContext.IA.InputLayout = m_Instancing_InputLayout;
				deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
				m_InstancingPass.Apply(0, deviceContext);
			}
			int vertexCount;
			int vertexInfo;
			CalculateVertexInfo(arc, out vertexCount, out vertexInfo);
			var n = (uint) vertexCount;
			var vertexCountPerInstancing = System.Math.Min(n, 1000U);
			var center = GeometryConverter.ToDirect3D(arc.Center);
			var radius = (float) arc.Radius;
			// The trim is split the same way as in the pen overload, one segment per record.
			arc.Trim.Size = arc.Trim.Size / vertexCount;
			for (var st = 0U; st < n; st += vertexCountPerInstancing)
			{
				var m = System.Math.Min(n - st, vertexCountPerInstancing);
				var pVerticesRaw = MapVertices<CircleVertex>(m);
				var pVertices = (CircleVertex*) pVerticesRaw.ToPointer();
				for (var cst = 0; cst < m; cst++)
				{
					(*pVertices).Center = center;
					(*pVertices).Radius = radius;
					(*pVertices).Trim.X = (float) arc.Trim.Origin;
					(*pVertices).Trim.Y = (float) arc.Trim.Size;
					(*pVertices).Color = (uint) vertexInfo;
					(*pVertices).Flags = 0;
					pVertices++;
					arc.Trim.Origin = arc.Trim.Origin + arc.Trim.Size;
				}
				var startVertex = UnmapVertices();
				deviceContext.Draw(m, startVertex);
			}

			// The center is added to points only after every batch has been drawn.
			points.Add(arc.Center);
		}

		private void m_Stroke(ElementPenDirect3D112D pen, Circle2D circle)
		{
			// A pen circle is drawn as an arc with angle arguments 0 and 2π, so it goes through
			// the same dash and background handling as arcs.
			var arc = new Arc2D(circle.Center, circle.Radius, 0d, AngleType.Pi * 2d);
			m_StrokeArc(pen, arc);
		}

		private void m_Stroke(ElementBrushDirect3D112D brush, Circle2D circle)
		{
			// Solid brushes are drawn directly as colored circle records.
			if (brush.CanDrawWithSolid)
			{
				m_StrokeCircle(brush, circle);
				return;
			}
			// Other brushes use the brushless circle outline as the stencil shape, and the brush
			// then fills the circle's rough bounds through it.
			var action = new Action(() => m_StrokeCircle(circle));
			BeginStencil(action, false);
			try
			{
				var bounds = circle.RoughBounds;
				FillBounds(brush, bounds);
			}
			finally
			{
				// EndStencil runs in finally so the stencil is closed even when FillBounds throws.
				EndStencil();
			}
		}

		void CircleEdgeDrawer.Draw(ElementPenDirect3D112D pen, Arc2D arc)
		{
			m_StrokeArc(pen, arc);
		}

		void CircleEdgeDrawer.Draw(Arc2D arc, ICollection<GeometryVector2> points)
		{
			m_StrokeArc(arc, points);
		}

		/// <summary>
		/// Either part may be null; the brush is drawn before the pen when both are set.
		/// </summary>
		void CircleEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Circle2D circle)
		{
			if (brushAndPen.Brush != null)
				m_Stroke(brushAndPen.Brush, circle);
			if (brushAndPen.Pen != null)
				m_Stroke(brushAndPen.Pen, circle);
		}

		#endregion

		#region 頂点

		/// <summary>
		/// CircleVertex is 36 bytes; the two reserved floats follow the 28 bytes the instancing
		/// layout reads, making it the same size as ArcVertex.
		/// </summary>
		private struct CircleVertex
		{
			public Vector2 Center;
			public float Radius;
			public Vector2 Trim;
			public uint Color;
			public uint Flags;
			private float m_Reserved0;
			private float m_Reserved1;
		}

		/// <summary>
		/// ArcVertex fields map one-to-one, in order, onto the five elements of the standard input
		/// layout.
		/// </summary>
		private struct ArcVertex
		{
			public Vector2 Center;
			public float Radius;
			public Vector2 Trim;
			public uint Color;
			public Vector2 Origin;
			public uint Index;
		}

		#endregion
	}
}
