/*
 * Draws a Rect2D at a given height with a solid or texture brush. Create picks one of two drawers
 * from the device's feature level. Both build an effect with six passes and two constant buffers
 * on the first draw, fill the constant that matches the brush, pick a pass from transparency and
 * tile type, and issue one draw call. The level-11 drawer sends a single point with no vertex
 * input, while the lower-level drawer draws a four-vertex strip from the render context's shared
 * unit buffer through its own input layout.
 */
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Vector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    internal abstract class Rect3DElementDrawerDirect3D11 : ElementDrawerDirect3D11
    {
        protected Rect3DElementDrawerDirect3D11( ElementDrawFragmentContextDirect3D11 context ) : base( context ) { }

        /// <summary>
        /// Example: a Level_10_1 or 9.x device gets Rect3DElementDrawerDirect3D119, and Level_11_0
        /// or higher gets Rect3DElementDrawerDirect3D1111.
        /// </summary>
        public static Rect3DElementDrawerDirect3D11 Create( ElementDrawFragmentContextDirect3D11 context )
        {
            var renderContext = context.RenderContext;
            if ( renderContext.FeatureLevel < FeatureLevel.Level_11_0 ) return new Rect3DElementDrawerDirect3D119( context );
            else return new Rect3DElementDrawerDirect3D1111( context );
        }

        public void Draw( ElementBrushDirect3D11 brush, double height, Rect2D rect )
        {
            // A null brush returns before the transform is activated, so DrawCore never sees a
            // null brush.
            if ( brush == null )
                return;

            // ActivateTransform runs before every DrawCore, so the transform the context currently
            // holds, including one a fragment pushed, is in effect for the draw.
            Context.ActivateTransform();
            DrawCore( brush, height, rect );
        }

        /// <summary>
        /// Subclasses fill their constants from the brush and height and issue the draw; Draw has
        /// already filtered null brushes.
        /// </summary>
        protected abstract void DrawCore( ElementBrushDirect3D11 brush, double height, Rect2D rect );
    }

    internal sealed class Rect3DElementDrawerDirect3D1111 : Rect3DElementDrawerDirect3D11
    {
        /// <summary>
        /// Mirrors the effect's SolidConstant cbuffer field by field. SetData copies this struct
        /// into the buffer bound to that cbuffer, so moving or resizing a field here without the
        /// same change in the shader shifts every later field.
        /// </summary>
        struct SolidConstant
        {
            public float Height;
            public Vector2 Feel;
            /// <summary>
            /// Height (one float) and Feel (two floats) fill three slots of a 16-byte register.
            /// pad0 fills the fourth so that Origin starts the next register, as HLSL packing
            /// places it.
            /// </summary>
            float pad0;
            public Vector2 Origin;
            public Vector2 Size;
            public Color Color;
        }

        /// <summary>
        /// Extends the solid layout with the texture's U and V unit vectors; it must match the
        /// effect's TexturedConstant cbuffer.
        /// </summary>
        struct TexturedConstant
        {
            public float Height;
            public Vector2 Feel;
            float pad0;
            public Vector2 Origin;
            public Vector2 Size;
            public Color Color;
            public Vector3 TextureUnitU;
            /// <summary>
            /// Each three-float unit vector is followed by a pad that finishes its register, so
            /// TextureUnitV starts a new one and pad2 fills out the last register.
            /// </summary>
            float pad1;
            public Vector3 TextureUnitV;
            float pad2;
        }

        /// <summary>
        /// One constant buffer per brush kind; DrawCore rewrites only the one matching the brush
        /// before each draw.
        /// </summary>
        private ConstantBuffer<SolidConstant> solidConstant;
        private ConstantBuffer<TexturedConstant> texturedConstant;
        private Effect effect;
        private EffectPass solidOpaqPass, solidTransPass;
        private EffectPass imagedOpaqPass, imagedTransPass;
        private EffectPass tiledOpaqPass, tiledTransPass;
        private EffectShaderResourceVariable textureVariable;
        private EffectSamplerVariable ssVariable;

        public Rect3DElementDrawerDirect3D1111( ElementDrawFragmentContextDirect3D11 context )
            : base( context )
        {
        }

        /// <summary>
        /// Called at the start of every DrawCore. A non-null effect marks the resources as built,
        /// so they are created on the first draw rather than in the constructor, and again after
        /// Dispose.
        /// </summary>
        void CreateResources()
        {
            if ( effect != null )
                return;

            var device = Context.D3d11Device;

            solidConstant = new ConstantBuffer<SolidConstant>( device, true );
            texturedConstant = new ConstantBuffer<TexturedConstant>( device, true );

            const string EffectName = "FragmentsDirect3D11.Rect3DElementDrawerDirect3D1111.fxo";
            effect = ShaderUtility.CreateEffect( device, GetType(), EffectName, EffectFlags.None );
            // The effect file must declare technique 0's passes in exactly this order: solid,
            // imaged, tiled, each opaque then transparent. DrawCore chooses only among these six
            // fields.
            solidOpaqPass = effect.Techniques[ 0 ].Passes[ 0 ];
            solidTransPass = effect.Techniques[ 0 ].Passes[ 1 ];
            imagedOpaqPass = effect.Techniques[ 0 ].Passes[ 2 ];
            imagedTransPass = effect.Techniques[ 0 ].Passes[ 3 ];
            tiledOpaqPass = effect.Techniques[ 0 ].Passes[ 4 ];
            tiledTransPass = effect.Techniques[ 0 ].Passes[ 5 ];

            var commonConstant = effect.ConstantBuffers[ "CommonConstant" ];
            var solidConstantEffect = effect.ConstantBuffers[ "SolidConstant" ];
            var texturedConstantEffect = effect.ConstantBuffers[ "TexturedConstant" ];
            // The buffers are bound to the effect's cbuffers once here, so each draw only rewrites
            // their contents. CommonConstant uses the context's shared buffer, which this drawer
            // neither creates nor disposes.
            commonConstant.ConstantBuffer = Context.CommonConstantBuffer;
            solidConstantEffect.ConstantBuffer = solidConstant.Buffer;
            texturedConstantEffect.ConstantBuffer = texturedConstant.Buffer;

            textureVariable = effect.Variables[ "Texture" ].AsShaderResource;
            ssVariable = effect.Variables[ "SS" ].AsSampler;

            effect.Optimize();
        }

        /// <summary>
        /// Releases what CreateResources made and nulls effect, so a later DrawCore rebuilds
        /// everything through the null check.
        /// </summary>
        public override void Dispose()
        {
            if ( effect != null ) { effect.Dispose(); effect = null; }
            if ( solidConstant != null ) { solidConstant.Dispose(); solidConstant = null; }
            if ( texturedConstant != null ) { texturedConstant.Dispose(); texturedConstant = null; }
        }

        // 細部では device で済ませられる状態が存在するが、コードが複数に分かれてしまうために分けない。
        protected override void DrawCore( ElementBrushDirect3D11 brush, double height, Rect2D rect )
        {
            CreateResources();
            var context = Context.D3d11Context;

            EffectPass pass;
            // The height and the rectangle are narrowed to float for the shader, so fine detail is
            // lost; for example, 0.1 becomes 0.100000001.
            var height32 = (float)height;
            var origin = rect.Origin.ToDirect3D();
            var size = rect.Size.ToDirect3D();
            MaterialFeel feel = brush.Feel;
            // Feel carries the material's ambient ratio in x and its diffuse ratio in y, in both
            // constant layouts.
            var feelVector = new Vector2( feel.AmbientRatio, feel.DiffuseRatio );

            if ( brush is SolidElementBrushDirect3D11 )
            {
                var solidBrush = (SolidElementBrushDirect3D11)brush;
                var constant = new SolidConstant
                {
                    Height = height32,
                    Feel = feelVector,
                    Origin = origin,
                    Size = size,
                    Color = solidBrush.Color.ToDirect3DColor(),
                };
                solidConstant.SetData( context, constant );
                pass = ( brush.DrawsTransparent ) ? solidTransPass : solidOpaqPass;
            }
            else if ( brush is TextureElementBrushDirect3D11 )
            {
                var textureBrush = (TextureElementBrushDirect3D11)brush;
                // GetSamplerState maps the tile type to a sampler bound to element 0 of the
                // effect's SS variable; the same tile type also chooses between the imaged and
                // tiled passes.
                var samplerState = GetSamplerState( textureBrush.TileType );
                var constant = new TexturedConstant
                {
                    Height = height32,
                    Feel = feelVector,
                    Origin = origin,
                    Size = size,
                    Color = textureBrush.Color.ToDirect3DColor(),
                    TextureUnitU = textureBrush.UnitU,
                    TextureUnitV = textureBrush.UnitV,
                };
                texturedConstant.SetData( context, constant );
                // The texture and sampler are only set on effect variables here; pass.Apply later
                // commits them to the pipeline along with the pass state.
                textureVariable.Resource = textureBrush.Texture;
                ssVariable.SetSampler( 0, samplerState );
                // The single-image tile type (None) selects the imaged passes; every other tile type selects the
                // tiled passes; transparency then picks between each pair.
                pass = ( textureBrush.TileType == TextureTileType.None ) ? ( brush.DrawsTransparent ) ? imagedTransPass : imagedOpaqPass : ( brush.DrawsTransparent ) ? tiledTransPass : tiledOpaqPass;
            }
            else
            {
                // Brushes that are neither solid nor texture draw nothing. The resources were
                // still created, and Draw had still activated the transform.
                return;
            }

            // BufferLess
            context.IA.InputLayout = null;
            // With no input layout and a single point, the passes receive one vertex and no vertex
            // data, so the effect's shaders must produce the whole rectangle from the constants
            // alone.
            context.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            pass.Apply( 0, context );
            // One vertex, starting at vertex 0.
            context.Draw( 1, 0 );
        }
    }

    /// <summary>
    /// The drawer for feature levels below 11_0. It uses the same constant layouts, passes and pass
    /// selection as the level-11 drawer, but loads its own effect file and feeds geometry through
    /// an input layout and the render context's unit vertex buffer.
    /// </summary>
    internal sealed class Rect3DElementDrawerDirect3D119 : Rect3DElementDrawerDirect3D11
    {
        struct SolidConstant
        {
            public float Height;
            public Vector2 Feel;
            float pad0;
            public Vector2 Origin;
            public Vector2 Size;
            public Color Color;
        }

        struct TexturedConstant
        {
            public float Height;
            public Vector2 Feel;
            float pad0;
            public Vector2 Origin;
            public Vector2 Size;
            public Color Color;
            public Vector3 TextureUnitU;
            float pad1;
            public Vector3 TextureUnitV;
            float pad2;
        }

        private ConstantBuffer<SolidConstant> solidConstant;
        private ConstantBuffer<TexturedConstant> texturedConstant;
        private Effect effect;
        private EffectPass solidOpaqPass, solidTransPass;
        private EffectPass imagedOpaqPass, imagedTransPass;
        private EffectPass tiledOpaqPass, tiledTransPass;
        /// <summary>
        /// Built in CreateResources alongside the effect and disposed with it; DrawCore sets it on
        /// the input assembler before every draw.
        /// </summary>
        private InputLayout layout;
        private EffectShaderResourceVariable textureVariable;
        private EffectSamplerVariable ssVariable;

        public Rect3DElementDrawerDirect3D119( ElementDrawFragmentContextDirect3D11 context )
            : base( context )
        {
        }

        void CreateResources()
        {
            if ( effect != null )
                return;

            var device = Context.D3d11Device;

            solidConstant = new ConstantBuffer<SolidConstant>( device, true );
            texturedConstant = new ConstantBuffer<TexturedConstant>( device, true );

            const string EffectName = "FragmentsDirect3D11.Rect3DElementDrawerDirect3D119.fxo";
            effect = ShaderUtility.CreateEffect( device, GetType(), EffectName, EffectFlags.None );
            solidOpaqPass = effect.Techniques[ 0 ].Passes[ 0 ];
            solidTransPass = effect.Techniques[ 0 ].Passes[ 1 ];
            imagedOpaqPass = effect.Techniques[ 0 ].Passes[ 2 ];
            imagedTransPass = effect.Techniques[ 0 ].Passes[ 3 ];
            tiledOpaqPass = effect.Techniques[ 0 ].Passes[ 4 ];
            tiledTransPass = effect.Techniques[ 0 ].Passes[ 5 ];

            var commonConstant = effect.ConstantBuffers[ "CommonConstant" ];
            var solidConstantEffect = effect.ConstantBuffers[ "SolidConstant" ];
            var texturedConstantEffect = effect.ConstantBuffers[ "TexturedConstant" ];
            commonConstant.ConstantBuffer = Context.CommonConstantBuffer;
            solidConstantEffect.ConstantBuffer = solidConstant.Buffer;
            texturedConstantEffect.ConstantBuffer = texturedConstant.Buffer;

            textureVariable = effect.Variables[ "Texture" ].AsShaderResource;
            ssVariable = effect.Variables[ "SS" ].AsSampler;

            effect.Optimize();

            // A single two-float Position element. CreateInputLayout checks it against the pass's
            // input signature, so the effect's vertex input must declare a matching Position.
            var inputElements = new[]
            {
                new InputElementDescription
                {
                    SemanticName = "Position",
                    Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32_Float,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
                },
            };
            // The layout is built from pass 0's signature but used with all six passes, so every
            // pass's vertex shader must accept the same Position input.
            var pass0Desc = solidOpaqPass.Description;
            layout = device.CreateInputLayout( inputElements, pass0Desc.IAInputSignature, pass0Desc.IAInputSignatureSize );
        }

        public override void Dispose()
        {
            if ( effect != null ) { effect.Dispose(); effect = null; }
            if ( layout != null ) { layout.Dispose(); layout = null; }
            if ( solidConstant != null ) { solidConstant.Dispose(); solidConstant = null; }
            if ( texturedConstant != null ) { texturedConstant.Dispose(); texturedConstant = null; }
        }

        // 細部では device で済ませられる状態が存在するが、コードが複数に分かれてしまうために分けない。
        protected override void DrawCore( ElementBrushDirect3D11 brush, double height, Rect2D rect )
        {
            CreateResources();
            var context = Context.D3d11Context;

            EffectPass pass;
            var height32 = (float)height;
            var origin = rect.Origin.ToDirect3D();
            var size = rect.Size.ToDirect3D();
            MaterialFeel feel = brush.Feel;
            var feelVector = new Vector2( feel.AmbientRatio, feel.DiffuseRatio );

            if ( brush is SolidElementBrushDirect3D11 )
            {
                var solidBrush = (SolidElementBrushDirect3D11)brush;
                var constant = new SolidConstant
                {
                    Height = height32,
                    Feel = feelVector,
                    Origin = origin,
                    Size = size,
                    Color = solidBrush.Color.ToDirect3DColor(),
                };
                solidConstant.SetData( context, constant );
                pass = ( brush.DrawsTransparent ) ? solidTransPass : solidOpaqPass;
            }
            else if ( brush is TextureElementBrushDirect3D11 )
            {
                var textureBrush = (TextureElementBrushDirect3D11)brush;
                var samplerState = GetSamplerState( textureBrush.TileType );
                var constant = new TexturedConstant
                {
                    Height = height32,
                    Feel = feelVector,
                    Origin = origin,
                    Size = size,
                    Color = textureBrush.Color.ToDirect3DColor(),
                    TextureUnitU = textureBrush.UnitU,
                    TextureUnitV = textureBrush.UnitV,
                };
                texturedConstant.SetData( context, constant );
                textureVariable.Resource = textureBrush.Texture;
                ssVariable.SetSampler( 0, samplerState );
                // Example: TileType None with DrawsTransparent true selects imagedTransPass (pass
                // 3). Any other tile type drawn opaque selects tiledOpaqPass (pass 4).
                pass = ( textureBrush.TileType == TextureTileType.None ) ? ( brush.DrawsTransparent ) ? imagedTransPass : imagedOpaqPass : ( brush.DrawsTransparent ) ? tiledTransPass : tiledOpaqPass;
            }
            else
            {
                return;
            }

            // Slot 0 takes the render context's shared unit buffer; this drawer does not own or
            // dispose it.
            var vertexBuffers = new[]
            {
                Context.RenderContext.UnitVertexBuffer3.Buffer
            };
            context.IA.SetVertexBuffers( 0, vertexBuffers );
            context.IA.InputLayout = layout;
            // Four vertices in a strip form two triangles, (0,1,2) and (1,2,3), which together
            // cover one quad.
            context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;
            pass.Apply( 0, context );
            context.Draw( 4, 0 );
        }
    }
}
