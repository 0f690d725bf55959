/*
 * Draws filled and stroked ellipses and elliptical arcs with one Direct3D 11 effect, writing
 * vertices for each angular slice of the shape straight into mapped vertex memory. The effect, its
 * three passes and the two input layouts are built lazily on first use and disposed by
 * ReleaseResources, after which the next draw rebuilds them. Each draw path first asks ChangeStage
 * whether pipeline state must be rebound. It then cuts the shape into equal angular slices using
 * CalculateVertexInfo and emits them in batches sized so that no single mapping holds more than
 * 1000 vertices. Non-solid brushes draw the ellipse shape inside a stencil section and then fill
 * the ellipse's rough bounds.
 */
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Linq;
using Vector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;

/// <summary>
/// Serves ellipse requests through the explicit EllipseEdgeDrawer members near the end; every other
/// draw method is private and reached only from there.
/// </summary>
internal sealed class Direct3DEllipseRenderer : GeometryDrawerBase2, EllipseEdgeDrawer, GeometryDrawerBase
{
    /// <summary>
    /// inputLayout matches the arc-stroke pass and ArcVertex, while inputLayoutForDash matches the
    /// other two passes and EllipseVertex.
    /// </summary>
    private InputLayout inputLayout;
    private InputLayout inputLayoutForDash;
    /// <summary>
    /// Created once by CreateEffect; the three pass fields below come from it and are only
    /// meaningful while this effect is alive.
    /// </summary>
    private CyteNo.TrendX.Graphics.Direct3D11.Effect effect;
    private CyteNo.TrendX.Graphics.Direct3D11.EffectPass passForColoredGeometryBatching;
    private CyteNo.TrendX.Graphics.Direct3D11.EffectPass passForBrushDrawForDashes;
    private CyteNo.TrendX.Graphics.Direct3D11.EffectPass passForBrushDrawWithTextureCoordinates;

    public Direct3DEllipseRenderer(GeometryDrawers drawers)
        : base(drawers)
    {
    }

    #region CreateGeometryLayout

