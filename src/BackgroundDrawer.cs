using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format;
using Matrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using SampleDescription = Microsoft.WindowsAPICodePack.DirectX.Graphics.SampleDescription;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;

/// <summary>
/// 視点を囲む円筒か箱の背景を立方体テクスチャの六つの面へ描く描画の基底です。
/// <see cref="BackgroundRenderer2"/> は、色か形が変わったときに作ったこのテクスチャを毎回の描画で貼ります。
/// </summary>
internal abstract class BackgroundDrawer
{
	/// <summary>立方体テクスチャの一辺のピクセル数です。</summary>
	private const uint FaceSize = 512;

	/// <summary>立方体の面の順 (+X、-X、+Y、-Y、+Z、-Z) の視線と上方向です。</summary>
	private static readonly Vector3[] FaceDirections =
	{
		new Vector3(1, 0, 0), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, -1, 0), new Vector3(0, 0, 1), new Vector3(0, 0, -1),
	};

	private static readonly Vector3[] FaceUps =
	{
		new Vector3(0, 1, 0), new Vector3(0, 1, 0), new Vector3(0, 0, -1), new Vector3(0, 0, 1), new Vector3(0, 1, 0), new Vector3(0, 1, 0),
	};

	private Texture2D cubeTexture;
	private ShaderResourceView textureView;

	/// <summary>
	/// デバイスの機能レベルに合う描画を作成します。六つの面を一度に描くにはハルシェーダー (機能レベル 11) が要り、
	/// それより前の機能レベルでは面ごとに描きます。
	/// </summary>
	public static BackgroundDrawer Create(FeatureLevel featureLevel)
	{
		if (featureLevel < FeatureLevel.Eleven)
		{
			return new BackgroundRenderer();
		}
		return new EffectBackgroundRenderer();
	}

	/// <summary>
	/// 背景を立方体テクスチャへ描き、そのシェーダーリソースビューを返します。単色か平面の背景、画像のない画像の背景は
	/// 立方体に描かないので <see langword="null"/> を返します。描き終えるとこの描画の資源は解放します。
	/// </summary>
	public ShaderResourceView CreateEffectView(ElementDrawFragmentContextDirect3D11 context)
	{
		BackgroundSource2 source = context.BackgroundSource;
		Background3D background = source.Background;
		if (background.Type == Background3DType.Solid || background.ShapeType == Background3DShapeType.Linear)
		{
			return null;
		}
		if (background.Type == Background3DType.Texture && source.TextureData == null)
		{
			return null;
		}

		D3DDevice device = context.D3d11Device;
		Texture2DDescription description = new Texture2DDescription
		{
			Width = FaceSize,
			Height = FaceSize,
			MipLevels = 1,
			ArraySize = 6,
			Format = Format.R8G8B8A8UniformNormalized,
			SampleDescription = new SampleDescription(1, 0),
			Usage = Usage.Default,
			BindingOptions = BindingOptions.RenderTarget | BindingOptions.ShaderResource,
			MiscellaneousResourceOptions = MiscellaneousResourceOptions.TextureCube,
		};
		this.cubeTexture = device.CreateTexture2D(description);
		try
		{
			context.D3d11Context.RS.Viewports = new[] { new Viewport { Width = FaceSize, Height = FaceSize, MaxDepth = 1 } };
			this.DrawBackground(context);
			return device.CreateShaderResourceView(this.cubeTexture);
		}
		finally
		{
			this.ReleaseResources();
		}
	}

	/// <summary>派生クラスで、背景を立方体テクスチャの面へ描きます。</summary>
	protected abstract void DrawBackground(ElementDrawFragmentContextDirect3D11 context);

	/// <summary>立方体テクスチャと背景の画像のテクスチャを解放します。</summary>
	protected virtual void ReleaseResources()
	{
		if (this.textureView != null)
		{
			this.textureView.Dispose();
			this.textureView = null;
		}
		if (this.cubeTexture != null)
		{
			this.cubeTexture.Dispose();
			this.cubeTexture = null;
		}
	}

	/// <summary>
	/// 立方体の各面 (+X、-X、+Y、-Y、+Z、-Z の順) を視点から 90 度の視野で見る、ワールドビュー射影行列を返します。
	/// 背景の形は視点を中心とする単位の大きさです。
	/// </summary>
	protected Matrix[] GetWorldViewProjectionMatrices()
	{
		Matrix4 projection = Matrix4.PerspectiveProjection(AngleType.Pi / 2, 1, 0.1, 10);
		Matrix[] matrices = new Matrix[FaceDirections.Length];
		for (int i = 0; i < matrices.Length; i++)
		{
			matrices[i] = GeometryConverter.ToDirect3D(Matrix4.Look(new Vector3(0, 0, 0), FaceDirections[i], FaceUps[i]) * projection);
		}
		return matrices;
	}

	/// <summary>立方体テクスチャの六つの面をまとめて描く描画先のビューを作成します。</summary>
	protected RenderTargetView CreateRenderTargetView(ElementDrawFragmentContextDirect3D11 context)
	{
		return context.D3d11Device.CreateRenderTargetView(this.cubeTexture, this.GetRenderTargetViewDescription(0, 6));
	}

	/// <summary>立方体テクスチャの一つの面 (0 から 5) の描画先のビューを作成します。</summary>
	protected RenderTargetView GetRenderTargetView(ElementDrawFragmentContextDirect3D11 context, uint subresource)
	{
		return context.D3d11Device.CreateRenderTargetView(this.cubeTexture, this.GetRenderTargetViewDescription(subresource, 1));
	}

	private RenderTargetViewDescription GetRenderTargetViewDescription(uint firstFace, uint faceCount)
	{
		return new RenderTargetViewDescription
		{
			Format = Format.R8G8B8A8UniformNormalized,
			ViewDimension = RenderTargetViewDimension.Texture2DArray,
			Texture2DArray = new Texture2DArrayRenderTargetView { MipSlice = 0, FirstArraySlice = firstFace, ArraySize = faceCount },
		};
	}

	/// <summary>背景の画像のテクスチャのビューを取得します。初めて求められたときに作ります。画像がない場合は <see langword="null"/> です。</summary>
	protected ShaderResourceView GetTextureView(ElementDrawFragmentContextDirect3D11 context)
	{
		if (this.textureView == null && context.BackgroundSource.TextureData != null)
		{
			D3DDevice device = context.D3d11Device;
			using (Texture2D texture = TextureUtility.CreateTexture(device, context.BackgroundSource.TextureData, 1))
			{
				this.textureView = device.CreateShaderResourceView(texture);
			}
		}
		return this.textureView;
	}
}
