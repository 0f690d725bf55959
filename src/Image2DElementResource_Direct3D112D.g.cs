using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using TrendXDirect3D = CyteNo.TrendX.Graphics.Direct3D;
using TrendXDirect2D = CyteNo.TrendX.Graphics.Direct2D1;
using D2D = Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using D3D = Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using D3D11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using DXGI = Microsoft.WindowsAPICodePack.DirectX.Graphics;

internal sealed class LegacyRotatedImageFragment : Image2DDrawFragment {

  #region Field

  private D3D11.InputLayout _inputLayout;
  private Effect _effect;
  private EffectPass _solidBrushEffectPass;
  private EffectShaderResourceVariable _shaderResourceVariable;

  #endregion

  public LegacyRotatedImageFragment(ElementDrawFragmentContextDirect3D112D context): base(context) {
  }

  private void CreateEffect() {
    if (this._effect != null) {
      return;
    }
    D3D11.D3DDevice device = this.FragmentContext.D3d11Device;
    this._effect = ShaderUtility.CreateEffect(device, GetType(), GeneratedResourceFileNames.Image2DShader, EffectFlags.None);
    this._solidBrushEffectPass = this._effect.Techniques[0].Passes[0];
    EffectConstantBuffer commonConstantBuffer = this._effect.ConstantBuffers[GeneratedResourceFileNames.CommonConstants];
    commonConstantBuffer.ConstantBuffer = this.FragmentContext.CommonConstantBuffer;
    this._shaderResourceVariable = this._effect.Variables[GeneratedResourceFileNames.ColorMapTexture2D].AsShaderResource;
    this._effect.Optimize();

    var elements = new[] {
      new D3D11.InputElementDescription {
        SemanticName = GeneratedResourceFileNames.Position,
        SemanticIndex = 0,
        Format = DXGI.Format.R32G32B32A32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      },
      new D3D11.InputElementDescription {
        SemanticName = GeneratedResourceFileNames.Position,
        SemanticIndex = 1,
        Format = DXGI.Format.R32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      },
      new D3D11.InputElementDescription {
        SemanticName = GeneratedResourceFileNames.Color,
        Format = DXGI.Format.R32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      },
      new D3D11.InputElementDescription {
        SemanticName = GeneratedResourceFileNames.Color,
        SemanticIndex = 1,
        Format = DXGI.Format.R8G8B8A8UInt,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      },
    };
    PassDescription passDescription = this._solidBrushEffectPass.Description;
    this._inputLayout = device.CreateInputLayout(elements, passDescription.IAInputSignature, passDescription.IAInputSignatureSize);
  }

  public override void Reset() {
    if (this._effect != null) {
      this._effect.Dispose();
      this._effect = null;
    }
    if (this._inputLayout != null) {
      this._inputLayout.Dispose();
      this._inputLayout = null;
    }
  }

  public override unsafe void Draw(Image2DElementResourceDirect3D112D resource, double opacity, RotatedRect2D rrect) {
    D3D11.D3DDevice device = this.FragmentContext.D3d11Device;
    D3D11.ShaderResourceView texture = resource.Image.GetTexture(device);
    if (texture == null) {
      uint placeholderColor = 0x40808080;
      using(var brush = this.FragmentContext.CreateSolidBrush(placeholderColor)) {
        this.FragmentContext.FillRotatedRect(brush, rrect);
      }
      return;
    }
    this.CreateEffect();
    D3D11.DeviceContext context = this.FragmentContext.D3d11Context;
    this.FragmentContext.SetBlendMode(true);

    if (this.FragmentContext.SetGeometryMode(GetType(), 0, true, null)) {
      context.IA.InputLayout = this._inputLayout;
      context.IA.PrimitiveTopology = D3D11.PrimitiveTopology.TriangleStrip;
    }

    this._shaderResourceVariable.Resource = texture;
    this._solidBrushEffectPass.Apply(0, context);

    const uint VERTEX_COUNT = 4;
    var vertices = (RotatedImageVertex*)this.FragmentContext.MapCommonVertexBuffer<RotatedImageVertex>(VERTEX_COUNT).ToPointer();
    var v = new RotatedImageVertex {
      Origin = TrendXDirect3D.GeometryConverter.ToDirect3D(rrect.Origin),
      Size = TrendXDirect3D.GeometryConverter.ToDirect3D(rrect.Size),
      Angle = (float)rrect.Angle,
      Depth = (float)opacity,
    };
    *vertices++ = v;
    v.Index = 1;
    *vertices++ = v;
    v.Index = 2;
    *vertices++ = v;
    v.Index = 3;
    *vertices = v;

    uint baseVertexLocation = this.FragmentContext.UnmapCommonVertexBuffer();
    context.Draw(VERTEX_COUNT, baseVertexLocation);
  }

