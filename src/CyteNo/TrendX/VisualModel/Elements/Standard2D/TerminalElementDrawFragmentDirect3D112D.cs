/*
 * Builds and removes clip regions that keep a line's drawing out of the area of its end markers,
 * tests whether a marker is visible, and draws markers. A push (DrawWithOptionalClip for one
 * marker, DrawClippedGeometry for both ends) must be matched by the pop that checks the same
 * conditions (PopOptionalClip or PopClipPair), because each pop repeats its push's tests to decide
 * whether anything was pushed. When the context draws natively, the clip comes from dc.PushClip
 * with a delegate that draws the marker bounds. Otherwise a Direct2D layer is pushed, masked by
 * the inflated clip rectangle minus the marker geometry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.Math.Geometry;
using Rect2D = CyteNo.TrendX.Math.Geometry2D.Rect2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using Geometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
	using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;
	public abstract class TerminalElementDrawFragmentDirect3D112D : ElementDrawFragmentDirect3D112D
	{
		/// <summary>
		/// Whether the marker is drawn: true when its extent meets the viewport clip rectangle.
		/// Marker types without a shape entry give false. A pen with no viewport clip rectangle
		/// gives true.
		/// </summary>
		internal static bool DrawsTerminal (ElementDrawFragmentContextDirect3D112D dc, ElementPenFragmentDirect3D112D pen, TerminalType terminalType, Vector2 terminalPos, double extent)
		{
			// The shape-entry test comes first, so an unknown marker type gives false even when no
			// clip rectangle exists.
			if (!TerminalShapes.HasEntry (terminalType)) {
				return false;
			}
			Rect2D? clipRect = dc.GetViewportClipRect (pen);
			if (!clipRect.HasValue) {
				return true;
			}
			// A zero-size rectangle at the marker position, grown by extent, stands in for the
			// marker's drawn area in the intersection test.
			Rect2D terminalRect = new Rect2D (terminalPos, Vector2.Zero);
			terminalRect.Inflate (extent);
			Rect2D viewportRect = clipRect.Value;
			return viewportRect.IntersectsWith (terminalRect);
		}

		/// <summary>
		/// Builds a mask from the clip rectangle minus drawingGeom and pushes it as a Direct2D
		/// layer, so later drawing appears only inside the rectangle and outside the marker;
		/// PopClip removes it.
		/// </summary>
		private static void PushClipUntransformed (ElementDrawFragmentContextDirect3D112D dc, Rect2D clipRect, Geometry drawingGeom)
		{
			dc.SetDirect2DGeometryMode ();
			D2DFactory d2dFactory = dc.D2dFactory;
			RenderTarget d2dRenderTarget = dc.D2dRenderTarget;
			// The layer's content bounds span the whole float range, so only the geometric mask
			// limits drawing.
			RectF rectF = new RectF (float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);
			PathGeometry pathGeometry = d2dFactory.CreatePathGeometry ();
			try {
				GeometrySink geometrySink = pathGeometry.Open ();
				try {
					// 0.5 times 2.0 cancels, so num equals dc.DeviceToSectionScaling; with a
					// scaling of 1.5 the rectangle grows by 1.5 units.
					double num = 0.5 * dc.DeviceToSectionScaling * 2.0;
					clipRect = Rect2D.Inflate (clipRect, num);
					RectF direct2D = GeometryConverter.ToDirect2D (clipRect);
					RectangleGeometry rectangleGeometry = d2dFactory.CreateRectangleGeometry (direct2D);
					try {
						// Exclude writes the rectangle minus the marker geometry into the sink,
						// with a flattening tolerance of 0.
						rectangleGeometry.CombineWithGeometry (drawingGeom, CombineMode.Exclude, geometrySink, 0f);
					} finally {
						if (rectangleGeometry != null) {
							((IDisposable)rectangleGeometry).Dispose ();
						}
					}
					// The sink must be closed before pathGeometry can serve as the layer's mask.
					geometrySink.Close ();
				} finally {
					if (geometrySink != null) {
						((IDisposable)geometrySink).Dispose ();
					}
				}
				Layer layer = d2dRenderTarget.CreateLayer ();
				try {
					// An identity mask transform applies the geometry as built; aliased mode gives
					// hard mask edges, at full opacity and with no opacity brush.
					LayerParameters layerParameters = new LayerParameters (rectF, pathGeometry, AntiAliasMode.Aliased, Matrix3x2F.Identity, 1f, null, LayerOptions.None);
					d2dRenderTarget.PushLayer (layerParameters, layer);
				} finally {
					if (layer != null) {
						((IDisposable)layer).Dispose ();
					}
				}
			} finally {
				if (pathGeometry != null) {
					((IDisposable)pathGeometry).Dispose ();
				}
			}
		}

		private static void PopClip (ElementDrawFragmentContextDirect3D112D dc)
		{
			RenderTarget d2dRenderTarget = dc.D2dRenderTarget;
			// Removes the most recent layer, so each call must match exactly one earlier
			// PushClipUntransformed.
			d2dRenderTarget.PopLayer ();
		}

		/// <summary>
		/// Pushes a clip only when a clip rectangle exists and the marker type allows it.
		/// PopOptionalClip must be called with the same arguments so it pops only what was pushed
		/// here.
		/// </summary>
		internal static void DrawWithOptionalClip (ElementDrawFragmentContextDirect3D112D dc, DrawFragmentResource resource, Rect2D? clipRect, TerminalType terminalType, Vector2 terminalPos, double angle, double visibleLength)
		{
			// Without a clip rectangle nothing is pushed, and PopOptionalClip returns under the
			// same test.
			if (!clipRect.HasValue) {
				return;
			}
			if (!TerminalShapes.AllowsRepeatAt (terminalType)) {
				return;
			}
			// The true argument is passed through to the context's own clip handling; the delegate
			// draws the marker bounds that shape the clip.
			if (dc.DrawsNatively) {
				dc.PushClip (delegate {
					resource.DrawTerminalBounds (terminalType, terminalPos, angle, visibleLength);
				}, true);
			} else {
				// The marker geometry only feeds the mask built in PushClipUntransformed, so it is
				// disposed right after the push.
				Geometry geometry = resource.CreateTerminalGeometry (terminalType, terminalPos, angle, visibleLength);
				try {
					PushClipUntransformed (dc, clipRect.Value, geometry);
				} finally {
					if (geometry != null) {
						((IDisposable)geometry).Dispose ();
					}
				}
			}
		}

		/// <summary>
		/// Clips the line against both of its end markers at once. The push happens under the same
		/// conditions PopClipPair checks before popping, so the two calls stay paired.
		/// </summary>
		internal static void DrawClippedGeometry (ElementDrawFragmentContextDirect3D112D dc, DrawFragmentResource resource, Rect2D? clipRect, TerminalType terminalType, Vector2 terminalPos, double angle, double tVisibleLength, TerminalType followingTerminalType, Vector2 followingTerminalPos, double followingAngle, double followingVisibleLength)
        {
            if (!clipRect.HasValue)
            {
                return;
            }

            // Both tests are computed once and captured by the native-path delegate below.
            bool IsTerminalAreaTerminal = TerminalShapes.AllowsRepeatAt(terminalType);
            bool IsFollowingTerminalAreaTerminal = TerminalShapes.AllowsRepeatAt(followingTerminalType);

            // When neither marker qualifies, nothing is pushed, which matches the branch in
            // PopClipPair that pops nothing.
            if (!IsTerminalAreaTerminal && !IsFollowingTerminalAreaTerminal)
            {
                return;
            }

            if (!dc.DrawsNatively)
            {
                D2DFactory d2dFactory = dc.D2dFactory;
                Geometry terminalGeom = null;
                Geometry followingTerminalGeom = null;

                Geometry terminalOrFollowingTerminalGeom = null;

                Geometry[] geoms;
                IEnumerable<Geometry> terminalOrFollowingTerminalGeoms;

                try
                {
                    if (IsTerminalAreaTerminal)
                    {
                        terminalGeom = resource.CreateTerminalGeometry(terminalType, terminalPos, angle, tVisibleLength);
                    }
                    if (IsFollowingTerminalAreaTerminal)
                    {
                        followingTerminalGeom = resource.CreateTerminalGeometry(followingTerminalType, followingTerminalPos, followingAngle, followingVisibleLength);
                    }

                    geoms = new Geometry[] { terminalGeom, followingTerminalGeom };

                    // Nulls are dropped before grouping. The early return above guarantees at least one
                    // marker geometry remains.
                    terminalOrFollowingTerminalGeoms = geoms.Where(curGeom => curGeom != null);
                    // Winding fill lets overlapping marker shapes both count as filled, so both
                    // are excluded. If only the following marker qualifies, the group holds that
                    // one geometry.
                    terminalOrFollowingTerminalGeom = d2dFactory.CreateGeometryGroup(FillMode.Winding, terminalOrFollowingTerminalGeoms);
                    PushClipUntransformed(dc, clipRect.Value, terminalOrFollowingTerminalGeom);
                }
                finally
                {
                    // All three geometries are released whether or not the push succeeded; the
                    // pushed mask is a separate path geometry.
                    if (terminalGeom != null)
                    {
                        ((IDisposable)terminalGeom).Dispose();
                    }
                    if (followingTerminalGeom != null)
                    {
                        ((IDisposable)followingTerminalGeom).Dispose();
                    }
                    if (terminalOrFollowingTerminalGeom != null)
                    {
                        ((IDisposable)terminalOrFollowingTerminalGeom).Dispose();
                    }
                }
            }
            else
            {
                // Only markers that passed AllowsRepeatAt contribute bounds, and one clip covers
                // both ends.
                dc.PushClip(delegate
                {
                    if (IsTerminalAreaTerminal)
                    {
                        resource.DrawTerminalBounds(terminalType, terminalPos, angle, tVisibleLength);
                    }
                    if (IsFollowingTerminalAreaTerminal)
                    {
                        resource.DrawTerminalBounds(followingTerminalType, followingTerminalPos, followingAngle, followingVisibleLength);
                    }
                }, true);
            }
        }

        /// <summary>
        /// Reverses DrawWithOptionalClip. The same two tests decide whether anything was pushed,
        /// and DrawsNatively picks the matching pop, context clip or Direct2D layer.
        /// </summary>
        internal static void PopOptionalClip(ElementDrawFragmentContextDirect3D112D dc, Rect2D? clipRect, TerminalType terminalType)
        {
            if (!clipRect.HasValue)
            {
                return;
            }
            else if (!TerminalShapes.AllowsRepeatAt(terminalType))
            {
                return;
            }
            else if (dc.DrawsNatively)
            {
                dc.PopClip();
            }
            else
            {
                PopClip(dc);
            }
        }

        /// <summary>
        /// Reverses DrawClippedGeometry. It pops once when either marker qualifies, because both
        /// markers share one pushed clip.
        /// </summary>
        internal static void PopClipPair(ElementDrawFragmentContextDirect3D112D dc, Rect2D? clipRect,
            TerminalType terminalType, TerminalType followingTerminalType)
        {
            if (!clipRect.HasValue)
            {
                return;
            }
            else
            {
                bool isTerminalAreaTerminal = TerminalShapes.AllowsRepeatAt(terminalType);
                bool isFollowingTerminalAreaTerminal = TerminalShapes.AllowsRepeatAt(followingTerminalType);
                if (isTerminalAreaTerminal || isFollowingTerminalAreaTerminal)
                {
                    if (dc.DrawsNatively)
                    {
                        dc.PopClip();
                    }
                    else
                    {
                        PopClip(dc);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Skips marker types without a shape entry, the same test DrawsTerminal starts with. No
        /// viewport test is made here.
        /// </summary>
        internal static void DrawPenIfVisible(ElementDrawFragmentContextDirect3D112D dc, DrawFragmentResource resource,
            ElementPenDirect3D112D pen, TerminalType terminalType, Vector2 center, double angle,
            double visibleLength)
        {
            if (!TerminalShapes.HasEntry(terminalType))
            {
                return;
            }
            
            resource.DrawTerminal(pen, terminalType, center, angle, visibleLength);
        }
        
        protected TerminalElementDrawFragmentDirect3D112D ()
		{
		}
	}
}
