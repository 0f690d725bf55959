/*
 * Draws two-color linear and radial gradients, either as a Direct2D gradient brush or as a fill of
 * a bounds rectangle through a shared per-context GradientBrushResource. Each fragment's public
 * CreateBrush shifts its stored points by the optional vector, then wraps two closures in an
 * ElementBrushDirect3D112D: one fills a rectangle, the other builds a Direct2D brush on the
 * context's render target. GradientBrushResource picks its drawing fragment by Direct3D feature
 * level on first use and drops it when the resource is destroyed, so the next draw builds a fresh
 * one.
 */
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Framework;
using Color = System.Windows.Media.Color;

/// <summary>
/// The color2 band sits at a fraction (1 + _absRadian) / 2 along the start–end line: -1 puts it at
/// the start, 0 at the midpoint, 1 at the end.
/// </summary>
internal sealed class LinearGradientBrushFragment : ElementBrushFragmentDirect3D112D
{
	private readonly uint _color1;
	private readonly uint _color2;
	private readonly Vector2 _startPointVM;
	private readonly Vector2 _endPointVM;
	private readonly double _absRadian;

	internal LinearGradientBrushFragment
	(
		uint uniqueKey,
		Color color1,
		Color color2,
		Vector2 startPointVM,
		Vector2 endPointVM,
		double absRadian)
		: base
		(
		uniqueKey
		)
	{
		// FillBounds treats the top byte of such packed values as alpha.
		_color1 = color1.ToArgb();
		_color2 = color2.ToArgb();
		this._startPointVM = startPointVM;
		_endPointVM = endPointVM;
		this._absRadian = absRadian;
	}

	public override ElementBrushDirect3D112D CreateBrush(
		ElementDrawFragmentContextDirect3D112D context,
		Vector2 origin,
		Vector2? scale)
	{
		Vector2 startPointVM = this._startPointVM;
		Vector2 endPointVM = _endPointVM;
		// The optional vector is added to both points as an offset, not multiplied, and origin is
		// not used.
		if (scale != null)
		{
			startPointVM += scale.Value;
			endPointVM += scale.Value;
		}

		// Both closures capture the shifted points, so every later fill or brush creation reuses
		// this offset.
		return new ElementBrushDirect3D112D(
			this,
			(width, height, bounds) =>
			FillBounds(
				context,
				width, height,
				startPointVM,
				endPointVM,
				this._absRadian,
				bounds),
			() =>
			CreateBrush(
				context,
				startPointVM,
				endPointVM,
				this._absRadian));
	}

	private Direct2DBrush CreateBrush(
		ElementDrawFragmentContextDirect3D112D context,
		Vector2 startPointVM,
		Vector2 endPointVM,
		double absRadian)
	{
		// Maps absRadian to a stop offset, e.g. -0.5 gives 0.25, 0 gives 0.5, 1 gives 1.
		var position = (float)(1d + absRadian) / 2f;
		var color1 = this._color1.ToDirect2DColor();
		var color2 = this._color2.ToDirect2DColor();

		GradientStop[] gradientStops;

		// At or below zero only two stops are emitted: color2 at position and color1 at the end.
		if (position <= 0f)
		{
			gradientStops = new[]
			{
				new GradientStop(position, color2),
				new GradientStop(1f, color1),
			};
		}

		else if (position < 0.5f)
		{
			// Mirrors the offset: 0.25 becomes 0.75, giving stops at -0.5 (color1), 0.25 (color2)
			// and 1 (color1), so color2 still lands at the original 0.25.
			position = 1f - position;

			gradientStops = new[]
			{
				new GradientStop(1f - position * 2f, color1),
				new GradientStop(1f - position, color2),
				new GradientStop(1f, color1),
			};
		}

		else if (position < 1f)
		{
			// For 0.5 the stops are 0, 0.5 and 1, a symmetric color1–color2–color1 band; for 0.75
			// the last stop moves out to 1.5.
			gradientStops = new[]
			{
				new GradientStop(0f, color1),
				new GradientStop(position, color2),
				new GradientStop(position * 2f, color1),
			};
		}

		else
		{
			// From 1 upward color2 sits at or beyond the end point, with color1 at the start.
			gradientStops = new[]
			{
				new GradientStop(0f, color1),
				new GradientStop(position, color2),
			};
		}

		var startPoint = startPointVM.ToDirect2D();
		var endPoint = endPointVM.ToDirect2D();
		var renderTarget = context.D2dRenderTarget;

		// Clamp extends the edge colors past the start and end points; the stop collection is
		// disposed after the brush has been created from it.
		using (var gradientStopCollection =
			renderTarget.CreateGradientStopCollection(
				gradientStops,
				Gamma.StandardRgb,
				ExtendMode.Clamp))
		{
			var brushProperties =
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.
					LinearGradientBrushProperties(
					startPoint,
					endPoint);

			var brush =
				renderTarget.CreateLinearGradientBrush(
					brushProperties,
					gradientStopCollection);

			return
				new Direct2DBrush(
					brush);
		}
	}

