/*
 * Animates a 3D mesh element. The element keeps a source node tree (SourceMeshes) and optional
 * animation data (Animations), and builds the inherited Materials and Meshes arrays from these
 * two. Every transform edit and every animation time change or restore ends with
 * SourceMeshes.GetFixed, which overwrites Materials and Meshes through out parameters. Geometric
 * operations therefore change the source transform, not the derived meshes directly. Saving writes
 * SourceMeshes always and Animations only when it is present. Loading rebuilds both from child XML
 * elements and makes sure SourceMeshes is never null afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public class AnimationMesh3DElement : CompoundMesh3DElement, IAnimatable
	{
		#region Constructors

		/// <summary>
		/// Used by CloneCore: the arrays, node and animations it receives are already copies, and
		/// it stores them as given.
		/// </summary>
		protected AnimationMesh3DElement(
			ElementFactory factory,
			ElementStates states,
			ElementHeader header,
			ElementFeatures3D features,
			Material[] materials,
			Mesh3D[] meshes,
			AnimationMesh3DNode sourceMeshes,
			Animations3D animations)
			: base(
			factory,
			states,
			header,
			features,
			materials,
			meshes)
		{
			this.SourceMeshes = sourceMeshes;
			this.Animations = animations;
		}

		/// <summary>
		/// Leaves SourceMeshes and Animations null, so code using this path must set SourceMeshes
		/// before Save, OutputDebugDocument, the bounds members or any transform operation, since
		/// these dereference it without a check.
		/// </summary>
		protected AnimationMesh3DElement(ElementFactory factory)
			: base(factory)
		{
		}

		/// <summary>
		/// A default element starts with an empty source node and no animations, so the IAnimatable
		/// update members return early until Animations is set.
		/// </summary>
		public AnimationMesh3DElement()
			: this(AnimationMesh3DElementFactory.Instance)
		{
			this.SourceMeshes = new AnimationMesh3DNode();
		}

		#endregion Constructors

		/// <summary>
		/// Save, debug output, bounds queries and all transform operations use this without a null
		/// check; LoadCore puts in an empty node when the document has none.
		/// </summary>
		public AnimationMesh3DNode SourceMeshes;
		/// <summary>
		/// May be null: every animatable member that needs it checks first, and Save and
		/// OutputDebugDocument skip it.
		/// </summary>
		public Animations3D Animations;

		#region Properties

		/// <summary>
		/// デフォルト マテリアル 1 個 を取得または設定します。
		/// </summary>
		[Obsolete("Materials")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Material Material
		{
			get
			{
				// A null or empty array yields null instead of throwing.
				if (this.Materials == null || this.Materials.Length < 1) return null;
				return this.Materials[0];
			}
			// Replaces the whole array with a one-entry array, dropping any other materials.
			set { this.Materials = new Material[] { value }; }
		}

		[Obsolete("Meshes")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Mesh3D Mesh
		{
			// Unlike Material, a missing or empty array yields a fresh Mesh3D rather than null.
			get { return Meshes == null || Meshes.Length < 1 ? new Mesh3D() : Meshes[0]; }
			set { Meshes = new[] { value }; }
		}

		#endregion Properties

		#region Element

		protected override Element CloneCore()
		{
			// Null material slots stay null at the same index, so the array's length and order
			// match the original.
			Material[] ms = this.Materials != null
				       ? this.Materials.Select(mtr => mtr == null ? null : mtr.Clone()).ToArray()
				       : null;
			Mesh3D[] meshes = Meshes != null
					  ? Meshes.Select(msh => msh.Clone()).ToArray()
					  : null;
			return new AnimationMesh3DElement(
				Factory,
				States,
				Header,
				Features,
				ms,
				meshes,
				SourceMeshes.Clone(),
				this.Animations == null ? null : this.Animations.Clone());
		}

		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);

			// When Animations is null its XML child is left out, and LoadCore then reads
			// Animations back as null.
			this.SourceMeshes.Save(storer, element, "SourceMeshes");
			if (this.Animations != null) this.Animations.Save(storer, element, "Animations");
		}

		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);

			// Clears both fields first so that a document without one of the children does not
			// keep values from before the load.
			SourceMeshes = null;
			Animations = null;

			object
				strSourceMeshes = loader.GetAtomizedName("SourceMeshes"),
				strAnimations = loader.GetAtomizedName("Animations");

			// Non-element nodes and children with other names are ignored; if a name repeats, the
			// last matching child wins.
			foreach (XmlNode node in element.ChildNodes)
			{
				if (node.NodeType != XmlNodeType.Element) continue;
				var item = (XmlElement)node;
				string name = item.Name;
				// XML 要素名を Atomize したものを比較します。
				if (object.ReferenceEquals(name, strSourceMeshes))
				{
					SourceMeshes = AnimationMesh3DNode.Load(loader, item);
					continue;
				}
				if (object.ReferenceEquals(name, strAnimations))
				{
					Animations = Animations3D.Load(loader, item);
					continue;
				}
			}

			// Keeps SourceMeshes non-null, because later members dereference it directly.
			if (SourceMeshes == null) SourceMeshes = new AnimationMesh3DNode();
		}

		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);

			var d = documentator;
			d.BeginSection("SourceMeshes");
			this.SourceMeshes.OutputDebugDocument(d);
			d.EndSection();

			if (this.Animations != null)
			{
				d.BeginSection("Animations");
				this.Animations.OutputDebugDocument(d);
				d.EndSection();
			}
		}

		#endregion Element

		#region IAnimatable メンバ

		void IAnimatable.GetDescriptions(List<AnimationDescription> descriptions)
		{
			if (this.Animations == null) return;
			this.Animations.GetDescriptions(descriptions);
		}

		/// <summary>
		/// Animations is passed even when null; both bounds queries leave that case to the node.
		/// </summary>
		Rect3D IAnimatable.GetWholeBounds(OperationElementModifier modifier, bool isExact)
		{
			return this.SourceMeshes.GetWholeBounds(this.Animations, modifier, isExact);
		}

		Rect3D IAnimatable.GetAnimationBounds(string id, OperationElementModifier modifier, bool isExact)
		{
			return this.SourceMeshes.GetAnimationBounds(this.Animations, id, modifier, isExact);
		}

		/// <summary>
		/// Sets the time of the named animation, then rebuilds Materials and Meshes from the source
		/// tree in that animation state, replacing both arrays.
		/// </summary>
		void IAnimatable.Update(string id, double time)
		{
			if (this.Animations == null) return;

			this.Animations.SetCurrentTime(id, time);
			this.SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
		}

		void IAnimatable.Backup()
		{
			if (this.Animations == null) return;
		}

		/// <summary>
		/// After rewinding the animation state, rebuilds the derived arrays so the displayed meshes
		/// match the restored state.
		/// </summary>
		void IAnimatable.Restore()
		{
			if (this.Animations == null) return;
			this.Animations.Restore();
			this.SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
		}

		/// <summary>
		/// Only forwards to Animations; the derived arrays are not rebuilt here.
		/// </summary>
		void IAnimatable.Apply()
		{
			if (this.Animations == null) return;
			this.Animations.Apply();
		}

		#endregion IAnimatable メンバ

		#region Operations

		protected bool OperateCore(
		   ChangeCoordinateSystem3DElementOperation operation,
		   OperationElementModifier modifier)
		{
			Matrix4? m = operation.GetActualMatrix(modifier);
			// With no matrix from the modifier, the element is left unchanged and false reports
			// that nothing was done.
			if (m.HasValue == false) return false;
			// Multiplies the new matrix into the source transform, then GetFixed rebuilds the
			// derived arrays; changing only the transform would leave Meshes showing the old
			// geometry.
			SourceMeshes.Transform *= m.Value;
			SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
			return true;
		}

		protected bool OperateCore(
		   TranslateElementOperation operation,
		   OperationElementModifier modifier)
		{
			// The modifier combines the plain translation with the operation's base matrix before
			// it is applied to the source transform.
			Matrix4 m = OperationElementModifier.GetTransformMatrix3D(
				modifier,
				Matrix4.Translation(operation.Vector),
				operation.BaseMatrix);
			SourceMeshes.Transform *= m;
			SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
			return true;
		}

		protected bool OperateCore(
		   ScaleElementOperation operation,
		   OperationElementModifier modifier)
		{
			// Scales about operation.Origin; the modifier combines this with the base matrix, as
			// in the translation case.
			Matrix4 m = OperationElementModifier.GetTransformMatrix3D(
				modifier,
				Matrix4.ScalingAt(operation.Scaling, operation.Origin),
				operation.BaseMatrix);
			SourceMeshes.Transform *= m;
			SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
			return true;
		}

		protected bool OperateCore(
		   DisassembleElementOperation operation,
		   OperationElementModifier modifier)
		{
			// Disassembling gives back the element itself, or a clone of it, as one part; its
			// meshes are not split up.
			Element ee = operation.ClonesStandardElement ? this.Clone() : this;
			operation.AddElement(ee);
			return true;
		}

		#region Obsolete Operations

		[Obsolete("OperateCore(ChangeCoordinateSystem3DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(
		   ChangeCoordinateSystem3DElementOperation operation,
			OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}

		#endregion Obsolete Operations

		/// <summary>
		/// Type checks run in this order and the first match handles the operation; unrecognised
		/// operations go to the base class.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			var cst = operation as ChangeCoordinateSystem3DElementOperation;
			if (cst != null) return OperateCore(cst, modifier);
			var t = operation as TranslateElementOperation;
			if (t != null) return OperateCore(t, modifier);
			var s = operation as ScaleElementOperation;
			if (s != null) return OperateCore(s, modifier);
			var tracker = operation as GetTrackersElementOperation;
			if (tracker != null) return OperateCore(tracker, modifier);
			var tr = operation as TrackElementOperation;
			if (tr != null) return OperateCore(tr, modifier);
			var tt = operation as DisassembleElementOperation;
			if (tt != null) return OperateCore(tt, modifier);
			return base.OperateCore(operation, modifier);
		}

		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			// Trackers are measured from the derived meshes, so there is nothing to offer without
			// them.
			if (this.Meshes == null) return false;

			Matrix4? m = OperationElementModifier.GetElementToSectionMatrix3D(modifier);
			// Bounds are in section coordinates when the modifier gives a matrix, otherwise in
			// element coordinates.
			Rect3D r = m.HasValue
				   ? Mesh3D.GetTransformedBounds(Meshes, m.Value)
				   : Mesh3D.GetBounds(Meshes);
			var type = TrackerType.XY;
			var vecType = TrackerVectorType.Z;
			uint index = 0;
			foreach (Vector3 p in r.Points)
			{
				// Corners with index 0 to 3 get a -Z direction and later corners +Z, so the result
				// depends on the order of r.Points.
				Vector3 n = index < 4 ? -Vector3.UnitZ : Vector3.UnitZ;
				operation.AddTracker(m, type, p, vecType, n, index++);
			}
			type = TrackerType.XY;
			vecType = TrackerVectorType.X;
			index = 0;
			// Centre of the box face at Origin.Z; for example origin (0,0,0) and size (2,4,6) give
			// (1,2,0).
			var center = new Vector3(
				r.Origin.X + r.Size.X / 2,
				r.Origin.Y + r.Size.Y / 2,
				r.Origin.Z);
			operation.AddTracker(m, type, center, vecType, Vector3.UnitZ, index++);
			return true;
		}

		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			if (this.Meshes == null) return false;

			Vector3 v = operation.Vector;
			Matrix4? m = OperationElementModifier.GetSectionToElementMatrix3D(modifier);
			// Converts the drag vector from section to element coordinates when possible, so the
			// translation is applied in the element's own space.
			if (m.HasValue) v.TransformVector(m.Value);
			Matrix4 t = Matrix4.Translation(v);
			this.SourceMeshes.Transform *= t;
			this.SourceMeshes.GetFixed(
				this.Animations,
				out this.Materials,
				out this.Meshes);
			return true;
		}

		#endregion Operations
	}
}