  #region Struct

  private struct RotatedImageVertex {
    public TrendXDirect3D.Vector2 Origin;
    public TrendXDirect3D.Vector2 Size;
    public float Angle;
    public float Depth;
    public uint Index;
    private float _padding;
  }

  #endregion
}

internal sealed class RotatedImageFragmentSelector : ElementDrawFragmentTypeResourceDirect3D112D {

  #region Field

  private Image2DDrawFragment _renderer;
  private Image2DDrawFragment _direct2DRenderer;
  private Image2DDrawFragment Renderer {
    get {
      if (this.DrawsNatively) {
        if (this._renderer != null) {
          return this._renderer;
        }
        Image2DDrawFragment renderer;
        if (this.FeatureLevel >= D3D.FeatureLevel.Ten) {
          renderer = new Image2DDrawFragmentDirect3D11(this.Context);
        } else {
          renderer = new LegacyRotatedImageFragment(this.Context);
        }
        return this._renderer = renderer;
      }
      if (this._direct2DRenderer != null) {
        return this._direct2DRenderer;
      }
      return this._direct2DRenderer = new Image2DFragment(this.Context);
    }
  }

  #endregion

  internal void Draw(Image2DElementResourceDirect3D112D resource, double opacity, RotatedRect2D rrect) {
    this.Renderer.Draw(resource, opacity, rrect);
  }

  protected override void DestroyResource() {
    this.DestroyImageResource();
  }

  private void DestroyImageResource() {
    if (this._renderer != null) {
      this._renderer.Reset();
      this._renderer = null;
    }
    if (this._direct2DRenderer != null) {
      this._direct2DRenderer.Reset();
      this._direct2DRenderer = null;
    }
  }

}

internal sealed class Image2DFragment : Image2DDrawFragment {

  public Image2DFragment(ElementDrawFragmentContextDirect3D112D context): base(context) {
  }

  private void DrawImage(D2D.D2DBitmap bitmap, double opacity, Rect2D rect) {
    this.FragmentContext.D2dRenderTarget.DrawBitmap(
      bitmap,
      (float)opacity,
      D2D.BitmapInterpolationMode.NearestNeighbor,
      TrendXDirect2D.GeometryConverter.ToDirect2D(rect)
    );
  }

  public override void Draw(Image2DElementResourceDirect3D112D resource, double opacity, RotatedRect2D rrect) {
    var renderTarget = this.FragmentContext.D2dRenderTarget;
    var bitmap = resource.Image2.GetBitmap(renderTarget, this.FragmentContext.ImagingFactory);
    if (bitmap == null) {
      uint placeholderColor = 0x40808080;
      using(var brush = this.FragmentContext.CreateSolidBrush(placeholderColor)) {
        this.FragmentContext.FillRotatedRect(brush, rrect);
      }
      return;
    }
    var center = rrect.Center;
    var size = rrect.Size;
    var angle = rrect.Angle;
    var matrix = Matrix2D.Scaling(1, -1) * Matrix2D.Rotation(angle) * Matrix2D.Translation(center);
    var rect = Rect2D.FromCenterSize(Vector2.Zero, size);
    this.FragmentContext.PushTransform(matrix);
    try {
      this.FragmentContext.SetDirect2DGeometryMode();
      this.DrawImage(bitmap, opacity, rect);
    } finally {
      this.FragmentContext.PopTransform();
    }
  }

}
