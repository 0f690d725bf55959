/*
 * Holds a set of clipping planes and the box they apply to, and draws nothing of its own: it only
 * hands the planes to the active Direct3D 11 or Direct3D 9 drawing context as a fragment.
 * UpdateEnvironment stores the view and box and rebuilds one PlaneDescription per plane, giving
 * each plane a local frame and the 2D size of the box seen on that plane. Draw needs that call
 * first, because it adds a fragment only for the stored view and passes the prebuilt descriptions.
 * Copying, saving and loading all throw NotSupportedException, and the element reports the stored
 * box as its bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.ComponentModel;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Graphics.Direct3D9.Interop;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Base3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D11;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D11;
using Microsoft.WindowsAPICodePack.DirectX.Graphics;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// <see cref="ClipAreaElement"/>è‡ªä½“ã¯è¡¨ç¤ºã‚’è¡Œã„ã¾ã›ã‚“ã€‚<br/>
    /// ãƒ‡ãƒã‚¤ã‚¹ãƒ‰ãƒ­ãƒ¼è¦æ±‚ã‚’å—ã‘å–ã£ãŸæ™‚ã«ã€ãã®ãƒ‡ãƒã‚¤ã‚¹ãƒ‰ãƒ­ãƒ¼è¦æ±‚ã®é ˜åŸŸã‚’ã€è‡ªèº«ã®é ˜åŸŸã§ã‚¯ãƒªãƒƒãƒ—ã—ã€å¾Œç¶šã®æç”»ã‚’éš è”½ã—ã¾ã™ã€‚
    /// </summary>
    [SkipsDocumentation]
    public class ClipAreaElement
        : Element
    {
        /// <summary>
        /// ã“ã®ã‚¯ãƒªãƒƒãƒ—é ˜åŸŸã‚’æ§‹æˆã™ã‚‹å¹³é¢ã‚’å–å¾—ã¾ãŸã¯è¨­å®šã—ã¾ã™ã€‚
        /// </summary>
        public Plane3D[] Planes;

        /// <summary>
        /// ã‚¯ãƒªãƒƒãƒ—æ ã®è‰²ã‚’å–å¾—ã¾ãŸã¯è¨­å®šã—ã¾ã™ã€‚
        /// </summary>
        public uint Color = 0xff000000;

        /// <summary>
        /// View whose draw requests this element answers; Draw compares the request's view against
        /// it by reference.
        /// </summary>
        private View3D view;
        /// <summary>
        /// Box used to place and size every plane description and reported as the element's bounds.
        /// </summary>
        private Rect3D bounds;
        #region çµ„ã¿è¾¼ã¿ã®ãƒ•ã‚¡ã‚¯ãƒˆãƒª
        /// <summary>
        /// <see cref="ClipAreaElementFactory.Instance"/>ã‚’ä½¿ç”¨ã—ã¦ã€æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        protected ClipAreaElement(ElementFactory factory)
            : base(factory)
        {

        }
        #endregion
        /// <summary>
        /// æ–°ã—ã„ã‚¤ãƒ³ã‚¹ã‚¿ãƒ³ã‚¹ã‚’åˆæœŸåŒ–ã—ã¾ã™ã€‚
        /// </summary>
        public ClipAreaElement()
            : this(ClipAreaElementFactory.Instance)
        {

        }

        /// <summary>
        /// Rebuilt by UpdatePlaneDescriptions; stays null while Planes is null, and has one entry
        /// per plane otherwise.
        /// </summary>
        [SyncExempted]
        public PlaneDescription[] PlaneDescriptions { get; private set; }
        /// <summary>
        /// Turns the packed ARGB Color field into a WPF color, so Draw can test its alpha.
        /// </summary>
        private System.Windows.Media.Color GetColor()
        {
            return ColorType.ArgbToColor(Color);
        }

        /// <summary>
        /// Builds one description per entry of Planes from the current bounds, so it must run again
        /// whenever Planes or bounds change.
        /// </summary>
        private void UpdatePlaneDescriptions()
        {
            if (this.Planes == null)
            {
                this.PlaneDescriptions = null;
                return;
            }
            // Cosine of 45 degrees, about 0.7071, used as the limit between mostly horizontal and
            // mostly vertical normals.
            double horCos = System.Math.Cos(AngleType.ToRadian(45));
            var center = this.bounds.Center;
            var size = this.bounds.Size;
            int planeCount = this.Planes.Length;
            this.PlaneDescriptions = new PlaneDescription[planeCount];
            for (int index = 0; index < planeCount; index++)
            {
                var plane = this.Planes[index];
                PlaneDescription description;
                description.Plane = plane;
                // Origin of the plane's frame: the box center moved along the normal by the value
                // DotProductPoint gives for that center.
                var p = center - plane.Normal * plane.DotProductPoint(center);
                Vector3 horAxis, verAxis;
                var normal = plane.Normal;
                // When the normal is at least 45 degrees from the Z axis, Z serves as the
                // reference for the vertical axis; otherwise X does, so the cross product never
                // uses a reference nearly parallel to the normal. Example: normal (0,0,1) gives
                // |Z| = 1 > 0.7071, so verAxis = Z × X = Y and horAxis = Y × Z = X.
                double d = System.Math.Abs(normal.Z);
                if (d <= horCos)
                {
                    verAxis = Vector3.CrossProduct(Vector3.UnitZ, normal);
                    horAxis = Vector3.CrossProduct(verAxis, normal);
                }
                else
                {
                    verAxis = Vector3.CrossProduct(normal, Vector3.UnitX);
                    horAxis = Vector3.CrossProduct(verAxis, normal);
                }
                // Frame with origin p and axes horAxis, verAxis and normal, kept for the drawer.
                description.Matrix = Matrix4.FromOriginAxes(p, horAxis, verAxis, normal);
                // Each box edge (size.X along X, and so on) projected onto horAxis and verAxis,
                // giving its 2D offset in plane coordinates.
                var x = new Vector2(horAxis.X, verAxis.X) * size.X;
                var y = new Vector2(horAxis.Y, verAxis.Y) * size.Y;
                var z = new Vector2(horAxis.Z, verAxis.Z) * size.Z;
                Vector2 min, max;
                min = max = Vector2.Zero;
                // Bits 1 to 7 choose which of the three edges to add, reaching every box corner
                // except the one at zero, which min and max already include. Example: horAxis X,
                // verAxis Y, size (4,2,3) gives x=(4,0), y=(0,2), z=(0,0), so max is (4,2) and
                // Size is (4,2).
                for (int bits = 1; bits < 8; bits++)
                {
                    var q = Vector2.Zero;
                    if ((bits & 1) != 0) q += x;
                    if ((bits & 2) != 0) q += y;
                    if ((bits & 4) != 0) q += z;
                    min.X = System.Math.Min(q.X, min.X); min.Y = System.Math.Min(q.Y, min.Y);
                    max.X = System.Math.Max(q.X, max.X); max.Y = System.Math.Max(q.Y, max.Y);
                }
                description.Size = max - min;
                this.PlaneDescriptions[index] = description;
            }
        }

        /// <summary>
        /// Must be called before drawing: it sets the view Draw answers to and the bounds, then
        /// rebuilds PlaneDescriptions.
        /// </summary>
        public void UpdateEnvironment(View3D view, Rect3D bounds)
        {
            this.view = view;
            this.bounds = bounds;
            UpdatePlaneDescriptions();
        }
        #region ã‚³ãƒ”ãƒ¼ãƒ»ä¿å­˜ãƒ»èª­ã¿è¾¼ã¿ãƒ»è¨ºæ–­
        /// <summary>
        /// ã“ã®éƒ¨å“ã®ã‚³ãƒ”ãƒ¼ã‚’ä½œæˆã—ã¾ã™ã€‚
        /// </summary>
        /// <returns>ã“ã®éƒ¨å“ã¨åŒã˜å€¤ã‚’å‚ç…§ã™ã‚‹æ–°ã—ã„ <see cref="Element"/>ã€‚</returns>
        protected override Element CloneCore()
        {
            // This element cannot be copied; every call throws.
            throw new NotSupportedException();
        }
        /// <summary>
        /// ãƒ•ã‚¡ã‚¤ãƒ«ã«ä¿å­˜ã—ã¾ã™ã€‚
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            // Saving is not supported; every call throws.
            throw new NotSupportedException();
        }
        /// <summary>
        /// ãƒ•ã‚¡ã‚¤ãƒ«ã‹ã‚‰èª­ã¿è¾¼ã¿ã¾ã™ã€‚
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            // Loading is not supported; every call throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// ãƒ‡ãƒãƒƒã‚°ç”¨ã®ãƒ‰ã‚­ãƒ¥ãƒ¡ãƒ³ãƒˆã‚’å‡ºåŠ›ã—ã¾ã™ã€‚
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph("Color", ColorType.FromArgb(this.Color));
            if (this.Planes == null) return;
            // The empty check is needed because Aggregate without a seed throws on an empty
            // sequence; with planes A and B the paragraph reads "A / B".
            var ss = this.Planes.Select(pln => pln.ToString());
            var ss1 = EnumerableUtility.IsEmpty(ss) ? null
                    : ss.Aggregate((sum, str) => sum + " / " + str);
            if (ss1 != null) documentator.AddParagraph("Planes", ss1);
        }
        #endregion
        /// <summary>
        /// ã“ã®éƒ¨å“ã‚’æç”»ã—ã¾ã™ã€‚
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);
            // Views that hide elements get no clip fragment, after the base class has drawn.
            if ((context.View.Behavior & ViewBehavior.PreventElementsShowing) != 0) return;

            // Chooses the Direct3D 11 path first, then Direct3D 9; any other context type gets
            // nothing.
            var ctxD11 = context as ElementDrawContextDirect3D11;
            if (ctxD11 != null)
            {
                Draw(ctxD11, modifier);
            }
            else
            {
                var ctxD9 = context as ElementDrawContextDirect3D9;
                if (ctxD9 != null) Draw(ctxD9, modifier);
            }
        }
        #region DirectX 11
        private void Draw(ElementDrawContextDirect3D11 context, OperationElementModifier modifier)
        {
            var model = context.Model;
            var view = context.View;
            // Several views may draw the same model, and only the one set in UpdateEnvironment
            // gets the clip.
            if (view != this.view) return; // ãƒ“ãƒ¥ãƒ¼ãŒåˆã‚ãªã„, ã™ãªã‚ã¡ãƒ“ãƒ¥ãƒ¼ã®ãƒ‡ãƒã‚¤ã‚¹ãƒ‰ãƒ­ãƒ¼è¦æ±‚ã§ãªã„ãªã‚‰ã°ä½•ã‚‚ã—ãªã„
            var cols = GetColor();
            // A fully transparent color adds no fragment.
            if (cols.A == 0) return;
            ElementTypeResourceCollection res = model.ElementTypeResources;
            var typeRess = res.GetItem<ClipAreaElementTypeResourceDirect3D11>();
            // The fragment carries the shared per-type resource, the color and the current plane
            // descriptions, which may be null when Planes is null.
            var frag = new ClipAreaElementDrawFragmentDirect3D11(typeRess, cols, this.PlaneDescriptions);
            context.AddFragment(frag);
        }
        #endregion
        #region DirectX 9
        private void Draw(ElementDrawContextDirect3D9 context, OperationElementModifier modifier)
        {
            var model = context.Model;
            var view = context.View;
            // Same view filter as the Direct3D 11 path.
            if (view != this.view) return; // ãƒ“ãƒ¥ãƒ¼ãŒåˆã‚ãªã„, ã™ãªã‚ã¡ãƒ“ãƒ¥ãƒ¼ã®ãƒ‡ãƒã‚¤ã‚¹ãƒ‰ãƒ­ãƒ¼è¦æ±‚ã§ãªã„ãªã‚‰ã°ä½•ã‚‚ã—ãªã„
            var cols = GetColor();
            if (cols.A == 0) return;
            ElementTypeResourceCollection res = model.ElementTypeResources;
            // Same steps as the Direct3D 11 path, using the Direct3D 9 resource and fragment
            // types.
            var typeRess = res.GetItem<ClipAreaElementTypeResourceDirect3D9>();
            var frag = new ClipAreaElementDrawFragmentDirect3D9(typeRess, cols, this.PlaneDescriptions);
            context.AddFragment(frag);
        }
        #endregion
        /// <summary>
        /// Reports the stored box as actual, Direct3D and 3D-editable bounds; throwsIfDuplicated
        /// asks the operation to throw if bounds were already set.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            operation.SetBounds(this.bounds, ElementBoundsPurpose.ActualBounds | ElementBoundsPurpose.Direct3D | ElementBoundsPurpose.Available3DEdit, throwsIfDuplicated: true);
            return true;
        }
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) { return OperateCore(operation, modifier); }
        /// <summary>
        /// Sends bounds queries to the overload above and everything else to the base class.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            var op1 = operation as GetBoundsElementOperation;
            if (op1 != null) return OperateCore(op1, modifier);
            return base.OperateCore(operation, modifier);
        }
        #region ãƒ­ãƒ¼ã‚«ãƒ«éƒ¨å“å
        /// <summary>
        /// å½¢çŠ¶ã‚’åˆ†æã—ã¾ã™ã€‚
        /// </summary>
        public struct PlaneDescription
        {
            /// <summary>
            /// The plane this description was built from.
            /// </summary>
            public Plane3D Plane;
            /// <summary>
            /// Local frame built from the projected origin, the two in-plane axes and the normal.
            /// </summary>
            public Matrix4 Matrix;
            /// <summary>
            /// Width and height of the rectangle that encloses the box projected onto the plane's
            /// two axes.
            /// </summary>
            public Vector2 Size;
        }
        #endregion
    }
}