	private void FillBounds(
		ElementDrawFragmentContextDirect3D112D context,
		uint color1,
		uint color2,
		Vector2 startPointVM,
		Vector2 endPointVM,
		double absRadian,
		Rect2D bounds)
	{
		// Point at the same fraction used for the color2 stop; absRadian 0 gives the midpoint of
		// start and end.
		Vector2 p = startPointVM + (absRadian / 2d + 0.5) * (endPointVM - startPointVM);

		Vector2 v0;
		// For negative absRadian v points from p toward the end point, otherwise toward the start
		// point.
		if (absRadian < 0d)
		{
			v0 = endPointVM;
		}

		else
		{
			v0 = startPointVM;
		}

		Vector2 v = v0 - p;

		// A solid fill with the first uint value goes under the gradient only when its top (alpha)
		// byte is nonzero.
		if ((color1 & 0xFF000000u) != 0u)
		{
			using (var brush =
				context.CreateSolidBrush(color1))
			{
				context.FillRect(
					brush,
					bounds);
			}
		}

		var resource = context.GetElementTypeResource<GradientBrushResource>();

		// The gradient uses the fragment's stored colors, not the color1 and color2 parameters.
		resource.DrawLinearGradient(
			this._color1,
			this._color2,
			p,
			v,
			bounds);

		// This solid fill is drawn after the gradient, over the same bounds.
		if ((color2 & 0xFF000000u) != 0u)
		{
			using (var brush =
				context.CreateSolidBrush(color2))
			{
				context.FillRect(
					brush,
					bounds);
			}
		}
	}
}

/// <summary>
/// Radial form: color2 at the center point blending to color1 at radiusVM, built through the same
/// two-closure brush.
/// </summary>
internal sealed class RadialGradientBrushFragment2 : ElementBrushFragmentDirect3D112D
{
	private readonly uint _color1;
	private readonly uint _color2;
	private readonly Vector2 _pointVM;
	private readonly double _radiusVM;

	internal RadialGradientBrushFragment2
	(
		uint uniqueKey,
		Color color1,
		Color color2,
		Vector2 pointVM,
		double radiusVM)
		: base
		(
		uniqueKey
		)
	{
		_color1 = color1.ToArgb();
		_color2 = color2.ToArgb();
		this._pointVM = pointVM;
		this._radiusVM = radiusVM;
	}

	public override ElementBrushDirect3D112D CreateBrush(
		ElementDrawFragmentContextDirect3D112D context,
		Vector2 origin,
		Vector2? scale)
	{
		Vector2 pointVM = this._pointVM;
		if (scale != null)
		{
			pointVM += scale.Value;
		}

		return new ElementBrushDirect3D112D(
			this,
			(width, height, bounds) =>
			FillBounds(
				context,
				width, height,
				pointVM,
				this._radiusVM,
				bounds),
			() =>
			CreateBrush(
				context,
				pointVM,
				this._radiusVM));
	}

