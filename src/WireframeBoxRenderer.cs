/*
 * Draws the outline of a box with Direct3D 9. On the first Draw it builds a unit cube of eight
 * corner vertices, 24 line-list indices and a position-only vertex declaration, and it loads an
 * effect from a shader file; all of these are kept for later calls. Each Draw fits the cube to the
 * given bounds, combines that with the caller's world matrix, sets color and world on the effect,
 * and draws the lines in every pass. Dispose releases the effect and buffers once, while the
 * finalizer path releases nothing.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

sealed class WireframeBoxRenderer : IDisposable
{
	/// <summary>
	/// 12 bytes: one float3 position per vertex, matching the single Float3 element of the vertex
	/// declaration.
	/// </summary>
	private const uint StrideSize = (uint)(sizeof(float) * 3);
	
	private const uint VertexCount = 2 * 2 * 2;

	private Effect _effect;
	private EffectParameter _colorEffectParamater;
	private EffectParameter _worldEffectParamater;
	private EffectTechnique _effectTechnique;

	/// <summary>
	/// Bit 0 of a vertex index selects X, bit 1 selects Y and bit 2 selects Z. The first row holds
	/// the four edges at Z=0, the second the four at Z=1, and the third joins them: 12 edges in
	/// all.
	/// </summary>
	private static readonly ushort[] IndexDatas = new ushort[] {
		0, 1, 1, 3, 3, 2, 2, 0,
		4, 5, 5, 7, 7, 6, 6, 4,
		0, 4, 1, 5, 3, 7, 2, 6,
	};

	private VertexBuffer _vertexBuffer;
	private IndexBuffer _indexBuffer;
	private VertexDeclaration _vertexDeclaration;

	private bool _isDisposed;

	~WireframeBoxRenderer()
	{
		// Direct3D9リソース類は特殊なのでDisposeをCOMオブジェクト解放直前まで待つ
		
		Dispose(false);
	}

	private void EnsureEffect(Direct3DRenderContext renderer)
	{
		if (_effect != null)
		{
			return;
		}

		var device = renderer.ActiveDevice;
		var type = GetType();
		var source = "Shaders/Box3D.fx";

		_effect = EffectUtility.CreateEffect(device, type, source, FxFlags.NotCloneable | FxFlags.LargeAddressAware);

		var ps = _effect.Parameters;
		var ts = _effect.Techniques;

		_colorEffectParamater = ps["Color"];
		_worldEffectParamater = ps["World"];

		_effectTechnique = ts["Default"];
	}

	private void DisposeEffect()
	{
		if (_effect != null)
		{
			_effect.Dispose();
			_effect = null;
		}

		_colorEffectParamater = null;
		_worldEffectParamater = null;

		_effectTechnique = null;
	}

	private void EnsureResource(Direct3DRenderContext renderer)
	{
		// Only the vertex buffer is checked, because the three resources are created together or
		// all cleared on failure.
		if (_vertexBuffer != null)
		{
			return;
		}

		var device = renderer.ActiveDevice;

		var vertexDatas = new Vector3[VertexCount];
		{
			const int a = 2;
			const int b = a * 2;

			// Example: i=5 gives 5%2=1>=1 so X=1, 5%4=1<2 so Y=0, and 5%8=5>=4 so Z=1, which is
			// corner (1,0,1).
			for (int i = 0; i < vertexDatas.Length; i++)
			{
				if (i % a >= a / 2)
				{
					vertexDatas[i].X = 1;
				}

				if (i % b >= b / 2)
				{
					vertexDatas[i].Y = 1;
				}

				if (i % (2 * b) >= (2 * b) / 2)
				{
					vertexDatas[i].Z = 1;
				}
			}
		}

		var vertexElements = new VertexElement[]
		{
			new VertexElement(0, 0, DeclarationType.Float3, DeclarationUsage.Position, 0),
		};

		try
		{
			_vertexBuffer = VertexBuffer.Create(device, vertexDatas, Usage.WriteOnly, Pool.Default);

			_indexBuffer = IndexBuffer.Create(device, IndexDatas, Usage.WriteOnly, Pool.Default);

			_vertexDeclaration = new VertexDeclaration(device, vertexElements);
		}
		catch
		{
			// This clears any buffer that was already created, so the next Draw retries all three.
			DisposeResource();
			throw;
		}
	}

	private void DisposeResource()
	{
		if (_vertexBuffer != null)
		{
			_vertexBuffer.Dispose();
			_vertexBuffer = null;
		}

		if (_indexBuffer != null)
		{
			_indexBuffer.Dispose();
			_indexBuffer = null;
		}

		if (_vertexDeclaration != null)
		{
			_vertexDeclaration.Dispose();
			_vertexDeclaration = null;
		}
	}

	public void Draw(Direct3DRenderContext renderer, RenderParameters parameter, Matrix4 world)
	{
		if (renderer == null)
		{
			throw new ArgumentNullException("renderer");
		}
		if (parameter == null)
		{
			throw new ArgumentNullException("parameter");
		}

		EnsureEffect(renderer);
		EnsureResource(renderer);

		var d = renderer.ActiveDevice;

		var color = ColorConverter.ToDirect3DColor(parameter.Color);
		_colorEffectParamater.SetValue(color);

		d.SetStreamSource(0, _vertexBuffer, StrideSize);
		d.SetIndices(_indexBuffer);
		d.SetVertexDeclaration(_vertexDeclaration);

		var scale = Matrix4.Scaling(parameter.Bounds.Size);
		var scaleTranslation = Matrix4.Translation(parameter.Bounds.Origin);
		// The unit cube's 0..1 corners are scaled by Bounds.Size and moved to Bounds.Origin before
		// the caller's world matrix is applied.
		var worldMatrix = scale * scaleTranslation;

		world = worldMatrix * world;

		var d3dWorldMatrix = GeometryConverter.ToDirect3D(world);
		_worldEffectParamater.SetValue(d3dWorldMatrix);

		var technique = _effectTechnique;
		_effect.Technique = technique;
		_effect.Begin();

		// The finally block makes sure Effect.End runs even if a pass throws.
		try
		{
			foreach (var pass in technique.Passes)
			{
				pass.Begin();

				// 24 indices / 2 = 12 line primitives, one per edge.
				var passIndexCount = (uint)IndexDatas.Length / 2;
				d.DrawIndexedPrimitives(PrimitiveType.LineList, 0, 0, VertexCount, 0, passIndexCount);

				pass.End();
			}
		}
		finally
		{
			_effect.End();
		}
	}

	private void Dispose(Boolean disposing)
	{
		if (disposing)
		{
			DisposeEffect();
			DisposeResource();
		}
	}

	public void Dispose()
	{
		if (_isDisposed)
		{
			return;
		}

		_isDisposed = true;
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	public sealed class RenderParameters
	{
		public uint Color;
		public Rect3D Bounds;

		public RenderParameters Clone()
		{
			var clone = new RenderParameters();
			clone.Color = Color;
			clone.Bounds = Bounds;
			return clone;
		}
	}
}
