/*
 * Draws one textured rectangle per call as a four-vertex triangle strip, using a sprite effect and
 * an input layout that are built on the first draw. DrawTexture calls InitializeEffect, sets
 * premultiplied-alpha blending and switches the render stage. It then converts the bound's
 * opposite corners and fills four QuadVertex records in mapped vertex memory. It draws them from
 * the offset that UnmapVertices returns. ReleaseResources disposes and nulls the effect and
 * layout, so they are built again on the next draw.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;

using GraphicsDirect3D11 = CyteNo.TrendX.Graphics.Direct3D11;
using Geometry2D = CyteNo.TrendX.Math.Geometry2D;
using Geometry3D = CyteNo.TrendX.Math.Geometry3D;
using DirectnD = CyteNo.TrendX.Graphics.Direct3D;
using Direct2D1 = CyteNo.TrendX.Graphics.Direct2D1;
using Wpf2D = CyteNo.TrendX.VisualModel.Devices.Wpf2D;

/// <summary>
/// 네 정점의 사각형으로 Direct3D 11 를 이용해서 텍스처를 렌더링 하기 위한 드로어입니다.
/// </summary>
internal sealed class QuadDrawer : SharedTextureRenderer
{
	/// <summary>
	/// 인풋 레이아웃
	/// </summary>
	private InputLayout _inputLayout;

	/// <summary>
	/// 스프라이트 효과
	/// </summary>
	private GraphicsDirect3D11.Effect _spriteEffect;

	/// <summary>
	/// 스프라이트 효과의 기본 패스
	/// </summary>
	private GraphicsDirect3D11.EffectPass _defaultEffectPass;

	/// <summary>
	/// <see cref="QuadDrawer"/> 클래스의 새 인스턴스를 초기화합니다.
	/// </summary>
	public QuadDrawer(GeometryDrawers owner)
		: base(owner)
	{
	}

	/// <summary>
	/// 스프라이트 효과를 초기화합니다.
	/// </summary>
	private void InitializeEffect(ShaderResourceView shaderResource)
	{
		// Building runs only while the effect is null. The view passed on that first call is the
		// only one this method stores in the effect variable.
		if (_spriteEffect != null)
		{
			return;
		}

		var d3d11Device = FragmentContext.D3d11Device;

		// Effect 를 초기화합니다.
		var effectType = GetType();
		// The effect file is derived from the runtime type with the Sprite prefix.
		var effectFileName = ModelViewControlDirect3D112D.GetFullEffectFileName(effectType, GraphicsDirect3D11.EffectTypePrefix.Sprite);
		var spriteEffectConstantNames = ModelViewControlDirect3D112D.EffectConstantNames._.SpriteEffect;
		_spriteEffect = GraphicsDirect3D11.ShaderUtility.CreateEffect(d3d11Device, effectType, effectFileName, GraphicsDirect3D11.EffectFlags.None);
		_defaultEffectPass = _spriteEffect.Techniques[0].Passes[0];
		GraphicsDirect3D11.EffectConstantBuffer spriteEffectConstantBuffer = _spriteEffect.ConstantBuffers[spriteEffectConstantNames.ConstantData];
		var spriteEffectVariable = _spriteEffect.Variables[spriteEffectConstantNames.SpriteTexture].AsShaderResource;

		// The base ConstantBuffer is shared with the effect, so data the base writes there reaches
		// the shader.
		spriteEffectConstantBuffer.ConstantBuffer = ConstantBuffer;
		spriteEffectVariable.Resource = shaderResource;
		_spriteEffect.Optimize();

		// 스프라이트에 적용할 인풋 그리기 층을 초기화합니다.
		InputElementDescription[] inputLayoutElementDescriptions = new InputElementDescription[2];
		// The two-float position and two-float texture coordinate are placed back to back by
		// AppendAlignedElement.
		inputLayoutElementDescriptions[0] = new InputElementDescription
		{
			SemanticName = ModelViewControlDirect3D112D.VertexAttributeNames.TextPosition,
			Format = Format.R32G32Float,
			AlignedByteOffset = GraphicsDirect3D11.Direct3DConstants.AppendAlignedElement
		};
		inputLayoutElementDescriptions[1] = new InputElementDescription
		{
			SemanticName = ModelViewControlDirect3D112D.VertexAttributeNames.TextCoordinate,
			Format = Format.R32G32Float,
			AlignedByteOffset = GraphicsDirect3D11.Direct3DConstants.AppendAlignedElement,
		};
		// The layout is validated against the first pass's input signature, so this must follow
		// effect creation.
		GraphicsDirect3D11.PassDescription passDescription = _defaultEffectPass.Description;
		_inputLayout = d3d11Device.CreateInputLayout(inputLayoutElementDescriptions, passDescription.IAInputSignature, passDescription.IAInputSignatureSize);
	}

	/// <summary>
	/// 사용한 리소스를 해제합니다.
	/// </summary>
	public override void ReleaseResources()
	{
		// 스프라이트 효과를 제거합니다.
		if (_spriteEffect != null)
		{
			// Each field is nulled after Dispose so that InitializeEffect rebuilds it later.
			_spriteEffect.Dispose();
			_spriteEffect = null;
		}

		// 스프라이트 Input Layout 를 삭제합니다.
		if (_inputLayout != null)
		{
			_inputLayout.Dispose();
			_inputLayout = null;
		}

		base.ReleaseResources();
	}

	/// <summary>
	/// 한 Draw 호출의 스프라이트를 그립니다.
	/// </summary>
	protected override unsafe void DrawTexture(ShaderResourceView shaderResourceView, DirectnD.Vector2 textureCorner1, DirectnD.Vector2 textureCorner2, Geometry2D.Rect2D bound)
	{
		InitializeEffect(shaderResourceView);

		var d3d11DeviceContext = FragmentContext.D3d11Context;
		SetBlendMode(BlendMode.PremultipliedAlpha);
		// When ChangeStage returns true, the layout and strip topology are rebound below;
		// otherwise they are not set here.
		bool calledBeginOnCachedAttributes = ChangeStage(RenderStage.Default, true);

		if (calledBeginOnCachedAttributes)
		{
			d3d11DeviceContext.IA.InputLayout = _inputLayout;
			d3d11DeviceContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
		}

		// The pass is applied after a stage change or whenever a non-null view is passed.
		if (calledBeginOnCachedAttributes || shaderResourceView != null)
		{
			_defaultEffectPass.Apply(0, d3d11DeviceContext);
		}

		#region 사각형 기준 정점 좌표를 계산함.

		// Only two corners are converted, the origin and origin plus size; the other two corners
		// are mixed from their X and Y values.
		DirectnD.Vector2 boundPoint2 = DirectnD.GeometryConverter.ToDirect3D(bound.Origin);
		DirectnD.Vector2 boundPoint3 = DirectnD.GeometryConverter.ToDirect3D(bound.Origin + bound.Size);
		#endregion

		#region 사각형을 그림

		// A strip of four vertices gives two triangles. For converted corners (10,20) and (40,60),
		// the vertices are written in the order (10,20), (40,20), (10,60), (40,60).
		const uint vertexCount = 4u;
		var drawVertices = (QuadVertex*)MapVertices<QuadVertex>(vertexCount).ToPointer();

		drawVertices->Position = boundPoint2;
		drawVertices->TexCoord = textureCorner1;
		// The pointer advances by one QuadVertex after each corner, and exactly four are written
		// to match vertexCount.
		++drawVertices;

		drawVertices->Position = new DirectnD.Vector2(boundPoint3.X, boundPoint2.Y);
		// Texture coordinates follow the same corner mix. With corners (0,0) and (1,1), this
		// vertex gets (1,0), and the next two get (0,1) and (1,1).
		drawVertices->TexCoord = new DirectnD.Vector2(textureCorner2.X, textureCorner1.Y);
		++drawVertices;

		drawVertices->Position = new DirectnD.Vector2(boundPoint2.X, boundPoint3.Y);
		drawVertices->TexCoord = new DirectnD.Vector2(textureCorner1.X, textureCorner2.Y);
		++drawVertices;

		drawVertices->Position = boundPoint3;
		drawVertices->TexCoord = textureCorner2;

		// UnmapVertices must follow all four writes, and its result is the start offset passed to
		// Draw.
		uint vertexStartOffset = UnmapVertices();
		d3d11DeviceContext.Draw((uint)vertexCount, vertexStartOffset);
		#endregion
	}

	/// <summary>
	/// 정점 데이터 형식입니다.
	/// </summary>
	private struct QuadVertex
	{
		/// <summary>
		/// 정점 위치 (D3D-를 따릅니다.)
		/// </summary>
		public DirectnD.Vector2 Position;
		/// <summary>
		/// 정점 텍스처 좌표 (D3D-를 따릅니다.)
		/// </summary>
		public DirectnD.Vector2 TexCoord;
		private float unused0;
		private float unused1;
		private float unused2;
		private float unused3;
	}
}