	private Direct2DBrush CreateBrush(
		ElementDrawFragmentContextDirect3D112D context,
		Vector2 pointVM,
		double radiusVM)
	{
		// Stop 0 is the center, so color2 is the inner color and color1 the outer one.
		var gradientStops = new[]
		{
			new GradientStop(0f, this._color2.ToDirect2DColor()),
			new GradientStop(1f, this._color1.ToDirect2DColor()),
		};

		var point = pointVM.ToDirect2D();
		var radius = (float)radiusVM;

		var renderTarget = context.D2dRenderTarget;

		using (var gradientStopCollection =
			renderTarget.CreateGradientStopCollection(
				gradientStops,
				Gamma.StandardRgb,
				ExtendMode.Clamp))
		{
			// A zero origin offset keeps the gradient centered on point, and equal radii make it
			// circular.
			var brushProperties =
				new Microsoft.WindowsAPICodePack.DirectX.Direct2D1.
					RadialGradientBrushProperties(
					point,
					new Point2F(0f, 0f),
					radius,
					radius);

			var brush =
				renderTarget.CreateRadialGradientBrush(
				brushProperties,
				gradientStopCollection);

			return
				new Direct2DBrush(
					brush);
		}
	}

	private void FillBounds(
		ElementDrawFragmentContextDirect3D112D context,
		uint color1,
		uint color2,
		Vector2 pointVM,
		double radiusVM,
		Rect2D bounds)
	{
		// Same layering as the linear fill: optional solid under, gradient, optional solid over,
		// each solid gated on its alpha byte.
		if ((color1 & 0xFF000000u) != 0u)
		{
			using (var brush = context.CreateSolidBrush(color1))
			{
				context.FillRect(
					brush,
					bounds);
			}
		}

		var resource = context.GetElementTypeResource<GradientBrushResource>();

		resource.DrawRadialGradient(
			this._color1,
			this._color2,
			pointVM,
			radiusVM,
			bounds);

		if ((color2 & 0xFF000000u) != 0u)
		{
			using (var brush = context.CreateSolidBrush(color2))
			{
				context.FillRect(
					brush,
					bounds);
			}
		}
	}
}

internal sealed class GradientBrushResource : ElementDrawFragmentTypeResourceDirect3D112D
{
	/// <summary>
	/// Value of the Direct3D 10.0 entry in the D3D_FEATURE_LEVEL enumeration.
	/// </summary>
	private const int Direct3D10FeatureLevel = 0xA000;

	private GradientBrushResourceBase _fragment;

	/// <summary>
	/// Created on first access and cached until DestroyFragment; the feature level is read only at
	/// that creation.
	/// </summary>
	private GradientBrushResourceBase Fragment
	{
		get
		{
			if (_fragment == null)
			{
				// Devices below feature level 10.0 get the geometry-based fragment, 10.0 and above
				// the sprite fragment.
				if ((int)FeatureLevel < Direct3D10FeatureLevel)
				{
					_fragment = new GeometryDrawFragmentDirect3D11(Context);
				}

				else
				{
					_fragment = new SpriteDrawFragment(Context);
				}
			}

			return _fragment;
		}
	}

	/// <summary>
	/// Reset runs before the field is cleared so the fragment releases its own state; the next
	/// Fragment access builds a new one.
	/// </summary>
	private void DestroyFragment()
	{
		if (_fragment != null)
		{
			_fragment.Reset();
			_fragment = null;
		}
	}

	internal void DrawLinearGradient
	(
		uint color1,
		uint color2,
		Vector2 point,
		Vector2 direction,
		Rect2D bounds)
	{
		Fragment.DrawLinearGradient(
			color1,
			color2,
			point,
			direction,
			bounds);
	}

	internal void DrawRadialGradient
	(
		uint color1,
		uint color2,
		Vector2 point,
		double radius,
		Rect2D bounds)
	{
		Fragment.DrawRadialGradient(
			color1,
			color2,
			point,
			radius,
			bounds);
	}

	protected override void DestroyResource()
	{
		DestroyFragment();
	}
}

/// <summary>
/// Common contract for the feature-level-specific drawers that GradientBrushResource chooses
/// between.
/// </summary>
internal abstract class GradientBrushResourceBase : ElementDrawFragment
{
	public abstract void DrawLinearGradient(
		uint color1,
		uint color2,
		Vector2 p,
		Vector2 v2,
		Rect2D bounds);

	public abstract void DrawRadialGradient(
		uint color1,
		uint color2,
		Vector2 pointVM,
		double radius,
		Rect2D bounds);

	protected GradientBrushResourceBase(ElementDrawFragmentContextDirect3D112D context)
		: base(context)
	{
	}
}
