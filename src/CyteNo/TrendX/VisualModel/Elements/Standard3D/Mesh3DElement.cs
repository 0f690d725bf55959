/*
 * A triangle mesh element that stores its mesh, material and 3D feature flags and answers the
 * model's element operations. OperateCore(ElementOperation) routes each known operation type to a
 * typed overload that reads or changes the mesh points or the material, and hands any other type
 * to the base class. Drawing takes the Direct3D11 or Direct3D9 path and lazily builds a cached
 * per-element GPU resource from Mesh and Material, which DisposeResource later releases. SaveCore
 * writes Features, Mesh and Material to XML, and LoadCore reads them back after resetting each to
 * its default.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using System.Xml;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	#region Mesh3DElement

	/// <summary>
	/// 三角形メッシュ要素を表します。
	/// </summary>
	public class Mesh3DElement : Element, IFeaturedElement3D
	{
		/// <summary>
		/// Per-backend resources cached between draws; null until the first draw on that backend
		/// and again after DisposeResource.
		/// </summary>
		private Mesh3DElementResourceDirect3D9 resourceDirect3D9;
		private Mesh3DElementResourceDirect3D11 resourceDirect3D11;

		/// <summary>
		/// Checked in Draw for DoNotDraw; written to XML only when it is not None.
		/// </summary>
		public ElementFeatures3D Features;
		public Material Material;
		public Mesh3D Mesh;

		#region Direct3D9

		/// <summary>
		/// Returns the cached resource if one exists; otherwise it builds one from the current Mesh
		/// and Material and calls Keep on it. This method never rebuilds an existing resource.
		/// </summary>
		private Mesh3DElementResourceDirect3D9 CreateResourceDirect3D9(ElementDrawContextDirect3D9 context)
		{
			if (this.resourceDirect3D9 != null)
				return this.resourceDirect3D9;

			this.resourceDirect3D9 = new Mesh3DElementResourceDirect3D9(context, this.Mesh, this.Material);
			this.resourceDirect3D9.Keep();
			return this.resourceDirect3D9;
		}

		/// <summary>
		/// Unkeep balances the Keep taken at creation; clearing the field makes the next draw build
		/// a new resource.
		/// </summary>
		private void DisposeResourceDirect3D9(bool completely)
		{
			if (this.resourceDirect3D9 != null) {
				this.resourceDirect3D9.Unkeep();
				this.resourceDirect3D9 = null;
			}
		}

		#endregion

		#region Direct3D11

		private Mesh3DElementResourceDirect3D11 CreateResourceDirect3D11(ElementDrawContextDirect3D11 context)
		{
			if (this.resourceDirect3D11 != null)
				return this.resourceDirect3D11;

			this.resourceDirect3D11 = new Mesh3DElementResourceDirect3D11(context, this.Mesh, this.Material);
			this.resourceDirect3D11.Keep();
			return this.resourceDirect3D11;
		}

		private void DisposeResourceDirect3D11(bool completely)
		{
			if (this.resourceDirect3D11 != null) {
				this.resourceDirect3D11.Unkeep();
				this.resourceDirect3D11 = null;
			}
		}

		#endregion

		/// <summary>
		/// Draws nothing when no material brush is returned. The fragment pairs the model-wide type
		/// resource for meshes with this element's own resource, the brush and the element-to-world
		/// matrix.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
		{
			var model = context.Model;

			var brushFragment = context.CreateMaterialBrush(modifier, this.States, this.Material);
			if (brushFragment == null)
				return;
			var worldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

			var typeResources = model.ElementTypeResources;
			var typeResource = typeResources.GetItem<Mesh3DElementTypeResourceDirect3D9>();
			var resource = this.CreateResourceDirect3D9(context);
			var fragment = new Mesh3DElementDrawFragmentDirect3D9(typeResource, resource, brushFragment, worldMatrix);
			context.AddFragment(fragment);
		}

		/// <summary>
		/// Same steps as the Direct3D9 path, except that the fragment needs no shared type
		/// resource.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
		{
			var brushFragment = context.CreateMaterialBrush(modifier, this.States, this.Material);
			if (brushFragment == null)
				return;
			var worldMatrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);

			var resource = this.CreateResourceDirect3D11(context);
			var fragment = new Mesh3DElementDrawFragmentDirect3D11(resource, brushFragment, worldMatrix);
			context.AddFragment(fragment);
		}

		public Mesh3DElement()
			: this(Mesh3DElementFactory.Instance)
		{
		}

		protected Mesh3DElement(ElementFactory factory)
			: base(factory)
		{
		}

		protected Mesh3DElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementFeatures3D features, Material material, Mesh3D mesh)
			: base(factory, states, header)
		{
			this.Features = features;
			this.Material = material;
			this.Mesh = mesh;
		}

		/// <summary>
		/// Material is cloned only when present, and Mesh is cloned, so the copy shares neither
		/// with this element.
		/// </summary>
		protected override Element CloneCore()
		{
			return new Mesh3DElement(this.Factory, this.States, this.Header, this.Features, this.Material?.Clone(), this.Mesh.Clone());
		}

		#region Operation

		#region GetBoundsElementOperation

		/// <summary>
		/// Picks one of four bounds: exact or rough as the operation asks, and transformed only
		/// when the operation supplies a matrix.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			var requiresExact = operation.RequiresExact;
			var matrix = operation.GetMatrix3D(modifier);
			var bounds = requiresExact ?
				(matrix != null ? this.Mesh.GetTransformedBounds(matrix.Value) : this.Mesh.Bounds) :
				(matrix != null ? this.Mesh.GetTransformedRoughBounds(matrix.Value) : this.Mesh.RoughBounds);
			// The same bounds serve both for drawing and for trackers.
			operation.SetBounds(bounds, ElementBoundsPurpose.DrawBounds | ElementBoundsPurpose.TrackersBounds, requiresExact, false);
			return true;
		}

		#endregion

		#region EnumerateMaterials3DElementOperation

		protected bool OperateCore(EnumerateMaterials3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.Act(this.Material);
			return true;
		}

		#endregion

		#region GetMaterial3DElementOperation

		protected bool OperateCore(GetMaterial3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.AddMaterial(this.Material);
			return true;
		}

		#endregion

		#region SetMaterial3DElementOperation

		protected bool OperateCore(SetMaterial3DElementOperation operation, OperationElementModifier modifier)
		{
			// Passed by reference so that the operation can replace the Material field itself.
			operation.UpdateMaterial(ref this.Material);
			return true;
		}

		#endregion

		#region EnumeratePrimitives3DElementOperation

		protected bool OperateCore(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
		{
			return operation.Act(modifier, null, this.Mesh, true, true, false);
		}

		#endregion

		#region HitTestElementOperation

		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return HitTest3DElementImplementer.Operate(operation, modifier, this);
		}

		#endregion

		#region ChangeCoordinateSystem3DElementOperation

		/// <summary>
		/// Returns false and leaves the mesh as it is when the operation yields no matrix.
		/// </summary>
		protected bool OperateCore(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = operation.GetActualMatrix(modifier);
			if (matrix == null)
				return false;
			this.Mesh.Transform(matrix.Value);
			return true;
		}

		#endregion

		#region TranslateElementOperation

		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			// The translation is combined with the modifier and BaseMatrix; then each point is
			// read, transformed and written back to the array. Example: a vector of (1, 0, 0) with
			// nothing else added moves the point (2, 3, 4) to (3, 3, 4).
			var matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.Translation(operation.Vector), operation.BaseMatrix);
			for (int i = 0; i < this.Mesh.Points.Length; i++) {
				var point = this.Mesh.Points[i];
				point.TransformPoint(matrix);
				this.Mesh.Points[i] = point;
			}
			return true;
		}

		#endregion

		#region ScaleElementOperation

		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			// Works like the translation above, but builds the change matrix from Scaling about
			// Origin.
			var matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.ScalingAt(operation.Scaling, operation.Origin), operation.BaseMatrix);
			for (int i = 0; i < this.Mesh.Points.Length; i++) {
				var point = this.Mesh.Points[i];
				point.TransformPoint(matrix);
				this.Mesh.Points[i] = point;
			}
			return true;
		}

		#endregion

		#region GetTrackersElementOperation

		/// <summary>
		/// Adds one point tracker per mesh vertex and tags it with the vertex index, which
		/// TrackElementOperation uses to find the vertex again. Example: a mesh of three points
		/// yields trackers tagged 0, 1 and 2.
		/// </summary>
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetElementToSectionMatrix3D(modifier);

			var type = TrackerType.Point;
			var scale = TrackerVectorType.Point;
			var axis = Vector3.UnitZ;
			uint point0Index = 0;
			foreach (var point in this.Mesh.Points) {
				operation.AddTracker(matrix, type, point, scale, axis, point0Index);
				point0Index++;
			}
			return true;
		}

		#endregion

		#region TrackElementOperation

		/// <summary>
		/// The drag vector is converted from section to element space when a matrix exists, then
		/// added to the vertex whose index is the tracker's Tag.
		/// </summary>
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			var vector = operation.Vector;
			var matrix = OperationElementModifier.GetSectionToElementMatrix3D(modifier);
			if (matrix != null)
				vector.TransformVector(matrix.Value);
			var tracker = operation.Tracker;
			var point = this.Mesh.Points[tracker.Tag];
			point += vector;
			this.Mesh.Points[tracker.Tag] = point;
			return true;
		}

		#endregion

		#region GetDrawCondition3DElementOperation

		protected bool OperateCore(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.Update(this.Material);
			return true;
		}

		#endregion

		#region DisassembleElementOperation

		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			// Adds a clone when the operation asks for standard elements to be cloned, and adds
			// this element itself otherwise.
			var element = operation.ClonesStandardElement ? this.Clone() : this;
			operation.AddElement(element);
			return true;
		}

		#endregion

		/// <summary>
		/// Each of these obsolete Operate overloads only forwards to the OperateCore overload of
		/// the same operation type.
		/// </summary>
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(EnumerateMaterials3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EnumerateMaterials3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(GetMaterial3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetMaterial3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(SetMaterial3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(SetMaterial3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(EnumeratePrimitives3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(ChangeCoordinateSystem3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(GetDrawCondition3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
			=> this.OperateCore(operation, modifier);

		/// <summary>
		/// Type tests run in order and the first match decides; any operation type not listed falls
		/// through to the base class.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			if (operation is GetBoundsElementOperation GetBoundsOperation)
				return this.OperateCore(GetBoundsOperation, modifier);
			if (operation is EnumerateMaterials3DElementOperation EnumerateMaterials3DOperation)
				return this.OperateCore(EnumerateMaterials3DOperation, modifier);
			if (operation is GetMaterial3DElementOperation GetMaterial3DOperation)
				return this.OperateCore(GetMaterial3DOperation, modifier);
			if (operation is SetMaterial3DElementOperation SetMaterial3DOperation)
				return this.OperateCore(SetMaterial3DOperation, modifier);
			if (operation is EnumeratePrimitives3DElementOperation EnumeratePrimitives3DOperation)
				return this.OperateCore(EnumeratePrimitives3DOperation, modifier);
			if (operation is HitTestElementOperation HitTestOperation)
				return this.OperateCore(HitTestOperation, modifier);
			if (operation is ChangeCoordinateSystem3DElementOperation ChangeCoordinateSystemOperation)
				return this.OperateCore(ChangeCoordinateSystemOperation, modifier);
			if (operation is TranslateElementOperation TranslateOperation)
				return this.OperateCore(TranslateOperation, modifier);
			if (operation is ScaleElementOperation ScaleOperation)
				return this.OperateCore(ScaleOperation, modifier);
			if (operation is GetTrackersElementOperation GetTrackersOperation)
				return this.OperateCore(GetTrackersOperation, modifier);
			if (operation is TrackElementOperation TrackOperation)
				return this.OperateCore(TrackOperation, modifier);
			if (operation is GetDrawCondition3DElementOperation GetDrawCondition3DOperation)
				return this.OperateCore(GetDrawCondition3DOperation, modifier);
			if (operation is DisassembleElementOperation DisassembleOperation)
				return this.OperateCore(DisassembleOperation, modifier);
			return base.OperateCore(operation, modifier);
		}

		#endregion

		/// <summary>
		/// Each backend's resource is released only when the context matches that render target
		/// type; the base class then releases its own resources.
		/// </summary>
		public override void DisposeResource(ResourceDisposeContext context, bool completely)
		{
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D11)))
				this.DisposeResourceDirect3D11(completely);
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
				this.DisposeResourceDirect3D9(completely);

			base.DisposeResource(context, completely);
		}

		#region Storage

		/// <summary>
		/// Mesh is always written as a string, which LoadCore reads back with Mesh3D.TryParse, and
		/// Material is written as a child element only when present.
		/// </summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);

			if (this.Features != ElementFeatures3D.None)
				element.SetAttribute("Features", this.Features.ToString());
			element.SetAttribute("Mesh", this.Mesh.ToString());
			if (this.Material != null)
				this.Material.Save(storer, element, "Material");
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			// Reset first so that a missing or unparsable attribute leaves None, null or the
			// default mesh, not the previous values.
			this.Features = ElementFeatures3D.None;
			this.Material = null;
			this.Mesh = default;

			// Names are atomized through the loader, so the matching below can compare by
			// reference.
			var FeaturesName = loader.GetAtomizedName("Features");
			var MaterialName = loader.GetAtomizedName("Material");
			var MeshName = loader.GetAtomizedName("Mesh");
			foreach (XmlAttribute childNode in element.Attributes) {
				var name = childNode.Name;
				var value = childNode.Value;
				if (object.ReferenceEquals(name, FeaturesName)) {
					// A Features value that does not parse is ignored and leaves None.
					if (Enum.TryParse(value, out ElementFeatures3D result))
						this.Features = result;
					continue;
				}
				if (object.ReferenceEquals(name, MeshName)) {
					if (Mesh3D.TryParse(value, out var mesh))
						this.Mesh = mesh;
					continue;
				}
			}
			// Material comes from a child element; if several are named Material, the last one
			// wins.
			foreach (XmlNode childNode in element.ChildNodes) {
				if (childNode.NodeType == XmlNodeType.Element) {
					var childElement = (XmlElement)childNode;
					var name = childElement.Name;
					if (object.ReferenceEquals(name, MaterialName)) {
						this.Material = Material.Load(loader, childElement);
						continue;
					}
				}
			}
		}

		#endregion

		#region Debug

		#region IDebuggee

		#region OutputDocument

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Features", this.Features);
			documentator.AddParagraph("Mesh", this.Mesh);
			// The Material section is written only when a material is present.
			if (this.Material != null) {
				documentator.BeginSection("Material");
				((IDebuggee)this.Material).OutputDocument(documentator);
				documentator.EndSection();
			}
		}

		#endregion

		#endregion
		#endregion

		#region Graphics

		/// <summary>
		/// The base draw always runs first. Nothing more is drawn when DoNotDraw is set or the mesh
		/// is empty, and a context of neither Direct3D type draws nothing more.
		/// </summary>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw(context, modifier);

			if ((this.Features & ElementFeatures3D.DoNotDraw) != 0)
				return;
			if (this.Mesh.IsEmpty)
				return;

			// Direct3D11 is tested before Direct3D9.
			if (context is ElementDrawContextDirect3D11 Direct3D11Context) {
				this.Draw(Direct3D11Context, modifier);
				return;
			}

			if (context is ElementDrawContextDirect3D9 Direct3D9Context) {
				this.Draw(Direct3D9Context, modifier);
				return;
			}
		}

		#endregion

		/// <summary>
		/// Exposes the public Features field through the interface.
		/// </summary>
		ElementFeatures3D IFeaturedElement3D.Features => this.Features;
	}

	#endregion
}
