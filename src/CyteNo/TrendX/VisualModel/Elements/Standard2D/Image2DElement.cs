/*
 * Defines a 2D drawing element that shows a bitmap placed by a rotated alignment rectangle, and
 * keeps that rectangle as its only geometry. Draw picks one of four render paths by the type of
 * draw context. Each path builds a device resource from the image on first use, caches it in a
 * DrawResourceCache, and queues an image fragment plus an optional cursor frame. A clone set up
 * through CloneResource shares the source's cache and sets shared, so only the source releases
 * those resources in DisposeResource. Editing operations reach the typed OperateCore overloads
 * through the dispatcher at the end and read or rewrite AlignmentRect; SaveCore and LoadCore store
 * that rectangle and the raw image bytes in XML.
 */
namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
	using System;
	using System.ComponentModel;
	using System.Windows.Media.Imaging;
	using System.Xml;
	using CyteNo.TrendX.Data.NotationManager;
	using CyteNo.TrendX.Framework;
	using CyteNo.TrendX.Graphics.Direct2D1;
	using CyteNo.TrendX.Graphics.Direct3D;
	using CyteNo.TrendX.Graphics.Direct3D11;
	using CyteNo.TrendX.Graphics.Direct3D9;
	using CyteNo.TrendX.Graphics.Gdi;
	using CyteNo.TrendX.Math.Geometry;
	using CyteNo.TrendX.Math.Geometry2D;
	using CyteNo.TrendX.VisualModel.Base2D;
	using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
	using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
	using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
	using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
	using BitmapUtility = CyteNo.TrendX.Framework.BitmapUtility;
	
	public class Image2DElement : Element
	{
		/// <summary>
		/// Base color for BlendOverDefaultColor: returned as is for an input whose top byte is
		/// zero, otherwise used as the layer the input is composited over.
		/// </summary>
		internal const UInt32 DefaultColor = 0x40808080;
		
		/// <summary>
		/// Kept as a public field because several operations take it by ref or assign to its
		/// members in place (TrackRotatedRect, the translate step, the dimension edits); turning it
		/// into a property would break those.
		/// </summary>
		public RotatedRect2D AlignmentRect;
		
		/// <summary>
		/// Set only by CloneResource; when true the dispose methods leave the cache alone, because
		/// its resources belong to the element the cache was taken from.
		/// </summary>
		bool shared;
		/// <summary>
		/// Created on first access through DrawResources; after CloneResource it may be the same
		/// object as another element's cache.
		/// </summary>
		DrawResourceCache drawResources;
		
		/// <summary>
		/// Holds the bytes and image; the Bits setter replaces it as a whole rather than changing
		/// it in place.
		/// </summary>
		BitmapImageData imageData;
		
		/// <summary>
		/// Each Resource* property reads and writes one slot of the cache, so a clone sharing the
		/// cache sees a resource created by its source and the other way round.
		/// </summary>
		Image2DElementResourceDirect3D112D ResourceDirect3D112D
		{
			get
			{
				return this.DrawResources.Direct3D112DResource;
			}
			set
			{
				this.DrawResources.Direct3D112DResource = value;
			}
		}
		
		/// <summary>
		/// Returns the cached resource, or builds one from Image and Bits on first use and calls
		/// Keep once; later calls reuse it whatever context they pass, until the dispose method
		/// clears the slot.
		/// </summary>
		Image2DElementResourceDirect3D112D GetResourceDirect3D112D(ElementDrawContextDirect3D112D context)
		{
			if (this.ResourceDirect3D112D != null) {
				return this.ResourceDirect3D112D;
			}
			
			this.ResourceDirect3D112D = new Image2DElementResourceDirect3D112D(context, this.Image, this.Bits);
			this.ResourceDirect3D112D.Keep();
			return this.ResourceDirect3D112D;
		}
		
		/// <summary>
		/// Pairs the single Keep from GetResourceDirect3D112D with one Unkeep and clears the slot
		/// so the next draw builds a new resource; does nothing for a sharing clone or when no
		/// resource exists.
		/// </summary>
		void DisposeResourceDirect3D112D(bool completely)
		{
			if (this.shared) {
				return;
			}
			
			if (this.ResourceDirect3D112D == null) {
				return;
			}
			
			this.ResourceDirect3D112D.Unkeep();
			this.ResourceDirect3D112D = null;
		}
		
		/// <summary>
		/// Queues the image fragment, then a frame fragment over the same section rectangle when
		/// the assistant pen applies. The pen is created only when the referential block is a
		/// cursor and the element is neither selected nor highlighted, so a selected or highlighted
		/// element never gets this frame.
		/// </summary>
		void DrawDirect3D112D(ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
		{
			var opacity = context.GetBrushOpacity(this.States);
			var stateColor = context.GetStateColor(this.States);
			ElementPenFragmentDirect3D112D penFragment = null;
			
			if (context.ReferentialBlock.IsCursor && (this.States & ElementStates.Selected) == 0 && (this.States & ElementStates.Highlighted) == 0) {
				penFragment = context.CreateAssistantPen();
			}
			
			var sectionImageRect = this.GetSectionImageRect(modifier);
			var imageResource = this.GetResourceDirect3D112D(context);
			var imageFragment = new ImageElementDrawFragmentDirect3D112D(imageResource, opacity, stateColor, sectionImageRect);
			context.AddFragment(imageFragment);
			
			if (penFragment != null) {
				// The frame is added after the image, so it is queued on top of it; only the pen
				// argument is supplied.
				var frameFragment = new RotatedRectElementDrawFragmentDirect3D112D(null, penFragment, null, sectionImageRect);
				context.AddFragment(frameFragment);
			}
		}
		
		Image2DElementResourceDirect2D1 ResourceDirect2D1
		{
			get
			{
				return this.DrawResources.Direct2D1Resource;
			}
			set
			{
				this.DrawResources.Direct2D1Resource = value;
			}
		}
		
		/// <summary>
		/// Same build-once-and-Keep scheme as the Direct3D 11 path, stored in the Direct2D slot.
		/// </summary>
		Image2DElementResourceDirect2D1 GetResourceDirect2D1(ElementDrawContextDirect2D1 context)
		{
			if (this.ResourceDirect2D1 != null) {
				return this.ResourceDirect2D1;
			}
			
			this.ResourceDirect2D1 = new Image2DElementResourceDirect2D1(context, this.Image, this.Bits);
			this.ResourceDirect2D1.Keep();
			return this.ResourceDirect2D1;
		}
		
		/// <summary>
		/// Same release rule as DisposeResourceDirect3D112D, for the Direct2D slot.
		/// </summary>
		void DisposeResourceDirect2D1(bool completely)
		{
			if (this.shared) {
				return;
			}
			
			if (this.ResourceDirect2D1 == null) {
				return;
			}
			
			this.ResourceDirect2D1.Unkeep();
			this.ResourceDirect2D1 = null;
		}
		
		/// <summary>
		/// Same sequence as DrawDirect3D112D with Direct2D fragment types; this path has no clip
		/// pass.
		/// </summary>
		void DrawDirect2D1(ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
		{
			var opacity = context.GetBrushOpacity(this.States);
			var stateColor = context.GetStateColor(this.States);
			ElementPenFragmentDirect2D1 penFragment = null;
			
			if (context.ReferentialBlock.IsCursor && (this.States & ElementStates.Selected) == 0 && (this.States & ElementStates.Highlighted) == 0) {
				penFragment = context.CreateAssistantPen();
			}
			
			var sectionImageRect = this.GetSectionImageRect(modifier);
			var imageResource = this.GetResourceDirect2D1(context);
			var imageFragment = new ImageElementDrawFragmentDirect2D1(imageResource, opacity, stateColor, sectionImageRect);
			context.AddFragment(imageFragment);
			
			if (penFragment != null) {
				var frameFragment = new RotatedRectElementDrawFragmentDirect2D1(null, penFragment, null, sectionImageRect);
				context.AddFragment(frameFragment);
			}
		}
		
		Image2DElementResourceGdi2D ResourceGdi2D
		{
			get
			{
				return this.DrawResources.Gdi2DResource;
			}
			set
			{
				this.DrawResources.Gdi2DResource = value;
			}
		}
		
		/// <summary>
		/// Same build-once-and-Keep scheme, stored in the GDI slot.
		/// </summary>
		Image2DElementResourceGdi2D GetResourceGdi2D(ElementDrawContextGdi2D context)
		{
			if (this.ResourceGdi2D != null) {
				return this.ResourceGdi2D;
			}
			
			this.ResourceGdi2D = new Image2DElementResourceGdi2D(context, this.Image, this.Bits);
			this.ResourceGdi2D.Keep();
			return this.ResourceGdi2D;
		}
		
		/// <summary>
		/// Same release rule as the other dispose methods, for the GDI slot.
		/// </summary>
		void DisposeResourceGdi2D(bool completely)
		{
			if (this.shared) {
				return;
			}
			
			if (this.ResourceGdi2D == null) {
				return;
			}
			
			this.ResourceGdi2D.Unkeep();
			this.ResourceGdi2D = null;
		}
		
		/// <summary>
		/// When the context asks for a render-area update, reports the rough bounds of the
		/// transformed alignment rectangle and returns true, so DrawGdi2D skips drawing in that
		/// pass; otherwise returns false and drawing goes ahead. The area comes from the alignment
		/// rectangle, not the image rectangle.
		/// </summary>
		bool ClipGdi2D(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			if (!context.NeedsUpdateRender()) {
				return false;
			}
			
			var sectionAlignmentRect = this.GetSectionAlignmentRect(modifier);
			var sectionBoundingBox = sectionAlignmentRect.RoughBounds;
			context.UpdateRender(sectionBoundingBox);
			return true;
		}
		
		/// <summary>
		/// One call either only reports the update area (see ClipGdi2D) or queues the image and
		/// frame fragments, never both.
		/// </summary>
		void DrawGdi2D(ElementDrawContextGdi2D context, OperationElementModifier modifier)
		{
			if (this.ClipGdi2D(context, modifier)) {
				return;
			}
			
			var opacity = context.GetBrushOpacity(this.States);
			var stateColor = context.GetStateColor(this.States);
			ElementPenFragmentGdi2D penFragment = null;
			
			if (context.ReferentialBlock.IsCursor && (this.States & ElementStates.Selected) == 0 && (this.States & ElementStates.Highlighted) == 0) {
				penFragment = context.CreateAssistantPen();
			}
			
			var sectionImageRect = this.GetSectionImageRect(modifier);
			var imageResource = this.GetResourceGdi2D(context);
			var imageFragment = new ImageElementDrawFragmentGdi2D(imageResource, opacity, stateColor, sectionImageRect);
			context.AddFragment(imageFragment);
			
			if (penFragment != null) {
				var frameFragment = new RotatedRectElementDrawFragmentGdi2D(null, penFragment, null, sectionImageRect);
				context.AddFragment(frameFragment);
			}
		}
		
		Image2DElementResourceWpf2D ResourceWpf2D
		{
			get
			{
				return this.DrawResources.Wpf2DResource;
			}
			set
			{
				this.DrawResources.Wpf2DResource = value;
			}
		}
		
		/// <summary>
		/// Unlike the other paths, builds the resource only from the bitmap that
		/// BitmapUtility.GetFrozenBitmap returns for Image, with no draw context and no Bits; it is
		/// still created once and kept.
		/// </summary>
		Image2DElementResourceWpf2D GetResourceWpf2D()
		{
			if (this.ResourceWpf2D != null) {
				return this.ResourceWpf2D;
			}
			
			var imageS = BitmapUtility.GetFrozenBitmap(this.Image);
			
			this.ResourceWpf2D = new Image2DElementResourceWpf2D(imageS);
			this.ResourceWpf2D.Keep();
			return this.ResourceWpf2D;
		}
		
		/// <summary>
		/// Same release rule as the other dispose methods, for the WPF slot.
		/// </summary>
		void DisposeResourceWpf2D(bool completely)
		{
			if (this.shared) {
				return;
			}
			
			if (this.ResourceWpf2D == null) {
				return;
			}
			
			this.ResourceWpf2D.Unkeep();
			this.ResourceWpf2D = null;
		}
		
		/// <summary>
		/// Same update-area pass as ClipGdi2D, for the WPF context.
		/// </summary>
		bool ClipWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			if (!context.NeedsUpdateRender()) {
				return false;
			}
			
			var sectionAlignmentRect = this.GetSectionAlignmentRect(modifier);
			var sectionBoundingBox = sectionAlignmentRect.RoughBounds;
			context.UpdateRender(sectionBoundingBox);
			return true;
		}
		
		/// <summary>
		/// Same two outcomes as DrawGdi2D: either the update area is reported or the fragments are
		/// queued.
		/// </summary>
		void DrawWpf2D(ElementDrawContextWpf2D context, OperationElementModifier modifier)
		{
			if (this.ClipWpf2D(context, modifier)) {
				return;
			}
			
			var opacity = context.GetBrushOpacity(this.States);
			var stateColor = context.GetStateColor(this.States);
			ElementPenFragmentWpf2D penFragment = null;
			
			if (context.ReferentialBlock.IsCursor && (this.States & ElementStates.Selected) == 0 && (this.States & ElementStates.Highlighted) == 0) {
				penFragment = context.CreateAssistantPen();
			}
			
			var sectionImageRect = this.GetSectionImageRect(modifier);
			var imageResource = this.GetResourceWpf2D();
			var imageFragment = new ImageElementDrawFragmentWpf2D(imageResource, opacity, stateColor, sectionImageRect);
			context.AddFragment(imageFragment);
			
			if (penFragment != null) {
				var frameFragment = new RotatedRectElementDrawFragmentWpf2D(null, penFragment, null, sectionImageRect);
				context.AddFragment(frameFragment);
			}
		}
		
		/// <summary>
		/// Creates the cache on first read, so every Resource* access and CloneResource work on a
		/// non-null object.
		/// </summary>
		DrawResourceCache DrawResources
		{
			get
			{
				if (this.drawResources == null) {
					this.drawResources = new DrawResourceCache();
				}
				
				return this.drawResources;
			}
		}
		
		/// <summary>
		/// One slot per render path; each slot is filled by its Get* method and cleared by its
		/// Dispose* method.
		/// </summary>
		sealed class DrawResourceCache
		{
			public Image2DElementResourceDirect3D112D Direct3D112DResource;
			public Image2DElementResourceDirect2D1 Direct2D1Resource;
			public Image2DElementResourceGdi2D Gdi2DResource;
			public Image2DElementResourceWpf2D Wpf2DResource;
		}
		
		/// <summary>
		/// Composites the given packed color over DefaultColor and returns the result packed with
		/// alpha in the top byte, then red, green and blue. A zero top byte returns DefaultColor at
		/// once. Otherwise the input's alpha a weights the channels: each color channel is
		/// base*(1-a)+input*a, and alpha is baseAlpha*(1-a)+a. Example: for an input with full
		/// alpha, a is 1, so the result takes the input's color channels and alpha 1, which gives
		/// the input back after rounding.
		/// </summary>
		internal static UInt32 BlendOverDefaultColor(UInt32 backgroundColor)
		{
			if ((backgroundColor & 0xff000000u) == 0u) {
				return DefaultColor;
			}
			
			var background = new CyteNo.TrendX.Graphics.Direct3D.Color(DefaultColor);
			var foreground = new CyteNo.TrendX.Graphics.Direct3D.Color(backgroundColor);
			var tForeground = foreground.A;
			var tBackground = 1f - tForeground;
			var color = new CyteNo.TrendX.Graphics.Direct3D.Color(background.R * tBackground + foreground.R * tForeground,
			                      background.G * tBackground + foreground.G * tForeground,
			                      background.B * tBackground + foreground.B * tForeground,
			                      background.A * tBackground + foreground.A * 1f);
			// Each component is scaled to 0..255 and rounded to the nearest integer before
			// packing; the alpha byte goes into bits 24 to 31, the same byte the mask at the top
			// tests.
			return (UInt32)(Math.Round(color.R * 255f)) << 16
				| (UInt32)(Math.Round(color.G * 255f)) <<  8
				| (UInt32)(Math.Round(color.B * 255f))
				| (UInt32)(Math.Round(color.A * 255f)) << 24;
		}
		
		/// <summary>
		/// Used by CloneCore: takes the given image data and rectangle as they are; the cache and
		/// shared flag keep their defaults until CloneResource runs.
		/// </summary>
		protected Image2DElement(ElementFactory factory, ElementStates states, ElementHeader header, BitmapImageData imageData, RotatedRect2D alignmentRect) : base(factory, states, header)
		{
			this.imageData = imageData;
			this.AlignmentRect = alignmentRect;
		}
		
		/// <summary>
		/// Starts with image data wrapping a null byte array and leaves AlignmentRect at its
		/// default value.
		/// </summary>
		protected Image2DElement(ElementFactory factory) : base(factory)
		{
			this.imageData = new BitmapImageData((Byte[])null);
		}
		
		/// <summary>
		/// Parameterless form that uses the shared Image2DElementFactory instance.
		/// </summary>
		public Image2DElement() : this(Image2DElementFactory.Instance)
		{
		}
		
		public BitmapImageData ImageData
		{
			get
			{
				return this.imageData;
			}
		}
		
		/// <summary>
		/// Image taken from ImageData; the render paths read it when they first build a resource.
		/// </summary>
		public BitmapSource Image
		{
			get
			{
				return this.ImageData.Image;
			}
		}
		
		/// <summary>
		/// Setting Bits swaps in a new BitmapImageData built from the array; the draw resource
		/// cache is a separate object and this setter leaves it as it is.
		/// </summary>
		public Byte[] Bits
		{
			get
			{
				return this.imageData.Bits;
			}
			set
			{
				this.imageData = new BitmapImageData(value);
			}
		}
		
		/// <summary>
		/// Copies factory, states, header and rectangle and gives the copy its own BitmapImageData
		/// object from Clone; draw resources are handled separately by CloneResource.
		/// </summary>
		protected override Element CloneCore()
		{
			return new Image2DElement(this.Factory, this.States, this.Header, (BitmapImageData)this.imageData.Clone(), this.AlignmentRect);
		}
		
		/// <summary>
		/// Makes this element use the source's cache object instead of its own and marks it shared.
		/// Reading s.DrawResources rather than the field creates the cache on the source if needed,
		/// so both elements end up on one object and a resource built later by either is seen by
		/// both.
		/// </summary>
		protected override void CloneResource(Element source)
		{
			var s = (Image2DElement)source;
			this.shared = true;
			this.drawResources = s.DrawResources;
		}
		
		/// <summary>
		/// Releases the resources of each render path whose render target type matches the context,
		/// in the order Direct3D 11, Direct2D, WPF, GDI, then lets the base class release its own.
		/// </summary>
		public override void DisposeResource(ResourceDisposeContext context, bool completely)
		{
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D112D))) {
				this.DisposeResourceDirect3D112D(completely);
			}
			
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect2D1))) {
				this.DisposeResourceDirect2D1(completely);
			}
			
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetWpf2D))) {
				this.DisposeResourceWpf2D(completely);
			}
			
			if (ResourceDisposeContext.Matches(context, typeof(RenderTargetGdi2D))) {
				this.DisposeResourceGdi2D(completely);
			}
			
			base.DisposeResource(context, completely);
		}
		
		/// <summary>
		/// Writes the alignment rectangle as an attribute in its ToString form, which LoadCore
		/// reads back with RotatedRect2D.TryParse, and the raw bytes as Base64 text in a child
		/// element; with null Bits no child is written.
		/// </summary>
		protected override void SaveCore(DocumentStorer storer, XmlElement element)
		{
			base.SaveCore(storer, element);
			
			var document = storer.Document;
			
			element.SetAttribute(XamlTags.AlignmentRect, this.AlignmentRect.ToString());
			
			if (this.Bits != null) {
				var childElement = document.CreateElement(XamlTags.Element__Piece);
				element.AppendChild(childElement);
				
				childElement.InnerText = Convert.ToBase64String(this.Bits);
			}
		}
		
		/// <summary>
		/// Clears Bits and AlignmentRect first, so nothing from the current state survives when the
		/// XML lacks the attribute or the child element.
		/// </summary>
		protected override void LoadCore(DocumentLoader loader, XmlElement element)
		{
			base.LoadCore(loader, element);
			
			this.Bits = null;
			this.AlignmentRect = RotatedRect2D.Empty;
			
			var __piece = loader.GetAtomizedName(XamlTags.Element__Piece);
			var alignmentRect = loader.GetAtomizedName(XamlTags.AlignmentRect);
			
			foreach (XmlAttribute attribute in element.Attributes) {
				var attributeName = attribute.Name;
				var attributeValue = attribute.Value;
				
				if (attributeName != alignmentRect) {
					continue;
				}
				
				RotatedRect2D v;
				
				// Text that does not parse is ignored, which leaves the rectangle Empty.
				if (RotatedRect2D.TryParse(attributeValue, out v)) {
					this.AlignmentRect = v;
				}
			}
			
			// Every matching child replaces Bits, so with several of them the last one wins;
			// Base64 text that is not valid makes Convert.FromBase64String throw a
			// FormatException.
			foreach (XmlNode childNode in element.ChildNodes) {
				if (childNode.NodeType != XmlNodeType.Element) {
					continue;
				}
				
				var childElement = (XmlElement)childNode;
				var childElementName = childElement.Name;
				
				if (childElementName != __piece) {
					continue;
				}
				
				this.Bits = Convert.FromBase64String(childElement.InnerText);
			}
		}
		
		public override void OutputDebugDocument(DebuggeeDocumentator documentator)
		{
			base.OutputDebugDocument(documentator);
			
			documentator.AddParagraph(XamlTags.AlignmentRect, this.AlignmentRect);
		}
		
		/// <summary>
		/// Runs the base drawing first, then hands off to the first render path whose context type
		/// matches; a context of any other type gets only the base drawing.
		/// </summary>
		public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
		{
			base.Draw(context, modifier);
			
			if (context is ElementDrawContextDirect3D112D) {
				this.DrawDirect3D112D((ElementDrawContextDirect3D112D)context, modifier);
				return;
			}
			
			if (context is ElementDrawContextDirect2D1) {
				this.DrawDirect2D1((ElementDrawContextDirect2D1)context, modifier);
				return;
			}
			
			if (context is ElementDrawContextGdi2D) {
				this.DrawGdi2D((ElementDrawContextGdi2D)context, modifier);
				return;
			}
			
			if (context is ElementDrawContextWpf2D) {
				this.DrawWpf2D((ElementDrawContextWpf2D)context, modifier);
				return;
			}
		}
		
		CyteNo.TrendX.Math.Geometry.Vector2 ImageSize
		{
			get
			{
				return this.ImageData.ImageSize;
			}
		}
		
		/// <summary>
		/// With no matrix the rectangle is returned unchanged in element coordinates; otherwise it
		/// is mapped into section coordinates through ImageUtility.Transform.
		/// </summary>
		RotatedRect2D GetSectionAlignmentRect(Matrix2D? sectionMatrix)
		{
			var alignmentRect = this.AlignmentRect;
			
			if (sectionMatrix.HasValue) {
				alignmentRect = ImageUtility.Transform(alignmentRect, sectionMatrix.Value);
			}
			
			return alignmentRect;
		}
		
		RotatedRect2D GetSectionAlignmentRect(OperationElementModifier modifier)
		{
			var sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			return this.GetSectionAlignmentRect(sectionMatrix);
		}
		
		/// <summary>
		/// Derives the rectangle the bitmap occupies from the alignment rectangle and the image
		/// size through ImageUtility.GetImageRect; the draw fragments use this image rectangle,
		/// while bounds and the clip passes use the alignment rectangle.
		/// </summary>
		RotatedRect2D GetSectionImageRect(RotatedRect2D sectionAlignmentRect)
		{
			var imageSize = this.ImageSize;
			return ImageUtility.GetImageRect(sectionAlignmentRect, imageSize);
		}
		
		RotatedRect2D GetSectionImageRect(OperationElementModifier modifier)
		{
			var sectionAlignmentRect = this.GetSectionAlignmentRect(modifier);
			return this.GetSectionImageRect(sectionAlignmentRect);
		}
		
		/// <summary>
		/// Image rectangle in element coordinates, with no section transform applied.
		/// </summary>
		public RotatedRect2D GetImageRect()
		{
			return this.GetSectionImageRect(this.AlignmentRect);
		}
		
		/// <summary>
		/// Reports the exact Bounds of the transformed alignment rectangle for editing, while the
		/// GDI and WPF clip passes use RoughBounds of the same rectangle.
		/// </summary>
		protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			var sectionMatrix = operation.GetMatrix2D(modifier);
			var sectionAlignmentRect = this.GetSectionAlignmentRect(sectionMatrix);
			var sectionBounds = sectionAlignmentRect.Bounds;
			operation.SetBounds(sectionBounds, ElementBoundsPurpose.Edit, true, false);
			
			return true;
		}
		
		/// <summary>
		/// Hands both the transformed alignment rectangle and the image rectangle derived from it
		/// to the operation, and returns the operation's result.
		/// </summary>
		protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			var sectionAlignmentRect = this.GetSectionAlignmentRect(modifier);
			var sectionImageRect = this.GetSectionImageRect(sectionAlignmentRect);
			return operation.ActAsAlignedContent(sectionAlignmentRect, sectionImageRect);
		}
		
		protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return HitTest2DElementImplementer.Operate(operation, modifier, this);
		}
		
		/// <summary>
		/// Returns false and leaves the rectangle as it is when the operation yields no matrix.
		/// </summary>
		protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			var sectionMatrix = operation.GetActualMatrix(modifier);
			
			if (!sectionMatrix.HasValue) {
				return false;
			}
			
			var matrix = sectionMatrix.Value;
			
			this.AlignmentRect = ImageUtility.Transform(this.AlignmentRect, matrix);
			
			return true;
		}
		
		/// <summary>
		/// Moves only the origin, so size and angle stay; the ref local makes the assignment act on
		/// the AlignmentRect field itself.
		/// </summary>
		protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			var translationVector = operation.GetTranslationVector2D(modifier);
			
			ref var alignmentRect = ref this.AlignmentRect;
			alignmentRect.Origin = alignmentRect.Origin + translationVector;
			
			return true;
		}
		
		/// <summary>
		/// Scaling goes through the same ImageUtility.Transform as the matrix operations, and the
		/// image rectangle follows from the scaled alignment rectangle on the next draw.
		/// </summary>
		protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			var scalingMatrix = operation.GetScalingMatrix2D(modifier);
			
			this.AlignmentRect = ImageUtility.Transform(this.AlignmentRect, scalingMatrix);
			
			return true;
		}
		
		protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			var sectionMatrix = operation.GetActualMatrix(modifier);
			
			this.AlignmentRect = ImageUtility.Transform(this.AlignmentRect, sectionMatrix);
			
			return true;
		}
		
		/// <summary>
		/// Adds exactly one geometry, the alignment rectangle, which the set-geometries operation
		/// takes back as the first list entry.
		/// </summary>
		protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			operation.Geometries.Add(this.AlignmentRect);
			return true;
		}
		
		/// <summary>
		/// Removes the first geometry from the list even when it is not a RotatedRect2D, so the
		/// list advances by one on every call; in that case it returns false and keeps the current
		/// rectangle. The list must hold at least one entry.
		/// </summary>
		protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			var geometry = operation.Geometries[0];
			operation.Geometries.RemoveAt(0);
			
			if (geometry is RotatedRect2D) {
				this.AlignmentRect = (RotatedRect2D)geometry;
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Trackers are added with index 0, the same index TrackRotatedRect uses in the track
		/// operation.
		/// </summary>
		protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			GetTrackers2DElementImplementer.AddRotatedRectTrackers(operation, modifier, this.AlignmentRect, 0);
			return true;
		}
		
		/// <summary>
		/// TrackRotatedRect changes AlignmentRect in place through the ref argument.
		/// </summary>
		protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
		{
			Track2DElementImplementer.TrackRotatedRect(operation, modifier, 0, ref this.AlignmentRect);
			return true;
		}
		
		/// <summary>
		/// Builds two line dimensions for width (tag 0) and height (tag 1) along the rectangle's
		/// rotated axes, plus an angle dimension; the dimension edit tells them apart by purpose
		/// and tag.
		/// </summary>
		protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			var sectionMatrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
			var matrix = sectionMatrix;
			var vector1 = CyteNo.TrendX.Math.Geometry.Vector2.UnitX;
			var vector2 = CyteNo.TrendX.Math.Geometry.Vector2.UnitY;
			
			// With a non-zero angle the unit axes are turned by that angle, so the dimension lines
			// run along the rectangle's sides.
			if (this.AlignmentRect.Angle != 0) {
				var rotation = Matrix2D.Rotation(this.AlignmentRect.Angle);
				vector1.TransformVector(rotation);
				vector2.TransformVector(rotation);
			}
			
			CyteNo.TrendX.Math.Geometry.Vector2 w, h;
			this.AlignmentRect.GetSizeVectors(out w, out h);
			
			// The width line is offset along -vector2 when the height is zero or positive and
			// along vector2 when it is negative; the height line does the same with the sign of
			// the width.
			operation.AddLineDimension(DimensionPurpose.AlignedImageSize, XamlTags.AlignedImageSize, this.AlignmentRect.Size.X, true, false, 0, matrix, this.AlignmentRect.Origin, vector1, this.AlignmentRect.Size.X, this.AlignmentRect.Size.Y >= 0 ? -vector2 : vector2);
			operation.AddLineDimension(DimensionPurpose.AlignedImageSize, XamlTags.AlignedImageSize, this.AlignmentRect.Size.Y, true, false, 1, matrix, this.AlignmentRect.Origin, vector2, this.AlignmentRect.Size.Y, this.AlignmentRect.Size.X >= 0 ? -vector1 : vector1);
			// The angle handle sits at origin + w + h/2, the middle of the side reached from the
			// origin by the width vector.
			operation.AddPointDimension(DimensionPurpose.Angle, null, this.AlignmentRect.Angle, true, true, 0, matrix, this.AlignmentRect.Origin + w + h / 2, vector1);
			
			return true;
		}
		
		/// <summary>
		/// Applies an edited value and returns true for every purpose and tag, including the ones
		/// it ignores.
		/// </summary>
		protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			switch (operation.Dimension.Purpose) {
				case DimensionPurpose.Angle: {
					// Rotates about the centre by the difference, so the angle ends at the edited
					// value with the centre fixed; for example, angle 30 edited to 45 rotates by
					// 15.
					this.AlignmentRect.RotateAt(operation.EditedValue - this.AlignmentRect.Angle, this.AlignmentRect.Center);
					break;
				}
				
				case DimensionPurpose.AlignedImageSize: {
					var editedValue = operation.EditedValue;
					CyteNo.TrendX.Math.Geometry.Vector2 vector1, vector2;
					
					// vector1 holds the side vector before the size change and vector2 the one
					// after; tags 0 and 1 match the dimensions from GetEditDimensions.
					switch (operation.Dimension.Tag) {
						case 0: {
							vector1 = this.AlignmentRect.WidthVector;
							this.AlignmentRect.Size.X = editedValue;
							vector2 = this.AlignmentRect.WidthVector;
							break;
						}
						
						case 1: {
							vector1 = this.AlignmentRect.HeightVector;
							this.AlignmentRect.Size.Y = editedValue;
							vector2 = this.AlignmentRect.HeightVector;
							break;
						}
						
						default: {
							return true;
						}
					}
					
					// Flipping for a negative value before normalizing makes vector2 * editedValue
					// point along the new side vector, when that vector is the size times a fixed
					// direction.
					if (editedValue < 0) {
						vector2 = -vector2;
					}
					
					vector2.Normalize();
					
					var editDimensionHitTestResult = operation.HitTestResult;
					
					// Highlighted keeps the centre: with angle 0, origin 0 and width 10 edited to
					// 6, the origin moves by 5 - 3 = 2, so the side runs from 2 to 8 around 5.
					if (editDimensionHitTestResult == EditDimensionHitTestResult.Highlighted) {
						this.AlignmentRect.Origin += vector1 / 2 - vector2 * editedValue / 2;
						break;
					}
					
					// Dimension keeps the far edge: the same edit moves the origin by 10 - 6 = 4,
					// so the side runs from 4 to 10. Any other hit result leaves the origin alone,
					// so the near edge stays.
					if (editDimensionHitTestResult == EditDimensionHitTestResult.Dimension) {
						this.AlignmentRect.Origin += vector1 - vector2 * editedValue;
					}
					
					break;
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Adds a clone when the operation asks for cloned standard elements, otherwise this same
		/// instance.
		/// </summary>
		protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			var element = operation.ClonesStandardElement ? this.Clone() : this;
			operation.AddElement(element);
			return true;
		}
		
		/// <summary>
		/// Formats origin, size and angle through the notation for each purpose, then adds them
		/// after the title, layer and figure entries.
		/// </summary>
		protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			var coordinateNotation = operation.GetNotation(NotationPurpose.Coordinate);
			var sizeNotation = operation.GetNotation(NotationPurpose.Size);
			var angleNotation = operation.GetNotation(NotationPurpose.Angle);
			var originX = coordinateNotation.ToString(this.AlignmentRect.Origin.X);
			var originY = coordinateNotation.ToString(this.AlignmentRect.Origin.Y);
			var sizeX = sizeNotation.ToString(this.AlignmentRect.Size.X);
			var sizeY = sizeNotation.ToString(this.AlignmentRect.Size.Y);
			var angle = angleNotation.ToString(this.AlignmentRect.Angle);
			
			operation.AddInformation(XamlTags.Title, XamlTags.Title);
			operation.AddLayerInformation(this.Header.Layer);
			operation.AddFigureInformation(modifier);
			
			operation.AddInformation(XamlTags.Origin__X, originX);
			operation.AddInformation(XamlTags.Origin__Y, originY);
			operation.AddInformation(XamlTags.Size__Width, sizeX);
			operation.AddInformation(XamlTags.Size__Height, sizeY);
			operation.AddInformation(XamlTags.Angle, angle);
			
			return true;
		}
		
		/// <summary>
		/// The obsolete Operate overloads below each forward unchanged to the matching OperateCore
		/// overload and are hidden from editor listings.
		/// </summary>
		[Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		[Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
		{
			return this.OperateCore(operation, modifier);
		}
		
		/// <summary>
		/// Casts to the first typed overload whose type matches, checked in the listed order, and
		/// returns its result; an operation of any other type goes to the base class. An operation
		/// type that derives from one listed earlier is taken by that earlier branch.
		/// </summary>
		protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
		{
			if (operation is GetBoundsElementOperation) {
				return this.OperateCore((GetBoundsElementOperation)operation, modifier);
			}
			
			if (operation is EnumeratePrimitives2DElementOperation) {
				return this.OperateCore((EnumeratePrimitives2DElementOperation)operation, modifier);
			}
			
			if (operation is HitTestElementOperation) {
				return this.OperateCore((HitTestElementOperation)operation, modifier);
			}
			
			if (operation is ChangeCoordinateSystem2DElementOperation) {
				return this.OperateCore((ChangeCoordinateSystem2DElementOperation)operation, modifier);
			}
			
			if (operation is TranslateElementOperation) {
				return this.OperateCore((TranslateElementOperation)operation, modifier);
			}
			
			if (operation is ScaleElementOperation) {
				return this.OperateCore((ScaleElementOperation)operation, modifier);
			}
			
			if (operation is Transform2DElementOperation) {
				return this.OperateCore((Transform2DElementOperation)operation, modifier);
			}
			
			if (operation is GetGeometriesElementOperation) {
				return this.OperateCore((GetGeometriesElementOperation)operation, modifier);
			}
			
			if (operation is SetGeometriesElementOperation) {
				return this.OperateCore((SetGeometriesElementOperation)operation, modifier);
			}
			
			if (operation is GetTrackersElementOperation) {
				return this.OperateCore((GetTrackersElementOperation)operation, modifier);
			}
			
			if (operation is TrackElementOperation) {
				return this.OperateCore((TrackElementOperation)operation, modifier);
			}
			
			if (operation is GetEditDimensionsElementOperation) {
				return this.OperateCore((GetEditDimensionsElementOperation)operation, modifier);
			}
			
			if (operation is EditDimensionElementOperation) {
				return this.OperateCore((EditDimensionElementOperation)operation, modifier);
			}
			
			if (operation is DisassembleElementOperation) {
				return this.OperateCore((DisassembleElementOperation)operation, modifier);
			}
			
			if (operation is GetInformationElementOperation) {
				return this.OperateCore((GetInformationElementOperation)operation, modifier);
			}
			
			return base.OperateCore(operation, modifier);
		}
	}
}
