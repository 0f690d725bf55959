/*
 * Draws one request as three layers through a single shared Direct3D 9 effect: a line per Line2D,
 * a textured quad per point, then a scaled cross. Draw calls the three draw methods in that order.
 * Each draw method first creates the effect and its own vertex buffer and declaration on the
 * context's active device if they are missing, then caches them in fields for later calls. Buffer
 * and texture creation failures are caught, and the draw method then returns without drawing.
 * Dispose and the finalizer release the effect and every buffer.
 */
using System;
using System.Windows.Media.Imaging;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using Direct3DColor = CyteNo.TrendX.Graphics.Direct3D.Color;
using Direct3DMatrix = CyteNo.TrendX.Graphics.Direct3D.Matrix;
using Direct3DVector2 = CyteNo.TrendX.Graphics.Direct3D.Vector2;
using Direct3DVector3 = CyteNo.TrendX.Graphics.Direct3D.Vector3;
using Direct3DVector4 = CyteNo.TrendX.Graphics.Direct3D.Vector4;
using Vector3 = CyteNo.TrendX.Math.Geometry.Vector3;

sealed class Direct3DSceneRenderer : IDisposable
{
	/// <summary>
	/// Holds the inputs for one Draw call, and each draw method reads only part of it. Lines use
	/// Lines, ArgbColor and WorldMatrix. Images use Points, Image and TransformMatrix. The cross
	/// uses ArgbColor, Scale, Translation and WorldMatrix. A null Lines or Points skips that layer,
	/// but the cross is drawn for every non-null request.
	/// </summary>
	public sealed class DrawRequest
	{
		public uint
			ArgbColor;

		public Matrix4?
			WorldMatrix;

		public Line2D[]
			Lines;

		public BitmapSource
			Image;

		public Matrix4?
			TransformMatrix;

		public Vector3[]
			Points;

		public double
			Scale;

		public Vector3
			Translation;

		/// <summary>
		/// Makes a shallow copy: the Lines and Points arrays and the Image are shared with the
		/// original, so changing an element through the clone changes the source too.
		/// </summary>
		public DrawRequest Clone()
		{
			return new DrawRequest() {
				ArgbColor = this.ArgbColor,
				WorldMatrix = this.WorldMatrix,
				Lines = this.Lines,
				Image = this.Image,
				TransformMatrix = this.TransformMatrix,
				Points = this.Points,
				Scale = this.Scale,
				Translation = this.Translation,
			};
		}
	}

	/// <summary>
	/// DrawImages divides this by half the viewport width and height to get g_ImageScope; for an
	/// 800x600 viewport that gives 0.01875 by 0.025.
	/// </summary>
	private const float
		scopeSize = 7.5f;

	/// <summary>
	/// Each vertex is 8 bytes, two floats, which matches the single Float2 element in each
	/// declaration.
	/// </summary>
	private const uint
		imageVertexStride = 8;

	private const uint
		imageVertexCount = 4;

	private const uint
		crossVertexStride = 8;

	private const uint
		crossVertexCount = 4;

	private const uint
		lineVertexStride = 8;

	private const uint
		lineVertexCount = 2;


	/// <summary>
	/// The bitmap that imageTexture was built from, compared by reference so the texture is rebuilt
	/// only when a different BitmapSource object arrives.
	/// </summary>
	private BitmapSource
		lastImage;

	private Texture
		imageTexture;


	/// <summary>
	/// Four (u, v) unit-square corners in fan order, (0,0), (1,0), (1,1), (0,1), so a two-triangle
	/// fan covers the whole square.
	/// </summary>
	private static readonly float[]
		rectangles = new float[2 * 4] {
			0, 0, 1, 0, 1, 1, 0, 1,
		};

	private VertexBuffer
		imageVertexBuffer;

	private VertexDeclaration
		imageVertexDeclaration;

	private VertexBuffer
		crossVertexBuffer;

	private VertexDeclaration
		crossVertexDeclaration;

	private VertexBuffer
		lineVertexBuffer;

	private VertexDeclaration
		lineVertexDeclaration;


	private CyteNo.TrendX.Graphics.Direct3D9.Effect effect;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter colorParameter;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter matrixParameter;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter lineParameter;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter textureParameter;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter scopeParameter;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectParameter positionParameter;

	private CyteNo.TrendX.Graphics.Direct3D9.EffectTechnique lineTechnique;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectTechnique imageTechnique;
	private CyteNo.TrendX.Graphics.Direct3D9.EffectTechnique crossTechnique;

	private Boolean disposed;


