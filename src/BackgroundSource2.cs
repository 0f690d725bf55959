using System.Windows.Media.Imaging;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;

/// <summary>
/// Direct3D 11 の背景の描画 (<see cref="BackgroundRenderer2"/>、<see cref="BackgroundDrawer"/>) が使う、
/// 三次元の背景とその形の配置を表します。
/// </summary>
internal sealed class BackgroundSource2
{
	private readonly Background3D background;
	private readonly Vector3 planeNormal;
	private readonly double planeDepth;
	private readonly double planeAngle;
	private readonly double planeScale;
	private readonly Vector2 normalContentMapping;
	private readonly bool isColorUpdated;
	private readonly bool isTextureUpdated;

	/// <summary>背景と形の配置、前の描画から変わったものを指定して初期化します。</summary>
	/// <param name="background">描画する背景。</param>
	/// <param name="planeNormal">平面の法線 (円筒と箱では形の中心)。</param>
	/// <param name="planeDepth">視点から平面までの距離 (円筒と箱では形の半径)。</param>
	/// <param name="planeAngle">形の向き (ラジアン)。</param>
	/// <param name="planeScale">画像の一枚が覆う角度の逆数 (円筒を巡る画像の枚数を決めます)。</param>
	/// <param name="normalContentMapping">立方体テクスチャを貼るときのずれ。</param>
	/// <param name="isColorUpdated">色か形が変わり、立方体テクスチャを作り直すかどうか。</param>
	/// <param name="isTextureUpdated">画像が変わり、テクスチャを作り直すかどうか。</param>
	public BackgroundSource2(Background3D background, Vector3 planeNormal, double planeDepth, double planeAngle, double planeScale, Vector2 normalContentMapping, bool isColorUpdated, bool isTextureUpdated)
	{
		this.background = background;
		this.planeNormal = planeNormal;
		this.planeDepth = planeDepth;
		this.planeAngle = planeAngle;
		this.planeScale = planeScale;
		this.normalContentMapping = normalContentMapping;
		this.isColorUpdated = isColorUpdated;
		this.isTextureUpdated = isTextureUpdated;
	}

	/// <summary>描画する背景を取得します。</summary>
	public Background3D Background
	{
		get { return this.background; }
	}

	/// <summary>背景の画像を取得します。画像がない場合は <see langword="null"/> です。</summary>
	public BitmapSource TextureData
	{
		get { return this.background.Image; }
	}

	/// <summary>平面の法線 (円筒と箱では形の中心) を取得します。</summary>
	public Vector3 PlaneNormal
	{
		get { return this.planeNormal; }
	}

	/// <summary>視点から平面までの距離 (円筒と箱では形の半径) を取得します。</summary>
	public double PlaneDepth
	{
		get { return this.planeDepth; }
	}

	/// <summary>形の向き (ラジアン) を取得します。</summary>
	public double PlaneAngle
	{
		get { return this.planeAngle; }
	}

	/// <summary>画像の一枚が覆う角度の逆数を取得します。</summary>
	public double PlaneScale
	{
		get { return this.planeScale; }
	}

	/// <summary>立方体テクスチャを貼るときのずれを取得します。</summary>
	public Vector2 NormalContentMapping
	{
		get { return this.normalContentMapping; }
	}

	/// <summary>色か形が変わり、立方体テクスチャを作り直すかどうかを取得します。</summary>
	public bool IsColorUpdated
	{
		get { return this.isColorUpdated; }
	}

	/// <summary>画像が変わり、テクスチャを作り直すかどうかを取得します。</summary>
	public bool IsTextureUpdated
	{
		get { return this.isTextureUpdated; }
	}
}
