/*
 * Draws a snap marker at the camera's orbit reference point and builds snapshots of the snap state
 * that the overlay drawing reads. MarkerRenderer and UnitGeometryRenderer follow the same
 * sequence: Draw first calls Initialize, which builds the effect and its GPU resources only while
 * effect is null, then fills a per-draw constant buffer with the tint, a 15-pixel screen offset
 * and the world position, binds a swatch texture and issues the draw. SnapMarkerInfo and
 * SnapOverlay are immutable records built by static Create methods from a View3D; Create returns
 * null when there is nothing to show.
 */
using System;
using System.Collections.Generic;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;
using Direct3DConstants = CyteNo.TrendX.Graphics.Direct3D11.Direct3DConstants;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
using Direct3DColorConverter = CyteNo.TrendX.Graphics.Direct3D.ColorConverter;
using GeometryConverter = CyteNo.TrendX.Graphics.Direct3D.GeometryConverter;

sealed class MarkerRenderer : SwatchRenderer
{
    /// <summary>
    /// Runs on every Draw but does work only while effect is null, so resources are built on first
    /// use and again after Release. commonConstantsBuffer must exist before the effect is set up,
    /// because the effect's constant buffer is bound to its Buffer.
    /// </summary>
    private void Initialize(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (effect == null)
        {
            var device = fragmentContext.D3d11Device;
            commonConstantsBuffer = new ConstantBuffer<SceneConstants>(device, true);

            var type = GetType();
            effect = ShaderUtility.CreateEffect(device, type, ModelViewControlDirect3D11.b("3pG+5rw0YJRubQHv1Mi14AivVWhMDIoi7PpWdRSZC2NhA98l7a_8oHL5RUy8owr0", 5), EffectFlags.None);
            // Only the first pass of the first technique is ever applied.
            effectPass = effect.Techniques[0].Passes[0];
            var cameraConstantBufferEffect = effect.ConstantBuffers[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 5)];
            var modelViewConstantBufferEffect = effect.ConstantBuffers[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 5)];
            // The first buffer is shared and owned by the fragment context; only
            // commonConstantsBuffer belongs to this renderer and is disposed in Release.
            cameraConstantBufferEffect.ConstantBuffer = fragmentContext.CommonConstantBuffer;
            modelViewConstantBufferEffect.ConstantBuffer = commonConstantsBuffer.Buffer;
            texture2DVariable1 = effect.Variables[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 5)].AsShaderResource;
            // Optimize runs after all variables and buffers are resolved.
            effect.Optimize();
        }
    }

    /// <summary>
    /// Disposes each resource once and nulls it, so a second Release does nothing and the next Draw
    /// runs Initialize again.
    /// </summary>
    public override void Release()
    {
        if (effect != null)
        {
            effect.Dispose();
            effect = null;
        }
        if (commonConstantsBuffer != null)
        {
            commonConstantsBuffer.Dispose();
            commonConstantsBuffer = null;
        }
        base.Release();
    }

    protected override void Draw(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        Initialize(fragmentContext);

        var renderTargetContext = fragmentContext.RenderTargetContext;
        var context = fragmentContext.D3d11Context;
        var cameraSource = fragmentContext.CameraSource;

        // Create the constant buffer.
        Direct3DVector2 tipRatio = new Direct3DVector2(15f / (renderTargetContext.ViewportWidth / 2),
                                                       15f / (renderTargetContext.ViewportHeight / 2));
        var commonConstants = new SceneConstants
        {
            Tint = Direct3DColorConverter.ToDirect3DColor(cameraSource.ArgbColor),
            Offset = tipRatio,
            Position = GeometryConverter.ToDirect3D(cameraSource.ReferencePoint)
        };
        // The data is uploaded before effectPass.Apply, so the pass binds this frame's values.
        commonConstantsBuffer.SetData(context, commonConstants);

        // Set the texture.
        texture2DVariable1.Resource = CreateSwatchView(fragmentContext, cameraSource.ArgbColor);

        // Begin drawing.
        context.IA.InputLayout = null;
        context.IA.PrimitiveTopology = PrimitiveTopology.PointList;

        effectPass.Apply(0, context);
        // One vertex, matching the PointList topology.
        context.Draw(1, 0);
    }

    private ConstantBuffer<SceneConstants> commonConstantsBuffer;
    private Effect effect;
    private EffectPass effectPass;
    private EffectShaderResourceVariable texture2DVariable1;

    /// <summary>
    /// The hidden padding floats pad Offset and Position each out to 16 bytes, in line with HLSL's
    /// 16-byte constant-register packing. Removing or reordering fields would shift the data the
    /// shader reads.
    /// </summary>
    private struct SceneConstants
    {
        public global::CyteNo.TrendX.Graphics.Direct3D.Color Tint;
        public Direct3DVector2 Offset;
        private float padding0;
        private float padding1;
        public Direct3DVector3 Position;
        private float padding2;
    }
}

