/*
 * Represents a 3D polyline element with an ARGB pen color, drawn on Direct3D 9 or Direct3D 11. The
 * public Draw skips polylines with fewer than two points and dispatches by context type. Each
 * private Draw resolves the pen color, returns early on a fully transparent one, builds or reuses
 * a cached per-device resource, and queues a draw fragment with the element-to-world matrix.
 * Resources are kept on creation and unkept by DisposeResource when the matching render target
 * type is released. Color and polyline are saved and loaded as XML attributes.
 */
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.UI3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D {
	public class Polyline3DElement : Element {
		/// <summary>
		/// Opaque black is the default; SaveCore omits the attribute when Color equals it, and
		/// LoadCore resets to it.
		/// </summary>
		public uint Color = 0xFF000000u;
		protected Polyline3DElement (
			ElementFactory factory, ElementStates states, ElementHeader header,
			uint color, Polyline3D polyline
		)
		:
			base (factory, states, header)
		{
			Color    = color;
			Polyline = polyline;
		}
		protected Polyline3DElement (ElementFactory factory)
		:
			base (factory)
		{
		}
		public Polyline3DElement ()
		:
			this (Polyline3DElementFactory.Instance)
		{
		}
		public Polyline3D Polyline;
		/// <summary>
		/// The clone gets its own copy of the polyline but not the cached device resources, so it
		/// builds its own on its first draw.
		/// </summary>
		protected override Element CloneCore ()
		{
			var clone = new Polyline3DElement (
				Factory, States, Header,
				Color, Polyline.Clone ()
			);
			return clone;
		}
		private Polyline3DElementResourceDirect3D9 resourceDirect3D9;
		private Polyline3DElementResourceDirect3D11 resourceDirect3D11;
		/// <summary>
		/// Creates the resource on the first call and keeps it; later calls return the cached
		/// instance until DisposeResourceDirect3D9 clears the field.
		/// </summary>
		private Polyline3DElementResourceDirect3D9 CreateResourceDirect3D9 (ElementDrawContextDirect3D9 context)
		{
			if (resourceDirect3D9 != null) {
				return resourceDirect3D9;
			}
			resourceDirect3D9 = new Polyline3DElementResourceDirect3D9 (context, Polyline);
			resourceDirect3D9.Keep ();
			return resourceDirect3D9;
		}
		/// <summary>
		/// Unkeep balances the Keep in CreateResourceDirect3D9, and clearing the field lets the
		/// next draw build a fresh resource.
		/// </summary>
		private void DisposeResourceDirect3D9 (bool completely)
		{
			if (resourceDirect3D9 != null) {
				resourceDirect3D9.Unkeep ();
				resourceDirect3D9 = null;
			}
		}
		private void Draw (ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
		{
			var model = context.Model;

			// get color
			var color = context.GetPenColor (States, Color);
			// A zero alpha draws nothing, so no resource is created and no fragment is queued.
			if (color.A == 0) {
				return;
			}

			// get matrix
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D (modifier);

			// get/create resource
			var typeResources = model.ElementTypeResources;
			// The Direct3D 9 fragment also needs the model's shared per-type resource, which the
			// Direct3D 11 path does not use.
			var typeResource  = typeResources.GetItem<Polyline3DElementTypeResourceDirect3D9> ();
			var resource      = CreateResourceDirect3D9 (context);

			// draw
			var frgmnt = new Polyline3DElementDrawFragmentDirect3D9 (typeResource, resource, color, matrix);
			context.AddFragment (frgmnt);
		}
		private Polyline3DElementResourceDirect3D11 CreateResourceDirect3D11 (ElementDrawContextDirect3D11 context)
		{
			if (resourceDirect3D11 != null) {
				return resourceDirect3D11;
			}
			resourceDirect3D11 = new Polyline3DElementResourceDirect3D11 (context, Polyline);
			resourceDirect3D11.Keep ();
			return resourceDirect3D11;
		}
		private void DisposeResourceDirect3D11 (bool completely)
		{
			if (resourceDirect3D11 != null) {
				resourceDirect3D11.Unkeep ();
				resourceDirect3D11 = null;
			}
		}
		private void Draw (ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
		{
			// get color
			var color = context.GetPenColor (States, Color);
			if (color.A == 0) {
				return;
			}

			// get matrix
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D (modifier);

			// get/create resource
			var resource      = CreateResourceDirect3D11 (context);

			// draw
			var frgmnt = new Polyline3DElementDrawFragmentDirect3D11 (resource, color, matrix);
			context.AddFragment (frgmnt);
		}
		public override void DisposeResource (ResourceDisposeContext context, bool completely)
		{
			// Each device type is matched separately, so a context matching both releases both
			// resources before the base class does its own cleanup.
			if (ResourceDisposeContext.Matches (context, typeof (RenderTargetDirect3D11))) {
				DisposeResourceDirect3D11 (completely);
			}
			if (ResourceDisposeContext.Matches (context, typeof (RenderTargetDirect3D9))) {
				DisposeResourceDirect3D9 (completely);
			}
			base.DisposeResource (context, completely);
		}
		protected override void SaveCore (DocumentStorer storer, XmlElement element)
		{
			base.SaveCore (storer, element);
			if (Color != 0xFF000000u) {
				element.SetAttribute ("Color", Framework.ColorType.ArgbToString (Color));
			}
			element.SetAttribute ("Polyline", Polyline.ToString ());
		}
		protected override void LoadCore (DocumentLoader loader, XmlElement element)
		{
			base.LoadCore (loader, element);
			// Fields are reset first, so an attribute that is absent or fails to parse leaves the
			// default rather than an earlier value.
			Color    = 0xFF000000u;
			Polyline = default (Polyline3D);
			var argAgb = loader.GetAtomizedName ("Color");
			var argPol = loader.GetAtomizedName ("Polyline");
			foreach (XmlAttribute attribute in element.Attributes) {
				var nameObject = attribute.Name;
				var value      = attribute.Value;
				// Names are compared by reference, so a match depends on the loader returning the
				// same string instance as the attribute's Name.
				if (object.ReferenceEquals (nameObject, argAgb)) {
					var argb = default (uint);
					if (Framework.ColorType.ArgbTryParse (value, ref argb)) {
						Color = argb;
					}
				} else if (object.ReferenceEquals (nameObject, argPol)) {
					var polyline = default (Polyline3D);
					if (Polyline3D.TryParse (value, out polyline)) {
						Polyline = polyline;
					}
				}
			}
		}
		public override void OutputDebugDocument (DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument (documentator);
			documentator.AddParagraph ("Color", new object[] {Framework.ColorType.FromArgb (Color)});
			documentator.AddParagraph ("Polyline", new object[] {Polyline});
		}
		public override void Draw (ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw (context, modifier);
			// Fewer than two points form no segment, so neither device path is entered.
			if (Polyline.Points.Length < 2) {
				return;
			}
			if (context is ElementDrawContextDirect3D11) {
				Draw ((ElementDrawContextDirect3D11)context, modifier);
			} else if (context is ElementDrawContextDirect3D9) {
				Draw ((ElementDrawContextDirect3D9)context, modifier);
			}
		}
		protected bool OperateCore (GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			var exact = operation.RequiresExact;
			var matrix = operation.GetMatrix3D (modifier);
			// Exact requests use the polyline's precise bounds and others the rough ones; either
			// is transformed when the operation supplies a matrix.
			var bounds = exact ? (
				matrix.HasValue ? Polyline.GetTransformedBounds (matrix.Value) : Polyline.Bounds
			) : (
				matrix.HasValue ? Polyline.GetTransformedRoughBounds (matrix.Value) : Polyline.RoughBounds
			);
			operation.SetBounds (bounds, ElementBoundsPurpose.Draw | ElementBoundsPurpose.StandardControlDraw, exact);
			return true;
		}
		protected bool OperateCore (DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			// A copy is added when the operation asks for cloned standard elements, otherwise this
			// same instance.
			var clone = operation.ClonesStandardElement ? Clone () : this;
			operation.AddElement (clone);
			return true;
		}
		/// <summary>
		/// Hidden from editors and marked obsolete; it forwards unchanged to OperateCore.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Never)]
		[System.Obsolete ("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate (GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore (operation, modifier);
		}
		[System.Obsolete ("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected bool Operate (DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore (operation, modifier);
		}
		/// <summary>
		/// Routes the two operation types this element handles to their overloads and passes any
		/// other to the base class.
		/// </summary>
		protected override bool OperateCore (ElementOperation operation, OperationElementModifier modifier)
		{
			var gboperation = operation as GetBoundsElementOperation;
			if (gboperation != null) {
				return OperateCore (gboperation, modifier);
			}
			var doperation = operation as DisassembleElementOperation;
			if (doperation != null) {
				return OperateCore (doperation, modifier);
			}
			return base.OperateCore (operation, modifier);
		}
	}
}
