/*
 * Holds the shared state and behaviour of a 2D text element: its font, its text, an alignment
 * rectangle, an alignment mode and a flag that makes the rectangle follow the measured text. A
 * general operation entry point tests the operation's runtime type and hands it to a typed
 * handler, and those handlers read or change the shared fields. After a change to text, font or
 * geometry, most handlers call UpdateGeometricalCore, which discards the cached glyphs, text size
 * and WPF resource and, in fit mode, resizes the alignment rectangle to the measured text.
 * Measuring and drawing share GetRects, which turns the stored rectangle and the glyph-based text
 * size into the rectangles a draw fragment needs. Draw picks one of four device paths from the
 * concrete context type.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Xml;
using CyteNo.TrendX.Data.NotationManager;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;
using CyteNo.TrendX.VisualModel.Base2D;
using CyteNo.TrendX.VisualModel.Devices.Direct2D1;
using CyteNo.TrendX.VisualModel.Devices.Direct3D112D;
using CyteNo.TrendX.VisualModel.Devices.Gdi2D;
using CyteNo.TrendX.VisualModel.Devices.Wpf2D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    #region BaseText2DElement

    public abstract partial class BaseText2DElement : Element {
        /// <summary>
        /// Font used to build glyphs and draw. A font change only reaches the glyph cache after
        /// DisposeResource clears it, so code that assigns this field should go through
        /// UpdateGeometricalCore or DisposeResource.
        /// </summary>
        public Font Font;
        /// <summary>
        /// Text to lay out. A null or empty value makes the foreground colour transparent in
        /// GetColors, and SaveCore omits the attribute.
        /// </summary>
        public string Text;
        /// <summary>
        /// When true, UpdateGeometricalCore replaces AlignmentRect with the measured text
        /// rectangle, multiline measuring gets an unlimited width, and width and height become
        /// editable dimensions.
        /// </summary>
        public bool FitsAlignmentRect;
        /// <summary>
        /// Alignment flags that fix where the text sits inside AlignmentRect. They also choose the
        /// anchor for rotations and for the angle dimension.
        /// </summary>
        public TextAlignment Alignment;
        /// <summary>
        /// Rectangle, with its own angle, that the text is aligned in. Its angle drives font
        /// transformation and measuring, and its width is the wrap width for multiline text that
        /// does not fit the rectangle.
        /// </summary>
        public RotatedRect2D AlignmentRect;
        /// <summary>
        /// Chooses multiline measuring, which wraps at a width, over single-line measuring. It also
        /// goes with the font and text data passed to font, text and save operations.
        /// </summary>
        public abstract bool IsMultiline { get; }
        /// <summary>
        /// Lazily created WPF drawing resource, shared by every WPF text fragment this element
        /// creates. It is cleared when a resource dispose matches the WPF render target.
        /// </summary>
        protected Text2DElementDrawFragmentResourceWpf2D resourceWpf2D;
        /// <summary>
        /// Cached element-space text size. An X of negative infinity means nothing is cached, which
        /// is why the initial value and ClearTextSizeResource both use it.
        /// </summary>
        protected Vector2 TextSizeResource = new Vector2(double.NegativeInfinity, 0);
        /// <summary>
        /// Lazily built glyph data for the current Font and Text. It is null until
        /// GetGlyphsResource first needs it and again after ClearGlyphsResource.
        /// </summary>
        protected GlyphsElementResource GlyphsResource;

        /// <summary>
        /// Stores every persisted property as given. Caches stay empty and are filled on first use.
        /// </summary>
        protected BaseText2DElement(ElementFactory factory, ElementStates states, ElementHeader header, Font font, string text, bool fitsAlignmentRect, TextAlignment alignment, RotatedRect2D alignmentRect)
            : base(factory, states, header) {
            Font = font;
            Text = text;
            FitsAlignmentRect = fitsAlignmentRect;
            Alignment = alignment;
            AlignmentRect = alignmentRect;
        }

        /// <summary>
        /// Leaves every field at its default. LoadCore is expected to fill them when reading a
        /// document.
        /// </summary>
        protected BaseText2DElement(ElementFactory factory)
            : base(factory) {
        }

        /// <summary>
        /// Clears the WPF resource only for a context that matches the WPF render target. The size
        /// and glyph caches are cleared only when the context matches everything. The base class
        /// then does its own disposing.
        /// </summary>
        public override void DisposeResource(ResourceDisposeContext context, bool completely) {
            if (ResourceDisposeContext.Matches(context, typeof(RenderTargetWpf2D))) {
                ClearRenderTargetResource(completely);
            }
            // The size cache depends on the glyphs, so both are cleared together. Clearing only
            // the glyphs would leave a stale size that CalcTextSize would keep returning.
            if (ResourceDisposeContext.MatchesAll(context)) {
                ClearTextSizeResource(completely);
                ClearGlyphsResource(completely);
            }
            base.DisposeResource(context, completely);
        }

        /// <summary>
        /// Writes Text, FitsAlignmentRect and Alignment only when they differ from the defaults
        /// that LoadCore resets to, so an omitted attribute reads back as the same value.
        /// AlignmentRect and the font are always written.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element) {
            const int stringIndex = 11;
            base.SaveCore(storer, element);
            // Null and empty text are both left out, so either one loads back as null.
            if (!string.IsNullOrEmpty(Text)) {
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Text);
            }
            if (FitsAlignmentRect) {
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), FitsAlignmentRect.ToString());
            }
            if (Alignment != 0) {
                element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Alignment.ToString());
            }
            // AlignmentRect is written through its ToString form, which LoadCore reads back with
            // RotatedRect2D.TryParse.
            element.SetAttribute(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), AlignmentRect.ToString());
            // The font is saved as child content and told whether the text is multiline. LoadCore
            // looks for it among the child elements.
            Font.Save(storer, element, XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), IsMultiline);
        }

        /// <summary>
        /// Resets every persisted field to its default, then fills each field from an attribute or
        /// child element whose name matches. Missing or unparsable values keep the default.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element) {
            const int stringIndex = 7;
            base.LoadCore(loader, element);
            // The reset comes first because SaveCore omits default values, and any value still
            // held from earlier must not survive a load.
            Font = default(Font);
            Text = null;
            FitsAlignmentRect = false;
            Alignment = 0;
            AlignmentRect = RotatedRect2D.Empty;
            // Names are fetched as atomized objects and compared with == on references. A match
            // therefore requires the loader to return the same instances that the XML name table
            // gives as node names.
            object Alignmentatomhelpertoken = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            object AlignmentRectatomhelpertoken = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            object Textatomhelpertoken = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            object FitsAlignmentRectatomhelpertoken = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            object Fontatomhelpertoken = loader.GetAtomizedName(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            // Attributes with unknown names are ignored. If a name appears more than once, the
            // last parsable value wins.
            foreach (XmlAttribute childNode in element.Attributes) {
                object qualifiedNametoken = childNode.Name;
                string s = childNode.Value;
                if ((qualifiedNametoken == Textatomhelpertoken)) {
                    Text = s;
                    continue;
                }
                if ((qualifiedNametoken == FitsAlignmentRectatomhelpertoken)) {
                    bool b;
                    // A value that does not parse as a bool is skipped, so FitsAlignmentRect stays
                    // false rather than causing a failure.
                    if (!bool.TryParse(s, out b)) {
                        continue;
                    }
                    FitsAlignmentRect = b;
                    continue;
                }
                if ((qualifiedNametoken == Alignmentatomhelpertoken)) {
                    TextAlignment textAlignment;
                    if (!Enum.TryParse(s, out textAlignment)) {
                        continue;
                    }
                    Alignment = textAlignment;
                    continue;
                }
                if ((qualifiedNametoken == AlignmentRectatomhelpertoken)) {
                    RotatedRect2D rect2D;
                    if (!RotatedRect2D.TryParse(s, out rect2D)) {
                        continue;
                    }
                    AlignmentRect = rect2D;
                    continue;
                }
            }
            // The font lives in a child element rather than an attribute. Non-element nodes such
            // as text or comments are skipped before the cast.
            foreach (XmlNode childNode in element.ChildNodes) {
                if ((childNode.NodeType != XmlNodeType.Element)) {
                    continue;
                }
                XmlElement element1;
                element1 = ((XmlElement)(childNode));
                object qualifiedNametoken = element1.Name;
                // Font.Load fills the already reset Font field from the matching child element.
                if ((qualifiedNametoken == Fontatomhelpertoken)) {
                    Font.Load(loader, element1);
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes Text, FitsAlignmentRect, Alignment and AlignmentRect as paragraphs, then the
        /// font's own debug output inside its own section.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator) {
            const int stringIndex = 19;
            base.OutputDebugDocument(documentator);
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Text);
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), FitsAlignmentRect);
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Alignment);
            documentator.AddParagraph(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), AlignmentRect);
            documentator.BeginSection(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex));
            Font.OutputDebugDocument(documentator);
            documentator.EndSection();
        }
    }

    partial class BaseText2DElement {
        /// <summary>
        /// Measures the glyphs, optionally mapped into section space by the matrix. Multiline text
        /// needs a wrap width, and single-line text is measured from font, glyphs and angle alone.
        /// </summary>
        private Vector2 CalcTextSizeCore(TextUtility.Glyph[] glyphs, Matrix2D? matrix) {
            double angle = AlignmentRect.Angle;
            if (IsMultiline) {
                double maxWidth;
                // In fit mode the rectangle will be resized to the text, so wrapping is unlimited
                // and each line keeps its natural width.
                if (FitsAlignmentRect) {
                    maxWidth = double.MaxValue;
                }
                else {
                    maxWidth = AlignmentRect.Size.X;
                    // The wrap width is in element units. With a matrix it is converted across at
                    // the rectangle's angle, so wrapping happens at the same visual width as the
                    // measurement.
                    if (matrix != null) {
                        maxWidth = RectUtility.TransformWidthOrthogonally(maxWidth, angle, matrix.Value);
                    }
                }
                return MultilineTextUtility.GetTextSize(Font, glyphs, maxWidth, angle, matrix);
            }
            else {
                // Single-line text ignores AlignmentRect.Size, so its width never limits the
                // result.
                return TextUtility.GetTextSize(Font, glyphs, angle, matrix);
            }
        }

        /// <summary>
        /// Measures with an explicit matrix (or none). A null glyph array, presumably from text
        /// with no glyphs, gives a zero size instead of a measurement.
        /// </summary>
        private Vector2 CalcTextSizeCore(Matrix2D? matrix) {
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            TextUtility.Glyph[] glyphs = glyphsResource.Glyphs;
            // A zero size still reaches GetTextRect, which places an empty text rectangle at the
            // alignment anchor.
            if (glyphs == null) {
                return Vector2.Zero;
            }
            else {
                return CalcTextSizeCore(glyphs, matrix);
            }
        }

        /// <summary>
        /// Same as the matrix overload, except that the matrix comes from the modifier's
        /// element-to-section transform. The matrix is fetched only when glyphs exist.
        /// </summary>
        private Vector2 CalcTextSizeCore(OperationElementModifier modifier) {
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            TextUtility.Glyph[] glyphs = glyphsResource.Glyphs;
            if (glyphs == null) {
                return Vector2.Zero;
            }
            else {
                Matrix2D? matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
                return CalcTextSizeCore(glyphs, matrix);
            }
        }

        /// <summary>
        /// Gives the text size for a modifier. Only the untransformed size is cached, because a
        /// section matrix can differ from call to call.
        /// </summary>
        private Vector2 CalcTextSize(OperationElementModifier modifier) {
            // With a section matrix the size is recomputed every time and the cache is neither
            // read nor written.
            if ((OperationElementModifier.GetElementToSectionMatrix2D(modifier) != null)) {
                return CalcTextSizeCore(modifier);
            }
            // Any X other than negative infinity marks a cached value. A real measurement never
            // has that X, so the sentinel can't clash with a real size.
            if ((TextSizeResource.X != double.NegativeInfinity)) {
                return TextSizeResource;
            }
            else {
                // First untransformed request: measure once and keep the result until
                // ClearTextSizeResource resets the sentinel.
                TextSizeResource = CalcTextSizeCore(modifier);
                return TextSizeResource;
            }
        }

        /// <summary>
        /// Only X is reset, because CalcTextSize checks X alone. The Y value left behind is never
        /// read before it is overwritten.
        /// </summary>
        private void ClearTextSizeResource(bool completely) {
            TextSizeResource.X = double.NegativeInfinity;
        }

        /// <summary>
        /// Modifier-aware path used by GetRects, so all rectangle calculations go through the same
        /// cache rules.
        /// </summary>
        private Vector2 GetTextSizeCore(OperationElementModifier modifier) {
            return CalcTextSize(modifier);
        }
        /// <summary>
        /// Public size with no modifier, served from the cache after the first call when no section
        /// matrix applies.
        /// </summary>
        public Vector2 GetTextSize() {
            return CalcTextSize(null);
        }
    }

    partial class BaseText2DElement {
        /// <summary>
        /// Computes both rectangles for an explicit matrix. It always measures through
        /// CalcTextSizeCore, so the text size cache is never used here.
        /// </summary>
        private void GetRectsCore(Matrix2D? matrix, out RotatedRect2D alignmentRect, out RotatedRect2D textRect) {
            alignmentRect = AlignmentRect;
            if ((matrix != null)) {
                alignmentRect = TextUtility.Transform(alignmentRect, matrix.Value, Alignment);
            }
            // The size is measured under the same matrix as the transformed rectangle, so both
            // rectangles share one coordinate space.
            Vector2 textSize = CalcTextSizeCore(matrix);
            textRect = TextUtility.GetTextRect(alignmentRect, textSize, Alignment);
        }

        /// <summary>
        /// Computes the alignment rectangle and the text rectangle in the modifier's section space,
        /// or in element space when there is no modifier or no matrix. The text size comes from the
        /// cached path.
        /// </summary>
        protected void GetRects(OperationElementModifier modifier, out RotatedRect2D alignmentRect, out RotatedRect2D textRect) {
            Matrix2D? matrix;
            alignmentRect = AlignmentRect;
            if ((modifier != null)) {
                matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
                if ((matrix != null)) {
                    alignmentRect = TextUtility.Transform(alignmentRect, matrix.Value, Alignment);
                }
            }
            // A null modifier skips the matrix lookup above but is still handed to
            // GetTextSizeCore.
            Vector2 textSize = GetTextSizeCore(modifier);
            textRect = TextUtility.GetTextRect(alignmentRect, textSize, Alignment);
        }

        /// <summary>
        /// Text rectangle in element space. The alignment rectangle computed alongside it is thrown
        /// away.
        /// </summary>
        public RotatedRect2D GetTextRect() {
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(null, out alignmentRect, out textRect);
            return textRect;
        }

        /// <summary>
        /// Called after text, font or geometry changes. It always drops cached resources and, in
        /// fit mode, makes AlignmentRect the measured text rectangle.
        /// </summary>
        private void UpdateGeometricalCore(OperationElementModifier modifier) {
            // Disposing first is required: GetRects below would otherwise measure with glyphs and
            // a size cached for the old font or text.
            DisposeResource(null, false);
            // Outside fit mode the user-set rectangle is kept, so only the cache invalidation
            // happens.
            if (!FitsAlignmentRect) {
                return;
            }
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(modifier, out alignmentRect, out textRect);
            // GetRects works in section space. The result is mapped back so that AlignmentRect
            // stays in element coordinates.
            Matrix2D? sectionToElementMatrix = OperationElementModifier.GetSectionToElementMatrix2D(modifier);
            if ((sectionToElementMatrix != null)) {
                textRect = RectUtility.TransformOrthogonally(textRect, sectionToElementMatrix.Value);
            }
            // In fit mode the rectangle's size becomes the text size, and its position follows
            // from GetTextRect and the alignment.
            AlignmentRect = textRect;
        }

        /// <summary>
        /// Applies a matrix to the font and the alignment rectangle, then refreshes the geometry or
        /// the caches.
        /// </summary>
        private void TransformCore(OperationElementModifier modifier, Matrix2D matrix, DirectionTransformMethod directionTransformMethod, AngleRange directionAdjustRange) {
            // The font is transformed with the angle from before the transform. This must run
            // before the rectangle is transformed on the next line, which changes that angle.
            Font = TextUtility.TransformFont(Font, AlignmentRect.Angle, matrix);
            // Transforms the rectangle and may also change Alignment, as the
            // directionTransformMethod and directionAdjustRange arguments decide.
            TextUtility.Transform(ref AlignmentRect, ref Alignment, matrix, directionTransformMethod, directionAdjustRange);
            // Fit mode recomputes the rectangle from the new font, and that includes disposing all
            // resources.
            if (FitsAlignmentRect) {
                UpdateGeometricalCore(modifier);
                return;
            }
            // A scaled or rotated font changes the measured size, so the size cache has to go even
            // when the rectangle is not refitted.
            ClearTextSizeResource(false);
            // Only multiline glyph resources are dropped here as well; single-line text keeps its
            // glyph cache.
            if (IsMultiline) {
                DisposeResource(null, false);
            }
        }

        /// <summary>
        /// Reports the union of the alignment rectangle and the text rectangle as both geometrical
        /// and contribution bounds.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier) {
            RotatedRect2D textRect1;
            RotatedRect2D textRect2;
            Matrix2D? matrix = operation.Matrix2D;
            // Without its own matrix the operation uses the modifier path, which can use the size
            // cache. With one, GetRectsCore measures afresh under the operation's matrix.
            if ((matrix == null)) {
                GetRects(modifier, out textRect1, out textRect2);
            }
            else {
                Matrix2D? matrix2D = operation.GetMatrix2D(modifier);
                GetRectsCore(matrix2D, out textRect1, out textRect2);
            }
            // The union covers text that overflows the alignment rectangle as well as a rectangle
            // larger than its text.
            Rect2D bounds = Rect2D.Unite(textRect1.Bounds, textRect2.Bounds);
            operation.SetBounds(bounds, ElementBoundsPurpose.Geometrical | ElementBoundsPurpose.Contribution, true, false);
            return true;
        }

        /// <summary>
        /// Passes the font together with the rectangle angle and multiline flag, so the operation
        /// has the context it needs to interpret the font.
        /// </summary>
        protected bool OperateCore(GetFontElementOperation operation, OperationElementModifier modifier) {
            operation.Add(Font, modifier, AlignmentRect.Angle, IsMultiline);
            return true;
        }

        /// <summary>
        /// Lets the operation change the font. If the italic flag is toggled, the rectangle is
        /// rotated a quarter turn about its alignment origin, and the geometry is then refreshed.
        /// </summary>
        protected bool OperateCore(SetFontElementOperation operation, OperationElementModifier modifier) {
            bool e;
            // Italic state before the change, compared afterwards to detect a toggle.
            bool b = ((Font.Style & FontStyle.Italic) != 0);
            if (!operation.Apply(ref Font, modifier, AlignmentRect.Angle, IsMultiline)) {
                return false;
            }
            e = ((Font.Style & FontStyle.Italic) != 0);
            // Turning italic on rotates by minus pi/2 and turning it off rotates by plus pi/2, so
            // toggling twice returns the rectangle to its first angle. Changes that leave the
            // italic flag as it was cause no rotation.
            if ((b != e)) {
                double angle;
                if (e) {
                    angle = -AngleType.Pi / 2;
                }
                else {
                    angle = AngleType.Pi / 2;
                }
                // Rotating about the alignment origin keeps the text's anchor point fixed while
                // the rectangle turns.
                Vector2 origin = TextUtility.GetAlignmentOrigin(AlignmentRect, Alignment);
                AlignmentRect.RotateAt(angle, origin);
            }
            // Runs even without rotation, because any font change invalidates the glyphs and the
            // size.
            UpdateGeometricalCore(modifier);
            return true;
        }

        /// <summary>
        /// Reports text, fit flag and alignment, along with the multiline flag as context.
        /// </summary>
        protected bool OperateCore(GetTextElementOperation operation, OperationElementModifier modifier) {
            operation.Add(Text, FitsAlignmentRect, Alignment, IsMultiline);
            return true;
        }

        /// <summary>
        /// Returns false without refreshing anything when the operation changes nothing. Otherwise
        /// it refreshes resources and, in fit mode, the rectangle.
        /// </summary>
        protected bool OperateCore(SetTextElementOperation operation, OperationElementModifier modifier) {
            if (!operation.Apply(ref Text, ref FitsAlignmentRect, ref Alignment, IsMultiline)) {
                return false;
            }
            UpdateGeometricalCore(modifier);
            return true;
        }

        /// <summary>
        /// Appends one item holding font, text, alignment, rectangle and multiline flag.
        /// SetTextsElementOperation reads items back in the same order.
        /// </summary>
        protected bool OperateCore(GetTextsElementOperation operation, OperationElementModifier modifier) {
            TextItem item = new TextItem(Font, Text, Alignment, AlignmentRect, IsMultiline);
            operation.Texts.Add(item);
            return true;
        }

        /// <summary>
        /// Takes the first item off the shared list, so elements visited in the same order as for
        /// GetTexts each receive their own item. The list must not be empty.
        /// </summary>
        protected bool OperateCore(SetTextsElementOperation operation, OperationElementModifier modifier) {
            // Item fields are applied before removal; removing first would hand this element the
            // next element's item.
            TextItem item = operation.Texts[0];
            item.Apply(ref Font, ref Text, ref Alignment, ref AlignmentRect);
            // Removing the consumed item exposes the next element's item at index zero.
            operation.Texts.RemoveAt(0);
            UpdateGeometricalCore(modifier);
            return true;
        }

        /// <summary>
        /// Lets the operation treat the element as aligned content, using the same section-space
        /// rectangles as drawing.
        /// </summary>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(modifier, out alignmentRect, out textRect);
            return operation.ActAsAlignedContent(alignmentRect, textRect);
        }

        /// <summary>
        /// Hit testing is handed to a shared 2D implementer that receives the element itself.
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier) {
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>
        /// Applies the operation's coordinate-system matrix with normal direction handling. It
        /// returns false and leaves the element unchanged when no matrix results.
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
            Matrix2D? nullable = operation.GetActualMatrix(modifier);
            // A null matrix means no change was made, and false tells the caller so.
            if ((nullable == null)) {
                return false;
            }
            else {
                Matrix2D matrix = nullable.Value;
                DirectionTransformMethod directionTransformMethodType = DirectionTransformMethod.Normal;
                AngleRange directionAdjustRange = AngleRange.Empty;
                TransformCore(modifier, matrix, directionTransformMethodType, directionAdjustRange);
                return true;
            }
        }

        /// <summary>
        /// Moves only the rectangle's origin. Size, angle and font stay the same, so no cache needs
        /// clearing.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier) {
            Vector2 translationVector2D = operation.GetTranslationVector2D(modifier);
            // A ref local is needed: AlignmentRect is assigned through a field reference so that
            // the origin change lands on the stored rectangle rather than on a copy.
            ref RotatedRect2D selfRef = ref AlignmentRect;
            selfRef.Origin = (selfRef.Origin + translationVector2D);
            return true;
        }

        /// <summary>
        /// Scaling goes through TransformCore, so the font size and the rectangle scale together
        /// and the caches are updated.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier) {
            Matrix2D scalingMatrix2D = operation.GetScalingMatrix2D(modifier);
            DirectionTransformMethod directionTransformMethodType = DirectionTransformMethod.Normal;
            AngleRange directionAdjustRange = AngleRange.Empty;
            TransformCore(modifier, scalingMatrix2D, directionTransformMethodType, directionAdjustRange);
            return true;
        }

        /// <summary>
        /// General transform that, unlike scale and coordinate changes, uses the operation's own
        /// direction method and adjust range.
        /// </summary>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier) {
            Matrix2D actualMatrix = operation.GetActualMatrix(modifier);
            DirectionTransformMethod directionTransformMethodType = operation.DirectionTransformMethod;
            AngleRange directionAdjustRange = operation.DirectionAdjustRange;
            TransformCore(modifier, actualMatrix, directionTransformMethodType, directionAdjustRange);
            return true;
        }

        /// <summary>
        /// Adds exactly two entries, the origin and then the whole rectangle.
        /// SetGeometriesElementOperation consumes the same two.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
            RotatedRect2D alignmentRect;
            alignmentRect = AlignmentRect;
            operation.Geometries.Add(alignmentRect.Origin);
            operation.Geometries.Add(alignmentRect);
            return true;
        }

        /// <summary>
        /// Removes two entries to stay in step with GetGeometries, then applies only the first
        /// entry, as the new origin, when it is a Vector2.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
            object origin;
            origin = operation.Geometries[0];
            // The removal happens before the type check, so the list advances even when this call
            // returns false.
            operation.Geometries.RemoveRange(0, 2);
            // Any value other than a Vector2 leaves AlignmentRect unchanged and reports failure.
            if ((origin is Vector2)) {
                AlignmentRect.Origin = ((Vector2)(origin));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the standard text trackers built from the rectangle, fit flag and alignment.
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier) {
            GetTrackers2DElementImplementer.AddTextTrackers(operation, modifier, AlignmentRect, FitsAlignmentRect, Alignment, 0);
            return true;
        }

        /// <summary>
        /// Applies tracker dragging to the font and the rectangle. Resources are disposed only for
        /// multiline text that does not fit the rectangle, and only when dragged with an Ellipse1
        /// or Ellipse2 tracker.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier) {
            TrackerType trackerType;
            if (!Track2DElementImplementer.TrackText(operation, modifier, Alignment, 0, ref Font, ref AlignmentRect)) {
                return false;
            }
            // Single-line and fit-mode text skip the extra dispose and return success straight
            // after the tracker is applied.
            if (!IsMultiline) {
                return true;
            }
            if (FitsAlignmentRect) {
                return true;
            }
            trackerType = operation.Tracker.Type;
            // For other tracker types no dispose happens here, so any cached glyphs and size are
            // kept.
            if (((trackerType == TrackerType.Ellipse1) || (trackerType == TrackerType.Ellipse2))) {
                DisposeResource(null, false);
            }
            return true;
        }

        /// <summary>
        /// Offers an angle dimension always, and width and height dimensions only in fit mode. Each
        /// is drawn along axes rotated with the rectangle.
        /// </summary>
        protected bool OperateCore(GetEditDimensionsElementOperation operation, OperationElementModifier modifier) {
            const int stringIndex = 10;
            Matrix2D? nullable;
            Matrix2D angleToXMatrix;
            Vector2 origin;
            Vector2 direct1;
            Vector2 direct2;
            nullable = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            direct1 = Vector2.UnitX;
            direct2 = Vector2.UnitY;
            // direct1 and direct2 start as the X and Y units and are rotated to the rectangle's
            // axes. At angle zero the rotation is skipped, since it would change nothing.
            if ((AlignmentRect.Angle != 0)) {
                angleToXMatrix = Matrix2D.Rotation(AlignmentRect.Angle);
                direct1.TransformVector(angleToXMatrix);
                direct2.TransformVector(angleToXMatrix);
            }
            origin = TextUtility.GetAlignmentOrigin(AlignmentRect, Alignment);
            // Moves the angle dimension's anchor horizontally from the alignment origin by a
            // width-vector amount that depends on alignment. Example: for width 10 along X, Left
            // adds 10, Right adds nothing, and any other value adds 5.
            switch (Alignment & TextAlignment.HorizontalMask) {
                case TextAlignment.Left:
                    origin = (origin + AlignmentRect.WidthVector);
                    break;
                case TextAlignment.Right:
                    break;
                default:
                    origin = (origin + (AlignmentRect.WidthVector / 2));
                    break;
            }
            // Tag 0 marks the width dimension and tag 1 the height dimension.
            // EditDimensionElementOperation uses these tags to choose which size to change.
            if (FitsAlignmentRect) {
                operation.AddLineDimension(
                    DimensionPurpose.Length,
                    XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex),
                    AlignmentRect.Size.X,
                    true,
                    false,
                    0,
                    nullable,
                    AlignmentRect.Origin,
                    direct1,
                    AlignmentRect.Size.X,
                    -direct2);

                operation.AddLineDimension(
                    DimensionPurpose.Length,
                    XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex),
                    AlignmentRect.Size.Y,
                    true,
                    false,
                    1,
                    nullable,
                    AlignmentRect.Origin,
                    direct2,
                    AlignmentRect.Size.Y,
                    -direct1);
            }

            // Tag 0 on an angle dimension does not clash with the width tag, because edits are
            // told apart by purpose first.
            operation.AddPointDimension(
                DimensionPurpose.Angle,
                null,
                AlignmentRect.Angle,
                true,
                true,
                0,
                nullable,
                origin,
                direct1);

            return true;
        }

        /// <summary>
        /// Applies an edited dimension value. An angle edit sets the absolute angle, and a length
        /// edit resizes one side while moving the origin so the chosen part of the side stays in
        /// place.
        /// </summary>
        protected bool OperateCore(EditDimensionElementOperation operation, OperationElementModifier modifier) {
            double d;
            Vector2 p;
            Vector2 direct2;
            uint valueType;
            EditDimensionHitTestResult editDimensionHitTestResult;
            DimensionPurpose purpose = operation.Dimension.Purpose;
            switch (purpose) {
                case DimensionPurpose.Angle:
                    Vector2 origin = TextUtility.GetAlignmentOrigin(AlignmentRect, Alignment);
                    // Rotates by the difference, so the final angle equals the edited value.
                    // Example: angle 0.5 and edited value 1.2 rotate by 0.7 about the alignment
                    // origin.
                    AlignmentRect.RotateAt((operation.EditedValue - AlignmentRect.Angle), origin);
                    break;
                case DimensionPurpose.Length:
                    d = operation.EditedValue;
                    // Tags other than 0 and 1 return success without changing anything.
                    valueType = operation.Dimension.Tag;
                    switch (valueType) {
                        // p keeps the side vector from before the resize, and direct2 gets the new
                        // one. The origin shift below needs both.
                        case 0:
                            p = AlignmentRect.WidthVector;
                            AlignmentRect.Size.X = d;
                            direct2 = AlignmentRect.WidthVector;
                            break;
                        case 1:
                            p = AlignmentRect.HeightVector;
                            AlignmentRect.Size.Y = d;
                            direct2 = AlignmentRect.HeightVector;
                            break;
                        default:
                            return true;
                    }
                    // Normalizing leaves a unit direction along the side, so direct2 * d is the
                    // new side vector.
                    direct2.Normalize();
                    editDimensionHitTestResult = operation.HitTestResult;
                    switch (editDimensionHitTestResult) {
                        case EditDimensionHitTestResult.Start:
                            // Start edits keep the side's midpoint fixed. Example: width 10 to 6
                            // along X shifts the origin by 5 - 3 = 2, so the midpoint stays at
                            // origin plus 5.
                            AlignmentRect.Origin = (AlignmentRect.Origin + ((p / 2) - (direct2 * d / 2)));
                            break;
                        case EditDimensionHitTestResult.End:
                            // End edits keep the far end fixed. Example: width 10 to 6 shifts the
                            // origin by 4, so origin plus 10 is unchanged. Any other hit result
                            // leaves the origin, and so the near end, fixed.
                            AlignmentRect.Origin = (AlignmentRect.Origin + (p - (direct2 * d)));
                            break;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Adds a clone when the operation asks for cloned standard elements, and otherwise adds
        /// this same instance.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier) {
            Element element;
            Element clone;
            if (operation.ClonesStandardElement) {
                clone = Clone();
            }
            else {
                clone = this;
            }
            element = clone;
            operation.AddElement(element);
            return true;
        }

        /// <summary>
        /// Formats the font and rectangle values with the operation's coordinate, length and angle
        /// notations and adds them as labelled information, together with layer and figure data.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier) {
            const int stringIndex = 17;
            bool isMultiline = IsMultiline;
            OutputNotation notation = operation.GetNotation(NotationPurpose.Coordinate);
            OutputNotation notation1 = operation.GetNotation(NotationPurpose.Length);
            OutputNotation notation2 = operation.GetNotation(NotationPurpose.Angle);
            string familyName = Font.ActualFamilyName;
            string size = notation1.ToString(Font.Size);
            string label = TextAlignmentUtility.GetLabel(Alignment);
            string strX = notation.ToString(AlignmentRect.Origin.X);
            string strY = notation.ToString(AlignmentRect.Origin.Y);
            string strWidth = notation1.ToString(AlignmentRect.Size.X);
            string strHeight = notation1.ToString(AlignmentRect.Size.Y);
            string strAngle = notation2.ToString(AlignmentRect.Angle);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), (!isMultiline ? XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex) : XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex)));
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), familyName);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), size);
            operation.AddPenColorInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Font.PenColor);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), Text);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), label);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), strX);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), strY);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), strWidth);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), strHeight);
            operation.AddInformation(XamlGeneratedNamespace.GeneratedInternalTypeHelper.DecodeString("", stringIndex), strAngle);
            return true;
        }
    }

    partial class BaseText2DElement {
        /// <summary>
        /// Forwards to the OperateCore overload with the same operation type.
        /// </summary>
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetFontElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetFontElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetFontElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetFontElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTextElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetTextElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetTextElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetTextElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTextsElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetTextsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetTextsElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetTextsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetEditDimensionsElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetEditDimensionsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(EditDimensionElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(EditDimensionElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )"), EditorBrowsable(EditorBrowsableState.Never)]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }
    }

    partial class BaseText2DElement {
        /// <summary>
        /// Handles each operation type by testing the runtime type in a fixed order and calling the
        /// first matching handler. A type deriving from two tested types would be caught by the
        /// earlier test.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier) {
            GetBoundsElementOperation boundsElementOperation;
            boundsElementOperation = (operation as GetBoundsElementOperation);
            if (boundsElementOperation != null) {
                return OperateCore(boundsElementOperation, modifier);
            }
            GetFontElementOperation fontElementOperation;
            fontElementOperation = (operation as GetFontElementOperation);
            if (fontElementOperation != null) {
                return OperateCore(fontElementOperation, modifier);
            }
            SetFontElementOperation setFontReferentialOperation;
            setFontReferentialOperation = (operation as SetFontElementOperation);
            if (setFontReferentialOperation != null) {
                return OperateCore(setFontReferentialOperation, modifier);
            }
            GetTextElementOperation textReferentialOperation;
            textReferentialOperation = (operation as GetTextElementOperation);
            if (textReferentialOperation != null) {
                return OperateCore(textReferentialOperation, modifier);
            }
            SetTextElementOperation setTextReferentialOperation;
            setTextReferentialOperation = (operation as SetTextElementOperation);
            if (setTextReferentialOperation != null) {
                return OperateCore(setTextReferentialOperation, modifier);
            }
            GetTextsElementOperation textsReferentialOperation;
            textsReferentialOperation = (operation as GetTextsElementOperation);
            if (textsReferentialOperation != null) {
                return OperateCore(textsReferentialOperation, modifier);
            }
            SetTextsElementOperation setTextsReferentialOperation;
            setTextsReferentialOperation = (operation as SetTextsElementOperation);
            if (setTextsReferentialOperation != null) {
                return OperateCore(setTextsReferentialOperation, modifier);
            }
            EnumeratePrimitives2DElementOperation primitives2DElementOperation;
            primitives2DElementOperation = (operation as EnumeratePrimitives2DElementOperation);
            if (primitives2DElementOperation != null) {
                return OperateCore(primitives2DElementOperation, modifier);
            }
            HitTestElementOperation hitTestElementOperation;
            hitTestElementOperation = (operation as HitTestElementOperation);
            if (hitTestElementOperation != null) {
                return OperateCore(hitTestElementOperation, modifier);
            }
            ChangeCoordinateSystem2DElementOperation changeCoordinateSystem2DElementOperation;
            changeCoordinateSystem2DElementOperation = (operation as ChangeCoordinateSystem2DElementOperation);
            if (changeCoordinateSystem2DElementOperation != null) {
                return OperateCore(changeCoordinateSystem2DElementOperation, modifier);
            }
            TranslateElementOperation translateElementOperation;
            translateElementOperation = (operation as TranslateElementOperation);
            if (translateElementOperation != null) {
                return OperateCore(translateElementOperation, modifier);
            }
            ScaleElementOperation scaleElementOperation;
            scaleElementOperation = (operation as ScaleElementOperation);
            if (scaleElementOperation != null) {
                return OperateCore(scaleElementOperation, modifier);
            }
            Transform2DElementOperation transform2DElementOperation;
            transform2DElementOperation = (operation as Transform2DElementOperation);
            if (transform2DElementOperation != null) {
                return OperateCore(transform2DElementOperation, modifier);
            }
            GetGeometriesElementOperation geometriesElementOperation;
            geometriesElementOperation = (operation as GetGeometriesElementOperation);
            if (geometriesElementOperation != null) {
                return OperateCore(geometriesElementOperation, modifier);
            }
            SetGeometriesElementOperation setGeometriesElementOperation;
            setGeometriesElementOperation = (operation as SetGeometriesElementOperation);
            if (setGeometriesElementOperation != null) {
                return OperateCore(setGeometriesElementOperation, modifier);
            }
            GetTrackersElementOperation trackersElementOperation;
            trackersElementOperation = (operation as GetTrackersElementOperation);
            if (trackersElementOperation != null) {
                return OperateCore(trackersElementOperation, modifier);
            }
            TrackElementOperation trackElementOperation;
            trackElementOperation = (operation as TrackElementOperation);
            if (trackElementOperation != null) {
                return OperateCore(trackElementOperation, modifier);
            }
            GetEditDimensionsElementOperation editDimensionsElementOperation;
            editDimensionsElementOperation = (operation as GetEditDimensionsElementOperation);
            if (editDimensionsElementOperation != null) {
                return OperateCore(editDimensionsElementOperation, modifier);
            }
            EditDimensionElementOperation editDimensionElementOperation;
            editDimensionElementOperation = (operation as EditDimensionElementOperation);
            if (editDimensionElementOperation != null) {
                return OperateCore(editDimensionElementOperation, modifier);
            }
            DisassembleElementOperation disassembleElementOperation;
            disassembleElementOperation = (operation as DisassembleElementOperation);
            if (disassembleElementOperation != null) {
                return OperateCore(disassembleElementOperation, modifier);
            }
            GetInformationElementOperation informationElementOperation;
            informationElementOperation = (operation as GetInformationElementOperation);
            if (informationElementOperation != null) {
                return OperateCore(informationElementOperation, modifier);
            }
            // Operations with no typed handler here go to the base class, which decides whether to
            // handle them.
            return base.OperateCore(operation, modifier);
        }
    }

    partial class BaseText2DElement {
        /// <summary>
        /// Direct3D 11 drawing: works out colours, drops background or foreground for conditions
        /// that don't ask for them, and adds a text fragment, plus an outline fragment for the
        /// assistant pen when the cursor condition holds.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect3D112D context, OperationElementModifier modifier) {
            ElementPenFragmentDirect3D112D direct3D112DPenFragment;
            Color bgColor;
            Color fgColor;
            GetColors(context, out bgColor, out fgColor);
            // Background is drawn only under the High condition and foreground only under Normal.
            // Clearing alpha marks a layer as not drawn without a separate flag.
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                bgColor.A = 0;
            }
            if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
                fgColor.A = 0;
            }
            direct3D112DPenFragment = null;
            // The assistant outline appears only for a cursor block on an element that is neither
            // deselected nor disabled.
            if (context.ReferentialBlock.IsCursor
                    && ((States & ElementStates.Deselected) == 0)
                    && ((States & ElementStates.Disabled) == 0)) {
                direct3D112DPenFragment = context.CreateAssistantPen();
            }
            // Nothing visible and no outline means no fragments, and the font, rectangles and
            // glyphs are never computed.
            if (bgColor.A == 0 && fgColor.A == 0 && direct3D112DPenFragment == null) {
                return;
            }
            // The font is transformed into section space with the rectangle's angle, so it matches
            // the section-space rectangles from GetRects.
            Font font = CalcTransformedFont(modifier);
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(modifier, out alignmentRect, out textRect);
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            GlyphRangesElementResource glyphRangesResource = GetGlyphRangesResource(modifier);
            TextElementDrawFragmentDirect3D112D direct3D112DRenderFragment = new TextElementDrawFragmentDirect3D112D(
                glyphsResource,
                glyphRangesResource,
                bgColor,
                fgColor,
                font,
                Alignment,
                alignmentRect,
                textRect);
            // The text fragment is added before the outline, so the outline is drawn over the
            // text.
            context.AddFragment(direct3D112DRenderFragment);
            // The outline follows the alignment rectangle, not the text rectangle, and is passed
            // no extra matrix.
            if (((direct3D112DPenFragment != null))) {
                RotatedRectElementDrawFragmentDirect3D112D direct3D112DRenderFragment1;
                direct3D112DRenderFragment1 = new RotatedRectElementDrawFragmentDirect3D112D(null, direct3D112DPenFragment, default(Matrix2D?), alignmentRect);
                context.AddFragment(direct3D112DRenderFragment1);
            }
        }

        /// <summary>
        /// Direct2D 1 drawing, with the same colour, condition and outline rules as the Direct3D
        /// path.
        /// </summary>
        private void DrawCore(ElementDrawContextDirect2D1 context, OperationElementModifier modifier) {
            ElementPenFragmentDirect2D1 direct2D1PenFragment;
            Color bgColor;
            Color fgColor;
            GetColors(context, out bgColor, out fgColor);
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                bgColor.A = 0;
            }
            if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
                fgColor.A = 0;
            }
            direct2D1PenFragment = null;
            if (context.ReferentialBlock.IsCursor
                    && ((States & ElementStates.Deselected) == 0)
                    && ((States & ElementStates.Disabled) == 0)) {
                direct2D1PenFragment = context.CreateAssistantPen();
            }
            if (bgColor.A == 0 && fgColor.A == 0 && direct2D1PenFragment == null) {
                return;
            }
            Font font = CalcTransformedFont(modifier);
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(modifier, out alignmentRect, out textRect);
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            GlyphRangesElementResource glyphRangesResource = GetGlyphRangesResource(modifier);
            TextElementDrawFragmentDirect2D1 direct2D1RenderFragment = new TextElementDrawFragmentDirect2D1(
                glyphsResource,
                glyphRangesResource,
                bgColor,
                fgColor,
                font,
                Alignment,
                alignmentRect,
                textRect);
            context.AddFragment(direct2D1RenderFragment);
            if (((direct2D1PenFragment != null))) {
                RotatedRectElementDrawFragmentDirect2D1 direct2D1RenderFragment1;
                direct2D1RenderFragment1 = new RotatedRectElementDrawFragmentDirect2D1(null, direct2D1PenFragment, default(Matrix2D?), alignmentRect);
                context.AddFragment(direct2D1RenderFragment1);
            }
        }

        /// <summary>
        /// Handles a GDI update-render pass. It returns false only when no update render is needed,
        /// and otherwise reports the area to refresh and returns true so that drawing stops.
        /// </summary>
        protected bool UpdateRender2D(ElementDrawContextGdi2D context, OperationElementModifier modifier, bool bgIsVisible, bool fgIsVisible) {
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            Rect2D textObjectBounds;
            // False lets DrawCore go on with normal drawing.
            if (!context.NeedsUpdateRender()) {
                return false;
            }
            // Without the High condition the pass counts as handled but reports no area.
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                return true;
            }
            // The rectangles come from GetRects in section space, the same ones drawing would use.
            GetRects(modifier, out alignmentRect, out textRect);
            textObjectBounds = Rect2D.Empty;
            if (bgIsVisible) {
                textObjectBounds.Unite(alignmentRect.Bounds);
            }
            // The foreground area is the text rectangle enlarged by part of its height. Example:
            // height 12 inflates by 2 and 1.5.
            if (fgIsVisible) {
                double fromPoint;
                fromPoint = textRect.Size.Y;
                // Inflate acts on the local copy, so the stored geometry is unaffected.
                textRect.Inflate(((fromPoint / 6)), ((fromPoint / 8)));
                textObjectBounds.Unite(textRect.Bounds);
            }
            context.UpdateRender(textObjectBounds);
            return true;
        }

        /// <summary>
        /// Drops the shared WPF resource. The next WPF draw creates a fresh one.
        /// </summary>
        private void ClearRenderTargetResource(bool completely) {
            resourceWpf2D = null;
        }

        /// <summary>
        /// WPF form of the update-render pass, with the same bounds rules as the GDI version.
        /// </summary>
        protected bool UpdateRender2D(ElementDrawContextWpf2D context, OperationElementModifier modifier, bool bgIsVisible, bool fgIsVisible) {
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            Rect2D textObjectBounds;
            if (!context.NeedsUpdateRender()) {
                return false;
            }
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                return true;
            }
            GetRects(modifier, out alignmentRect, out textRect);
            textObjectBounds = Rect2D.Empty;
            if (bgIsVisible) {
                textObjectBounds.Unite(alignmentRect.Bounds);
            }
            if (fgIsVisible) {
                double fromPoint;
                fromPoint = textRect.Size.Y;
                textRect.Inflate(((fromPoint / 6)), ((fromPoint / 8)));
                textObjectBounds.Unite(textRect.Bounds);
            }
            context.UpdateRender(textObjectBounds);
            return true;
        }

        /// <summary>
        /// GDI drawing. It first checks whether this is an update-render pass, which only reports
        /// bounds, and then follows the same colour, condition and outline rules as the other
        /// paths.
        /// </summary>
        private void DrawCore(ElementDrawContextGdi2D context, OperationElementModifier modifier) {
            ElementPenFragmentGdi2D gdi2DPenFragment;
            Color bgColor;
            Color fgColor;
            GetColors(context, out bgColor, out fgColor);
            // Visibility comes from the colours before the condition masks below, so the refresh
            // area covers every layer that has a colour.
            if (UpdateRender2D(context, modifier, !(bgColor.A == 0), !(fgColor.A == 0))) {
                return;
            }
            // Reached only when no update render was needed, so normal drawing follows.
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                bgColor.A = 0;
            }
            if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
                fgColor.A = 0;
            }
            gdi2DPenFragment = null;
            if (context.ReferentialBlock.IsCursor
                    && ((States & ElementStates.Deselected) == 0)
                    && ((States & ElementStates.Disabled) == 0)) {
                gdi2DPenFragment = context.CreateAssistantPen();
            }
            if (bgColor.A == 0 && fgColor.A == 0 && gdi2DPenFragment == null) {
                return;
            }
            Font font = CalcTransformedFont(modifier);
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GetRects(modifier, out alignmentRect, out textRect);
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            GlyphRangesElementResource glyphRangesResource = GetGlyphRangesResource(modifier);
            TextElementDrawFragmentGdi2D gdi2DRenderFragment = new TextElementDrawFragmentGdi2D(
                glyphsResource,
                glyphRangesResource,
                bgColor,
                fgColor,
                font,
                Alignment,
                alignmentRect,
                textRect);
            context.AddFragment(gdi2DRenderFragment);
            if (((gdi2DPenFragment != null))) {
                RotatedRectElementDrawFragmentGdi2D gdi2DRenderFragment1;
                gdi2DRenderFragment1 = new RotatedRectElementDrawFragmentGdi2D(null, gdi2DPenFragment, default(Matrix2D?), alignmentRect);
                context.AddFragment(gdi2DRenderFragment1);
            }
        }

        /// <summary>
        /// Builds the glyphs from the current Font and Text on first use and keeps them until
        /// ClearGlyphsResource. Changing Font or Text without clearing keeps returning the old
        /// glyphs.
        /// </summary>
        protected GlyphsElementResource GetGlyphsResource() {
            if ((GlyphsResource == null)) {
                GlyphsResource = new GlyphsElementResource(Font, Text);
            }
            return GlyphsResource;
        }

        /// <summary>
        /// Only drops the reference. The next GetGlyphsResource rebuilds from the current font and
        /// text.
        /// </summary>
        private void ClearGlyphsResource(bool completely) {
            if ((GlyphsResource != null)) {
                GlyphsResource = null;
            }
        }

        /// <summary>
        /// Typefaces come from the cached glyph resource and so follow the same invalidation rules
        /// as the glyphs.
        /// </summary>
        public Font.Typefaces GetTypefaces() {
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            return glyphsResource.Typefaces;
        }

        public TextUtility.Glyph[] GetGlyphs() {
            GlyphsElementResource glyphsResource = GetGlyphsResource();
            return glyphsResource.Glyphs;
        }

        /// <summary>
        /// Default of null, meaning no glyph range data. Derived types can override this to supply
        /// ranges for the draw fragments.
        /// </summary>
        protected virtual GlyphRangesElementResource GetGlyphRangesResource(OperationElementModifier modifier) {
            return null;
        }

        /// <summary>
        /// Computes the colours before any draw-condition masking. Background uses the view's
        /// enabled background colour when the font asks for one, and foreground uses the context's
        /// pen colour for the element's states.
        /// </summary>
        protected void GetColors(ElementDrawContext2D context, out Color bgColor, out Color fgColor) {
            View2D view = context.View;
            // A cursor block never gets a background fill, even when the font's style has the
            // background flag.
            bgColor = (((false == context.ReferentialBlock.IsCursor) && ((Font.Style & FontStyle.Background) != 0))
                        ? view.EnabledBackground.Color
                        : Colors.Transparent);
            // Empty or null text makes the foreground transparent, so text with no glyphs draws
            // nothing.
            fgColor = (string.IsNullOrEmpty(Text)
                        ? Colors.Transparent
                        : context.GetPenColor(States, null, null, Font.PenColor));
            return;
        }

        /// <summary>
        /// WPF drawing, matching the GDI flow, with the extra step of creating the shared WPF
        /// resource that the text fragment holds on to.
        /// </summary>
        private void DrawCore(ElementDrawContextWpf2D context, OperationElementModifier modifier) {
            ElementPenFragmentWpf2D penFragment;
            Color bgColor;
            Color fgColor;
            Font font;
            RotatedRect2D alignmentRect;
            RotatedRect2D textRect;
            GlyphsElementResource glyphsResource;
            GlyphRangesElementResource glyphRangesResource;
            ElementDrawFragmentWpf2D textElementDrawFragmentWpf2D;
            GetColors(context, out bgColor, out fgColor);
            // An update-render pass returns before the WPF resource is created, so refreshing
            // bounds allocates nothing.
            if (UpdateRender2D(context, modifier, !(bgColor.A == 0), !(fgColor.A == 0))) {
                return;
            }
            if ((context.Condition & ElementDrawCondition2D.High) == 0) {
                bgColor.A = 0;
            }
            if ((context.Condition & ElementDrawCondition2D.Normal) == 0) {
                fgColor.A = 0;
            }
            penFragment = null;
            if (context.ReferentialBlock.IsCursor
                    && ((States & ElementStates.Deselected) == 0)
                    && ((States & ElementStates.Disabled) == 0)) {
                penFragment = context.CreateAssistantPen();
            }
            if (bgColor.A == 0 && fgColor.A == 0 && penFragment == null) {
                return;
            }
            font = CalcTransformedFont(modifier);
            GetRects(modifier, out alignmentRect, out textRect);
            // Created once and reused by later fragments until a WPF-matching dispose clears it.
            if ((resourceWpf2D == null)) {
                resourceWpf2D = new Text2DElementDrawFragmentResourceWpf2D();
            }
            glyphsResource = GetGlyphsResource();
            glyphRangesResource = GetGlyphRangesResource(modifier);
            textElementDrawFragmentWpf2D = new TextElementDrawFragmentWpf2D(
                resourceWpf2D,
                glyphsResource,
                glyphRangesResource,
                bgColor,
                fgColor,
                font,
                Alignment,
                alignmentRect,
                textRect);
            context.AddFragment(textElementDrawFragmentWpf2D);
            if (((penFragment != null))) {
                RotatedRectElementDrawFragmentWpf2D rotatedRectElementDrawFragmentWpf2D;
                rotatedRectElementDrawFragmentWpf2D = new RotatedRectElementDrawFragmentWpf2D(null, penFragment, default(Matrix2D?), alignmentRect);
                context.AddFragment(rotatedRectElementDrawFragmentWpf2D);
            }
        }

        /// <summary>
        /// The base draws first. The text path is then picked from the concrete context type,
        /// tested in this order, and any other context type draws nothing more here.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier) {
            base.Draw(context, modifier);
            if ((context is ElementDrawContextDirect3D112D)) {
                DrawCore((ElementDrawContextDirect3D112D)context, modifier);
            }
            else if ((context is ElementDrawContextDirect2D1)) {
                DrawCore((ElementDrawContextDirect2D1)context, modifier);
            }
            else if ((context is ElementDrawContextWpf2D)) {
                DrawCore((ElementDrawContextWpf2D)context, modifier);
            }
            else if ((context is ElementDrawContextGdi2D)) {
                DrawCore((ElementDrawContextGdi2D)context, modifier);
            }
        }
    }


    partial class BaseText2DElement {
        /// <summary>
        /// Maps the font into the modifier's section space using the element-to-section matrix and
        /// the given rectangle angle.
        /// </summary>
        internal static Font TransformFontForSection(OperationElementModifier modifier, Font font, double angle) {
            Matrix2D? matrix;
            Font transformedFont;
            matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            transformedFont = TextUtility.TransformFont(font, angle, matrix);
            return transformedFont;
        }

        /// <summary>
        /// Uses the current rectangle angle, so the font turns along with the rectangle it is drawn
        /// in.
        /// </summary>
        private Font CalcTransformedFont(OperationElementModifier modifier) {
            return TransformFontForSection(modifier, Font, AlignmentRect.Angle);
        }
    }

    #endregion BaseText2DElement
}