sealed class UnitGeometryRenderer : SwatchRenderer
{
    /// <summary>
    /// Same lazy setup as the point marker, plus an input layout for the shared unit vertex buffer.
    /// </summary>
    private void Initialize(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        if (effect == null)
        {
            var device = fragmentContext.D3d11Device;
            commonConstantsBuffer = new ConstantBuffer<GeometryConstants>(device, true);

            var type = GetType();
            effect = ShaderUtility.CreateEffect(device, type, ModelViewControlDirect3D11.b("3pG+5bw0YJRubQHv1Mi14AivVWhMDIoi7PpWdRSZC2NhA98l7a_8oHL5RUy8owr0", 15), EffectFlags.None);
            effectPass = effect.Techniques[0].Passes[0];
            var cameraConstantBufferEffect = effect.ConstantBuffers[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 15)];
            var modelViewConstantBufferEffect = effect.ConstantBuffers[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 15)];
            cameraConstantBufferEffect.ConstantBuffer = fragmentContext.CommonConstantBuffer;
            modelViewConstantBufferEffect.ConstantBuffer = commonConstantsBuffer.Buffer;
            texture2DVariable1 = effect.Variables[ModelViewControlDirect3D11.b("37qo5r09aJ9ubQHuwMO5", 15)].AsShaderResource;
            effect.Optimize();

            // The layout has one two-float element, so each vertex of the unit buffer is read as a
            // 2D position.
            InputElementDescription[] layout =
            {
                new InputElementDescription
                {
                    SemanticName = ModelViewControlDirect3D11.b("37qo5r09cZ9ubQHu", 15),
                    Format = Format.R32G32Float,
                    AlignedByteOffset = Direct3DConstants.AppendAlignedElement
                }
            };
            var passDescription = effectPass.Description;
            // The input layout is checked against the pass's input signature, so it can only be
            // built after effectPass is known.
            inputLayout = device.CreateInputLayout(layout, passDescription.IAInputSignature, passDescription.IAInputSignatureSize);
        }
    }

    /// <summary>
    /// inputLayout is released first, before the effect whose pass signature it was created from.
    /// </summary>
    public override void Release()
    {
        if (inputLayout != null)
        {
            inputLayout.Dispose();
            inputLayout = null;
        }
        if (effect != null)
        {
            effect.Dispose();
            effect = null;
        }
        if (commonConstantsBuffer != null)
        {
            commonConstantsBuffer.Dispose();
            commonConstantsBuffer = null;
        }
        base.Release();
    }

    protected override void Draw(ElementDrawFragmentContextDirect3D11 fragmentContext)
    {
        Initialize(fragmentContext);

        var renderTargetContext = fragmentContext.RenderTargetContext;
        var context = fragmentContext.D3d11Context;
        var renderContext = fragmentContext.RenderContext;
        var cameraSource = fragmentContext.CameraSource;

        Direct3DVector2 tipRatio = new Direct3DVector2(15f / (renderTargetContext.ViewportWidth / 2),
                                                       15f / (renderTargetContext.ViewportHeight / 2));

        // Set vertices on device context.
        VertexBuffer[] vertexBuffers = {((RawVertexBuffer)renderContext.UnitVertexBuffer2).Buffer};
        context.IA.SetVertexBuffers(0, vertexBuffers);

        // Create the constant buffer.
        var commonConstants = new GeometryConstants
        {
            Tint = Direct3DColorConverter.ToDirect3DColor(cameraSource.ArgbColor),
            Offset = tipRatio,
            Position = GeometryConverter.ToDirect3D(cameraSource.ReferencePoint)
        };
        commonConstantsBuffer.SetData(context, commonConstants);

        // Set the texture.
        texture2DVariable1.Resource = CreateSwatchView(fragmentContext, cameraSource.ArgbColor);

        // Begin drawing.
        context.IA.InputLayout = inputLayout;
        // Four vertices drawn as a triangle strip form one quad, two triangles, from the unit
        // buffer.
        context.IA.PrimitiveTopology = PrimitiveTopology.TriangleStrip;

        effectPass.Apply(0, context);
        context.Draw(4, 0);
    }

    private ConstantBuffer<GeometryConstants> commonConstantsBuffer;
    private Effect effect;
    private EffectPass effectPass;
    private InputLayout inputLayout;
    private EffectShaderResourceVariable texture2DVariable1;

    private struct GeometryConstants
    {
        public global::CyteNo.TrendX.Graphics.Direct3D.Color Tint;
        public Direct3DVector2 Offset;
        private float padding0;
        private float padding1;
        public Direct3DVector3 Position;
        private float padding2;
    }
}

