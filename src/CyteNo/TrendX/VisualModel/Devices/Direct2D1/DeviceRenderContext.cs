using System.Threading;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.VisualModel.Base2D;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;
using D3D10 = Microsoft.WindowsAPICodePack.DirectX.Direct3D10;
using D2DGeometry = Microsoft.WindowsAPICodePack.DirectX.Direct2D1.Geometry;
using FontStyle = Microsoft.WindowsAPICodePack.DirectX.DirectWrite.FontStyle;
using ImagingFactory = Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent.ImagingFactory;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	/// <summary>
	/// Direct2D で描画する描画先が共有するデバイスのコンテキストです。Direct2D、DirectWrite、WIC のファクトリ、
	/// ストローク スタイルとフォント フェイスのキャッシュ、終端記号とマーカーの形を持ちます。Windows Vista 以降では、
	/// 描いた面を WPF の D3DImage へ渡すための Direct3D 10.1 と Direct3D 9Ex のデバイスも作ります。
	/// </summary>
	public sealed class DeviceRenderContext : DeviceRenderContextBase
	{
		private const int StrokeStyleCacheCount = 50;
		private const int FontFaceCacheCount = 50;

		private readonly object syncRoot = new object();
		private ResourceCacher<StrokeStyle2, StrokeStyleValue> strokeStyles;
		private ResourceCacher<FontKey, FontFaceValue> fontFaces;
		private GeometryCache terminalGeometries;
		private MarkerGeometryCache markerGeometries;
		private Direct3DEx d3d9Ex;
		private Win32Window nullWindow;

		/// <summary>Direct2D のファクトリを取得します。</summary>
		public D2DFactory D2dFactory { get; private set; }

		/// <summary>DirectWrite のファクトリを取得します。</summary>
		public DWriteFactory DWriteFactory { get; private set; }

		/// <summary>WIC のファクトリを取得します。</summary>
		public ImagingFactory ImagingFactory { get; private set; }

		/// <summary>面を共有するための Direct3D 10.1 のデバイスを取得します。作れなかった場合は <see langword="null"/> です。</summary>
		public D3D10.D3DDevice1 D3d10Device { get; private set; }

		/// <summary>D3DImage へ面を渡すための Direct3D 9Ex のデバイスを取得します。作れなかった場合は <see langword="null"/> です。</summary>
		public DeviceEx D3d9Device { get; private set; }

		/// <summary>Direct3D 10.1 のデバイスの機能レベルを取得します。</summary>
		public D3D10.FeatureLevel FeatureLevel { get; private set; }

		/// <summary>ファクトリを作り、Windows Vista 以降では面を共有するデバイスを作ります。共有できなければデバイスは作りません。</summary>
		public override void CreateResources()
		{
			this.D2dFactory = D2DFactory.CreateFactory(D2DFactoryType.Multithreaded, new FactoryOptions(DebugLevel.None));
			this.DWriteFactory = DWriteFactory.CreateFactory();
			this.ImagingFactory = ImagingFactory.Create();

			if (OperatingSystemUtility.IsVistaOver)
				this.CreateDevices();
		}

		private void CreateDevices()
		{
			try
			{
				using (var factory = Microsoft.WindowsAPICodePack.DirectX.Graphics.Factory1.Create())
				{
					var level = Microsoft.WindowsAPICodePack.DirectX.Direct3D.FeatureLevel.TenOne;
					this.D3d10Device = D3D10.D3DDevice1.CreateDevice1(factory.Adapters[0], D3D10.DriverType.Hardware, null, D3D10.CreateDeviceOptions.SupportBgra, level);
					this.FeatureLevel = (D3D10.FeatureLevel)level;
				}

				this.d3d9Ex = Direct3DEx.Create();
				this.nullWindow = Win32Window.CreateNullWindow();
				var parameters = new PresentationParameters { IsWindowed = true, BackBufferWidth = 1, BackBufferHeight = 1, BackBufferFormat = Format.X8R8G8B8, SwapEffect = SwapEffect.Discard };
				this.D3d9Device = new DeviceEx(this.d3d9Ex, this.d3d9Ex.Adapters[0], DeviceType.Hardware, this.nullWindow, CreateFlags.FpuPreserve | CreateFlags.Multithreaded | CreateFlags.HardwareVertexProcessing, parameters);
				// A device pair that cannot share a surface is of no use for the D3DImage.
				SharedSurfaceContext.ProbeSharedSurface(this.D3d10Device, this.D3d9Device);
			}
			catch (Direct3DException)
			{
				this.DestroyDevices();
			}
		}

		/// <summary>キャッシュ、デバイス、ファクトリを解放します。</summary>
		public override void DestroyResources()
		{
			lock (this.syncRoot)
			{
				if (this.strokeStyles != null)
				{
					this.strokeStyles.Dispose();
					this.strokeStyles = null;
				}

				if (this.fontFaces != null)
				{
					this.fontFaces.Dispose();
					this.fontFaces = null;
				}

				if (this.terminalGeometries != null)
				{
					this.terminalGeometries.Dispose();
					this.terminalGeometries = null;
				}

				if (this.markerGeometries != null)
				{
					this.markerGeometries.Dispose();
					this.markerGeometries = null;
				}
			}

			this.DestroyDevices();
			if (this.ImagingFactory != null)
			{
				this.ImagingFactory.Dispose();
				this.ImagingFactory = null;
			}

			if (this.DWriteFactory != null)
			{
				this.DWriteFactory.Dispose();
				this.DWriteFactory = null;
			}

			if (this.D2dFactory != null)
			{
				this.D2dFactory.Dispose();
				this.D2dFactory = null;
			}
		}

		private void DestroyDevices()
		{
			if (this.D3d9Device != null)
			{
				this.D3d9Device.Dispose();
				this.D3d9Device = null;
			}

			if (this.nullWindow != null)
			{
				this.nullWindow.Dispose();
				this.nullWindow = null;
			}

			if (this.d3d9Ex != null)
			{
				this.d3d9Ex.Dispose();
				this.d3d9Ex = null;
			}

			if (this.D3d10Device != null)
			{
				this.D3d10Device.Dispose();
				this.D3d10Device = null;
			}
		}

		/// <summary>
		/// 端と角の形、点線の模様からストローク スタイルを取得します。同じ組み合わせのスタイルは使い回します。
		/// 模様は線の太さを 1 とした長さで、<see langword="null"/> なら実線です。
		/// </summary>
		public StrokeStyleValue CreateStrokeStyle(CapStyle startCap, CapStyle endCap, LineJoin lineJoin, float[] dashes)
		{
			lock (this.syncRoot)
			{
				if (this.strokeStyles == null)
					this.strokeStyles = new ResourceCacher<StrokeStyle2, StrokeStyleValue>(StrokeStyleCacheCount, this.CreateStrokeStyleCore);

				return this.strokeStyles.GetValue(new StrokeStyle2(startCap, endCap, lineJoin, dashes));
			}
		}

		/// <summary>両端が平らで角がとがった、点線の模様のストローク スタイルを取得します。</summary>
		public StrokeStyleValue CreateStrokeStyle(float[] dashes)
		{
			return this.CreateStrokeStyle(CapStyle.Flat, CapStyle.Flat, LineJoin.Miter, dashes);
		}

		/// <summary>両端が同じ形で角がとがった、点線の模様のストローク スタイルを取得します。</summary>
		public StrokeStyleValue CreateStrokeStyle(CapStyle cap, float[] dashes)
		{
			return this.CreateStrokeStyle(cap, cap, LineJoin.Miter, dashes);
		}

		private StrokeStyleValue CreateStrokeStyleCore(StrokeStyle2 key)
		{
			// Dashes end with flat caps; a custom pattern starts half a dash early so that the
			// first dash is centred on the start point.
			DashStyle dashStyle = key.DashPattern != null ? DashStyle.Custom : DashStyle.Solid;
			float offset = key.DashPattern != null ? key.DashPattern[0] / 2f : 0f;
			var properties = new StrokeStyleProperties(key.StartCap, key.EndCap, CapStyle.Flat, key.Join, 10f, dashStyle, offset);
			return new StrokeStyleValue(this.D2dFactory.CreateStrokeStyle(properties, key.DashPattern));
		}

		/// <summary>
		/// 名前と太さ、幅、字体からフォント フェイスを取得します。同じ組み合わせのフェイスは使い回します。
		/// 見つからない名前のフォントには、システムのフォントの最初のものを使います。
		/// </summary>
		public FontFaceValue CreateFontFace(string familyName, FontWeight weight, FontStretch stretch, FontStyle style)
		{
			lock (this.syncRoot)
			{
				if (this.fontFaces == null)
					this.fontFaces = new ResourceCacher<FontKey, FontFaceValue>(FontFaceCacheCount, this.CreateFontFaceCore);

				return this.fontFaces.GetValue(new FontKey(familyName, weight, stretch, style));
			}
		}

		private FontFaceValue CreateFontFaceCore(FontKey key)
		{
			var collection = this.DWriteFactory.SystemFontFamilyCollection;
			int index = collection.IndexOf(key.familyName);
			var family = collection[index == -1 ? 0 : index];
			using (var font = family.GetFirstMatchingFont(key.weight, key.stretch, key.style))
				return new FontFaceValue(font.CreateFontFace());
		}

		/// <summary>事前定義済みの終端記号のデバイスの形を取得します。</summary>
		/// <param name="type">終端記号の種類。</param>
		/// <param name="clips">線がこの終端記号と重なる部分を抜き取るかどうか。</param>
		/// <param name="fills">この終端記号を塗るかどうか。</param>
		public D2DGeometry GetTerminalDeviceGeometry(TerminalType type, out bool clips, out bool fills)
		{
			lock (this.syncRoot)
			{
				if (this.terminalGeometries == null)
					this.terminalGeometries = new GeometryCache(this);
			}

			return this.terminalGeometries.GetGeometry(type, out clips, out fills);
		}

		/// <summary>事前定義済みのマーカーのデバイスの形を取得します。原点を中心に、大きさは約 1 です。</summary>
		/// <param name="type">マーカーの種類。</param>
		public D2DGeometry GetMarkerDeviceGeometry(MarkerType type)
		{
			lock (this.syncRoot)
			{
				if (this.markerGeometries == null)
					this.markerGeometries = new MarkerGeometryCache(this);
			}

			return this.markerGeometries.GetGeometry(type);
		}
	}
}
