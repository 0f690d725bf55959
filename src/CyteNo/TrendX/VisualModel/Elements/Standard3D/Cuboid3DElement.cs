using System;
using System.Xml;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	/// <summary>
	/// A box with faces parallel to the axes (<see cref="Rect"/>), painted with a material laid on
	/// its faces as <see cref="MaterialMap"/> says. Its eight corners are its trackers: corner i
	/// lies on the far side of the axes whose bit (X = 1, Y = 2, Z = 4) is set in i.
	/// </summary>
	public class Cuboid3DElement : Element
	{
		/// <summary>The box, in element coordinates.</summary>
		public Rect3D Rect;

		/// <summary>The material the faces are painted with; null for none (not drawn).</summary>
		public Material Material;

		/// <summary>How a texture material is laid on the faces.</summary>
		public Cuboid3DMaterialMap MaterialMap = Cuboid3DMaterialMap.Cuboid;

		/// <summary>Initializes an empty cuboid of <see cref="Cuboid3DElementFactory.Instance"/>.</summary>
		public Cuboid3DElement()
			: this(Cuboid3DElementFactory.Instance)
		{
		}

		/// <summary>Initializes an empty cuboid of a derived factory.</summary>
		protected Cuboid3DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>Initializes a cuboid with all its values, as <see cref="CloneCore"/> does.</summary>
		protected Cuboid3DElement(ElementFactory factory, ElementStates states, ElementHeader header, Rect3D rect, Material material, Cuboid3DMaterialMap materialMap)
			: base(factory, states, header)
		{
			this.Rect = rect;
			this.Material = material;
			this.MaterialMap = materialMap;
		}

		/// <summary>Copies the cuboid with a copy of its material.</summary>
		protected override Element CloneCore()
		{
			return new Cuboid3DElement(this.Factory, this.States, this.Header, this.Rect, this.Material?.Clone(), this.MaterialMap);
		}

		#region Graphics

		/// <summary>Draws the cuboid through a Direct3D 11 or Direct3D 9 context; other contexts draw nothing.</summary>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw(context, modifier);
			if (this.Rect.IsEmpty)
				return;
			if (context is ElementDrawContextDirect3D11 direct3D11Context) {
				this.Draw(direct3D11Context, modifier);
				return;
			}
			if (context is ElementDrawContextDirect3D9 direct3D9Context)
				this.Draw(direct3D9Context, modifier);
		}

		private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
		{
			var brushFragment = context.CreateMaterialBrush(modifier, this.States, this.Material);
			if (brushFragment == null)
				return;
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			context.AddFragment(new Cuboid3DElementDrawFragmentDirect3D11(brushFragment, this.MaterialMap, matrix, this.Rect));
		}

		private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
		{
			var brushFragment = context.CreateMaterialBrush(modifier, this.States, this.Material);
			if (brushFragment == null)
				return;
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			var typeResource = context.Model.ElementTypeResources.GetItem<Cuboid3DElementTypeResourceDirect3D9>();
			context.AddFragment(new Cuboid3DElementDrawFragmentDirect3D9(typeResource, brushFragment, matrix, this.Rect));
		}

		#endregion

		#region Operation

		/// <summary>Gives the box, moved into the operation's space, as the draw and tracker bounds.</summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = operation.GetMatrix3D(modifier);
			var bounds = matrix != null ? this.Rect.GetTransformedBounds(matrix.Value) : this.Rect;
			operation.SetBounds(bounds, ElementBoundsPurpose.DrawBounds | ElementBoundsPurpose.TrackersBounds, true, false);
			return true;
		}

		protected bool OperateCore(EnumerateMaterials3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.Act(this.Material);
			return true;
		}

		protected bool OperateCore(GetMaterial3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.AddMaterial(this.Material);
			return true;
		}

		protected bool OperateCore(SetMaterial3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.UpdateMaterial(ref this.Material);
			return true;
		}

		/// <summary>Hands out the box with its edges and its outer faces (a solid has no inner face to see).</summary>
		protected bool OperateCore(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
		{
			return operation.Act(modifier, null, this.Rect, true, true, false);
		}

		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return HitTest3DElementImplementer.Operate(operation, modifier, this);
		}

		/// <summary>Moves the box into the new coordinate system; false (not done) without a matrix.</summary>
		protected bool OperateCore(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = operation.GetActualMatrix(modifier);
			if (matrix == null)
				return false;
			this.Rect = this.Rect.GetTransformedBounds(matrix.Value);
			return true;
		}

		/// <summary>Moves the box, baking the move into <see cref="Rect"/>.</summary>
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.Translation(operation.Vector), operation.BaseMatrix);
			this.Rect = this.Rect.GetTransformedBounds(matrix);
			return true;
		}

		/// <summary>Scales the box about the operation's origin, baking it into <see cref="Rect"/>.</summary>
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetTransformMatrix3D(modifier, Matrix4.ScalingAt(operation.Scaling, operation.Origin), operation.BaseMatrix);
			this.Rect = this.Rect.GetTransformedBounds(matrix);
			return true;
		}

		/// <summary>Gives the eight corners as trackers; each one's tag is its corner index.</summary>
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetElementToSectionMatrix3D(modifier);
			var points = this.Rect.Points;
			for (uint i = 0; i < points.Length; i++)
				operation.AddTracker(matrix, TrackerType.Corner, points[i], TrackerVectorType.Point, Vector3.UnitZ, i);
			return true;
		}

		/// <summary>Moves the tracked corner: on each axis the side the corner lies on follows the drag.</summary>
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			var vector = operation.Vector;
			var matrix = OperationElementModifier.GetSectionToElementMatrix3D(modifier);
			if (matrix != null)
				vector.TransformVector(matrix.Value);
			var corner = operation.Tracker.Tag;
			var rect = this.Rect;
			if ((corner & 1) != 0) rect.Size.X += vector.X; else { rect.Origin.X += vector.X; rect.Size.X -= vector.X; }
			if ((corner & 2) != 0) rect.Size.Y += vector.Y; else { rect.Origin.Y += vector.Y; rect.Size.Y -= vector.Y; }
			if ((corner & 4) != 0) rect.Size.Z += vector.Z; else { rect.Origin.Z += vector.Z; rect.Size.Z -= vector.Z; }
			rect.Regulate();
			this.Rect = rect;
			return true;
		}

		protected bool OperateCore(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.Update(this.Material);
			return true;
		}

		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			operation.AddElement(operation.ClonesStandardElement ? this.Clone() : this);
			return true;
		}

		/// <summary>Hands each operation to the overload of its type; the others go to the base class.</summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			if (operation is GetBoundsElementOperation getBounds)
				return this.OperateCore(getBounds, modifier);
			if (operation is EnumerateMaterials3DElementOperation enumerateMaterials)
				return this.OperateCore(enumerateMaterials, modifier);
			if (operation is GetMaterial3DElementOperation getMaterial)
				return this.OperateCore(getMaterial, modifier);
			if (operation is SetMaterial3DElementOperation setMaterial)
				return this.OperateCore(setMaterial, modifier);
			if (operation is EnumeratePrimitives3DElementOperation enumeratePrimitives)
				return this.OperateCore(enumeratePrimitives, modifier);
			if (operation is HitTestElementOperation hitTest)
				return this.OperateCore(hitTest, modifier);
			if (operation is ChangeCoordinateSystem3DElementOperation changeCoordinateSystem)
				return this.OperateCore(changeCoordinateSystem, modifier);
			if (operation is TranslateElementOperation translate)
				return this.OperateCore(translate, modifier);
			if (operation is ScaleElementOperation scale)
				return this.OperateCore(scale, modifier);
			if (operation is GetTrackersElementOperation getTrackers)
				return this.OperateCore(getTrackers, modifier);
			if (operation is TrackElementOperation track)
				return this.OperateCore(track, modifier);
			if (operation is GetDrawCondition3DElementOperation getDrawCondition)
				return this.OperateCore(getDrawCondition, modifier);
			if (operation is DisassembleElementOperation disassemble)
				return this.OperateCore(disassemble, modifier);
			return base.OperateCore(operation, modifier);
		}

		#endregion

		#region Storage

		/// <summary>Saves the box, the material map unless it is <see cref="Cuboid3DMaterialMap.Cuboid"/>, and the material.</summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			element.SetAttribute("Rect", this.Rect.ToString());
			if (this.MaterialMap != Cuboid3DMaterialMap.Cuboid)
				element.SetAttribute("MaterialMap", this.MaterialMap.ToString());
			if (this.Material != null)
				this.Material.Save(storer, element, "Material");
		}

		/// <summary>Loads what <see cref="SaveCore"/> saves; what is missing or unreadable keeps its default.</summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			this.Rect = default(Rect3D);
			this.Material = null;
			this.MaterialMap = Cuboid3DMaterialMap.Cuboid;

			var rectName = loader.GetAtomizedName("Rect");
			var materialMapName = loader.GetAtomizedName("MaterialMap");
			var materialName = loader.GetAtomizedName("Material");
			foreach (XmlAttribute attribute in element.Attributes) {
				object name = attribute.Name;
				if (object.ReferenceEquals(name, rectName)) {
					if (DoubleCollectionType.TryParse(attribute.Value, null, 6, out double[] numbers))
						this.Rect = new Rect3D(numbers[0], numbers[1], numbers[2], numbers[3], numbers[4], numbers[5]);
				} else if (object.ReferenceEquals(name, materialMapName)) {
					if (Enum.TryParse(attribute.Value, out Cuboid3DMaterialMap materialMap))
						this.MaterialMap = materialMap;
				}
			}
			foreach (XmlNode node in element.ChildNodes) {
				if (node.NodeType == XmlNodeType.Element && object.ReferenceEquals(node.Name, materialName))
					this.Material = Material.Load(loader, (XmlElement)node);
			}
		}

		#endregion

		/// <summary>Writes the box, the material map and the material.</summary>
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			documentator.AddParagraph("Rect", this.Rect);
			documentator.AddParagraph("MaterialMap", this.MaterialMap);
			if (this.Material != null) {
				documentator.BeginSection("Material");
				((IDebuggee)this.Material).OutputDocument(documentator);
				documentator.EndSection();
			}
		}
	}
}
