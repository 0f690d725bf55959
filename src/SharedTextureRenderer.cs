/*
 * Draws glyph runs with Direct2D into a 1024x1024 texture shared with the Direct3D 11 device, then
 * passes the used region to the subclass's DrawTexture to put on screen. Reconstruct creates the
 * texture, a Direct3D 10.1 device that opens it as a surface, a Direct2D render target on that
 * surface and two keyed mutexes, all on first use; ReleaseResources disposes them. Each Draw
 * reserves a slot through DrawRange, which packs text left to right in rows and flushes and
 * restarts at the top-left when the texture is full. Between draws the Direct3D 11 side holds
 * mutex key 0, and the Direct2D side holds key 1 only while drawing.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct2D1;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using D3D10 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using GeometryVector2 = CyteNo.TrendX.Math.Geometry.Vector2;
using ColorConverter = CyteNo.TrendX.Graphics.Direct2D1.ColorConverter;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct2D1.GeometryConverter;
using RenderTarget = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.RenderTarget;


/// <summary>
/// 文字列描画オブジェクトの抽象クラスです。
/// </summary>
internal abstract class SharedTextureRenderer : GeometryDrawerBase2, GlyphRunGeometryDrawer, GeometryDrawerBase
{
	/// <summary>
	/// テクスチャ配列の幅(Direct2Dのインスタンスをテクスチャで共有するのに使用)
	/// </summary>
	const uint TextureWidth = 1024;

	/// <summary>
	/// テクスチャ配列の高さ(Direct2Dのインスタンスをテクスチャで共有するのに使用)
	/// </summary>
	const uint TextureHeight = 1024;
	
	/// <summary>
	/// テクスチャ上に描画できる文字列の最大の高さ
	/// </summary>
	const uint MaximumTextHeight = 256;

	/// <summary>
	/// テクスチャ配列です。
	/// Direct3D、Direct2Dのインスタンスを独立させるのに使用します。
	/// </summary>
	Texture2D renderTargetTexture;

	/// <summary>
	/// テクスチャ配列のシェーダーリソースビューです。
	/// Direct3Dのインスタンスに設定する時に使用します。
	/// </summary>
	ShaderResourceView renderTargetShaderResourceView;

	/// <summary>
	/// Direct3D10デバイスです。
	/// Direct2Dのインスタンスを作成する時に使用します。
	/// テクスチャを共有します。
	/// </summary>
	D3D10.D3DDevice1 sharedDirect3D10Device;

	/// <summary>
	/// テクスチャ配列のビュー表示用のサーフェイスインターフェイスです。
	/// Direct3Dデバイスとは別(独立)状態で動作します。
	/// Direct2Dに受け渡して、Direct2Dにてビュー表示用のテクスチャに書き込みをします。
	/// </summary>
	Surface1 renderTargetSurface;

	/// <summary>
	/// テクスチャ配列のビュー表示用のサーフェイスインターフェイスに対してDirect2Dでの書き込みをするための
	/// <see cref="RenderTarget"/>です。
	/// Direct3Dインスタンスとはサーフェイスを介してリソースを共有します。
	/// </summary>
	RenderTarget direct3DRenderTarget;

	/// <summary>
	/// 共有テクスチャを配列に書き込む時に共有テクスチャの排他制御用インターフェイスです。
	/// </summary>
	KeyedMutex renderTargetMutex;

	/// <summary>
	/// 共有テクスチャ配列から読み込む時に共有テクスチャの配列の排他制御用インターフェイスです。
	/// </summary>
	KeyedMutex direct3DMutex;

	/// <summary>
	/// テクスチャ配列の列を算出する時に使用するテクスチャの行のインデックスです。
	/// </summary>
	uint currentRowIndex;

	/// <summary>
	/// テクスチャ配列の列を算出する時に使用するテクスチャの列のインデックスです。
	/// </summary>
	uint currentColumnIndex;

	/// <summary>
	/// 現在使用しているテクスチャ配列の行で使われている最大の行の高さです。
	/// </summary>
	uint currentMaximumRowHeight;

	/// <summary>
	/// テクスチャ上の範囲を描画します。
	/// </summary>
	abstract protected void DrawTexture(ShaderResourceView shaderResourceView, Vector2 startTextureClip, Vector2 endTextureClip, Rect2D viewportRect);

	/// <summary>
	/// コンストラクタです。
	/// </summary>
	/// <param name="geometryDrawers">幾何図形描画をするインスタンスです。</param>
	protected SharedTextureRenderer(GeometryDrawers geometryDrawers)
		: base(geometryDrawers)
	{
	}

	/// <summary>
	/// 文字列の描画サイズがテクスチャ上に収まるかどうか判断します。
	/// </summary>
	public static bool FitsInAtlas(uint width, uint height)
	{
		// Height is capped at 256, a quarter of the texture height, while width may use the whole
		// texture row.
		return width <= TextureWidth && height <= MaximumTextHeight;
	}

	/// <summary>
	/// テクスチャ配列及びその他のDirect3D、Direct2Dのインスタンスが未作成なら作成します。
	/// </summary>
	void Reconstruct()
	{
		// The shader resource view marks whether everything exists; ReleaseResources sets it to
		// null, so the next Draw builds everything again.
		if (renderTargetShaderResourceView != null)
		{
			return;
		}

		DeviceRenderContext profile = FragmentContext.RenderContext;

		var adapter = profile.Adapter;
		
		var d3dDevice = FragmentContext.D3d11Device;
		var d2dFactory = FragmentContext.D2dFactory;
		
		// The flag is fixed to true, so the keyed-mutex option and the mutex setup below always
		// apply.
		bool support10dot1 = true;

		Texture2DDescription description1 = default(Texture2DDescription);
		
		BindingOptions bindingOption = BindingOptions.ShaderResource | BindingOptions.RenderTarget;

		// Direct3D10.1用のデバイスを作成します。
		{
			MiscellaneousResourceOptions miscOptions = support10dot1 ? 
				MiscellaneousResourceOptions.SharedKeyedMutex :
				MiscellaneousResourceOptions.Shared;

			// テクスチャの構造設定 
			description1.Height = TextureHeight;
			description1.Width = TextureWidth;
			description1.MipLevels = 1;		/* 最高画質保持 */
			description1.ArraySize = 1;
			// This is a BGRA format, matching the SupportBgra flag on the Direct3D 10.1 device,
			// which Direct2D needs to draw on the surface.
			description1.Format = Format.B8G8R8A8UNorm;
			description1.SampleDescription = new SampleDescription(1, 0);
			description1.BindingOptions = bindingOption;	/* DefaultはShader靴のViewはGenerateされない仕様になっているので明示指定 */
			description1.MiscellaneousResourceOptions = miscOptions;

			// The texture belongs to the Direct3D 11 device, and the view created from it is what
			// DrawTexture samples.
			renderTargetTexture = d3dDevice.CreateTexture2D(description1);
			renderTargetShaderResourceView = d3dDevice.CreateShaderResourceView(renderTargetTexture);

			var driverType = D3D10.DriverType.Hardware;
			const D3D10.CreateDeviceOptions flags = D3D10.CreateDeviceOptions.SupportBgra;
			var featureLevel = profile.FeatureLevel;

			// A Direct3D 10.1 device cannot be created above level 10.1, so an 11.0 adapter is
			// capped to 10.1; lower levels pass through unchanged.
			if (featureLevel > FeatureLevel.TenPointOne)
			{
				featureLevel = FeatureLevel.TenPointOne;
			}

			sharedDirect3D10Device = D3D10.D3DDevice1.CreateDevice1(adapter, driverType, null, flags, featureLevel);

			IntPtr handle;

			// The shared handle lets the second device open the same texture memory; the temporary
			// Resource interface is disposed once the handle is read.
			using (Resource resource = renderTargetTexture.QueryInterface<Resource>())
			{
				handle = resource.SharedHandle;
			}

			renderTargetSurface = sharedDirect3D10Device.OpenSharedResource<Surface1>(handle);

			const RenderTargetType type = RenderTargetType.Default;
			const float dpiX = 96;
			const float dpiY = dpiX;
			const RenderTargetUsages renderTargetUsages = RenderTargetUsages.None;
			const FeatureLevel minimumFeatureLevel = FeatureLevel.Default;
			// The Unknown format takes the surface's own format, and at 96 DPI one Direct2D unit
			// is one texel, so slot positions are plain pixel coordinates.
			var pixelFormat = new PixelFormat(Format.Unknown, AlphaMode.Premultiplied);
			var renderTargetProperties = new RenderTargetProperties(type, pixelFormat, dpiX, dpiY, renderTargetUsages, minimumFeatureLevel);
			direct3DRenderTarget = d2dFactory.CreateGraphicsSurfaceRenderTarget(renderTargetSurface, renderTargetProperties);
		}

		if (support10dot1)
		{
			// Each device gets its own mutex interface on the same texture. Taking key 0 on the
			// Direct3D 11 side makes it the owner between draws, and a timeout of uint.MaxValue
			// waits without limit.
			renderTargetMutex = renderTargetTexture.QueryInterface<KeyedMutex>();
			direct3DMutex = renderTargetSurface.QueryInterface<KeyedMutex>();
			renderTargetMutex.AcquireSync(0, uint.MaxValue);
		}

		// The packing cursor starts at the top-left of an empty texture.
		currentColumnIndex = currentRowIndex = currentMaximumRowHeight = 0;
	}

	/// <summary>
	/// テクスチャ配列及びその他のDirect3D、Direct2Dのインスタンスを解放します。
	/// </summary>
	public override void ReleaseResources()
	{
		// Key 0, held since Reconstruct, is released before disposal. Objects are then disposed
		// before whatever they were created from: mutexes, render target, surface, 10.1 device,
		// view, texture.
		if (renderTargetMutex != null)
		{
			renderTargetMutex.ReleaseSync(0);
			renderTargetMutex.Dispose();
			renderTargetMutex = null;
		}

		if (direct3DMutex != null)
		{
			direct3DMutex.Dispose();
			direct3DMutex = null;
		}

		if (direct3DRenderTarget != null)
		{
			direct3DRenderTarget.Dispose();
			direct3DRenderTarget = null;
		}

		if (renderTargetSurface != null)
		{
			renderTargetSurface.Dispose();
			renderTargetSurface = null;
		}

		if (sharedDirect3D10Device != null)
		{
			sharedDirect3D10Device.Dispose();
			sharedDirect3D10Device = null;
		}

		if (renderTargetShaderResourceView != null)
		{
			renderTargetShaderResourceView.Dispose();
			renderTargetShaderResourceView = null;
		}

		if (renderTargetTexture != null)
		{
			renderTargetTexture.Dispose();
			renderTargetTexture = null;
		}
	}

	#region メソッド(private)

	/// <summary>
	/// 共有テクスチャ配列上に文字列を描画するために横X縦Yの領域を共有テクスチャ上で確保します。
	/// 空きがなくなった場合はそれまでの描画をフラッシュしてテクスチャの先頭から使用します。
	/// </summary>
	void DrawRange(uint textWidth, uint textHeight, out uint startX, out uint startY, out uint helfInterval)
	{
		// helfInterval of 1 leaves a one-texel border on each side of every slot. Example: on an
		// empty texture, a 100x20 text gets start (1,1) and moves the column to 102. A 950-wide
		// text then fails 102+950+2 <= 1024, so the row moves to 22 and that text starts at
		// (1,23).
		helfInterval = 1;

		uint interval = helfInterval * 2;

		if (currentColumnIndex + textWidth + interval > TextureWidth)
		{
			currentRowIndex += currentMaximumRowHeight + interval;
			currentColumnIndex = currentMaximumRowHeight = 0;
		}

		// When the row cannot fit the height, Flush is called and the cursor returns to the
		// top-left, so later text overwrites earlier slots.
		if (currentRowIndex + textHeight + interval > TextureHeight)
		{
			// クリア 

			this.Flush(true, false);
			currentColumnIndex = currentRowIndex = currentMaximumRowHeight = 0;
		}

		// The returned origin is inside the border, and the cursor moves past the width plus both
		// borders.
		startX = currentColumnIndex + helfInterval;
		startY = currentRowIndex + helfInterval;
		currentColumnIndex += textWidth + interval;

		// The row height follows the tallest slot in the row, so the next row starts below all of
		// them.
		if (textHeight > currentMaximumRowHeight)
		{
			currentMaximumRowHeight = textHeight;
		}
	}

	/// <summary>
	/// 文字列を描画します。
	/// </summary>
	void GlyphRunGeometryDrawer.Draw(
		uint color,
		Font font,
		Font.Typefaces depthStencilMode,
		Font.Typefaces renderMode,
		double fontSize,
		IEnumerable<TextUtility.Glyph> glyphs,
		RotatedRect2D layoutRect,
		Matrix2D transform,
		Rect2D viewportRect,
		uint width,
		uint height)
	{
		DeviceRenderContext profile = RenderContext;

		// Reconstruct must run before DrawRange, because a rebuild resets the packing cursor.
		Reconstruct();

		uint startX, startY, helfInterval;

		this.DrawRange(width, height, out startX, out startY, out helfInterval);

		uint endX = startX + width;
		uint endY = startY + height;

		// The Direct3D 11 side releases with key 1 and the Direct2D side acquires key 1. After
		// EndDraw the keys are exchanged back to 0, and both sides wait without limit.
		if (renderTargetMutex != null)
		{
			renderTargetMutex.ReleaseSync(1);
			direct3DMutex.AcquireSync(1, uint.MaxValue);
		}

		var renderTarget = direct3DRenderTarget;

		renderTarget.BeginDraw();

		try
		{
			// These are the slot's edges widened by helfInterval, so Clear also wipes the border
			// left over from earlier text.
			var inflateX = (int)(startX - helfInterval);
			var inflateY = (int)(startY - helfInterval);
			var inflateWidth = (int)(endX + helfInterval);
			var inflateHeight = (int)(endY + helfInterval);

			RectF areaRect = new RectF(inflateX, inflateY, inflateWidth, inflateHeight);

			// An identity transform keeps the clip and Clear in texture pixels.
			renderTarget.Transform = GeometryConverter.ToDirect2D(Matrix2D.Identity);
			renderTarget.PushAxisAlignedClip(areaRect, AntiAliasMode.Aliased);
			renderTarget.Clear();
			
			try
			{
				Matrix2D matrix;

				{
					// The camera is used with M31 and M32 set to zero and is rotated by the
					// negative viewport angle. The product, read as written, applies the glyph
					// transform, moves viewportRect's origin to zero, applies that matrix, then
					// moves to the slot origin.
					matrix = Camera; matrix.M31 = matrix.M32 = 0;
					var angle = FragmentContext.ViewportRect.Angle;
					
					var inverseOrigin = new GeometryVector2(-viewportRect.Origin.X, -viewportRect.Origin.Y);
					var targetOrigin = new GeometryVector2(startX, startY);
					
					if (angle != 0)
					{
						matrix *= Matrix2D.Rotation(-angle);
					}
					
					matrix = transform * Matrix2D.Translation(inverseOrigin) * matrix * Matrix2D.Translation(targetOrigin);

					renderTarget.Transform = GeometryConverter.ToDirect2D(matrix);

					var color24 = ColorConverter.ToDirect2DColor(color);

					using (SolidColorBrush brush = renderTarget.CreateSolidColorBrush(color24))
					{
						// The brush exists only for this one glyph-run draw and is disposed right
						// after it.
						DrawerSet.Direct2DDrawer.DrawGlyphRun(renderTarget, brush, font, depthStencilMode, renderMode, fontSize, glyphs, transform, viewportRect, width, height);
					}
				}
			}
			finally
			{
				// The pops sit in finally blocks so the clip stack stays balanced and EndDraw
				// still runs if drawing throws.
				renderTarget.PopAxisAlignedClip();
			}
		}
		finally
		{
			renderTarget.EndDraw();
		}

		if (renderTargetMutex != null)
		{
			direct3DMutex.ReleaseSync(0);
			renderTargetMutex.AcquireSync(0, uint.MaxValue);
		}

		// This runs only after the Direct3D 11 side holds key 0 again, and before DrawTexture
		// samples the texture.
		profile.FlushAndWaitForQuery();

		// The glyph-run transform applies only to DrawTexture and is popped in finally.
		this.PushTransform(TextUtility.GetGlyphRunTransform(font, layoutRect, false));

		try
		{
			var startTextureClip = new Vector2(startX, startY);
			var endTextureClip = new Vector2(endX, endY);
			
			// Dividing by TextureWidth gives texture coordinates from 0 to 1. The texture is
			// square, so the same divisor is right for Y. Example: a slot from x=1 to 101 maps to
			// about 0.00098 to 0.0986.
			startTextureClip /= TextureWidth;
			endTextureClip /= TextureWidth;
			
			this.DrawTexture(renderTargetShaderResourceView, startTextureClip, endTextureClip, viewportRect);
		}
		finally
		{
			this.PopTransform();
		}
	}

	#endregion
}