sealed class SnapMarkerInfo
{
    /// <summary>
    /// Only Create builds instances, so every instance holds a colour and point taken together from
    /// one check.
    /// </summary>
    private SnapMarkerInfo(uint color, Vector3 basePosition)
    {
        this.ArgbColor = color;
        this.ReferencePoint = basePosition;
    }

    /// <summary>
    /// Returns null when the edit tools are disabled, when the system cursor colour is fully
    /// transparent (alpha 0), or when the camera is not orbiting. A marker is therefore described
    /// only while orbiting with a visible cursor colour.
    /// </summary>
    public static SnapMarkerInfo Create(View3D view3d)
    {
        var editTools = view3d.EnabledEditTools;
        if (!editTools.IsEnabled)
        {
            return (null);
        }

        // システムカーソルの色と位置を取得する。
        System.Windows.Media.Color color = editTools.SystemCursorColor;
        if (color.A == (byte)0)
        {
            return (null);
        }
        var camera = view3d.Camera;
        bool isOrbiting = camera.IsOrbiting;
        if (!isOrbiting)
        {
            return (null);
        }
        uint colorArgb = CyteNo.TrendX.Framework.ColorType.ToArgb(color);
        // The orbit reference point is copied into the record at creation; later camera changes do
        // not update it.
        Vector3 basePosition = camera.OperationParameter.ReferencePoint;
        return (new SnapMarkerInfo(colorArgb, basePosition));
    }

    public readonly uint ArgbColor;
    public readonly Vector3 ReferencePoint;
}

sealed class SnapOverlay
{
    private SnapOverlay(uint color, Matrix4 planeMatrix, Line2D[] lines, System.Windows.Media.Imaging.BitmapSource markerBitmap, Matrix4 snapPositionsMatrix, Vector3[] snapPositions, Vector3 systemPosition, double lineLength)
    {
        this.id = color;
        this.WorldMatrix = planeMatrix;
        this.SnapLines = lines;
        this.MarkerBitmap = markerBitmap;
        this.SnapPositionsMatrix = snapPositionsMatrix;
        this.SnapPositions = snapPositions;
        this.SystemPosition = systemPosition;
        this.MarkerSize = lineLength;
    }

