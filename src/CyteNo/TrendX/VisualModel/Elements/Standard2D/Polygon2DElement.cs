/*
 * Defines a 2D polygon drawing element that holds pen settings as unsigned codes, an optional
 * material and a Polygon2D shape. It writes these to XML attributes plus a material child element,
 * and reads them back by comparing atomized names by reference. Draw picks a backend overload from
 * the draw context's runtime type, and each overload builds pen, brush or color data into a
 * fragment; the Direct3D9 path caches one polygon resource until DisposeResource releases it.
 * Edits arrive as ElementOperation objects through OperateCore, whose switch routes each listed
 * type to a handler that reads or changes the shared fields and sends anything else to the base
 * class. The Obsolete Operate methods only forward to the matching OperateCore.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Graphics.Direct3D11;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;
using CyteNo.TrendX.VisualModel.Elements.Materials;
using CyteNo.TrendX.VisualModel.UI2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// Fields are public and several handlers change them in place, through ref in the pen and
    /// material setters and through the point array in translation, so this instance is the one
    /// store of its state.
    /// </summary>
    public class Polygon2DElement : Element
    {
        /// <summary>
        /// Pen values are opaque codes handed to each backend's CreatePen and to the pen
        /// operations; zero is the value SaveCore leaves out and LoadCore resets to.
        /// </summary>
        public uint PenThickness;
        public uint PenDashStyle;
        public uint PenColor;
        /// <summary>
        /// May be null: cloning, saving and debug output test for that, while drawing and the
        /// operation handlers hand it on unchanged.
        /// </summary>
        public Material Material;
        /// <summary>
        /// Shape used by drawing, bounds and edits; Draw and some handlers test Points for null
        /// before using it.
        /// </summary>
        public Polygon2D Polygon;
        /// <summary>
        /// Stores the given values directly; CloneCore passes in a cloned material and polygon so
        /// the copy shares neither with the source.
        /// </summary>
        protected Polygon2DElement(ElementFactory factory,ElementStates states,ElementHeader header,uint penThickness,uint penDashStyle,uint penColor,Material material,Polygon2D polygon) :
            base(factory,states,header)
        {
            PenThickness = penThickness;
            PenDashStyle = penDashStyle;
            PenColor = penColor;
            Material = material;
            Polygon = polygon;
        }
        /// <summary>
        /// Leaves the pen fields at zero and Material null; the loader or a caller sets the rest.
        /// </summary>
        protected Polygon2DElement(ElementFactory factory) : base(factory)
        {
        }
        /// <summary>
        /// Binds a new element to the shared Polygon2DElementFactory instance.
        /// </summary>
        public Polygon2DElement() : this(Polygon2DElementFactory.Instance)
        {
        }
        /// <summary>
        /// Material is cloned only when present and Polygon is always cloned, so point edits on the
        /// copy do not reach this element; States and Header are passed as they are.
        /// </summary>
        protected override Element CloneCore()
        {
            return new Polygon2DElement(Factory,States,Header,PenThickness,PenDashStyle,PenColor,Material==null?null:Material.Clone(),Polygon.Clone());
        }
        /// <summary>
        /// Only a dispose request matching the Direct3D9 render target releases the cached polygon
        /// resource; the base call runs for every context.
        /// </summary>
        public override void DisposeResource(ResourceDisposeContext context, bool completely)
        {
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetDirect3D9)))
            {
                DisposeResource(completely);
            }
            base.DisposeResource(context, completely);
        }
        /// <summary>
        /// Each pen value is written as a decimal attribute only when nonzero, so zero is the
        /// implied default; the polygon is always written as text and the material as a child only
        /// when present.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            base.SaveCore(storer, element);
            if (PenThickness != 0)
            {
                element.SetAttribute(XL.PenThickness, PenThickness.ToString());
            }
            if (PenDashStyle != 0)
            {
                element.SetAttribute(XL.PenDashStyle, PenDashStyle.ToString());
            }
            if (PenColor != 0)
            {
                element.SetAttribute(XL.PenColor, PenColor.ToString());
            }
            // This text must be readable by Polygon2D.TryParse in LoadCore, or the shape comes
            // back empty on reload.
            element.SetAttribute(XL.Polygon, Polygon.ToString());

            if(Material != null)
            {
                Material.Save(storer,element,XL.Material);
            }
        }
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            base.LoadCore(loader, element);
            // Resetting first means attributes missing from the XML, such as a zero pen color
            // SaveCore skipped, end at their defaults instead of keeping values from before the
            // load.
            PenThickness = PenDashStyle = PenColor = 0;
            Material = null;
            Polygon = new Polygon2D();
            // Atomized names let the loop below compare attribute names by reference rather than
            // by string content; a name only matches when it is the same instance the loader's
            // table returns.
            object ptn = loader.GetAtomizedName(XL.PenThickness);
            object pdn = loader.GetAtomizedName(XL.PenDashStyle);
            object pcn = loader.GetAtomizedName(XL.PenColor);
            object qn = loader.GetAtomizedName(XL.Polygon);
            object mn = loader.GetAtomizedName(XL.Material);

            // Unknown attributes are ignored, and a value that fails to parse is skipped with the
            // field left at its reset value; for example PenThickness="-1" fails uint.TryParse and
            // thickness stays 0.
            foreach (XmlAttribute a in element.Attributes)
            {
                object na = a.Name;
                string v = a.Value;
                if (object.ReferenceEquals(na, ptn))
                {
                    uint r;

                    if (!uint.TryParse(v, out r))
                    {
                        continue;
                    }

                    PenThickness = r;
                }
                else if (object.ReferenceEquals(na, pdn))
                {
                    uint r;

                    if (!uint.TryParse(v, out r))
                    {
                        continue;
                    }

                    PenDashStyle = r;
                }
                else if (object.ReferenceEquals(na, pcn))
                {
                    uint r;

                    if (!uint.TryParse(v, out r))
                    {
                        continue;
                    }

                    PenColor = r;
                }
                else if (object.ReferenceEquals(na, qn))
                {
                    Polygon2D p;

                    // A string that does not parse keeps the empty Polygon2D created above.
                    if (!Polygon2D.TryParse(v, out p))
                    {
                        continue;
                    }

                    Polygon = p;
                }
            }
            // Only element children are checked; if several carry the material name, each replaces
            // the previous one and the last wins.
            foreach (XmlNode no in element.ChildNodes)
            {
                if (no.NodeType == XmlNodeType.Element)
                {
                    XmlElement ce = (XmlElement)no;
                    object na = ce.Name;

                    if (object.ReferenceEquals(na, mn))
                    {
                        Material = Material.Load(loader, ce);

                        continue;
                    }
                }
            }
        }
        /// <summary>
        /// Adds the three pen values and the polygon as key-information paragraphs, then nests the
        /// material's own output in a Material section when there is one.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph(XL.KeyInformation, PenThickness, PenDashStyle, PenColor);
            documentator.AddParagraph(XL.KeyInformation, Polygon);

            if(Material != null)
            {
                documentator.BeginSection(XL.Material);
                ((IDebuggee)Material).OutputDocument(documentator);
                documentator.EndSection();
            }
        }
        /// <summary>
        /// Draws nothing beyond the base call when the point array is null or holds fewer than two
        /// points, e.g. a single point; otherwise the first matching context type wins, so the test
        /// order matters if one context type derives from another, and an unmatched context draws
        /// nothing more.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            if(Polygon.Points == null)
            {
                return;
            }
            if (Polygon.Points.Length < 2)
            {
                return;
            }
            if (context is ElementDrawContextDirect3D112D)
            {
                Draw((ElementDrawContextDirect3D112D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect2D1)
            {
                Draw((ElementDrawContextDirect2D1)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect3D11)
            {
                Draw((ElementDrawContextDirect3D11)context, modifier);
                return;
            }
            if (context is ElementDrawContextWpf2D)
            {
                Draw((ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextGdi2D)
            {
                Draw((ElementDrawContextGdi2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect3D9)
            {
                Draw((ElementDrawContextDirect3D9)context, modifier);
                return;
            }
        }
        /// <summary>
        /// Both a pen and a material brush are requested; either may come back null, and a fragment
        /// is added unless both are.
        /// </summary>
        private void Draw(ElementDrawContextDirect3D112D context,OperationElementModifier modifier){
            ElementPenFragmentDirect3D112D pr=null;
            ElementBrushFragmentDirect3D112D br=null;
            if(pr == null){
                pr = context.CreatePen(States,PenThickness,PenDashStyle,PenColor,Material);
            }
            if(br == null){
                // The brush callback returns the polygon's exact bounds, transformed when the
                // context supplies a matrix, so the brush can be fitted to the shape.
                br = context.CreateMaterialBrush(modifier,States,Material,curMatrix => curMatrix == null?Polygon.Bounds:Polygon.GetTransformedBounds(curMatrix.Value));
            }
            if(pr == null && br == null){
                return;
            }
            // The fragment carries the element-to-section matrix alongside the untransformed
            // polygon, so the points stay in element coordinates.
            var sm = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolygonElementDrawFragmentDirect3D112D fr=new PolygonElementDrawFragmentDirect3D112D(br,pr,sm,Polygon);
            context.AddFragment(fr);
        }
        /// <summary>
        /// This backend works with colors only: the material color and an assistant pen color,
        /// drawn through a polyline fragment with the element-to-world 3D matrix.
        /// </summary>
        private void Draw(ElementDrawContextDirect3D11 context,OperationElementModifier modifier){
            Color mc=context.GetMaterialColor(States,Material);
            Color ac = context.GetAssistantPenColor(Material);
            // A fragment is added only when at least one color has nonzero alpha; two fully
            // transparent colors add nothing.
            if(mc.A!=0||ac.A!=0){
                var sm=OperationElementModifier.GetElementToWorldMatrix3D(modifier);
                PolylineElementDrawFragmentDirect3D11 fr=new PolylineElementDrawFragmentDirect3D11(mc,ac,sm,Polygon);
                context.AddFragment(fr);
            }
        }
        /// <summary>
        /// Same pen and brush path as the other 2D backends, except that when NeedRasterize returns
        /// true the element only reports a region to re-render and adds no fragment.
        /// </summary>
        private void Draw(ElementDrawContextGdi2D context,OperationElementModifier modifier){
            ElementPenFragmentGdi2D pr=null;
            ElementBrushFragmentGdi2D br=null;
            if(NeedRasterize(context,modifier)){
                return;
            }
            if(pr == null){
                pr = context.CreatePen(States,PenThickness,PenDashStyle,PenColor,Material);
            }
			if(br == null){
                br = context.CreateMaterialBrush(modifier,States,Material,curMatrix => curMatrix == null?Polygon.Bounds:Polygon.GetTransformedBounds(curMatrix.Value));
            }
            if(pr == null && br == null){
                return;
            }
            var sm = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolygonElementDrawFragmentGdi2D fr=new PolygonElementDrawFragmentGdi2D(br,pr,sm,Polygon);
            context.AddFragment(fr);
        }
		/// <summary>
		/// Returns false when the context reports that this material needs no render update;
		/// otherwise sends the element's rough bounds to UpdateRender and returns true so the
		/// caller stops.
		/// </summary>
		private bool NeedRasterize(ElementDrawContextGdi2D context,OperationElementModifier modifier)
		{
			if(!context.NeedsUpdateRender(Material))
            {
                return false;
            }
			
			// needsExact is false, so RoughBounds is used, transformed by the modifier's matrix
			// when there is one.
			Rect2D r=GetOperateBounds(false,modifier);
			
			context.UpdateRender(r);
			
			return true;
		}
        /// <summary>
        /// Mirrors the Gdi2D overload with the WPF context and fragment types, including its own
        /// rasterize check.
        /// </summary>
        private void Draw(ElementDrawContextWpf2D context,OperationElementModifier modifier){
            ElementPenFragmentWpf2D pr=null;
            ElementBrushFragmentWpf2D br=null;
            if(NeedRasterize(context,modifier))
            {
                return;
            }
            if(pr == null){
                pr = context.CreatePen(States,PenThickness,PenDashStyle,PenColor,Material);
            }
            if(br == null){
                br = context.CreateMaterialBrush(modifier,States,Material,curMatrix => curMatrix == null?Polygon.Bounds:Polygon.GetTransformedBounds(curMatrix.Value));
            }
            if(pr == null && br == null){
                return;
            }
            var sm = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolygonElementDrawFragmentWpf2D fr=new PolygonElementDrawFragmentWpf2D(br,pr,sm,Polygon);
            context.AddFragment(fr);
        }
		
		/// <summary>
		/// Same rule as the Gdi2D NeedRasterize, applied to the WPF context.
		/// </summary>
		private bool NeedRasterize(ElementDrawContextWpf2D context,OperationElementModifier modifier)
		{
			if(!context.NeedsUpdateRender(Material))
            {
                return false;
            }
			
			Rect2D r=GetOperateBounds(false,modifier);
			
			context.UpdateRender(r);
			
			return true;
		}
        /// <summary>
        /// Returns before any resource is created when both colors are fully transparent; otherwise
        /// pairs the model's shared Common2D type resource with this element's cached polygon
        /// resource.
        /// </summary>
        private void Draw(ElementDrawContextDirect3D9 context,OperationElementModifier modifier){
            var md = context.Model;
            var vw = context.View;
            Color mc=context.GetMaterialColor(States,Material);
            Color ac = context.GetAssistantPenColor(Material);
            if(mc.A==0&&ac.A==0){
                return;
            }
            // This matrix may be null, and it is passed to the fragment as it is.
            Matrix4? m=OperationElementModifier.GetElementToWorldMatrix3D(modifier);
            ElementTypeResourceCollection rs = md.ElementTypeResources;
            Common2DElementTypeResourceDirect3D9 rt = rs.GetItem<Common2DElementTypeResourceDirect3D9>();
            Polygon2DElementResourceDirect3D9 rp = GetPolygonResource(context);
            Polygon2DElementDrawFragmentDirect3D9 fr = new Polygon2DElementDrawFragmentDirect3D9(rt,rp,mc,ac,m);
            context.AddFragment(fr);
        }
        /// <summary>
        /// Direct3D9 resource cache for this element, created on first Direct3D9 draw and cleared
        /// by DisposeResource(bool).
        /// </summary>
        private Polygon2DElementResourceDirect3D9 resPg;
        /// <summary>
        /// Built from the given context and the current Polygon on the first call and returned
        /// unchanged on later calls, whatever context they pass, until DisposeResource clears it.
        /// </summary>
        private Polygon2DElementResourceDirect3D9 GetPolygonResource(ElementDrawContextDirect3D9 context){
            if(resPg != null){
                return resPg;
            }
            resPg = new Polygon2DElementResourceDirect3D9(context,Polygon);
            // Pairs with the Unkeep call in DisposeResource(bool).
            resPg.Keep();
            return resPg;
        }
        /// <summary>
        /// Releases the cached resource whatever the flag says and nulls the field, so the next
        /// Direct3D9 draw builds a new one.
        /// </summary>
        private void DisposeResource(bool cl){
            if(resPg != null){
                resPg.Unkeep();
                resPg=null;
            }
        }
        /// <summary>
        /// Direct2D1 version of the pen and brush path, with no rasterize check.
        /// </summary>
        private void Draw(ElementDrawContextDirect2D1 context,OperationElementModifier modifier){
            ElementPenFragmentDirect2D1 pr=null;
            ElementBrushFragmentDirect2D1 br=null;
            if(pr == null){
                pr = context.CreatePen(States,PenThickness,PenDashStyle,PenColor,Material);
            }
            if(br == null){
                br = context.CreateMaterialBrush(modifier,States,Material,curMatrix => curMatrix == null?Polygon.Bounds:Polygon.GetTransformedBounds(curMatrix.Value));
            }
            if(pr == null && br == null){
                return;
            }
            var sm = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            PolygonElementDrawFragmentDirect2D1 fr=new PolygonElementDrawFragmentDirect2D1(br,pr,sm,Polygon);
            context.AddFragment(fr);
        }
        /// <summary>
        /// Picks exact or rough bounds and applies the matrix from
        /// GetBoundsElementOperation.GetMatrix2D when it is not null; e.g. needsExact false with no
        /// matrix returns Polygon.RoughBounds unchanged.
        /// </summary>
        private Rect2D GetOperateBounds(bool needsExact, OperationElementModifier modifier, Matrix2D? matrix = null)
        {
            var cm = GetBoundsElementOperation.GetMatrix2D(modifier, matrix);
            return needsExact ? (cm == null ? Polygon.Bounds : Polygon.GetTransformedBounds(cm.Value)) : (cm == null ? Polygon.RoughBounds : Polygon.GetTransformedRoughBounds(cm.Value));
        }
        /// <summary>
        /// For a view without the LogicalView flag, reports 3D bounds; otherwise reports 2D bounds
        /// whose exactness follows RequiresExact. Both paths tag the bounds for world partition and
        /// document modification and return true.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation,OperationElementModifier modifier)
        {
            if(operation.View != null)
            {
                if((operation.View.Behavior & ViewBehavior.LogicalView) == ViewBehavior.None)
                {
                    // The 3D branch always starts from exact Polygon.Bounds and reports them as
                    // exact, whatever RequiresExact says.
                    Rect3D r3 = (Rect3D)Polygon.Bounds;
                    Matrix4? m3 = operation.GetMatrix3D(modifier);

                    if (m3 != null)
                    {
                        r3 = r3.GetTransformedBounds(m3.Value);
                    }

                    operation.SetBounds(r3, ElementBoundsPurpose.WorldPartition | ElementBoundsPurpose.DocumentModification, true, false);

                    return true;
                }
            }

            bool needsExact = operation.RequiresExact;
            // The operation's own Matrix2D is passed in and combined by GetMatrix2D with the
            // modifier.
            Rect2D r2 = GetOperateBounds(needsExact, modifier, operation.Matrix2D);

            operation.SetBounds(r2, ElementBoundsPurpose.WorldPartition | ElementBoundsPurpose.DocumentModification, needsExact, false);

            return true;
        }
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            // Adds this element's one pen triple.
            operation.Add(PenThickness, PenDashStyle, PenColor);
            return true;
        }
        protected bool OperateCore(SetPenElementOperation operation,OperationElementModifier modifier)
        {
            // The operation may overwrite any of the three pen fields through ref.
            operation.Apply(ref PenThickness, ref PenDashStyle, ref PenColor);
            return true;
        }
        /// <summary>
        /// The cast selects the base material operation's Act; Material is passed even when null.
        /// </summary>
        protected bool OperateCore(EnumerateMaterials2DElementOperation operation,OperationElementModifier modifier)
        {
            ((EnumerateMaterialsElementOperation)operation).Act(Material);
            return true;
        }
        protected bool OperateCore(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            ((GetMaterialElementOperation)operation).AddMaterial(Material);
            return true;
        }
        /// <summary>
        /// The operation can replace the Material field through ref.
        /// </summary>
        protected bool OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            ((SetMaterialElementOperation)operation).UpdateMaterial(ref Material);
            return true;
        }
        /// <summary>
        /// Unlike most handlers here, returns the operation's own result instead of a fixed true.
        /// </summary>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier)
        {
            return operation.Act(modifier,Polygon,true,Material);
        }
        /// <summary>
        /// Hit testing is handed to the shared 2D helper along with this element.
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }
        /// <summary>
        /// Returns false without touching the polygon when the operation yields no matrix;
        /// otherwise transforms the points in place.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
			Matrix2D? matrix=operation.GetActualMatrix(modifier);
			
			if(matrix==null)
			{
				return false;
			}
			
            Matrix2D m = matrix.Value;

            Polygon.Transform(m);

            return true;
        }
        /// <summary>
        /// A null point array counts as success; otherwise each point is moved in place, e.g. (1,
        /// 2) with vector (3, -1) becomes (4, 1).
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation,OperationElementModifier modifier)
        {
            if(Polygon.Points == null)
            {
                return true;
            }
            Vector2 v = operation.GetTranslationVector2D(modifier);

            for (int i = 0; i < Polygon.Points.Length; i++)
            {
                Polygon.Points[i] += v;
            }

            return true;
        }
        /// <summary>
        /// Treats a null point array as success; otherwise transforms the polygon by the scaling
        /// matrix in place.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation,OperationElementModifier modifier)
        {
            if(Polygon.Points == null)
            {
                return true;
            }
            Matrix2D m = operation.GetScalingMatrix2D(modifier);

            Polygon.Transform(m);

            return true;
        }
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
			// This GetActualMatrix returns a non-nullable matrix, so the polygon is always
			// transformed here.
			Matrix2D matrix=operation.GetActualMatrix(modifier);
			
            Polygon.Transform(matrix);

            return true;
        }
        protected bool OperateCore(GetGeometriesElementOperation operation,OperationElementModifier modifier)
        {
            // A clone is handed out, so changes to the returned geometry do not reach this
            // element.
            operation.Geometries.Add(Polygon.Clone());
            return true;
        }
        /// <summary>
        /// The loop body runs once, since every path breaks or returns. The first geometry is
        /// always removed from the list: a Polygon2D replaces this element's polygon, a
        /// HoledPolyCurveArea2D produces a replacement element, and anything else makes the call
        /// return false.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation,OperationElementModifier modifier)
        {
			while(true){
				object ob=operation.Geometries[0];
				
				operation.Geometries.RemoveAt(0);
				
				if(ob is Polygon2D){
					Polygon=(Polygon2D)ob;				
					break;
				}
				if(ob is HoledPolyCurveArea2D){
					HoledPolyCurveArea2D p=(HoledPolyCurveArea2D)ob;
					// The new element copies states, header and pen values and gets its own
					// material clone, so it shares no material with this one.
					HoledPolyCurveArea2DElement el=new HoledPolyCurveArea2DElement();
					
					el.States=States;
					el.Header=Header;
					el.PenThickness=PenThickness;
					el.PenDashStyle=PenDashStyle;
					el.PenColor=PenColor;
					el.Material=(Material==null)?null:Material.Clone();
					el.HoledPolyCurveArea=p;

					// The replacement goes back through the operation; this element's own fields
					// stay unchanged on this path.
					operation.ConvertedElement=el;
					break;
				}				
				return false;
			}			
			return true;
        }
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            // Reuses the polyline tracker helper on the polygon's points and edges, with true as
            // the flag also passed to Track below.
            return Polyline2DElement.AddTrackers(operation, modifier, Polygon.Points, Polygon.Edges, true);
        }
        protected bool OperateCore(TrackElementOperation operation,OperationElementModifier modifier)
        {
            // Tracking edits the Points array through the polyline helper with the same true flag.
            return Polyline2DElement.Track(operation, modifier, Polygon.Points, true);
        }
        protected bool OperateCore(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        { 
            // The bounds callback uses exact bounds, transformed when a matrix is given, as in the
            // draw brushes.
            operation.AddMaterial(Material, modifier, matrix => matrix == null ? Polygon.Bounds : Polygon.GetTransformedBounds(matrix.Value));
            return true;
        }
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            // Adds either a clone or this very instance, depending on ClonesStandardElement.
            Element el = operation.ClonesStandardElement ? Clone() : this;
            operation.AddElement(el);
            return true;
        }
        /// <summary>
        /// Reports layer, figure, pen values, the edge count and the first point's X and Y,
        /// formatted by the general notation.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation,OperationElementModifier modifier)
        {
            const string key = XL.GeneralInformation;
            OutputNotation bn = operation.GetNotation(NotationPurpose.General);
			string px;
			string py;
            string pn;

            // X and Y are null both when Points is null and when the array is empty, e.g. zero
            // points give no coordinates.
            if(Polygon.Points==null)
            {
                px=null;
                py=null;
            }
            else if(Polygon.Points.Length>0)
            {
                Vector2 pt = Polygon.Points[0];

                px = bn.ToString((object)pt.X);
                py = bn.ToString((object)pt.Y);
            }
            else
            {
                px = null;
                py = null;
            }

            // The count is null only when Points is null; an empty array still reports the Edges
            // count.
            if (Polygon.Points == null)
            {
                pn = null;
            }
            else
            {
				// Edges is counted with LINQ's Count() and the result is turned into plain text.
				int c=Polygon.Edges.Count();

                pn = c.ToString();
            }

            // Entries are added in this order: heading, layer, figure, pen values, then count, X
            // and Y.
            operation.AddInformation(key, key);
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation(key, pn);
            operation.AddInformation(key, px);
            operation.AddInformation(key, py);

            return true;
        }
        /// <summary>
        /// Each Obsolete Operate overload calls the OperateCore overload taking the same operation
        /// type and returns its result.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetPenElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumerateMaterials2DElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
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
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation,OperationElementModifier modifier)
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
        protected bool Operate(TrackElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation,OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        /// <summary>
        /// Cases are tested top to bottom against the runtime type, so if one listed operation type
        /// derives from another listed earlier, the earlier case wins; unmatched operations go to
        /// the base class.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            switch (operation)
            {
                case GetBoundsElementOperation s: { return OperateCore(s, modifier); }
                case GetPensElementOperation s: { return OperateCore(s, modifier); }
                case SetPenElementOperation s: { return OperateCore(s, modifier); }
                case EnumerateMaterials2DElementOperation s: { return OperateCore(s, modifier); }
                case GetMaterial2DElementOperation s: { return OperateCore(s, modifier); }
                case SetMaterial2DElementOperation s: { return OperateCore(s, modifier); }
                case EnumeratePrimitives2DElementOperation s: { return OperateCore(s, modifier); }
                case HitTestElementOperation s: { return OperateCore(s, modifier); }
                case ChangeCoordinateSystem2DElementOperation s: { return OperateCore(s, modifier); }
                case TranslateElementOperation s: { return OperateCore(s, modifier); }
                case ScaleElementOperation s: { return OperateCore(s, modifier); }
                case Transform2DElementOperation s: { return OperateCore(s, modifier); }
                case GetGeometriesElementOperation s: { return OperateCore(s, modifier); }
                case SetGeometriesElementOperation s: { return OperateCore(s, modifier); }
                case GetTrackersElementOperation s: { return OperateCore(s, modifier); }
                case TrackElementOperation s: { return OperateCore(s, modifier); }
                case DisassembleMaterial2DElementOperation s: { return OperateCore(s, modifier); }
                case DisassembleElementOperation s: { return OperateCore(s, modifier); }
                case GetInformationElementOperation s: { return OperateCore(s, modifier); }

                default: return base.OperateCore(operation,modifier);
            }
        }
    }
}