	private void CreateImageTexture(
		Direct3DRenderContext context,
		DrawRequest request)
	{
		// The comparison is by reference, so a new BitmapSource object with identical pixels still
		// forces a new texture upload.
		if (this.lastImage != request.Image)
			this.ReleaseImageTexture();

		if (this.imageTexture == null) {
			Device device = context.ActiveDevice;
			// lastImage is set before creation, so a failed creation leaves imageTexture null with
			// a matching lastImage, and the next call with the same image tries again.
			this.lastImage = request.Image;

			try {
				this.imageTexture = TextureUtility.CreateTexture(
					device,
					request.Image,
					1,
					0,
					Pool.Default);

			} catch {
				// The failure is swallowed, and DrawImages sees the null texture and skips
				// drawing.
				this.ReleaseImageTexture();
			}
		}
	}

	private void ReleaseImageTexture()
	{
		if (this.imageTexture != null) {
			this.imageTexture.Dispose();
			this.imageTexture = null;
		}
	}

	private void CreateImageVertexBuffers(
		Direct3DRenderContext context,
		DrawRequest request)
	{
		if (this.imageVertexBuffer == null) {
			Device device = context.ActiveDevice;

			// The only element is a texture coordinate; these vertices carry the corner values
			// from rectangles and no position.
			VertexElement[] elements = new VertexElement[] {
				new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.TextureCoordinate, 0),
			};

			try {
				this.imageVertexBuffer = VertexBuffer.Create<float>(
					device,
					rectangles,
					Usage.WriteOnly,
					Pool.Default);

				this.imageVertexDeclaration = new VertexDeclaration(
					device,
					elements);

			} catch {
				// Clears both objects, so a declaration failure after the buffer succeeded leaves
				// neither one half-created.
				this.ReleaseImageVertexBuffers();
			}
		}
	}

	private void ReleaseImageVertexBuffers()
	{
		if (this.imageVertexBuffer != null) {
			this.imageVertexBuffer.Dispose();
			this.imageVertexBuffer = null;
		}

		if (this.imageVertexDeclaration != null) {
			this.imageVertexDeclaration.Dispose();
			this.imageVertexDeclaration = null;
		}
	}

	private void CreateImageResources(
		Direct3DRenderContext context,
		DrawRequest request)
	{
		this.CreateImageTexture(context, request);
		this.CreateImageVertexBuffers(context, request);
	}

	private void ReleaseImageResources()
	{
		this.ReleaseImageVertexBuffers();
		this.ReleaseImageTexture();
	}

	private void DrawImages(
		Direct3DRenderContext context,
		DrawRequest request,
		Matrix4 transform)
	{
		Vector3[] points = request.Points;

		if (points == null)
			return;

		this.CreateEffect(context);
		this.CreateImageResources(context, request);

		// The declaration is created after the buffer, so a non-null declaration means both exist.
		if ((this.imageTexture == null) || (this.imageVertexDeclaration == null))
			return;

		Device device = context.ActiveDevice;

		this.textureParameter.SetValue(this.imageTexture);

		device.SetStreamSource(0, this.imageVertexBuffer, imageVertexStride);
		device.SetVertexDeclaration(this.imageVertexDeclaration);

		Viewport viewport = device.Viewport;
		Direct3DVector2 scope = new Direct3DVector2(
			scopeSize / (viewport.Width / 2),
			scopeSize / (viewport.Height / 2));

		// The request's own TransformMatrix is placed before the caller's transform in the
		// product; WorldMatrix plays no part in images.
		if (request.TransformMatrix.HasValue)
			transform = request.TransformMatrix.Value * transform;

		Direct3DMatrix matrix = GeometryConverter.ToDirect3D(transform);
		this.scopeParameter.SetValue(scope);
		this.matrixParameter.SetValue(matrix);

		EffectTechnique technique = this.imageTechnique;
		this.effect.Technique = technique;

		this.effect.Begin();

		// One instanced quad per point. CommitChanges is needed because the position changes
		// between Effect.Begin and End, and without it the passes would keep the earlier value.
		foreach (Vector3 point in points) {
			Direct3DVector3 position = GeometryConverter.ToDirect3D(point);
			this.positionParameter.SetValue(position);

			this.effect.CommitChanges();

			foreach (EffectPass pass in technique.Passes) {
				pass.Begin();

				// Two triangles from the four-vertex fan fill the quad.
				UInt32 primitiveCount = 2;
				device.DrawPrimitives(PrimitiveType.TriangleFan, 0, primitiveCount);

				pass.End();
			}
		}

		this.effect.End();
	}


	private void CreateCrossBuffers(
		Direct3DRenderContext context)
	{
		if (this.crossVertexBuffer != null)
			return;

		Device device = context.ActiveDevice;

		// Trace of the loop: i=0 gives (-1,0), i=1 gives (1,0), i=2 gives (0,-1) and i=3 gives
		// (0,1). The two LineList segments are therefore the horizontal and vertical arms.
		Direct3DVector2[] points = new Direct3DVector2[4];

		for (Int32 i = 0; i < points.Length; ++i) {
			Int32 value = (i % 2) >= 1 ? +1 : -1;

			if ((i % 4) < 2)
				points[i].X = value;
			else
				points[i].Y = value;
		}

		VertexElement[] elements = new VertexElement[] {
			new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0),
		};

		try {
			this.crossVertexBuffer = VertexBuffer.Create<Direct3DVector2>(
				device,
				points,
				Usage.WriteOnly,
				Pool.Default);

			this.crossVertexDeclaration = new VertexDeclaration(
				device,
				elements);

		} catch {
			this.ReleaseCrossBuffers();
		}
	}

	private void ReleaseCrossBuffers()
	{
		if (this.crossVertexBuffer != null) {
			this.crossVertexBuffer.Dispose();
			this.crossVertexBuffer = null;
		}

		if (this.crossVertexDeclaration != null) {
			this.crossVertexDeclaration.Dispose();
			this.crossVertexDeclaration = null;
		}
	}

	private void CreateCrossResources(
		Direct3DRenderContext context)
	{
		this.CreateCrossBuffers(context);
	}

	private void ReleaseCrossResources()
	{
		this.ReleaseCrossBuffers();
	}

	private void DrawCross(
		Direct3DRenderContext context,
		DrawRequest request,
		Matrix4 transform)
	{
		this.CreateEffect(context);
		this.CreateCrossResources(context);

		if (this.crossVertexDeclaration == null)
			return;

		Device device = context.ActiveDevice;

		Direct3DColor color =
			ColorConverter.ToDirect3DColor(request.ArgbColor);

		this.colorParameter.SetValue(color);

		device.SetStreamSource(0, this.crossVertexBuffer, crossVertexStride);
		device.SetVertexDeclaration(this.crossVertexDeclaration);

		// The unit cross is scaled, then translated, then optionally put through WorldMatrix, and
		// finally through the caller's transform, in that product order.
		Matrix4 matrix =
			Matrix4.Scaling(request.Scale) *
			Matrix4.Translation(request.Translation);

		if (request.WorldMatrix.HasValue)
			matrix *= request.WorldMatrix.Value;

		matrix *= transform;

		Direct3DMatrix d3dmatrix = GeometryConverter.ToDirect3D(matrix);
		this.matrixParameter.SetValue(d3dmatrix);

		EffectTechnique technique = this.crossTechnique;
		this.effect.Technique = technique;

		this.effect.Begin();

		foreach (EffectPass pass in technique.Passes) {
			pass.Begin();

			UInt32 primitiveCount = 2;
			// Two line segments from the four cross vertices.
			device.DrawPrimitives(PrimitiveType.LineList, 0, primitiveCount);

			pass.End();
		}

		this.effect.End();
	}


	private void CreateLineBuffers(
		Direct3DRenderContext context)
	{
		if (this.lineVertexBuffer != null)
			return;

		Device device = context.ActiveDevice;

		// Two fixed endpoints are shared by every line; the per-line data travels in
		// g_Lines3DPosition.
		Direct3DVector2[] points = new Direct3DVector2[] {
			new Direct3DVector2(0, 0), new Direct3DVector2(1, 1),
		};

		VertexElement[] elements = new VertexElement[] {
			new VertexElement(0, 0, DeclarationType.Float2, DeclarationUsage.Position, 0),
		};

		try {
			this.lineVertexBuffer = VertexBuffer.Create<Direct3DVector2>(
				device,
				points,
				Usage.WriteOnly,
				Pool.Default);

			this.lineVertexDeclaration = new VertexDeclaration(
				device,
				elements);

		} catch {
			this.ReleaseLineBuffers();
		}
	}

	private void ReleaseLineBuffers()
	{
		if (this.lineVertexBuffer != null) {
			this.lineVertexBuffer.Dispose();
			this.lineVertexBuffer = null;
		}

		if (this.lineVertexDeclaration != null) {
			this.lineVertexDeclaration.Dispose();
			this.lineVertexDeclaration = null;
		}
	}

	private void CreateLineResources(
		Direct3DRenderContext context)
	{
		this.CreateLineBuffers(context);
	}

	private void ReleaseLineResources()
	{
		this.ReleaseLineBuffers();
	}

	private void DrawLines(
		Direct3DRenderContext context,
		DrawRequest request,
		Matrix4 transform)
	{
		Line2D[] lines = request.Lines;

		if (lines == null)
			return;

		this.CreateEffect(context);
		this.CreateLineResources(context);

		if (this.lineVertexDeclaration == null)
			return;

		Device device = context.ActiveDevice;

		Direct3DColor color =
			ColorConverter.ToDirect3DColor(request.ArgbColor);

		this.colorParameter.SetValue(color);

		device.SetStreamSource(0, this.lineVertexBuffer, lineVertexStride);
		device.SetVertexDeclaration(this.lineVertexDeclaration);

		Matrix4 matrix = transform;

		// WorldMatrix sits left of the caller's transform, which is the same relative order
		// DrawCross uses.
		if (request.WorldMatrix.HasValue)
			matrix = request.WorldMatrix.Value * matrix;

		Direct3DMatrix d3dmatrix = GeometryConverter.ToDirect3D(matrix);
		this.matrixParameter.SetValue(d3dmatrix);

		EffectTechnique technique = this.lineTechnique;
		this.effect.Technique = technique;

		this.effect.Begin();

		foreach (Line2D line in lines) {
			Direct3DVector2 origin = GeometryConverter.ToDirect3D(line.Origin);
			Direct3DVector2 vector = GeometryConverter.ToDirect3D(line.Vector);

			// Packs one line as (origin.X, origin.Y, vector.X, vector.Y) into a single four-float
			// parameter.
			this.lineParameter.SetValue(new Direct3DVector4(origin.X, origin.Y, vector.X, vector.Y));

			// Pushes the new line parameter to the device inside the active Begin/End before this
			// line's passes draw.
			this.effect.CommitChanges();

			foreach (EffectPass pass in technique.Passes) {
				pass.Begin();

				UInt32 primitiveCount = 1;
				device.DrawPrimitives(PrimitiveType.LineList, 0, primitiveCount);

				pass.End();
			}
		}

		this.effect.End();
	}


	~Direct3DSceneRenderer()
	{
		// Dispose(false) performs the same releases as Dispose(true), since the flag is not read
		// there.
		this.Dispose(false);
	}

	private void CreateEffect(
		Direct3DRenderContext context)
	{
		// Created once per renderer, on the first draw call of any kind, and reused by all three
		// layers.
		if (this.effect != null)
			return;

		Device device = context.ActiveDevice;

		Type type = this.GetType();
		String shaderName = "Direct3D9.ModelViewControl.fx";
		const FxFlags effectFlags = FxFlags.NotCloneable | FxFlags.LargeAddressAware;

		this.effect = EffectUtility.CreateEffect(
			device,
			type,
			shaderName,
			effectFlags);

		EffectParameterCollection
			parameters = this.effect.Parameters;

		EffectTechniqueCollection
			techniques = this.effect.Techniques;

		// Parameter and technique handles are looked up once by name and cached; the names must
		// match those in the loaded shader.
		this.colorParameter = parameters["g_ImageColor"];
		this.matrixParameter = parameters["g_ImageMatrix"];
		this.lineParameter = parameters["g_Lines3DPosition"];
		this.textureParameter = parameters["g_ImageTexture"];
		this.scopeParameter = parameters["g_ImageScope"];
		this.positionParameter = parameters["g_Points3D"];

		this.lineTechnique = techniques["Lines3DLine"];
		this.imageTechnique = techniques["Image"];
		this.crossTechnique = techniques["Quads3DPoint"];
	}

	private void ReleaseEffect()
	{
		// Handles are cleared together with the effect they belong to, so none is kept after
		// disposal.
		this.colorParameter = this.matrixParameter = this.lineParameter = null;
		this.textureParameter = this.scopeParameter = this.positionParameter = null;
		this.lineTechnique = this.imageTechnique = this.crossTechnique = null;

		if (this.effect != null) {
			this.effect.Dispose();
			this.effect = null;
		}
	}


	/// <summary>
	/// A null request draws nothing. Each layer sets its own stream source, declaration, matrix and
	/// technique, so none depends on state left by the previous layer.
	/// </summary>
	public void Draw(
		Direct3DRenderContext context,
		DrawRequest request,
		Matrix4 transform)
	{
		if (request != null) {
			this.DrawLines(
				context,
				request,
				transform);

			this.DrawImages(
				context,
				request,
				transform);

			this.DrawCross(
				context,
				request,
				transform);
		}
	}

	private void Dispose(
		Boolean disposing)
	{
		// Each release checks for null and then nulls its field, so running this more than once
		// does no harm.
		this.ReleaseEffect();
		this.ReleaseLineResources();
		this.ReleaseImageResources();
		this.ReleaseCrossResources();
	}

	public void Dispose()
	{
		// The disposed flag makes later calls no-ops, and SuppressFinalize stops the finalizer
		// from releasing everything a second time.
		if (!this.disposed) {
			this.disposed = true;

			this.Dispose(true);

			GC.SuppressFinalize(this);
		}
	}
}