    /// <summary>
    /// Returns null when the edit tools are disabled, the cursor colour has alpha 0, or obj is not
    /// a SnapResult3D. Otherwise it collects angle guide lines clipped to the edit area, a marker
    /// size, and the snap plane and positions.
    /// </summary>
    public static SnapOverlay Create(View3D view3d, SnapResult obj)
    {
        var commandManager = view3d.CommandManager;
        var commandSupport = commandManager.GetSupport<CommandSupport>();
        var editTools = view3d.EnabledEditTools;
        if (!editTools.IsEnabled)
        {
            return (null);
        }
        if (editTools.SystemCursorColor.A == (byte)0)
        {
            return (null);
        }

        var snapResult = obj as SnapResult3D;
        if (snapResult == null)
        {
            return (null);
        }

        Line2D[] snapAngleLines = null;
        if (commandSupport.SnapsToAngle)
        {
            var activeArea = (Rect2D)view3d.EditArea;
            Vector2 basePosition = (Vector2)snapResult.BasePosition;
            // With SystemRestricts, one guide line is built per configured snap angle. Otherwise a
            // single line follows the result's RestrictAngle.
            if (commandSupport.SystemRestricts)
            {
                List<Line2D> lines = null;

                foreach (var snapAngle in commandSupport.SnapAngles)
                {
                    Vector2 snapVector = Vector2.PolarVector(1, snapAngle);
                    // Each unit direction becomes an infinite line through the base position,
                    // clipped to the edit area. Angles whose line misses the area are dropped.
                    var clipper = new InfiniteLine2D(basePosition, snapVector, true, true);
                    if (clipper.ClipWith(activeArea))
                    {
                        if (lines == null)
                        {
                            lines = new List<Line2D>();
                        }
                        lines.Add(new Line2D(clipper.Origin, clipper.Vector));
                    }
                }

                // The list is created only on the first hit, so snapAngleLines stays null, not an
                // empty array, when no line touches the area.
                if (lines != null)
                {
                    snapAngleLines = lines.ToArray();
                }
            }
            else
            {
                double restrictAngle = snapResult.RestrictAngle;
                Vector2 restrictVector = Vector2.PolarVector(1, restrictAngle);
                // This single line is built with the first flag false, unlike the multi-angle
                // case. If it misses the area, snapAngleLines stays null.
                var clipper = new InfiniteLine2D(basePosition, restrictVector, false, true);
                if (clipper.ClipWith(activeArea))
                {
                    snapAngleLines = new[]
                                     {
                                         new Line2D(clipper.Origin, clipper.Vector)
                                     };
                }
            }
        }

        double lineLength;
        if ((snapResult.InputTarget == InputTarget.RestrictAngle) ||
            (snapResult.InputTarget == InputTarget.Compass))
        {
            // For angle and compass input, the size is 100 device units converted to screen units,
            // using the X component of the transformed vector.
            Vector2 pt = new Vector2(100, 0);
            pt.TransformVector(view3d.DeviceToScreenMatrix);
            lineLength = pt.X;
        }
        else
        {
            // Otherwise the size is a quarter of the home area's largest extent, halved when the
            // snap type has neither the CompositeExcludingSnapPosition nor the Axis flag. For
            // extents 40, 20 and 10, that gives 40 / 4 = 10, then 5.
            var homeArea = view3d.EnabledHomeArea;
            double length = homeArea.Rect.Size.X;
            length = Math.Max(homeArea.Rect.Size.Y, length);
            length = Math.Max(homeArea.Rect.Size.Z, length);
            lineLength = length / 4;
            if ((snapResult.Type & (SnapType.CompositeExcludingSnapPosition | SnapType.Axis)) == 0)
            {
                lineLength /= 2;
            }
        }

        uint snapAngleColor = CyteNo.TrendX.Framework.ColorType.ToArgb(editTools.SystemCursorColor);
        // A missing plane matrix or positions matrix falls back to identity, so consumers never
        // receive a null transform.
        var planeMatrix = snapResult.PlaneMatrix.HasValue ?
                snapResult.PlaneMatrix.Value.LocalToWorld :
                Matrix4.Identity;
        var markerBitmap = view3d.RenderTarget.SnapMarkerBitmap;
        var snapPositionsMatrix = snapResult.SnapPositionsMatrix ?? Matrix4.Identity;

        // The positions array is cloned so that later changes to the snap result's array do not
        // alter the overlay. A null array stays null.
        Vector3[] snapPositions = snapResult.SnapPositions != null ?
                (Vector3[])snapResult.SnapPositions.Clone() :
                null;
        Vector3 systemPosition = snapResult.SystemPosition;

        return (new SnapOverlay(snapAngleColor, planeMatrix, snapAngleLines, markerBitmap, snapPositionsMatrix, snapPositions, systemPosition, lineLength));
    }

    /// <summary>
    /// Holds the cursor colour in ARGB form, despite its name.
    /// </summary>
    public readonly uint id;
    public readonly Matrix4 WorldMatrix;
    /// <summary>
    /// Null when angle snapping is off or no guide line meets the edit area.
    /// </summary>
    public readonly Line2D[] SnapLines;
    public readonly System.Windows.Media.Imaging.BitmapSource MarkerBitmap;
    public readonly Matrix4 SnapPositionsMatrix;
    public readonly Vector3[] SnapPositions;
    public readonly Vector3 SystemPosition;
    public readonly double MarkerSize;
}
