using System;
using System.Runtime.InteropServices;

using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.DXGI;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D.Interop;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Graphics.Direct3D11.Interop;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using GeometryH3 = CyteNo.TrendX.Math.Geometry.Homogeneous3;
using GeometryMatrix4 = CyteNo.TrendX.Math.Geometry.Matrix4;
using GeometryPoint3 = CyteNo.TrendX.Math.Geometry.Point3;


#pragma warning disable 0219


namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
  internal sealed class Mesh3DElementDrawerDirect3D1111: Mesh3DElementDrawerDirect3D11

  {
    public Mesh3DElementDrawerDirect3D1111(
      ElementDrawFragmentContextDirect3D11 context):
      base(context)
    {
    }


    private void CreateResources()
    {
      if(effect != null) {
        return;
      }

      D3DDevice d3d11Device = Context.D3d11Device;

      this.constant = new ConstantBuffer<Constant>(d3d11Device, true);

#if D3D_DEBUG
const EffectFlags compilationFlags =  EffectFlags.Debug;
#else
const EffectFlags compilationFlags = EffectFlags.None;
#endif

      Type resourceReferenceType = this.GetType();
      string resourceStreamName = ("FragmentsDirect3D11." + "Mesh3DElementDrawerDirect3D1111" + ".fxo");

      this.effect = ShaderUtility.CreateEffect(
        d3d11Device, resourceReferenceType, resourceStreamName, compilationFlags);

      this.solid0OpaqPass = effect.Techniques[0].Passes[0];
      this.solid0TransPass = effect.Techniques[0].Passes[1];

      this.solid1OpaqPass = effect.Techniques[0].Passes[2];
      this.solid1TransPass = effect.Techniques[0].Passes[3];

      this.imaged2OpaqPass = effect.Techniques[0].Passes[4];
      this.imaged2TransPass = effect.Techniques[0].Passes[5];

      this.tiled2OpaqPass = effect.Techniques[0].Passes[6];
      this.tiled2TransPass = effect.Techniques[0].Passes[7];

      this.imaged3OpaqPass = effect.Techniques[0].Passes[8];
      this.imaged3TransPass = effect.Techniques[0].Passes[9];

      this.tiled3OpaqPass = effect.Techniques[0].Passes[10];
      this.tiled3TransPass = effect.Techniques[0].Passes[11];

      EffectConstantBuffer cbufDesc = effect.ConstantBuffers["CommonConstant"];
      EffectConstantBuffer constDesc = effect.ConstantBuffers["Constant"];

      cbufDesc.ConstantBuffer = Context.CommonConstantBuffer;
      constDesc.ConstantBuffer = constant.Buffer;

      this.textureVariable = this.effect.Variables["Texture"].AsShaderResource;
      this.ssVariable = this.effect.Variables["SS"].AsSampler;

      effect.Optimize();

      var coordInputDescription = new InputElementDescription()
      {
        SemanticName = "Position",
        Format = Format.R32G32B32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      };

      var normInputDescription = new InputElementDescription()
      {
        SemanticName = "Normal",
        Format = Format.R32G32B32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      };

      var texInputDescription = new InputElementDescription()
      {
        SemanticName = "TexCoord",
        Format = Format.R32G32Float,
        AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
      };

      InputElementDescription[] inputDescriptions0 = {coordInputDescription};
      InputElementDescription[] inputDescriptions1 = {coordInputDescription, normInputDescription};
      InputElementDescription[] inputDescriptions2 = {coordInputDescription, texInputDescription};
      InputElementDescription[] inputDescriptions3 =
      {coordInputDescription, normInputDescription, texInputDescription};

      PassDescription solid0OpaqPassDesc = this.solid0OpaqPass.Description;
      PassDescription solid1OpaqPassDesc = this.solid1OpaqPass.Description;
      PassDescription imaged2OpaqPassDesc = this.imaged2OpaqPass.Description;
      PassDescription imaged3OpaqPassDesc = this.imaged3OpaqPass.Description;

      this.layout0 = d3d11Device.CreateInputLayout(
        inputDescriptions0, solid0OpaqPassDesc.IAInputSignature, solid0OpaqPassDesc.IAInputSignatureSize);
      this.layout1 = d3d11Device.CreateInputLayout(
        inputDescriptions1, solid1OpaqPassDesc.IAInputSignature, solid1OpaqPassDesc.IAInputSignatureSize);
      this.layout2 = d3d11Device.CreateInputLayout(
        inputDescriptions2, imaged2OpaqPassDesc.IAInputSignature, imaged2OpaqPassDesc.IAInputSignatureSize);
      this.layout3 = d3d11Device.CreateInputLayout(
        inputDescriptions3, imaged3OpaqPassDesc.IAInputSignature, imaged3OpaqPassDesc.IAInputSignatureSize);
    }


    public override void Dispose()
    {
      if(this.effect != null) {
        this.effect.Dispose();
        this.effect = null;
      }

      if(this.layout0 != null) {
        this.layout0.Dispose();
        this.layout0 = null;
      }

      if(this.layout1 != null) {
        this.layout1.Dispose();
        this.layout1 = null;
      }

      if(this.layout2 != null) {
        this.layout2.Dispose();
        this.layout2 = null;
      }

      if(this.layout3 != null) {
        this.layout3.Dispose();
        this.layout3 = null;
      }

      if(this.constant != null) {
        this.constant.Dispose();
        this.constant = null;
      }
    }


    protected override void DrawCore(
      Mesh3DElementResourceDirect3D11 resource,
      int meshIndex,
      ElementBrushDirect3D11 brush)
    {
      this.CreateResources();

      var d3d11DeviceContext = Context.D3d11Context;

      Mesh3DElementResourceDirect3D11.MeshDescription meshDesc =
        resource.MeshDescriptions[meshIndex];

      EffectPass opaqPass;
      EffectPass transPass;
      EffectPass tiledOpaqPass;
      EffectPass tiledTransPass;
      InputLayout layout;

      switch(meshDesc.VertexType) {
      case 0:
        opaqPass = this.solid0OpaqPass;
        transPass = this.solid0TransPass;
        tiledOpaqPass = this.solid0OpaqPass;
        tiledTransPass = this.solid0TransPass;
        layout = this.layout0;
        break;

      case 1:
        opaqPass = this.solid1OpaqPass;
        transPass = this.solid1TransPass;
        tiledOpaqPass = this.solid1OpaqPass;
        tiledTransPass = this.solid1TransPass;
        layout = this.layout1;
        break;

      case 2:
        opaqPass = this.imaged2OpaqPass;
        transPass = this.imaged2TransPass;
        tiledOpaqPass = this.tiled2OpaqPass;
        tiledTransPass = this.tiled2TransPass;
        layout = (resource.VertexType == 3 ? this.layout3 : this.layout2);
        break;

      case 3:
        opaqPass = this.imaged3OpaqPass;
        transPass = this.imaged3TransPass;
        tiledOpaqPass = this.tiled3OpaqPass;
        tiledTransPass = this.tiled3TransPass;
        layout = this.layout3;
        break;

      default:
        opaqPass = this.solid0OpaqPass;
        transPass = this.solid0TransPass;
        tiledOpaqPass = this.solid0OpaqPass;
        tiledTransPass = this.solid0TransPass;
        layout = this.layout0;
        break;
      }

      var constant = new Constant();

      MaterialFeel feel = brush.Feel;
      constant.Feel = new Vector2(
        feel.AmbientRatio, feel.DiffuseRatio);

      EffectPass pass;
      if(brush is SolidElementBrushDirect3D11) {
        var solidBrush = (SolidElementBrushDirect3D11)brush;

        constant.Color = ColorConverter.ToDirect3DColor(solidBrush.Color);

        pass = (brush.DrawsTransparent ? transPass : opaqPass);
      } else
      if(brush is TextureElementBrushDirect3D11) {
        var textureBrush = (TextureElementBrushDirect3D11)brush;

        SamplerState samplerState = GetSamplerState(textureBrush.TileType);

        constant.Color = ColorConverter.ToDirect3DColor(textureBrush.Color);

        this.textureVariable.Resource = textureBrush.Texture;
        this.ssVariable.SetSampler(0, samplerState);

        switch(textureBrush.TileType) {
        case TextureTileType.None:
          pass = (brush.DrawsTransparent ? transPass : opaqPass);
          break;
        default:
          pass = (brush.DrawsTransparent ? tiledTransPass : tiledOpaqPass);
          break;
        }
      } else {
        return;
      }

      var vertexBuffers = new VertexBuffer[] {
        resource.VertexBuffer.Buffer
      };

      d3d11DeviceContext.IA.SetVertexBuffers(0, vertexBuffers);
      d3d11DeviceContext.IA.IndexBuffer = resource.IndexBuffer.Buffer;
      d3d11DeviceContext.IA.InputLayout = layout;
      d3d11DeviceContext.IA.PrimitiveTopology = PrimitiveTopology.TriangleList;

      pass.Apply(0, d3d11DeviceContext);
      this.constant.SetData(d3d11DeviceContext, constant);

      d3d11DeviceContext.DrawIndexed(
        meshDesc.IndicesCount, meshDesc.IndicesIndex, (int)meshDesc.VerticesBase);
    }


    [StructLayout(LayoutKind.Sequential)]
    private struct Constant
    {
      public Color Color;

      public Vector2 Feel;
      private float pad0;
      private float pad1;
    }

    private ConstantBuffer<Constant> constant;

    private Effect effect;
    private EffectPass solid0OpaqPass;
    private EffectPass solid0TransPass;
    private EffectPass solid1OpaqPass;
    private EffectPass solid1TransPass;
    private EffectPass imaged2OpaqPass;
    private EffectPass imaged2TransPass;
    private EffectPass tiled2OpaqPass;
    private EffectPass tiled2TransPass;
    private EffectPass imaged3OpaqPass;
    private EffectPass imaged3TransPass;
    private EffectPass tiled3OpaqPass;
    private EffectPass tiled3TransPass;
    private InputLayout layout0;
    private InputLayout layout1;
    private InputLayout layout2;
    private InputLayout layout3;

    private EffectShaderResourceVariable textureVariable;
    private EffectSamplerVariable ssVariable;
  }
}
