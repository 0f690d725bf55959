/*
 * Stores a set of 3D line segments with a color and feature flags, saves and loads them as XML
 * attributes, and draws them through either a Direct3D 11 or a Direct3D 9 draw context. Drawing
 * lazily builds a per-element GPU resource for the active API, caches it in a field and marks it
 * kept. DisposeResource releases that resource with Unkeep when the matching render target type is
 * torn down. Editing and query requests arrive as ElementOperation objects, which the general
 * OperateCore routes by type to one typed overload each; anything else goes to the base Element.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D;
using CyteNo.TrendX.Graphics.Direct3D9;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CommandUI = CyteNo.TrendX.VisualModel.UI.CommandUI;
using Direct3D11 = CyteNo.TrendX.Graphics.Direct3D11;
using Direct3D11Interop = CyteNo.TrendX.Graphics.Direct3D11.Interop;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public class Lines3DElement : Element, IFeaturedElement3D
	{
		/// <summary>
		/// Full-state constructor used by CloneCore. It assigns Features, Color and Lines as given,
		/// and CloneCore passes Lines.Clone() for the lines.
		/// </summary>
		protected Lines3DElement(ElementFactory factory, ElementStates states, ElementHeader header, ElementFeatures3D features, uint color, Lines3D lines)
			: base(factory, states, header)
		{
			this.Features = features;
			this.Color = color;
			this.Lines = lines;
		}
		
		protected Lines3DElement(ElementFactory factory)
			: base(factory)
		{
		}
		
		/// <summary>
		/// Binds the element to the shared Lines3DElementFactory.Instance; Color keeps its field
		/// initializer value and Lines its default.
		/// </summary>
		public Lines3DElement()
			: this(Lines3DElementFactory.Instance)
		{
		}

		/// <summary>
		/// The cached GPU resource fields are not passed on, so the clone creates its own resources
		/// the first time it is drawn.
		/// </summary>
		protected override Element CloneCore()
		{
			return new Lines3DElement(Factory, States, Header, this.Features, Color, Lines.Clone());
		}

		/// <summary>
		/// The two checks are independent, so a context matching both render target types releases
		/// both resources; base cleanup runs last in every case.
		/// </summary>
		public override void DisposeResource(ResourceDisposeContext context, bool completely)
		{
			if (ResourceDisposeContext.Matches(context, typeof(VisualModel.Devices.Direct3D11.RenderTargetDirect3D11)))
			{
				this.DisposeResourceDirect3D11(completely);
			}
			
			if (ResourceDisposeContext.Matches(context, typeof(VisualModel.Devices.Direct3D9.RenderTargetDirect3D9)))
			{
				this.DisposeResourceDirect3D9(completely);
			}
			
			base.DisposeResource(context, completely);
		}
		
		#region Save/Load

		/// <summary>
		/// Features and Color are written only when they differ from the defaults that LoadCore
		/// resets to, while Lines is always written, so a missing attribute reads back as the
		/// default.
		/// </summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			
			if (this.Features != ElementFeatures3D.None)
			{
				element.SetAttribute("Features", this.Features.ToString());
			}
			
			if (this.Color != 0xFF000000)
			{
				element.SetAttribute("Color", ColorType.ArgbToString(this.Color));
			}
			
			element.SetAttribute("Lines", this.Lines.ToString());
		}
		
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			
			// Defaults are restored first so that missing attributes leave the element in its
			// default state rather than keeping earlier values.
			this.Features = ElementFeatures3D.None;
			this.Color = 0xFF000000;
			this.Lines = default(Lines3D);
			
			// Attribute names are matched with ReferenceEquals against these atomized names, which
			// relies on the loader handing back the same string instance the XML name table holds
			// for that name; unrecognised attributes are skipped.
			object obj_features = loader.GetAtomizedName("Features");
			object obj_color = loader.GetAtomizedName("Color");
			object obj_lines = loader.GetAtomizedName("Lines");

			foreach (XmlAttribute attr in element.Attributes)
			{
				var name = attr.Name;
				var value = attr.Value;
				
				// Features
				if (object.ReferenceEquals(name, obj_features))
				{
					ElementFeatures3D features;
					
					// A value that fails to parse is ignored, here and for Color and Lines below,
					// and the default set above stays.
					if (Enum.TryParse(value, out features))
					{
						this.Features = features;
					}
				}
				// Color
				else if (object.ReferenceEquals(name, obj_color))
				{
					uint color = 0;
					
					if (ColorType.ArgbTryParse(value, ref color))
					{
						this.Color = color;
					}
				}
				// Lines
				else if (object.ReferenceEquals(name, obj_lines))
				{
					Lines3D lines;
					
					if (Lines3D.TryParse(value, out lines))
					{
						this.Lines = lines;
					}
				}
			}
		}

		#endregion
		
		#region Debug
		
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			
			documentator.AddParagraph("Features", this.Features);
			documentator.AddParagraph("Color", ColorType.FromArgb(this.Color));
			documentator.AddParagraph("Lines", this.Lines);
		}
		
		#endregion

		#region IElement - Draw

		/// <summary>
		/// Base drawing runs first. Nothing more is drawn when NonVisible is set or there are no
		/// points; otherwise the call goes to the Direct3D 11 path, else to the Direct3D 9 path,
		/// and any other context type draws nothing.
		/// </summary>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw(context, modifier);
			
			if ((this.Features & ElementFeatures3D.NonVisible) != 0)
			{
				return;
			}
			
			if (this.Lines.Points == null || this.Lines.Points.Length == 0)
			{
				return;
			}

			var context3d = context as ElementDrawContextDirect3D11;
			
			if (context3d != null)
			{
				this.Draw(context3d, modifier);
				
				return;
			}
			
			var context9 = context as ElementDrawContextDirect3D9;
			
			if (context9 != null)
			{
				this.Draw(context9, modifier);
				
				return;
			}
		}

		/// <summary>
		/// Explicit interface implementation that exposes the Features field read-only through
		/// IFeaturedElement3D.
		/// </summary>
		ElementFeatures3D IFeaturedElement3D.Features
		{
			get { return this.Features; }
		}

		#endregion

		#region Direct3D11

		/// <summary>
		/// Builds the Direct3D 11 resource from the current Lines on the first call and caches it.
		/// Keep is called once per creation and is balanced by the single Unkeep in
		/// DisposeResourceDirect3D11, so later draws reuse the same buffers until then.
		/// </summary>
		private Lines3DElementResourceDirect3D11 CreateResourceDirect3D11(ElementDrawContextDirect3D11 context)
		{
			if (this.resourceDirect3D11 != null)
			{
				return this.resourceDirect3D11;
			}
			
			this.resourceDirect3D11 = new Lines3DElementResourceDirect3D11(context, this.Lines);
			this.resourceDirect3D11.Keep();
			return this.resourceDirect3D11;
		}
		
		/// <summary>
		/// Clearing the field after Unkeep makes a repeated call a no-op, and the next draw creates
		/// a fresh resource.
		/// </summary>
		private void DisposeResourceDirect3D11(bool completely)
		{
			if (this.resourceDirect3D11 != null)
			{
				this.resourceDirect3D11.Unkeep();
				this.resourceDirect3D11 = null;
			}
		}
		
		/// <summary>
		/// A pen color with zero alpha returns before any resource is created, so a fully
		/// transparent element allocates no buffers. The fragment carries the shared resource, the
		/// resolved color and the element-to-world matrix, and is queued on the context rather than
		/// drawn here.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
		{
			var color = context.GetPenColor(this.States, this.Color);

			if (color.A == 0)
			{
				return;
			}
			
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			
			var resource = this.CreateResourceDirect3D11(context);
			var fragment = new Lines3DElementDrawFragmentDirect3D11(resource, color, matrix);
			context.AddFragment(fragment);
		}

		#endregion
		
		#region Direct3D9

		/// <summary>
		/// Uses the same lazy create-and-keep pattern as the Direct3D 11 path, in a separate field,
		/// so both APIs can hold a resource at once.
		/// </summary>
		private Lines3DElementResourceDirect3D9 CreateResourceDirect3D9(ElementDrawContextDirect3D9 context)
		{
			if (this.resourceDirect3D9 != null)
			{
				return this.resourceDirect3D9;
			}
			
			this.resourceDirect3D9 = new Lines3DElementResourceDirect3D9(context, this.Lines);
			this.resourceDirect3D9.Keep();
			return this.resourceDirect3D9;
		}
		
		private void DisposeResourceDirect3D9(bool completely)
		{
			if (this.resourceDirect3D9 != null)
			{
				this.resourceDirect3D9.Unkeep();
				this.resourceDirect3D9 = null;
			}
		}
		
		/// <summary>
		/// Unlike the Direct3D 11 path, the fragment also gets a type-level resource fetched by
		/// type from the model's ElementTypeResources. The per-element resource is still created
		/// only after the alpha check.
		/// </summary>
		private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
		{
			var model = context.Model;
			var color = context.GetPenColor(this.States, this.Color);

			if (color.A == 0)
			{
				return;
			}
			
			var matrix = OperationElementModifier.GetElementToWorldMatrix3D(modifier);
			
			var resources = model.ElementTypeResources;
			var typeResource = resources.GetItem<Lines3DElementTypeResourceDirect3D9>();

			var resource = this.CreateResourceDirect3D9(context);
			var fragment = new Lines3DElementDrawFragmentDirect3D9(typeResource, resource, color, matrix);
			context.AddFragment(fragment);
		}

		#endregion
		
		#region Operate
		
		/// <summary>
		/// RequiresExact chooses between Bounds and RoughBounds, and a matrix from the operation
		/// selects the transformed variant. For example, a non-exact request that has a matrix uses
		/// GetTransformedRoughBounds(matrix.Value). The result is always reported, and the method
		/// always returns true.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
            var requiresExact = operation.RequiresExact;
            var matrix = operation.GetMatrix3D(modifier);
            Rect3D bounds;

            if (requiresExact)
            {
                bounds = matrix == null
                    ? this.Lines.Bounds
                    : this.Lines.GetTransformedBounds(matrix.Value);
            }
            else
            {
                bounds = matrix == null
                    ? this.Lines.RoughBounds
                    : this.Lines.GetTransformedRoughBounds(matrix.Value);
            }

            operation.SetBounds(
                bounds,
                ElementBoundsPurpose.Attached | ElementBoundsPurpose.World,
                requiresExact,
                false);

            return true;
		}
		
		/// <summary>
		/// Passes every edge of the lines to the operation as one array; the operation's return
		/// value becomes this method's result.
		/// </summary>
		protected bool OperateCore(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
		{
			return operation.Act(modifier, this.Lines.Edges.ToArray());
		}

		/// <summary>
		/// Hit testing is delegated to the shared 3D implementer, with this element as the target.
		/// </summary>
		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return HitTest3DElementImplementer.Operate(operation, modifier, this);
		}

		/// <summary>
		/// Returns false without changing anything when the operation yields no matrix; otherwise
		/// Lines.Transform is applied with that matrix.
		/// </summary>
		protected bool OperateCore(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = operation.GetActualMatrix(modifier);

			if (matrix == null)
			{
				return false;
			}
			
			this.Lines.Transform(matrix.Value);

			return true;
		}

		/// <summary>
		/// The translation is combined with the modifier and BaseMatrix into one matrix. Each point
		/// is then copied out, transformed and written back to its slot in the Points array.
		/// </summary>
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetTransformMatrix3D(
				modifier,
				Matrix4.Translation(operation.Vector),
				operation.BaseMatrix);

			for (var i = 0; i < this.Lines.Points.Length; i++)
			{
				var point = this.Lines.Points[i];
				
				point.TransformPoint(matrix);
				this.Lines.Points[i] = point;
			}

			return true;
		}

		/// <summary>
		/// Same per-point update as translation, but the matrix is built from a scaling about
		/// operation.Origin.
		/// </summary>
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			var matrix = OperationElementModifier.GetTransformMatrix3D(
				modifier,
				Matrix4.ScalingAt(operation.Scaling, operation.Origin),
				operation.BaseMatrix);

			for (var i = 0; i < this.Lines.Points.Length; i++)
			{
				var point = this.Lines.Points[i];
				
				point.TransformPoint(matrix);
				this.Lines.Points[i] = point;
			}

            return true;
		}

		/// <summary>
		/// Reports the element's stored Color, not the state-adjusted pen color used when drawing.
		/// </summary>
		protected bool OperateCore(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
		{
			operation.Update(this.Color);

			return true;
		}

		/// <summary>
		/// Depending on ClonesStandardElement, the operation receives either a clone or this
		/// element itself as the element's single part.
		/// </summary>
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			var element = operation.ClonesStandardElement
				? (Element)this.Clone()
				: this;
			
			operation.AddElement(element);
			
			return true;
		}
		
		/// <summary>
		/// Hidden, obsolete overloads: this one and the seven that follow each just forward to the
		/// OperateCore overload for the same operation type.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(EnumeratePrimitives3DElementOperation,OperationElementModifier )")]
		protected bool Operate(EnumeratePrimitives3DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(ChangeCoordinateSystem3DElementOperation,OperationElementModifier )")]
		protected bool Operate(ChangeCoordinateSystem3DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(GetDrawCondition3DElementOperation,OperationElementModifier )")]
		protected bool Operate(GetDrawCondition3DElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return OperateCore(operation, modifier);
		}
		
		/// <summary>
		/// Tries each supported operation type in turn with as. The first match is handled by its
		/// typed overload and its result is returned; any other operation falls through to
		/// Element.OperateCore.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			{
				var target = operation as GetBoundsElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}
			
			{
				var target = operation as EnumeratePrimitives3DElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}

			{
				var target = operation as HitTestElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}
			
			{
				var target = operation as ChangeCoordinateSystem3DElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}
			
			{
				var target = operation as TranslateElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}
			
			{
				var target = operation as ScaleElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}
			
			{
				var target = operation as GetDrawCondition3DElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}

			{
				var target = operation as DisassembleElementOperation;
				
				if (target != null)
				{
					return OperateCore(target, modifier);
				}
			}

			return base.OperateCore(operation, modifier);
		}
		
		#endregion
		
		/// <summary>
		/// Features flags gate drawing through NonVisible and are saved by enum name; Color is an
		/// ARGB value whose default 0xFF000000 is left out by SaveCore.
		/// </summary>
		public ElementFeatures3D Features;
		public uint Color = 0xFF000000;
		/// <summary>
		/// The GPU resources are built from Lines only when they are created, and later draws reuse
		/// them until they are disposed.
		/// </summary>
		public Lines3D Lines;
		
		/// <summary>
		/// Per-API cached resources. Each is null until the element is first drawn with that API
		/// and is reset to null on disposal.
		/// </summary>
		private Lines3DElementResourceDirect3D11 resourceDirect3D11;
		private Lines3DElementResourceDirect3D9 resourceDirect3D9;
	}
}
