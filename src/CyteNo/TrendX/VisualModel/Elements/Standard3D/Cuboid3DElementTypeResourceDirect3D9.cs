/*
 * Draws a unit cuboid with Direct3D9 through a compiled effect. CreateResource builds the effect
 * first, then the vertex buffer, index buffer and vertex declaration, and DestroyResource releases
 * them in reverse order. Draw uses all of these: it sets render state, light, color and optional
 * texture parameters from the brush, binds the buffers, sets the matrices and draws every pass of
 * the chosen technique. The geometry is held in static arrays shared by all instances, so only the
 * device objects differ between instances.
 */
using System;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;
using Vector4 = CyteNo.TrendX.Math.Geometry.Vector4;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	/// <summary>
	/// 直方体描画用の Direct3D9 リソースを表します。
	/// </summary>
	public class Cuboid3DElementTypeResourceDirect3D9
		: ElementTypeResourceDirect3D9 {
		/// <summary>
		/// Compiled effect whose parameters and techniques are looked up by name in CreateEffects
		/// and cleared before it is disposed.
		/// </summary>
		private Effect effect;
		/// <summary>
		/// Handles into the effect's parameters, valid only while the effect exists; Draw writes
		/// them before each draw.
		/// </summary>
		private EffectParameter
			zWriteEnableEffectParam, cullModeEffectParam,
			lightEffectParam, colorEffectParam, textureEffectParam,
			texUnitUEffectParam, texUnitVEffectParam, texAddressUEffectParam, texAddressVEffectParam,
			worldMatrixEffectParam, renderMatrixEffectParam;
		/// <summary>
		/// Draw picks one of these two techniques: the textured one when the brush is a texture
		/// brush, otherwise the solid one.
		/// </summary>
		private EffectTechnique solidEffectTechnique, texturedEffectTechnique;
		private VertexBuffer vertexBuffer;
		private IndexBuffer indexBuffer;
		private VertexDeclaration vertexDeclaration;

		#region ElementTypeResourceDirect3D9

		/// <summary>
		/// グラフィック リソースを作成します。
		/// </summary>
		protected override void CreateResource() {
			// Effects come first, so Draw never finds parameter handles without their effect.
			CreateEffects();
			CreateGeometries();
		}

		/// <summary>
		/// グラフィック リソースを破棄します。
		/// </summary>
		protected override void DestroyResource() {
			// Teardown runs in reverse order of creation.
			DestroyGeometries();
			DestroyEffects();
		}

		#endregion

		#region 描画

		/// <summary>
		/// この要素を描画します。
		/// </summary>
		/// <param name="condition">描画条件。</param>
		/// <param name="brush">ブラシ。</param>
		/// <param name="worldMatrix">座標空間行列。</param>
		internal void Draw(
			ElementDrawCondition3D condition,
			ElementBrushDirect3D9 brush,
			Matrix4 worldMatrix) {
			var context = Context;
			var device = context.Device;

			// The clip area is turned on before anything else, including the early return for an
			// unknown brush.
			context.ActivateClipArea(true);

			// For transparent drawing, depth writes and culling are both turned off, so surfaces
			// behind and back faces stay visible; opaque drawing writes depth and culls clockwise
			// triangles.
			var drawsTransparent = context.DrawsTransparent(condition);

			var zWriteEnable = (!drawsTransparent);
			var cullMode = (drawsTransparent) ? Cull.None : Cull.CullClockwise;
			zWriteEnableEffectParam.SetValue(zWriteEnable);
			cullModeEffectParam.SetValue((int)cullMode);

			// 光線設定
			MaterialFeel feel = brush.Feel;
			// The diffuse share is folded into the light vector's length, and the ambient share
			// goes into w. For example, a diffuse ratio of 0.5 halves the light vector.
			Vector3 lightV = context.LightVector * feel.DiffuseRatio;
			float ambRatio = feel.AmbientRatio;
			Vector4 light = new Vector4(lightV, ambRatio);
			var lightRaw = GeometryConverter.ToDirect3D(light);
			lightEffectParam.SetValue(lightRaw);

			bool isTextured;
			SolidElementBrushDirect3D9 solidBrush;

			Graphics.Direct3D.Color d3Clr;

			// Only solid and texture brushes are drawn; any other brush type returns before
			// buffers are bound, leaving the state already set.
			if (brush is SolidElementBrushDirect3D9) {
				// ソリッド色

				isTextured = false;
				solidBrush = (SolidElementBrushDirect3D9)brush;

				// 色設定
				d3Clr = ColorConverter.ToDirect3DColor(solidBrush.Color);
				colorEffectParam.SetValue(d3Clr);
			}
			else if (brush is TextureElementBrushDirect3D9) {
				// テクスチャ

				isTextured = true;
				TextureElementBrushDirect3D9 texBrush = (TextureElementBrushDirect3D9)brush;

				// 色設定
				d3Clr = ColorConverter.ToDirect3DColor(texBrush.Color);
				colorEffectParam.SetValue(d3Clr);

				// テクスチャ設定
				textureEffectParam.SetValue(texBrush.Texture);
				texUnitUEffectParam.SetValue(texBrush.UnitU);
				texUnitVEffectParam.SetValue(texBrush.UnitV);
				texAddressUEffectParam.SetValue((int)texBrush.AddressU);
				texAddressVEffectParam.SetValue((int)texBrush.AddressV);
			}
			else {
				// 異常なブラシ型

				return;
			}

			// Stream 0 takes interleaved vertices of vertexStride bytes, matching the declaration
			// built in CreateGeometries.
			device.SetStreamSource(0, vertexBuffer, vertexStride);
			device.SetVertexDeclaration(vertexDeclaration);
			device.SetIndices(indexBuffer);

			// 行列設定
			var worldMatrixRaw = GeometryConverter.ToDirect3D(worldMatrix);
			var renderMatrixRaw = GeometryConverter.ToDirect3D(context.RenderMatrix);
			worldMatrixEffectParam.SetValue(worldMatrixRaw);
			renderMatrixEffectParam.SetValue(renderMatrixRaw);

			// 描画

			EffectTechnique technique =
				(isTextured) ? texturedEffectTechnique : solidEffectTechnique;
			// The technique has to be assigned before Begin, because Begin works with the current
			// technique.
			effect.Technique = technique;
			effect.Begin();
			foreach (var pass in technique.Passes) {
				pass.Begin();

				// 36 indices divided by 3 gives 12 triangles, two for each of the six faces.
				var primitiveCount = (indices.Length / 3);  // 面数
				device.DrawIndexedPrimitives(PrimitiveType.TriangleList,
					0, 0, verticesCount, 0, (uint)primitiveCount);

				pass.End();
			}
			effect.End();
		}

		#endregion

		#region エフェクト

		// エフェクトを作成します。
		private void CreateEffects() {
			var device = this.Device;

			// エフェクト
			{
				var type = this.GetType();
				var filePath = "FragmentsDirect3D9.Cuboid3DElementTypeResourceDirect3D9.fxo";
				var shadingFlag = FxFlags.NotCloneable | FxFlags.LargeAddressAware;
				// The compiled effect file is found through this type and the relative path.
				effect = EffectUtility.CreateEffect(device, type, filePath, shadingFlag);
			}

			// エフェクト パラメタ リスト
			{
				// Names must match the parameters declared in the compiled effect.
				var effectParams = effect.Parameters;
				zWriteEnableEffectParam = effectParams["ZWriteEnable"];
				cullModeEffectParam = effectParams["CullMode"];
				lightEffectParam = effectParams["Light"];
				colorEffectParam = effectParams["Color"];
				textureEffectParam = effectParams["Texture"];
				texUnitUEffectParam = effectParams["TexUnitU"];
				texUnitVEffectParam = effectParams["TexUnitV"];
				texAddressUEffectParam = effectParams["TexAddressU"];
				texAddressVEffectParam = effectParams["TexAddressV"];
				worldMatrixEffectParam = effectParams["WorldMatrix"];
				renderMatrixEffectParam = effectParams["RenderMatrix"];
			}

			// エフェクト テクニック リスト
			{
				EffectTechniqueCollection effectTechs = effect.Techniques;
				solidEffectTechnique = effectTechs["SolidTechnique"];
				texturedEffectTechnique = effectTechs["TexturedTechnique"];
			}
		}

		// エフェクトを破棄します。
		private void DestroyEffects() {
			// Handles are cleared before the effect is disposed, so none outlive it.
			zWriteEnableEffectParam = cullModeEffectParam = null;
			lightEffectParam = null;
			colorEffectParam = null;
			textureEffectParam = texUnitUEffectParam = texUnitVEffectParam = texAddressUEffectParam = texAddressVEffectParam = null;
			worldMatrixEffectParam = renderMatrixEffectParam = null;
			solidEffectTechnique = texturedEffectTechnique = null;

			if (effect != null) {
				effect.Dispose();
				effect = null;
			}
		}

		#endregion

		#region テッセレート

		// 各ジオメトリにおける頂点構造体のサイズ。（バイト単位）
		private static readonly uint pointStride = 3 * 4;
		private static readonly uint normalStride = 3 * 4;
		/// <summary>
		/// Each vertex holds three position floats and then three normal floats: 12 + 12 = 24
		/// bytes.
		/// </summary>
		private static readonly uint vertexStride = pointStride + normalStride;


		// 直方体を作成します。
		private void CreateGeometries() {
            var device = this.Device;

            // 各ジオメトリ ステータス
			ushort position = 0;
            // The normal element starts at byte offset 12, right after the three position floats.
            // This local hides the static field of the same name and value.
            ushort normalStride = (ushort)Cuboid3DElementTypeResourceDirect3D9.normalStride;
            VertexElement[] vertexElements = new VertexElement[] {
				new VertexElement(0, position, DeclarationType.Float3, DeclarationUsage.Position, 0),
				new VertexElement(0, normalStride, DeclarationType.Float3, DeclarationUsage.Normal, 0),
			};

			// バッファリング
			vertexBuffer = VertexBuffer.Create(device, vertices, Usage.WriteOnly, Pool.Default);
			// Both buffers are filled from the static arrays and placed in the default pool.
			indexBuffer = IndexBuffer.Create(device, indices, Usage.WriteOnly, Pool.Default);
            // The declaration describes one stream holding a Float3 position at offset 0 and a
            // Float3 normal at offset 12.
            vertexDeclaration = new VertexDeclaration(device, vertexElements);
		}

		// 直方体を破棄します。
		private void DestroyGeometries() {
			// Each object is checked for null, so teardown also works after a partial or repeated
			// create.
			if (vertexBuffer != null) {
				vertexBuffer.Dispose();
				vertexBuffer = null;
			}
			if (indexBuffer != null) {
				indexBuffer.Dispose();
				indexBuffer = null;
			}
			if (vertexDeclaration != null) {
				vertexDeclaration.Dispose();
				vertexDeclaration = null;
			}
		}

		/// <summary>
		/// 頂点データ（位置、法線）を表します。
		/// </summary>
		private static readonly float[] vertices
                = new float[] {
				0, 1, 0, -1, 0, 0, 0, 0, 0, -1, 0, 0,
				0, 1, 1, -1, 0, 0, 0, 0, 1, -1, 0, 0,
				1, 1, 0, 1, 0, 0, 1, 0, 0, 1, 0, 0,
				1, 1, 1, 1, 0, 0, 1, 0, 1, 1, 0, 0,
				0, 0, 0, 0, -1, 0, 1, 0, 0, 0, -1, 0,
				0, 0, 1, 0, -1, 0, 1, 0, 1, 0, -1, 0,
				0, 1, 0, 0, 1, 0, 1, 1, 0, 0, 1, 0,
				0, 1, 1, 0, 1, 0, 1, 1, 1, 0, 1, 0,
				0, 1, 0, 0, 0, -1, 1, 1, 0, 0, 0, -1,
				0, 0, 0, 0, 0, -1, 1, 0, 0, 0, 0, -1,
				0, 1, 1, 0, 0, 1, 1, 1, 1, 0, 0, 1,
				0, 0, 1, 0, 0, 1, 1, 0, 1, 0, 0, 1,
			};

		/// <summary>
		/// インデックス データを表します。
		/// 四角形一つにつき六つ指定します。
		/// </summary>
		private static readonly ushort[] indices ={
			0 + 0, 0 + 1, 0 + 2,
			0 + 2, 0 + 1, 0 + 3,
			4 + 0, 4 + 2, 4 + 1,
			4 + 1, 4 + 2, 4 + 3,
			8 + 0, 8 + 1, 8 + 2,
			8 + 2, 8 + 1, 8 + 3,
			12 + 0, 12 + 2, 12 + 1,
			12 + 1, 12 + 2, 12 + 3,
			16 + 0, 16 + 1, 16 + 2,
			16 + 2, 16 + 1, 16 + 3,
			20 + 0, 20 + 2, 20 + 1,
			20 + 1, 20 + 2, 20 + 3,
		};

		#endregion

        /// <summary>
        /// 144 floats at 6 floats per vertex gives 24 vertices, four for each face; this count
        /// bounds the vertex range in DrawIndexedPrimitives.
        /// </summary>
        private static readonly uint verticesCount = (uint)vertices.Length / 6;
    }


    /// <summary>
    /// Cuboid3DElementTypeResourceDirect3D9 に置き換えて下さい。
    /// 直方体描画用の Direct3D9 リソースを表します。
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete("Cuboid3DElementTypeResourceDirect3D9")]
    public class RectPrism3DElementTypeResourceDirect3D9
        : Cuboid3DElementTypeResourceDirect3D9 {
    }


    /// <summary>
    /// Cuboid3DElementTypeResourceDirect3D9 に置き換えて下さい。
    /// 直方体描画用の Direct3D9 リソースを表します。
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete("Cuboid3DElementTypeResourceDirect3D9")]
    public sealed class RectPrism3DElementDrawFragmentResourceDirect3D9
        : Cuboid3DElementTypeResourceDirect3D9 {
    }
}
