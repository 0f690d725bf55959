/*
 * Wraps a Direct2D render target for drawing one fragment, and keeps a stack of 2D transforms that
 * it mirrors onto the target. BeginDraw binds a RenderTargetContext, resets the transform to the
 * section-to-device matrix, applies quality settings and optionally pushes a print clip. EndDraw
 * pops that clip and unbinds the context. Between the two, callers push and pop transforms and
 * build brushes and pens. Size, thickness and coordinate checks decide whether a shape is skipped,
 * drawn with a solid pen, or moved by a translation.
 */
using System;
using System.Collections.Generic;

using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;

using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;



namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	public abstract class ElementDrawFragmentContextDirect2D1 : ElementDrawFragmentContext2D
	{
		/// <summary>
		/// The pen and size checks below use literal values equal to these limits.
		/// </summary>
		private const double MaximumOperationalSize = 1e7;
		private const double MaximumThickness = 10000d;
		private const double MaximumSafeThickness = 1000d;
		private const double MaximumCoordinate = 1e6;
		private const double MaximumDashSize = 100000d;

		/// <summary>
		/// Created on the first PushTransform, so it stays null for fragments that never push a
		/// transform.
		/// </summary>
		private Stack<TransformState> transformStack;
		/// <summary>
		/// This is the transform currently set on the render target; each push and pop replaces it
		/// and writes it to the target at once.
		/// </summary>
		private TransformState currentTransform;
		private readonly RenderQualityDirect2D1 quality;

		private DeviceRenderTargetContext renderTargetContext;
		private RectF? printRect;

		/// <summary>
		/// Set only between BeginDraw and EndDraw, and null after EndDraw, so the properties that
		/// forward through it work only during a draw.
		/// </summary>
		public DeviceRenderTargetContext RenderTargetContext { get { return renderTargetContext; } private set { renderTargetContext = value; } }

		public DeviceRenderContext RenderContext
		{
			get
			{
				return RenderTargetContext.RenderContext;
			}
		}

		public RenderTarget D2dRenderTarget
		{
			get
			{
				return RenderTargetContext.D2dRenderTarget;
			}
		}

		public Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory ImagingFactory
		{
			get
			{
				return RenderContext.ImagingFactory;
			}
		}

		public Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DFactory D2dFactory
		{
			get
			{
				return RenderContext.D2dFactory;
			}
		}

		public Microsoft.WindowsAPICodePack.DirectX.DirectWrite.DWriteFactory DWriteFactory
		{
			get
			{
				return RenderContext.DWriteFactory;
			}
		}

		/// <summary>
		/// The transform is reset and applied to the holder's target before the context's BeginDraw
		/// runs, and the clip is pushed last. PrintRect must not change before EndDraw, or the pop
		/// there will not match this push.
		/// </summary>
		internal void BeginDraw(RenderTargetHolder renderTargetHolder, bool useAntialias)
		{
			RenderTargetContext = renderTargetHolder.Context;
			ResetTransforms(renderTargetHolder);

			RenderTargetContext.BeginDraw(renderTargetHolder, useAntialias);

			RenderTarget renderTarget = this.D2dRenderTarget;
			renderTarget.AntiAliasMode = this.Quality.AntiAliasMode;
			renderTarget.TextAntiAliasMode = this.Quality.TextAntiAliasMode;

			if (PrintRect.HasValue)
			{
				renderTarget.PushAxisAlignedClip(PrintRect.Value, AntiAliasMode.Aliased);
			}
		}

		/// <summary>
		/// The clip pop comes before the context's EndDraw so it mirrors BeginDraw in reverse
		/// order.
		/// </summary>
		internal void EndDraw()
		{
			if (PrintRect.HasValue)
			{
				RenderTarget renderTarget = D2dRenderTarget;
				renderTarget.PopAxisAlignedClip();
			}

			RenderTargetContext.EndDraw();
			RenderTargetContext = null;
		}

		private void ApplyTransform(RenderTargetHolder renderTargetHolder)
		{
			RenderTarget renderTarget = renderTargetHolder.D2dRenderTarget;
			renderTarget.Transform = currentTransform.GetDirect2DMatrix();
		}

		/// <summary>
		/// Drops any pushed transforms, so transforms left unpopped by an earlier draw do not carry
		/// over.
		/// </summary>
		internal void ResetTransforms(RenderTargetHolder renderTargetHolder)
		{
			if (transformStack != null)
			{
				transformStack.Clear();
			}
			Matrix2D sectionToDeviceMatrix = base.SectionToDeviceMatrix;
			currentTransform = new TransformState(sectionToDeviceMatrix);
			ApplyTransform(renderTargetHolder);
		}

		/// <summary>
		/// Saves the current state, then multiplies the new matrix on the left of the current one.
		/// Nested pushes therefore compose, and PopTransform can restore the saved state without
		/// any inverse.
		/// </summary>
		public void PushTransform(Matrix2D matrix)
		{
			if (transformStack == null)
			{
				transformStack = new Stack<TransformState>();
			}
			transformStack.Push(currentTransform);
			currentTransform = new TransformState(matrix * currentTransform.Matrix);
			RenderTargetHolder renderTarget = RenderTargetContext.RenderTarget;
			ApplyTransform(renderTarget);
		}

		public void PushTransform(Vector2 translation)
		{
			PushTransform(Matrix2D.Translation(translation));
		}

		/// <summary>
		/// Every call needs an earlier PushTransform in the same draw, or Stack.Pop has nothing to
		/// return. Restoring the saved TransformState reuses its cached Direct2D matrix.
		/// </summary>
		public void PopTransform()
		{
			currentTransform = transformStack.Pop();
			RenderTargetHolder renderTarget = RenderTargetContext.RenderTarget;
			ApplyTransform(renderTarget);
		}

		#region 印刷関連

		private RectF? PrintRect
		{
			get
			{
				return printRect;
			}

			set
			{
				printRect = value;
			}
		}
		#endregion

		/// <summary>
		/// Clears PrintRect, so the next BeginDraw pushes no clip.
		/// </summary>
		internal void SetDumbRenderViewport(double width, int sectionCountX, int sectionCountY, double sectionWidth, double sectionHeight, bool hasLabelInImage)
		{
			SetViewportForDumbRender(width, sectionCountX, sectionCountY, sectionWidth, sectionHeight, hasLabelInImage);
			this.PrintRect = null;
		}

        /// <summary>
        /// Moves the rectangle origin by the translation and puts the opposite shift on the source
        /// side of sourceToDeviceMatrix. The shift is undone on compressMatrix, so only the
        /// coordinates the caller works in move by the value. A null translation leaves all three
        /// unchanged.
        /// </summary>
        private static void ApplyTranslation(ref RotatedRect2D rotatedRect, ref Matrix2D sourceToDeviceMatrix, ref Matrix2D compressMatrix, Vector2? translation)
        {
            if (!translation.HasValue)
            {
                return;
            }
            Vector2 value = translation.Value;
            rotatedRect.Origin = rotatedRect.Origin + value;
            sourceToDeviceMatrix = Matrix2D.Translation(-value) * sourceToDeviceMatrix;
            compressMatrix = compressMatrix * Matrix2D.Translation(value);
        }

		/// <summary>
		/// PrintRect is cleared first, so a viewport without PrintRectSource never keeps the clip
		/// from an earlier call.
		/// </summary>
		internal void SetViewportWithPrintRect(double scale, CyteNo.TrendX.Math.Geometry.Vector2 offset, RotatedRect2D rotatedRect, Matrix2D sourceToDeviceMatrix, Matrix2D compressMatrix, CyteNo.TrendX.Math.Geometry.Vector2? translation, double marginLeft, double marginTop, double marginRight, double marginBottom, bool isPrinting, Rect2D? clipRect)
		{
            ApplyTranslation(ref rotatedRect, ref sourceToDeviceMatrix, ref compressMatrix, translation);
            base.SetViewport(scale, offset, rotatedRect, sourceToDeviceMatrix, compressMatrix, marginLeft, marginTop, marginRight, marginBottom, isPrinting, clipRect);
			this.PrintRect = null;
			// PrintRectSource is read after base.SetViewport has run.
			if (PrintRectSource.HasValue)
			{
				this.PrintRect = new RectF?(GeometryConverter.ToDirect2D(PrintRectSource.Value));
			}
		}

		internal void SetViewport(RotatedRect2D rotatedRect, Matrix2D sourceToDeviceMatrix, Matrix2D compressMatrix, Vector2? translation)
		{
			ApplyTranslation(ref rotatedRect, ref sourceToDeviceMatrix, ref compressMatrix, translation);
			SetViewport(rotatedRect, sourceToDeviceMatrix, compressMatrix);
        }

		/// <summary>
		/// CanDrawSubPixel is set only for per-primitive antialiasing; in any other mode it keeps
		/// the base value.
		/// </summary>
		internal ElementDrawFragmentContextDirect2D1(bool isMirrored, RenderQualityDirect2D1 quality) : base(isMirrored)
		{
			this.quality = quality;
			if (this.Quality.AntiAliasMode == AntiAliasMode.PerPrimitive)
			{
				base.CanDrawSubPixel = true;
			}
		}
        public RenderQualityDirect2D1 Quality
        {
            get
            {
                return this.quality;
            }
        }

		public ElementBrushDirect2D1 CreateSolidBrush(uint color)
		{
			// Returns no brush when none of the top eight bits of color are set.
			if ((color & 4278190080u) == 0u)
			{
				return null;
			}
			SolidElementBrushFragmentDirect2D1 solidElementBrushFragmentDirectXBlue = new SolidElementBrushFragmentDirect2D1(0u, color);
			return solidElementBrushFragmentDirectXBlue.CreateBrush(this, Vector2.Zero, null);
		}

		/// <summary>
		/// Solid brushes ignore elementPosition and translation and are always built at the zero
		/// position.
		/// </summary>
		public ElementBrushDirect2D1 CreateBrush(ElementBrushFragmentDirect2D1 brushFragment, Vector2 elementPosition, Vector2? translation)
		{
			if (brushFragment == null)
			{
				return null;
			}
			if (brushFragment is SolidElementBrushFragmentDirect2D1)
			{
				return brushFragment.CreateBrush(this, Vector2.Zero, null);
			}
			return brushFragment.CreateBrush(this, elementPosition, translation);
		}

		/// <summary>
		/// Returns null only when both brush and pen come out null, so a result with just one of
		/// them is still returned.
		/// </summary>
		public ElementBrushAndPenDirect2D1 CreateBrushAndPen(ElementBrushFragmentDirect2D1 brushFragment, ElementPenFragmentDirect2D1 penFragment, Vector2 elementPosition, DrawRestrictionDirect2D1 drawRestriction, Vector2? translation)
		{
			ElementBrushDirect2D1 elementBrushDirect2D = this.CreateBrush(brushFragment, elementPosition, translation);
			ElementPenDirect2D1 elementPenDirect2D = this.CreatePen(penFragment, drawRestriction);
			if (elementBrushDirect2D == null && elementPenDirect2D == null)
			{
				return null;
			}
			return new ElementBrushAndPenDirect2D1(elementBrushDirect2D, elementPenDirect2D);
		}

		public ElementBrushAndPenDirect2D1 CreateBrushAndPen(ElementBrushFragmentDirect2D1 brushFragment, ElementPenFragmentDirect2D1 penFragment, Vector2 elementPosition, Vector2? translation)
		{
			return this.CreateBrushAndPen(brushFragment, penFragment, elementPosition, DrawRestrictionDirect2D1.None, translation);
		}

		/// <summary>
		/// Uses the longer side of the size's rough device bounds; for example, size (100, 50) at
		/// scale 200000 gives 20000000, which reaches 1e7 and returns NoDraw.
		/// </summary>
		public DrawRestrictionDirect2D1 GetDrawRestriction(Vector2 size)
		{
			Rect2D rect = new Rect2D(Vector2.Zero, size);
			Rect2D transformedRoughBounds = rect.GetTransformedRoughBounds(base.SectionToDeviceMatrix);
			double num = System.Math.Max(transformedRoughBounds.Size.X, transformedRoughBounds.Size.Y);
			if (num >= 1e7)
			{
				return DrawRestrictionDirect2D1.NoDraw;
			}
			return DrawRestrictionDirect2D1.None;
		}

		/// <summary>
		/// Measures a thickness-by-thickness square in device space. For example, thickness 2 at
		/// scale 600 gives 1200, which is between 1000 and 10000 and returns SolidPen. At scale
		/// 6000 the square is 12000 and returns NoDraw.
		/// </summary>
		public DrawRestrictionDirect2D1 GetDrawRestriction(ElementPenFragmentDirect2D1 pen)
		{
			if (pen == null)
			{
				return DrawRestrictionDirect2D1.None;
			}
			double thickness = pen.Thickness;
			Rect2D rect = new Rect2D(0.0, 0.0, thickness, thickness);
			Rect2D transformedRoughBounds = rect.GetTransformedRoughBounds(base.SectionToDeviceMatrix);
			double num = System.Math.Max(transformedRoughBounds.Size.X, transformedRoughBounds.Size.Y);
			if (num >= 10000.0)
			{
				return DrawRestrictionDirect2D1.NoDraw;
			}
			if (num >= MaximumSafeThickness)
			{
				return DrawRestrictionDirect2D1.SolidPen;
			}
			return DrawRestrictionDirect2D1.None;
		}

		/// <summary>
		/// Returns the negated point when either coordinate falls outside plus or minus 1e6, and
		/// null otherwise. For example, (2000000, 5) gives (-2000000, -5). The tests are written
		/// with negation, so a NaN coordinate also returns a translation.
		/// </summary>
		public Vector2? GetSuitableTranslation(Vector2 point)
		{
			if (!(point.X >= -1e6))
			{
				return new Vector2?(-point);
			}
			if (!(point.X <= 1e6))
			{
				return new Vector2?(-point);
			}
			if (!(point.Y >= -1e6))
			{
				return new Vector2?(-point);
			}
			if (!(point.Y <= 1e6))
			{
				return new Vector2?(-point);
			}
			return null;
		}

        /// <summary>
        /// These overloads pass 100000 as the limit to the base checks.
        /// </summary>
        public bool IsSafeSize(Vector2 size)
        {
            return IsSafeSize(size, 100000d);
        }

		public bool IsSafeSize(double size)
		{
			return IsSafeSize(size, 100000d);
		}

		public Line2D? GetSafeLine(Line2D line, ElementPenFragmentDirect2D1 pen)
		{
			return GetSafeLine(line, pen, 100000d);
		}

		public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polyline2D polyline, ElementPenFragmentDirect2D1 pen)
		{
			return GetSafePolyline(polyline, pen, 100000d);
		}

		public ElementDrawFragmentContext2D.SafePolyline GetSafePolyline(Polygon2D polygon, ElementPenFragmentDirect2D1 pen)
		{
			return GetSafePolyline(polygon, pen, 100000d);
		}

		/// <summary>
		/// Returns true only when the base reports CapsPenDashStyle, the pen is non-null, and its
		/// DashStyle array is non-empty.
		/// </summary>
		public bool CapsDashStyle(ElementPenFragmentDirect2D1 pen)
		{
			if (!base.CapsPenDashStyle || pen == null)
			{
				return false;
			}
			return pen.DashStyle != null && pen.DashStyle.Length != 0;
		}

		public bool CapsDashStyle(ElementPenDirect2D1 pen)
		{
			if (!base.CapsPenDashStyle || pen == null)
			{
				return false;
			}
			return pen.HasDashStyle;
		}

		/// <summary>
		/// A NoDraw restriction yields no pen; SolidPen clears the dash style first.
		/// </summary>
		public ElementPenDirect2D1 CreatePen(ElementPenFragmentDirect2D1 penFragment, DrawRestrictionDirect2D1 drawRestriction)
		{
			if (penFragment == null)
			{
				return null;
			}
			if ((drawRestriction & DrawRestrictionDirect2D1.NoDraw) != 0)
			{
				return null;
			}
			// ClearDashStyle is called on the caller's fragment itself, not on a copy.
			if ((drawRestriction & DrawRestrictionDirect2D1.SolidPen) != 0)
			{
				penFragment.ClearDashStyle();
			}
			// Thickness is adjusted against this context before the pen is built, so the pen uses
			// the adjusted value.
			penFragment.AdjustThickness(this);
			return penFragment.CreatePen();
		}

		public ElementPenDirect2D1 CreatePen(ElementPenFragmentDirect2D1 penFragment)
		{
			return this.CreatePen(penFragment, DrawRestrictionDirect2D1.None);
        }

		/// <summary>
		/// Pairs a matrix with its Direct2D form, which is converted once on first use. Matrix is
		/// readonly, so the cached conversion stays valid.
		/// </summary>
		private sealed class TransformState
		{
			public readonly Matrix2D Matrix;
			private bool isConverted;
			private Matrix3x2F direct2DMatrix;

			public TransformState(Matrix2D matrix)
			{
				Matrix = matrix;
			}

			/// <summary>
			/// The isConverted flag is needed because the default Matrix3x2F value cannot mark the
			/// cache as empty.
			/// </summary>
			public Matrix3x2F GetDirect2DMatrix()
			{
				if (!isConverted)
				{
					isConverted = true;
					direct2DMatrix = GeometryConverter.ToDirect2D(Matrix);
				}
				return direct2DMatrix;
			}
		}
	}
}
