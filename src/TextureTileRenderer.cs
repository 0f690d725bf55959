/*
 * Draws a textured tile through a Direct3D 11 effect. The first draw builds the effect, its single
 * pass and the input layout. After that, each DrawTexturedQuad call binds the texture and a
 * sampler picked by tile type through the base class, writes two vertices into the draw context's
 * shared vertex buffer, and issues the draw. Reset releases the effect and layout and then the
 * base samplers, so the next draw builds all of them again. The geometry constants come from the
 * draw context's common constant buffer, not from this class.
 */
using System;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Vector2 = CyteNo.TrendX.Math.Geometry.Vector2;

internal sealed class TextureTileRenderer
	: TileRendererBase
{
	public TextureTileRenderer(
		ElementDrawFragmentContextDirect3D112D elementDrawFragmentContext
	)
		: base( elementDrawFragmentContext )
	{
	}

	/// <summary>
	/// The null check on effect makes this a one-time build. After Reset clears effect, the next
	/// draw rebuilds everything. DrawTexturedQuad calls this first because every later step uses
	/// effectPass, the variables and vertexLayout.
	/// </summary>
	private void CreateDeviceDependent()
	{
		if( this.effect != null ){
			return;
		}

		D3DDevice device			= base.DrawContext.D3d11Device;
		
		// エフェクトフレームワークのロードと初期化。

		string resourceName	= TextureMaterialSamplerStateTypeResourceDirect3D11.GetResourceName<TextureTileRenderer>();

		// The effect is loaded for this renderer's type under the resource name fetched just
		// above.
		this.effect = ShaderUtility.CreateEffect( device, this.GetType(), resourceName );

		// Only the first technique and its first pass are used. Their input signature is needed
		// below to create the layout.
		var effectTechnique						= this.effect.Techniques[0u];
		this.effectPass							= effectTechnique.Passes[0u];
		
		// Binding the context's shared common constant buffer means this renderer reads geometry
		// constants that the draw context owns and fills.
		EffectConstantBuffer effectGeometryConstantBuffer	= effect.ConstantBuffers["Geometry"];
		effectGeometryConstantBuffer.ConstantBuffer
			= base.DrawContext.CommonConstantBuffer;

		// The same effect variable is viewed twice: as a shader resource for the texture and as a
		// sampler for its addressing state.
		this.effectResourceTextureVariable		= effect.Variables["ResourceTexture"].AsShaderResource;
		this.effectResourceTextureSampler		= effect.Variables["ResourceTexture"].AsSampler;

		// Optimize runs only after all constant buffer and variable lookups are done.
		effect.Optimize();

		// 頂点バッファとその要素の設定
		var vertexElements = new InputElementDescription[]{
			new InputElementDescription(){
				SemanticName			= TextureMaterialSamplerStateTypeResourceDirect3D11.GetResourceName<TextureTileRenderer>(),
				Format					= Format.R32G32Float,
				AlignedByteOffset		= Direct3DConstants.AppendAlignedElement
			},
			new InputElementDescription(){
				SemanticName			= TextureMaterialSamplerStateTypeResourceDirect3D11.GetResourceName<TextureTileRenderer>(),
				SemanticIndex			= 0u,
				Format					= Format.R32G32Float,
				AlignedByteOffset		= Direct3DConstants.AppendAlignedElement
			},
			new InputElementDescription(){
				SemanticName			= TextureMaterialSamplerStateTypeResourceDirect3D11.GetResourceName<TextureTileRenderer>(),
				SemanticIndex			= 1u,
				Format					= Format.R32G32B32Float,
				AlignedByteOffset		= Direct3DConstants.AppendAlignedElement
			},
			new InputElementDescription(){
				SemanticName			= TextureMaterialSamplerStateTypeResourceDirect3D11.GetResourceName<TextureTileRenderer>(),
				Format					= Format.R32Float,
				AlignedByteOffset		= Direct3DConstants.AppendAlignedElement
			}
		};

		// The layout is checked against the pass's input signature, so vertexElements must agree
		// with the shader's vertex input.
		PassDescription passDescription = this.effectPass.Description;
		this.vertexLayout
			= device.CreateInputLayout(
				vertexElements,
				passDescription.IAInputSignature,
				passDescription.IAInputSignatureSize
			);
	}

	/// <summary>
	/// Own resources are disposed and nulled first, then base.Reset drops the cached samplers.
	/// </summary>
	public override void Reset()
	{
		if( this.effect != null ){
			this.effect.Dispose();
			this.effect = null;
		}

		if( this.vertexLayout != null ){
			this.vertexLayout.Dispose();
			this.vertexLayout = null;
		}

		base.Reset();
	}

	public override unsafe void DrawTexturedQuad(
		ShaderResourceView textureResourceView,
		Vector2			resourceSize,
		double			resourceSizeDrawingTilt,
		TextureTileType drawContentType,
		Vector2			minDrawedResourceSize,
		Vector2			resourceOrigin,
		double			resourceOriginDrawingTilt,
		Rect2D			displayableArea
	)
	{
		// 描画要素共通の準備
		this.CreateDeviceDependent();

		DeviceContext context = base.DrawContext.D3d11Context;
		// Blending is switched on for every draw.
		base.DrawContext.SetBlendMode( true );

		// The input layout and topology are set only when SetGeometryMode returns true for this
		// type and index 0.
		if(
			base.DrawContext.SetGeometryMode(
				this.GetType(),
				0u,
				true
			)
		){
			// 頂点フォーマットの設定
			context.IA.InputLayout		= this.vertexLayout;
			context.IA.PrimitiveTopology= Microsoft.WindowsAPICodePack.DirectX.Direct3D11.PrimitiveTopology.LineList;
		}

		// パスの適用
		effectResourceTextureVariable.Resource  = textureResourceView;
		// The sampler is chosen per call from drawContentType. An out-of-range type gets the Tile
		// sampler from the base class.
		effectResourceTextureSampler.SetSampler( 0u, GetSampler( drawContentType ) );

		// Apply comes after the texture and sampler are assigned, so the pass uses this call's
		// values.
		this.effectPass.Apply( 0u, context );

		// 頂点バッファマッピングと頂点データの作成。
		uint needVertexCount = 2u;
		// Space for two TileVertex entries is reserved in the shared vertex buffer. Its start
		// index comes back from the unmap below.
		IntPtr vertexOffsetPointer = base.DrawContext.MapCommonVertexBuffer<TileVertex>(needVertexCount);
		var vertexPointer = (TileVertex*)vertexOffsetPointer.ToPointer();

		// The first vertex packs the area origin, the resource size, the minimum drawn size, and
		// the size tilt as a float in the Opacity field.
		vertexPointer->Position			= displayableArea.Origin.ToDirect3D();
		vertexPointer->Offset			= resourceSize.ToDirect3D();
		vertexPointer->Extent			= minDrawedResourceSize.ToDirect3D();
		vertexPointer->Opacity			= (float)resourceSizeDrawingTilt;

		// Advancing the typed pointer moves forward by one TileVertex to the second slot.
		vertexPointer++;

		// The second vertex packs the area size, the resource origin, and the origin tilt in
		// Rotation.
		vertexPointer->Position			= displayableArea.Size.ToDirect3D();
		vertexPointer->Extent			= resourceOrigin.ToDirect3D();
		vertexPointer->Rotation			= (float)resourceOriginDrawingTilt;

		// The buffer must be unmapped before Draw. The returned location is where this call's two
		// vertices begin.
		uint startVertexLocation = base.DrawContext.UnmapCommonVertexBuffer();

		// 描画の実行
		context.Draw( needVertexCount, startVertexLocation );
	}

	// 頂点のレイアウトを決める
	private struct TileVertex {
		/// <summary>
		/// The fields are written through a raw pointer, so their declaration order fixes the byte
		/// layout the GPU reads.
		/// </summary>
		public CyteNo.TrendX.Graphics.Direct3D.Vector2	Position;
		public CyteNo.TrendX.Graphics.Direct3D.Vector2	Offset;
		public CyteNo.TrendX.Graphics.Direct3D.Vector2	Extent;
		public float	Rotation;
		public float	Opacity;
		private float	reserve;
	};
	
	/// <summary>
	/// Also serves as the built flag checked by CreateDeviceDependent.
	/// </summary>
	Effect									effect								= null;
	EffectPass								effectPass							= null;
	
	EffectShaderResourceVariable			effectResourceTextureVariable		= null;
	EffectSamplerVariable					effectResourceTextureSampler		= null;
	
	InputLayout								vertexLayout						= null;
}
