/*
 * Keeps one lazily created sampler state per tile type, each with the address modes that give that
 * tiling or mirroring. GetSampler allocates the cache on first use and sends out-of-range types to
 * the Tile sampler. FetchSamplerState fills and returns cache slots. Reset disposes whatever was
 * created, and the next GetSampler starts a fresh cache.
 */
using System.Linq;
using Microsoft.WindowsAPICodePack.DirectX;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

// D3D11ではテクスチャの参照は、シェーダリソースビュー+サンプラステートで成り立っている。
// そこでテクスチャの縮退(タイル)モードごとに別のアドレスモードを持つサンプラステートを
// 用意することで、様々なテクスチャの縮退(タイル)モードを実現する。
//
// 具体的にはセットアップ時に構成するサンプラステートを動的に選択するというやり方で切り替えを
// 行うことにした。

internal abstract class TileRendererBase
	: ElementDrawFragment
{
	/// <summary>
	/// The cache is indexed by the tile type's integer value. The switch below handles five types.
	/// </summary>
	private const int SamplerStateArrayCount = 5;

	/// <summary>
	/// Stays null until the first GetSampler call and goes back to null after Reset.
	/// </summary>
	private SamplerState[] samplerStateArray		= null;

	public override void Reset()
	{
		// 生成したサンプラステートを破棄する。
		if( samplerStateArray != null ){
			// Slots are filled only on demand, so empty entries are skipped.
			foreach( SamplerState sampler in samplerStateArray.Where(item => item != null) ){
				sampler.Dispose();
			}
			samplerStateArray = null;
		}
	}

	public abstract void DrawTexturedQuad(
		ShaderResourceView textureResourceView,
		Vector2 resourceSize,
		double resourceSizeDrawingTilt,
		TextureTileType drawContentType,
		Vector2 minDrawedResourceSize,
		Vector2 resourceOrigin,
		double resourceOriginDrawingTilt,
		Rect2D displayableArea
	);

	protected TileRendererBase(
		ElementDrawFragmentContextDirect3D112D elementDrawFragmentContext
	)
		: base( elementDrawFragmentContext )
	{
	}

	/// <summary>
	/// Expects a non-null cache and an in-range index, both guaranteed by GetSampler.
	/// </summary>
	private SamplerState FetchSamplerState( TextureTileType drawContentType )
	{
		int typeIndex = (int)drawContentType;

		// 既に作成済みならフェッチして戻るだけ。
		SamplerState existingSamplerState = samplerStateArray[typeIndex];
		if( existingSamplerState != null ){
			return existingSamplerState;
		}

		// 作成していなければ作成する。

		D3DDevice device = base.DrawContext.D3d11Device;
		// These settings are shared by every tile type: linear minification and magnification,
		// point mip selection, W clamped, and an unbounded level-of-detail range.
		var description = new SamplerDescription(){
			Filter				= Filter.MinMagLinearMipPoint,
			AddressW			= TextureAddressMode.Clamp,
			MinimumLevelOfDetail	= float.MinValue,
			MaximumLevelOfDetail	= float.MaxValue,
		};

		switch( drawContentType ){
			case TextureTileType.None:
				// Direct3D 10.0 未満の機能レベルでは境界色を使わない。
				if( (int)base.FeatureLevel < 0xA000 ){
					description.AddressU	= TextureAddressMode.Clamp;
					description.AddressV	= TextureAddressMode.Clamp;
				}
				else{
					description.AddressU	= TextureAddressMode.Border;
					description.AddressV	= TextureAddressMode.Border;
				}
				break;

			// Wrap repeats the texture on both axes.
			case TextureTileType.Tile:
				description.AddressU	= TextureAddressMode.Wrap;
				description.AddressV	= TextureAddressMode.Wrap;
				break;

			// FlipX mirrors every other copy horizontally and repeats plainly vertically. FlipY is
			// the reverse, and FlipXY mirrors on both axes.
			case TextureTileType.FlipX:
				description.AddressU	= TextureAddressMode.Mirror;
				description.AddressV	= TextureAddressMode.Wrap;
				break;

			case TextureTileType.FlipY:
				description.AddressU	= TextureAddressMode.Wrap;
				description.AddressV	= TextureAddressMode.Mirror;
				break;

			case TextureTileType.FlipXY:
				description.AddressU	= TextureAddressMode.Mirror;
				description.AddressV	= TextureAddressMode.Mirror;
				break;
		}

		SamplerState samplerState = device.CreateSamplerState( description );
		// Caching the result means later calls for this type return the same object until Reset.
		samplerStateArray[typeIndex] = samplerState;
		return samplerState;
	}


	protected SamplerState GetSampler( TextureTileType drawContentType )
	{
		// 初回の場合はサンプラステートの配列を作成する。
		if( samplerStateArray == null ){
			samplerStateArray = new SamplerState[ SamplerStateArrayCount ];
		}

		int typeIndex = (int)drawContentType;
		// For example, a type value of -1 or 7 falls outside the five slots and gets the Tile
		// sampler.
		if( typeIndex < 0 || samplerStateArray.Length <= typeIndex ){
			return FetchSamplerState( TextureTileType.Tile );
		}

		return FetchSamplerState( drawContentType );
	}
}