    /// <summary>
    /// Returns early when the effect exists, since the passes, constant buffer and dash texture are
    /// then already bound. Both layout builders call it first because each layout is checked
    /// against a pass signature.
    /// </summary>
    private void CreateEffect()
    {
        if (this.effect != null)
            return;

        var control = this.RenderContext;
        var device = this.FragmentContext.D3d11Device;

        this.effect = ShaderUtility.CreateEffect(device, GetType(), Resources.TrendXModel2D, EffectFlags.None);
        // Pass indices within technique 0 are fixed: 0 strokes arcs, 1 fills solid ellipses, 2
        // draws shapes for the stencil, so the shader must keep this order.
        this.passForColoredGeometryBatching = this.effect.Techniques[0].Passes[0];
        this.passForBrushDrawForDashes = this.effect.Techniques[0].Passes[1];
        this.passForBrushDrawWithTextureCoordinates = this.effect.Techniques[0].Passes[2];
        var parameter = this.effect.ConstantBuffers[Resources.ConstantBufferMatrices];
        var shaderResourceVariable = this.effect.Variables[Resources.DashStyleTextureShaderResource].AsShaderResource;
        // The constant buffer and dash texture are bound only here; none of the draw methods in
        // this class rebind them.
        parameter.ConstantBuffer = this.ConstantBuffer;
        shaderResourceVariable.Resource = control.DashStyleTexture;

        this.effect.Optimize();
    }
    /// <summary>
    /// Elements are read in declaration order by byte offset, so they map onto ArcVertex as
    /// Position to Position, the Color float to Rotation, PenShape to ArcStart, the AABB uint to
    /// Flags, Trim to Extent and StencilNumber to the packed Color, 28 bytes in all.
    /// </summary>
    private void CreateGeometryLayout()
    {
        if (this.inputLayout != null)
            return;

        this.CreateEffect();

        var device = this.FragmentContext.D3d11Device;
        var inputElements = new[]
        {
            new InputElementDescription()
            {
                SemanticName = Resources.PositionSemantic,
                SemanticIndex = 0,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.ColorSemantic,
                SemanticIndex = 1,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.PenShapeSemantic,
                SemanticIndex = 2,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.AABBSemantic,
                SemanticIndex = 3,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32UInt,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.TrimSemantic,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.StencilNumberSemantic,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.B8G8R8A8UNorm,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
        };
        // CreateInputLayout validates the elements against the arc pass's input signature, which
        // is why CreateEffect must run before this.
        var passDescriptor = this.passForColoredGeometryBatching.Description;
        this.inputLayout = device.CreateInputLayout(inputElements, passDescriptor.IAInputSignature, passDescriptor.IAInputSignatureSize);
    }
    /// <summary>
    /// Maps onto EllipseVertex by offset: the AABB float4 takes Center and Radius together,
    /// Position takes Angle, TextureCoordinate takes Trim, Color takes ColorCount and StencilNumber
    /// takes Color, 36 bytes matching the struct.
    /// </summary>
    private void CreateGeometryLayoutForDash()
    {
        if (this.inputLayoutForDash != null)
            return;

        this.CreateEffect();

        var device = this.FragmentContext.D3d11Device;
        var inputElements = new[]
        {
            new InputElementDescription()
            {
                SemanticName = Resources.AABBSemantic,
                SemanticIndex = 0,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32B32A32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.PositionSemantic,
                SemanticIndex = 1,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.TextureCoordinateSemantic,
                SemanticIndex = 2,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32G32Float,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
            new InputElementDescription()
            {
                SemanticName = Resources.ColorSemantic,
                SemanticIndex = 3,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.R32UInt,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },

            new InputElementDescription()
            {
                SemanticName = Resources.StencilNumberSemantic,
                Format = Microsoft.WindowsAPICodePack.DirectX.Graphics.Format.B8G8R8A8UNorm,
                AlignedByteOffset = Direct3DConstants.AppendAlignedElement,
            },
        };
        // The signature comes from pass 1, but the stencil paths apply pass 2 with this same
        // layout, so both passes must accept this input.
        var passDescriptor = this.passForBrushDrawForDashes.Description;
        this.inputLayoutForDash = device.CreateInputLayout(inputElements, passDescriptor.IAInputSignature, passDescriptor.IAInputSignatureSize);
    }
    #endregion // CreateGeometryLayout

    /// <summary>
    /// The pass fields are not cleared, but CreateEffect reassigns them because its guard is the
    /// effect field; a second call finds everything null and does nothing.
    /// </summary>
    public override void ReleaseResources()
    {
        if (this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }
        if (this.inputLayout != null)
        {
            this.inputLayout.Dispose();
            this.inputLayout = null;
        }
        if (this.inputLayoutForDash != null)
        {
            this.inputLayoutForDash.Dispose();
            this.inputLayoutForDash = null;
        }
    }
    #region Ellipse
    /// <summary>
    /// Fills an ellipse with the brush's solid colors as a point list, emitting one vertex per
    /// color for every slice from CalculateVertexInfo.
    /// </summary>
    private void DrawSolid(ElementBrushDirect3D112D brush, Ellipse2D ellipse)
    {
        this.CreateGeometryLayoutForDash();
        var deviceContext = this.FragmentContext.D3d11Context;
        this.SetBlendMode(true);

        // Layout, topology and pass are set only when ChangeStage reports a stage switch, so
        // back-to-back solid ellipses reuse the state already bound.
        if (this.ChangeStage(RenderStage.SolidEllipse, true, null))
        {
            deviceContext.IA.InputLayout = this.inputLayoutForDash;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.passForBrushDrawForDashes.Apply(0, deviceContext);
        }

        uint[] colors = brush.SolidColors.ToArray();
        int totalLength, dashAlignedLength;
        this.CalculateVertexInfo(ellipse, true, out totalLength, out dashAlignedLength);

        var numberOfPatterns = (uint)colors.Length;
        var numberOfElements = (uint)totalLength;
        // Each slice needs one vertex per color, so the slice cap per draw is 1000 divided by the
        // color count. Example: 3 colors and totalLength 500 give min(500, 333) = 333, so draws of
        // 333 and 167 slices, that is 999 and 501 vertices.
        var maxNumberOfElementsPerDraw = Math.Min(numberOfElements, 1000 / numberOfPatterns);

        var center = GeometryConverter.ToDirect3D(ellipse.Center);
        var radius = GeometryConverter.ToDirect3D(ellipse.Radius);
        var angle = (float)ellipse.Angle;
        // Every slice spans 2π/totalLength (36 slices give 10 degrees each); the origin keeps
        // advancing across batches instead of restarting at zero.
        var dash = new AngleRange(0, AngleType.Pi * 2 / totalLength);
        for (uint drawnElements = 0; drawnElements < numberOfElements; )
        {
            var numberOfElementsInThisLoop = Math.Min(numberOfElements - drawnElements, maxNumberOfElementsPerDraw);
            var numberOfVertices = (numberOfPatterns * numberOfElementsInThisLoop);
            // Maps room for exactly numberOfVertices records, and the pointer walk below writes
            // exactly that many.
            var pointer = MapVertices<EllipseVertex>(numberOfVertices);
            unsafe
            {
                var p = (EllipseVertex*)pointer.ToPointer();
                for (var i = 0; i < numberOfElementsInThisLoop; i++)
                {
                    // All colors of one slice share this angular range; the vertices of a slice
                    // differ only in Color.
                    var patternRange = new Vector2(
                        (float)dash.Origin,
                        (float)dash.Size);
                    foreach (var c in colors)
                    {
                        *p = new EllipseVertex()
                        {
                            Center = center,
                            Radius = radius,
                            Angle = angle,
                            Trim = patternRange,
                            ColorCount = (uint)dashAlignedLength,
                            Color = c,
                        };
                        p++;
                    }
                    dash.Origin += dash.Size;
                }
            }

            // UnmapVertices is evaluated as an argument before Draw executes, so the buffer is
            // unmapped before drawing, and its result is passed as the start vertex.
            deviceContext.Draw(numberOfVertices, this.UnmapVertices());
            drawnElements += numberOfElementsInThisLoop;
        }
    }

    /// <summary>
    /// Draws only the ellipse shape, with Color 0 and pass 2, as the stencil callback of the brush
    /// path; it emits one vertex per slice and up to 1000 per batch.
    /// </summary>
    private void Draw(Ellipse2D ellipse)
    {
        this.CreateGeometryLayoutForDash();

        var deviceContext = this.FragmentContext.D3d11Context;

        if (this.ChangeStage(RenderStage.TexturedEllipse, true, null))
        {
            deviceContext.IA.InputLayout = this.inputLayoutForDash;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.passForBrushDrawWithTextureCoordinates.Apply(0, deviceContext);
        }

        int totalLength, dashAlignedLength;
        this.CalculateVertexInfo(ellipse, true, out totalLength, out dashAlignedLength);

        var numberOfElements = (uint)totalLength;
        var maxNumberOfElementsPerDraw = System.Math.Min(numberOfElements, 1000U);
        var center = GeometryConverter.ToDirect3D(ellipse.Center);
        var radius = GeometryConverter.ToDirect3D(ellipse.Radius);
        var angle = (float)ellipse.Angle;
        var dash = new AngleRange(0, AngleType.Pi * 2 / totalLength);
        for (var drawnElements = 0U; drawnElements < numberOfElements; )
        {
            var numberOfElementsInThisLoop = System.Math.Min(numberOfElements - drawnElements, maxNumberOfElementsPerDraw);
            var numberOfVertices = (uint)(numberOfElementsInThisLoop);
            var pointer = MapVertices<EllipseVertex>(numberOfVertices);
            {
                unsafe
                {
                    var p = (EllipseVertex*)pointer.ToPointer();
                    for (var i = 0; i < numberOfElementsInThisLoop; i++)
                    {
                        *p = new EllipseVertex()
                        {
                            Center = center,
                            Radius = radius,
                            Angle = angle,
                            Trim = new Vector2(
                                (float)dash.Origin,
                                (float)dash.Size),
                            ColorCount = (uint)dashAlignedLength,
                            Color = 0,
                        };
                        p++;
                        dash.Origin += dash.Size;
                    }
                }
            }

            deviceContext.Draw(numberOfVertices, this.UnmapVertices());
            drawnElements += numberOfElementsInThisLoop;
        }
    }
    #endregion
    #region EllipticalArc

    /// <summary>
    /// Strokes an arc as line-list pairs. Each slice gets a center/radius pair in the pen's
    /// foreground color, preceded by an identical-shaped pair in the background color when the gap
    /// is drawn.
    /// </summary>
    private void Draw(ElementPenDirect3D112D pen, EllipticalArc2D shape)
    {
        this.CreateGeometryLayout();

        var deviceContext = this.FragmentContext.D3d11Context;
        this.SetBlendMode(pen);

        if (this.ChangeStage(RenderStage.EllipticalArcStroke, true, null))
        {
            deviceContext.IA.InputLayout = this.inputLayout;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.LineList;
            this.passForColoredGeometryBatching.Apply(0, deviceContext);
        }

        var origin = Vector2.Zero;
        var p = pen.GetCachedStrokeStyle(this.FragmentContext);
        // Without a cached stroke style the foreground pair gets extents (0, 0), the same as the
        // gap pair.
        var penShape = (p == null ? origin : new Vector2(p.OriginX, p.OriginY));

        int exchangePoints, flags;
        uint numberOfPatterns;
        uint backgroundColor, foregroundColor;
        EllipticalArc2D adjusted;

        backgroundColor = pen.BackgroundColor;
        foregroundColor = pen.ForegroundColor;
        adjusted = shape;
        this.CalculateVertexInfo(adjusted, out exchangePoints, out flags);

        // A nonzero top byte in the background color turns on the gap pair, so each slice then
        // emits 4 vertices instead of 2.
        bool draw_gap = ((pen.BackgroundColor & 0xFF000000u) != 0);
        numberOfPatterns = draw_gap ? 4u : 2u;

        var numberOfElements = (uint)exchangePoints;
        // With 4 vertices per slice the cap is 250 slices, with 2 it is 500. Example: 600 slices
        // with a gap give draws of 250, 250 and 100 slices, that is 1000, 1000 and 400 vertices.
        var maxNumberOfElementsPerDraw = System.Math.Min(numberOfElements, 1000 / numberOfPatterns);
        var center = GeometryConverter.ToDirect3D(adjusted.Center);
        var radius = GeometryConverter.ToDirect3D(adjusted.Radius);
        var angle = (float)adjusted.Angle;

        // Splits the arc's trim span into exchangePoints equal sub-spans. Example: a span of π
        // over 4 points gives π/4 each, and the origin advances by π/4 after every slice.
        adjusted.Trim.Size = adjusted.Trim.Size / exchangePoints;
        for (var drawnElements = 0U; drawnElements < numberOfElements; )
        {
            var numberOfElementsInThisLoop = Math.Min(numberOfElements - drawnElements, maxNumberOfElementsPerDraw);
            var numberOfVertices = numberOfPatterns * numberOfElementsInThisLoop;
            var pointer = MapVertices<ArcVertex>(numberOfVertices);
            unsafe
            {
                var p_1 = (ArcVertex*)pointer.ToPointer();
                for (var i = 0; i < numberOfElementsInThisLoop; i++)
                {
                    // X is the slice start and Y its size. The first vertex of each pair carries
                    // center, rotation, start, flags, extent and color, and the second carries
                    // radius and size with zeros elsewhere.
                    var patternRange = new Vector2(
                        (float)adjusted.Trim.Origin,
                        (float)adjusted.Trim.Size);
                    // The gap pair is written ahead of the foreground pair of the same slice, so
                    // it comes first in draw order.
                    if (draw_gap)
                    {
                        *p_1 = new ArcVertex()
                        {
                            Position = center,
                            Rotation = angle,
                            ArcStart = patternRange.X,
                            Flags = (uint)flags,
                            Extent = origin.X,
                            Color = backgroundColor,
                        };
                        p_1++;
                        *p_1 = new ArcVertex()
                        {
                            Position = radius,
                            Rotation = 0,
                            ArcStart = patternRange.Y,
                            Flags = 0,
                            Extent = origin.Y,
                            Color = 0,
                        };
                        p_1++;
                    }
                    *p_1 = new ArcVertex()
                    {
                        Position = center,
                        Rotation = angle,
                        ArcStart = patternRange.X,
                        Flags = (uint)flags,
                        Extent = penShape.X,
                        Color = foregroundColor,
                    };
                    p_1++;
                    *p_1 = new ArcVertex()
                    {
                        Position = radius,
                        Rotation = 0,
                        ArcStart = patternRange.Y,
                        Flags = 0,
                        Extent = penShape.Y,
                        Color = 0,
                    };
                    p_1++;
                    adjusted.Trim.Origin += adjusted.Trim.Size;
                }
            }

            deviceContext.Draw(numberOfVertices, this.UnmapVertices());
            drawnElements += numberOfElementsInThisLoop;
        }
    }
    /// <summary>
    /// Uses the same slicing as the stroke path but draws the arc shape with pass 2 and one vertex
    /// per slice, storing CalculateVertexInfo's flags in the ColorCount field.
    /// </summary>
    private void Draw(EllipticalArc2D ellipticalArc, ICollection<CyteNo.TrendX.Math.Geometry.Vector2> linePoints)
    {
        this.CreateGeometryLayoutForDash();

        var deviceContext = this.FragmentContext.D3d11Context;

        if (this.ChangeStage(RenderStage.TexturedEllipse, true, null))
        {
            deviceContext.IA.InputLayout = this.inputLayoutForDash;
            deviceContext.IA.PrimitiveTopology = PrimitiveTopology.PointList;
            this.passForBrushDrawWithTextureCoordinates.Apply(0, deviceContext);
        }

        EllipticalArc2D adjusted = ellipticalArc;

        int exchangePoints;
        int flags;
        this.CalculateVertexInfo(adjusted, out exchangePoints, out flags);

        var numberOfElements = (uint)exchangePoints;
        var maxNumberOfElementsPerDraw = Math.Min(numberOfElements, 1000U);
        var center = GeometryConverter.ToDirect3D(adjusted.Center);
        var radius = GeometryConverter.ToDirect3D(adjusted.Radius);
        var angle = (float)adjusted.Angle;

        // Same equal split of the trim span as the stroke path, advanced once per emitted vertex.
        adjusted.Trim.Size = adjusted.Trim.Size / exchangePoints;
        for (var drawnElements = 0U; drawnElements < numberOfElements; )
        {
            var numberOfElementsInThisLoop = Math.Min(numberOfElements - drawnElements, maxNumberOfElementsPerDraw);
            var numberOfVertices = numberOfElementsInThisLoop;
            var pointer = MapVertices<EllipseVertex>(numberOfVertices);
            {
                unsafe
                {
                    var p = (EllipseVertex*)pointer.ToPointer();
                    for (var i = 0; i < numberOfElementsInThisLoop; i++)
                    {
                        *p = new EllipseVertex()
                        {
                            Center = center,
                            Radius = radius,
                            Angle = angle,
                            Trim = new Vector2(
                                (float)adjusted.Trim.Origin,
                                (float)adjusted.Trim.Size),
                            ColorCount = (uint)flags,
                            Color = 0,
                        };
                        p++;
                        adjusted.Trim.Origin += adjusted.Trim.Size;
                    }
                }
            }

            deviceContext.Draw(numberOfVertices, this.UnmapVertices());
            drawnElements += numberOfElementsInThisLoop;
        }

        // Appended once after all batches, using the caller's arc and not the adjusted copy.
        linePoints.Add(ellipticalArc.Center);
    }
    #endregion EllipticalArc

    /// <summary>
    /// Reuses the arc stroke path by building an arc with the ellipse's center, radius and angle,
    /// passing 0 and 2π as its last two arguments.
    /// </summary>
    private void Draw(ElementPenDirect3D112D pen, Ellipse2D ellipse)
    {
        EllipticalArc2D _ellipticalArc = new EllipticalArc2D(ellipse.Center, ellipse.Radius, ellipse.Angle, 0, AngleType.Pi * 2);
        this.Draw(pen, _ellipticalArc);
    }
    /// <summary>
    /// Brushes that can draw solid go straight to DrawSolid. Other brushes pass Draw(Ellipse2D) to
    /// BeginStencil as the shape callback and then fill the ellipse's rough bounds inside the
    /// stencil section.
    /// </summary>
    private void Draw(ElementBrushDirect3D112D brush, Ellipse2D ellipse)
    {
        if (brush.CanDrawWithSolid)
        {
            this.DrawSolid(brush, ellipse);
            return;
        }
        var drawMethod = new Action(() => this.Draw(ellipse));
        this.BeginStencil(drawMethod, false);
        try
        {
            var rect2D = ellipse.RoughBounds;
            FillBounds(brush, rect2D);
        }
        finally
        {
            // Placed in finally so the stencil section is closed even when FillBounds throws.
            EndStencil();
        }
    }

    #region EllipseEdgeDrawer
    void EllipseEdgeDrawer.Draw(ElementPenDirect3D112D pen, EllipticalArc2D ellipticalArc)
    {
        this.Draw(pen, ellipticalArc);
    }

    void EllipseEdgeDrawer.Draw(EllipticalArc2D ellipticalArc, ICollection<CyteNo.TrendX.Math.Geometry.Vector2> linePoints)
    {
        this.Draw(ellipticalArc, linePoints);
    }

    /// <summary>
    /// The brush is drawn before the pen, so the outline is drawn after the fill; a null brush or
    /// pen is skipped.
    /// </summary>
    void EllipseEdgeDrawer.Draw(ElementBrushAndPenDirect3D112D brushAndPen, Ellipse2D ellipse2D)
    {
        if (brushAndPen.Brush != null)
            this.Draw(brushAndPen.Brush, ellipse2D);
        if (brushAndPen.Pen != null)
            this.Draw(brushAndPen.Pen, ellipse2D);
    }
    #endregion EllipseEdgeDrawer

    /// <summary>
    /// A 36-byte record read through inputLayoutForDash; the order and size of these fields must
    /// stay in step with that layout.
    /// </summary>
    private struct EllipseVertex
    {
        public Vector2 Center;
        public Vector2 Radius;
        public float Angle;
        public Vector2 Trim;
        public uint ColorCount;
        public uint Color;
    }

    /// <summary>
    /// Read through inputLayout, which covers only the first 28 bytes. The two padding floats bring
    /// the record to 36 bytes and are never set, so they stay zero.
    /// </summary>
    private struct ArcVertex
    {
        public Vector2 Position;
        public float Rotation;
        public float ArcStart;
        public uint Flags;
        public float Extent;
        public uint Color;
        private float padding0;
        private float padding1;
    }
}
