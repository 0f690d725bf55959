/*
 * Draws an image element into a rotated rectangle on three rendering back ends (Direct2D, GDI and
 * WPF), with one sealed fragment class per back end following the same flow. Draw asks the context
 * whether the rect's size restricts drawing and returns early if so. Otherwise it may push a
 * translation and shift the rect to match, then calls DrawImage. DrawImage pushes a flip, rotate
 * and move transform, draws the bitmap (or a fallback fill when it is null) in a rect around the
 * origin, overlays the color fill, and pops the transform. Every push is paired with a pop in a
 * finally block.
 */
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Graphics.Gdi;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	#region ImageElementDrawFragmentDirect2D1
	/// <summary>
	/// Direct2D fragment: opacity is cast to float at draw time, and bitmaps are scaled with the
	/// interpolation mode from the context's render quality.
	/// </summary>
	public sealed class ImageElementDrawFragmentDirect2D1 : ElementDrawFragmentDirect2D1
	{ 
			#region fields

				private readonly Image2DElementResourceDirect2D1 resource;
		
					
			/// <summary>
			/// Applies to the bitmap only; neither the fallback fill nor the color fill uses it.
			/// </summary>
			private readonly double opacity;

			/// <summary>
			/// Drawn over the image after the bitmap or fallback; skipped when its top byte is
			/// zero.
			/// </summary>
			private readonly uint color;

			private readonly RotatedRect2D imageRect;

			#endregion fields

			#region constructors

				public ImageElementDrawFragmentDirect2D1(Image2DElementResourceDirect2D1 resource, double opacity, uint color, RotatedRect2D imageRect)
				{
					this.resource = resource;
					this.opacity = opacity;
					this.color = color;
					this.imageRect = imageRect;
				}

			#endregion constructors

			#region methods

				#region private overridables

					/// <summary>
					/// Returns true when there is no resource; otherwise returns the result of
					/// Keep, so a failed keep is reported to the caller.
					/// </summary>
					public override bool KeepResources()
					{
						bool kept = true;

						if (resource != null)
							kept &= resource.Keep();

						return kept;
					}

					public override void UnkeepResources()
					{
						// Releases what KeepResources kept; like KeepResources, it does nothing
						// when the resource is null.
						resource?.Unkeep();
					}

				#endregion private overridables

				#region private help methods

					private void DrawBitmap(ElementDrawFragmentContextDirect2D1 context, Microsoft.WindowsAPICodePack.DirectX.Direct2D1.D2DBitmap bitmap, Rect2D rect)
					{
						RenderQualityDirect2D1 quality = context.Quality;
						var renderTarget = context.D2dRenderTarget;
						var opacity = (float)this.opacity;

						var interpolationMode = quality.BitmapInterpolationMode;

						var destinationRect = rect.ToDirect2D();
						renderTarget.DrawBitmap(bitmap, opacity, interpolationMode, destinationRect);
					}

					private void FillColor(ElementDrawFragmentContextDirect2D1 context, uint color, Rect2D rect)
					{
						// A zero top byte means there is nothing to draw, so no brush is created:
						// 0x00FFFFFF is skipped, while 0xFF000000 is drawn.
						if ((color & 0xFF000000) == 0)
							return;

						var brush = context.CreateSolidBrush(color);

						// The brush is created on each call and disposed as soon as the rect is
						// drawn.
						using (brush)
							RectElementDrawFragmentDirect2D1.DrawBrushRect(context, brush, rect);
					}

					private void DrawImage(ElementDrawFragmentContextDirect2D1 context, RotatedRect2D rotatedRect)
					{
						var renderTarget = context.D2dRenderTarget;
						var imagingFactory = context.ImagingFactory;

						// May return null; the branch below then uses the fallback fill instead.
						var bitmap = resource.Image.GetBitmap(renderTarget, imagingFactory);

						var center = rotatedRect.Center;
						var size = rotatedRect.Size;
						var angle = rotatedRect.Angle;

						// Folds a y-flip, the rect's rotation and a move to its center into one
						// transform, so the image can be drawn as an axis-aligned rect.
						var transform =
								Matrix2D.Scaling(+1, -1)*
								Matrix2D.Rotation(angle)*
								Matrix2D.Translation(center);
						var rect = Rect2D.FromCenterSize(Vector2.Zero, size);

						// The finally pops this transform even if drawing throws, keeping the
						// context's transform stack balanced.
						context.PushTransform(transform);
							try
							{
								if (bitmap != null)
								{
									this.DrawBitmap(context, bitmap, rect);
								}
								else
								{
									var fallbackColor = 0x40808080u;
									this.FillColor(context, fallbackColor, rect);
								}

								// Drawn last so it lies over the bitmap or fallback; with a zero
								// top byte it does nothing.
								this.FillColor(context, color, rect);
							}
							finally
							{ context.PopTransform(); }
					}

				#endregion private help methods

				#region protected overridables

					public override void Draw(ElementDrawFragmentContextDirect2D1 context)
					{
						// The restriction depends only on the rect's size; when
						// LimitDrawingPosition is set, nothing is drawn.
						DrawRestrictionDirect2D1 drawRestriction = context.GetDrawRestriction(this.imageRect.Size);

						if ((drawRestriction & DrawRestrictionDirect2D1.LimitDrawingPosition) != 0)
							return;

						RotatedRect2D rect = this.imageRect;
						Vector2 center = rect.Center;
						// When non-null, the negated value is pushed as a transform and the rect's
						// origin moves by the value. For example, a translation of (100, 0) moves
						// an origin at (5, 5) to (105, 5) while (-100, 0) is pushed.
						Vector2? translation = context.GetSuitableTranslation(center);

						if (translation != null)
						{
							context.PushTransform(-translation.Value);
							rect.Origin = rect.Origin + translation.Value;
						}
						try
						{
							this.DrawImage(context, rect);
						}
						finally
						{
							// Pops only if a transform was pushed above, so pushes and pops stay
							// paired.
							if (translation != null)
								context.PopTransform();
						}
					}
				#endregion protected overridables

			#endregion methods
	}
	#endregion ImageElementDrawFragmentDirect2D1

	#region ImageElementDrawFragmentGdi2D
	/// <summary>
	/// GDI fragment: opacity goes through a GDI+ color matrix, and the bitmap is placed with a
	/// three-point DrawImage.
	/// </summary>
	public sealed class ImageElementDrawFragmentGdi2D : ElementDrawFragmentGdi2D
	{
			#region fields

				private readonly Image2DElementResourceGdi2D resource;

					
			private readonly double opacity;

			private readonly uint color;

			private readonly RotatedRect2D imageRect;

			#endregion fields

			#region constructors

				public ImageElementDrawFragmentGdi2D(Image2DElementResourceGdi2D resource, double opacity, uint color, RotatedRect2D imageRect)
				{
					this.resource = resource;
					this.opacity = opacity;
					this.color = color;
					this.imageRect = imageRect;
				}

			#endregion constructors

			#region methods

				#region private help methods

					private void DrawBitmap(ElementDrawFragmentContextGdi2D context, System.Drawing.Bitmap bitmap, Rect2D rect)
					{
						// Stays null when opacity needs no change; the finally disposes it whether
						// or not drawing succeeds.
						System.Drawing.Imaging.ImageAttributes attributes = null;

						try
						{
							// Opacity within a tiny distance of 1 draws the image unchanged.
							// Otherwise the matrix keeps the three color channels and scales alpha
							// (Matrix33) by opacity, so 0.25 multiplies each pixel's alpha by
							// 0.25.
							if (!SingleRealType.IsTiny((float)opacity - 1))
							{
								attributes = new System.Drawing.Imaging.ImageAttributes();

								var matrix = new System.Drawing.Imaging.ColorMatrix();
								matrix.Matrix00 = 1.0f;
								matrix.Matrix11 = 1.0f;
								matrix.Matrix22 = 1.0f;
								matrix.Matrix33 = (float)opacity;
								matrix.Matrix44 = 1.0f;

								attributes.SetColorMatrix(matrix);
							}

							// Graphics.DrawImage maps the image's upper-left, upper-right and
							// lower-left corners to these three points. The image's first row
							// therefore lands on the rect's bottom edge.
							var dstPoints = new Vector2[3];
							dstPoints[0] = rect.BottomLeft;
							dstPoints[1] = rect.BottomRight;
							dstPoints[2] = rect.TopLeft;
							var dstGdi = dstPoints.ToGdi();
							// The source is the whole bitmap, measured in pixels.
							var srcRect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);

							var g = context.Graphics;
							g.DrawImage(bitmap, dstGdi, srcRect, System.Drawing.GraphicsUnit.Pixel, attributes);
						}
						finally
						{ attributes?.Dispose(); }
					}

					private void FillColor(ElementDrawFragmentContextGdi2D context, uint color, Rect2D rect)
					{
						if ((color & 0xFF000000) == 0)
							return;

						var brush = context.CreateSolidBrush(color);

						using (brush)
						{
							var graphics = context.Graphics;
							var bounds = rect.ToGdi();

							// The brush's Draw callback receives the GDI brush and fills the
							// rect's GDI bounds with it.
							brush.Draw(context, null, gdiBrush => graphics.FillRectangle(gdiBrush, bounds));
						}
					}


					private void DrawImage(ElementDrawFragmentContextGdi2D context, RotatedRect2D rotatedRect)
					{
						// Takes no arguments here, unlike the Direct2D call; a null result leads
						// to the fallback fill.
						var bitmap = resource.Image.GetBitmap();

						var center = rotatedRect.Center;
						var size = rotatedRect.Size;
						var angle = rotatedRect.Angle;

						var transform =
								Matrix2D.Scaling(+1, -1)*
								Matrix2D.Rotation(angle)*
								Matrix2D.Translation(center);
						var rect = Rect2D.FromCenterSize(Vector2.Zero, size);

						context.PushTransform(transform);
							try
							{
								if (bitmap != null)
								{
									this.DrawBitmap(context, bitmap, rect);
								}
								else
								{
									var fallbackColor = 0x40808080u;
									this.FillColor(context, fallbackColor, rect);
								}

								this.FillColor(context, color, rect);
							}
							finally
							{ context.PopTransform(); }
					}

				#endregion private help methods

				#region private overridables

					public override bool KeepResources()
					{
						bool kept = true;

						if (resource != null)
							kept &= resource.Keep();

						return kept;
					}

					public override void UnkeepResources()
					{
						resource?.Unkeep();
					}

				#endregion private overridables

				#region protected overridables

					public override void Draw(ElementDrawFragmentContextGdi2D context)
					{
						DrawRestrictionGdi2D drawRestriction = context.GetDrawRestriction(this.imageRect.Size);

						// The NoDraw flag stops drawing entirely; other flags are ignored here.
						if ((drawRestriction & DrawRestrictionGdi2D.NoDraw) != 0)
							return;

						RotatedRect2D rect = this.imageRect;
						Vector2 center = rect.Center;
						Vector2 offset;
						// The context returns the transform to push as a matrix, and the amount to
						// shift the rect through offset. The offset is used only when the matrix
						// is non-null.
						Matrix2D? translation = context.GetSuitableTranslation(center, out offset);

						if (translation != null)
						{
							context.PushTransform(translation.Value);
							rect.Origin = rect.Origin + offset;
						}
						try
						{
							this.DrawImage(context, rect);
						}
						finally
						{
							if (translation != null)
								context.PopTransform();
						}
					}
				#endregion protected overridables

		#endregion methods
	}
	#endregion ImageElementDrawFragmentGdi2D

	#region ImageElementDrawFragmentWpf2D
	/// <summary>
	/// WPF fragment: it has no KeepResources or UnkeepResources override, and applies opacity by
	/// pushing it onto the DrawingContext.
	/// </summary>
	public sealed class ImageElementDrawFragmentWpf2D : ElementDrawFragmentWpf2D
	{
			#region fields

				private readonly Image2DElementResourceWpf2D resource;

					
			private readonly double opacity;

			private readonly uint color;

			private readonly RotatedRect2D imageRect;

			#endregion fields

			#region constructors

				public ImageElementDrawFragmentWpf2D(Image2DElementResourceWpf2D resource, double opacity, uint color, RotatedRect2D imageRect)
				{
					this.resource = resource;
					this.opacity = opacity;
					this.color = color;
					this.imageRect = imageRect;
				}

			#endregion constructors

			#region methods

				#region private help methods

					private void DrawBitmap(ElementDrawFragmentContextWpf2D context, System.Windows.Media.Imaging.BitmapSource bitmap, Rect2D rect)
					{
						bool pushedOpacity;

						// Opacity is pushed only when it differs from 1 by more than a tiny
						// amount. It is popped in the finally only if it was pushed, so the
						// DrawingContext's push stack stays balanced.
						pushedOpacity = !RealType.IsTiny(opacity-1);

						var drawingContext = context.DrawingContext;

						if (pushedOpacity)
							drawingContext.PushOpacity(opacity);
						try
						{ drawingContext.DrawImage(bitmap, (System.Windows.Rect)rect); }
						finally
						{
							if (pushedOpacity)
								drawingContext.Pop();
						}
					}

					private void FillColor(ElementDrawFragmentContextWpf2D context, uint color, Rect2D rect)
					{
						if ((color & 0xFF000000) == 0)
							return;

						var brush = context.CreateSolidBrush(color);

						var drawingContext = context.DrawingContext;
						var windowsGeometry = rect.GetWindowsGeometry();

						// The callback receives the WPF brush and draws the rect's geometry with
						// no pen.
						brush.Draw(context, brush2 => drawingContext.DrawGeometry(brush2, null, windowsGeometry));
					}

					private void DrawImage(ElementDrawFragmentContextWpf2D context, RotatedRect2D rotatedRect)
					{
						// A property here rather than a GetBitmap call; null leads to the fallback
						// fill.
						var bitmap = resource.Image.Bitmap;

						var center = rotatedRect.Center;
						var size = rotatedRect.Size;
						var angle = rotatedRect.Angle;

						var transform =
								Matrix2D.Scaling(+1, -1)*
								Matrix2D.Rotation(angle)*
								Matrix2D.Translation(center);
						var rect = Rect2D.FromCenterSize(Vector2.Zero, size);

						context.PushTransform(transform);
							try
							{
								if (bitmap != null)
								{
									this.DrawBitmap(context, bitmap, rect);
								}
								else
								{
									var fallbackColor = 0x40808080u;
									this.FillColor(context, fallbackColor, rect);
								}

								this.FillColor(context, color, rect);
							}
							finally
							{ context.PopTransform(); }
					}

				#endregion private help methods

				#region protected overridables

					public override void Draw(ElementDrawFragmentContextWpf2D context)
					{
						DrawRestrictionWpf2D drawRestriction = context.GetDrawRestriction(this.imageRect.Size);

						if ((drawRestriction & DrawRestrictionWpf2D.NoDraw) != 0)
							return;

						RotatedRect2D rect = this.imageRect;
						Vector2 center = rect.Center;
						Vector2 offset;
						// Same contract as the GDI fragment: push the returned matrix and shift
						// the rect's origin by offset.
						Matrix2D? translation = context.GetSuitableTranslation(center, out offset);

						if (translation != null)
						{
							context.PushTransform(translation.Value);
							rect.Origin = rect.Origin + offset;
						}
						try
						{
							this.DrawImage(context, rect);
						}
						finally
						{
							// Matches the conditional push above, so a null translation pops
							// nothing.
							if (translation != null)
								context.PopTransform();
						}
					}

				#endregion protected overridables

			#endregion methods
	}
	#endregion ImageElementDrawFragmentWpf2D
}
