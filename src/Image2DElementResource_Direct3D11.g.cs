using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D11;
using TrendXDirect3D = CyteNo.TrendX.Graphics.Direct3D;
using D3D = Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using D3D11 = Microsoft.WindowsAPICodePack.DirectX.Direct3D11;

internal abstract class ElementDrawFragmentBase {

  #region Field

  private readonly ElementDrawFragmentContextDirect3D11 _context;

  #endregion

  protected ElementDrawFragmentBase(ElementDrawFragmentContextDirect3D11 context) {
    this._context = context;
  }

  protected ElementDrawFragmentContextDirect3D11 Context {
    get {
      return this._context;
    }
  }

  protected DeviceRenderContext RenderContext {
    get {
      return this.Context.RenderContext;
    }
  }

  protected DeviceRenderTargetContext RenderTargetContext {
    get {
      return this.Context.RenderTargetContext;
    }
  }

  protected D3D11.D3DDevice Device {
    get {
      return this.Context.D3d11Device;
    }
  }

  protected D3D11.DeviceContext DeviceContext {
    get {
      return this.Context.D3d11Context;
    }
  }

  private D3D.FeatureLevel FeatureLevel {
    get {
      return this.RenderContext.FeatureLevel;
    }
  }

  public virtual void Refresh() {
  }
}

internal abstract class RotatedRectDrawer : ElementDrawFragmentBase {

  protected abstract void DrawRect(uint startColor, uint endColor, Rect2D rect, double angle);

  protected RotatedRectDrawer(ElementDrawFragmentContextDirect3D11 context): base(context) {
  }

  public static RotatedRectDrawer Create(ElementDrawFragmentContextDirect3D11 context) {
    DeviceRenderContext renderContext = context.RenderContext;
    if (renderContext.FeatureLevel < D3D.FeatureLevel.Ten) {
      return new RectDrawFragment(context);
    }
    return new ShaderRotatedRectDrawer(context);
  }

  public void Draw(uint startColor, uint endColor, Rect2D rect, double angle) {
    this.Context.ActivateTransform();
    this.DrawRect(startColor, endColor, rect, angle);
  }
}

internal sealed class ShaderRotatedRectDrawer : RotatedRectDrawer {

  public ShaderRotatedRectDrawer(ElementDrawFragmentContextDirect3D11 context): base(context) {
  }

  private void CreateConstantBuffer() {
    D3D11.D3DDevice device = this.Context.D3d11Device;
    this.ConstantBuffer = new ConstantBuffer<RotatedRectConstants>(device, true);
  }

  private void DestroyConstantBuffer() {
    if (this.ConstantBuffer == null) {
      return;
    }
    this.ConstantBuffer.Dispose();
    this.ConstantBuffer = null;
  }

  private void CreateEffect() {
    if (this._effect != null) {
      return;
    }
    this.CreateConstantBuffer();
    D3D11.D3DDevice device = this.Context.D3d11Device;
    this._effect = ShaderUtility.CreateEffect(device, GetType(), GeneratedResourceFileNames.Image2DShader, EffectFlags.None);
    this._solidBrushEffectPass = this._effect.Techniques[0].Passes[0];
    this._dottedLineEffectPass = this._effect.Techniques[0].Passes[1];
    EffectConstantBuffer commonConstantBuffer = this._effect.ConstantBuffers[GeneratedResourceFileNames.CommonConstants];
    EffectConstantBuffer constantBitmap2Buffer = this._effect.ConstantBuffers[GeneratedResourceFileNames.Image2DConstants];
    commonConstantBuffer.ConstantBuffer = this.Context.CommonConstantBuffer;
    constantBitmap2Buffer.ConstantBuffer = this.ConstantBuffer.Buffer;
    this._effect.Optimize();
  }

  public override void Refresh() {
    if (this._effect != null) {
      this._effect.Dispose();
      this._effect = null;
    }
    this.DestroyConstantBuffer();
  }

  protected override void DrawRect(uint startColor, uint endColor, Rect2D rect, double angle) {
    this.CreateEffect();
    D3D11.DeviceContext context = this.Context.D3d11Context;
    RotatedRectConstants constants = default(RotatedRectConstants);
    constants.Origin = TrendXDirect3D.GeometryConverter.ToDirect3D(rect.Origin);
    constants.Size = TrendXDirect3D.GeometryConverter.ToDirect3D(rect.Size);
    constants.Angle = (float)angle;
    constants.StartColor = TrendXDirect3D.ColorConverter.ToDirect3DColor(startColor);
    constants.EndColor = TrendXDirect3D.ColorConverter.ToDirect3DColor(endColor);
    this.ConstantBuffer.SetData(context, constants);
    context.IA.InputLayout = null;
    context.IA.PrimitiveTopology = D3D11.PrimitiveTopology.PointList;
    this._solidBrushEffectPass.Apply(0, context);
    context.Draw(1, 0);
    this._dottedLineEffectPass.Apply(0, context);
    context.Draw(1, 0);
  }

  #region Field

  private ConstantBuffer<RotatedRectConstants> ConstantBuffer;
  private Effect _effect;
  private EffectPass _dottedLineEffectPass;
  private EffectPass _solidBrushEffectPass;

  #endregion

  #region Struct

  private struct RotatedRectConstants {
    public TrendXDirect3D.Vector2 Origin;
    public TrendXDirect3D.Vector2 Size;
    public float Angle;
    private float Color;
    private float Color2;
    private float Color3;
    public TrendXDirect3D.Color StartColor;
    public TrendXDirect3D.Color EndColor;
  }

  #endregion
}
