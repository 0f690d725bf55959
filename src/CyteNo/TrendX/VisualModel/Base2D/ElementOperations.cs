/*
 * Turns requested font and marker changes into small operation objects. SetFontElementOperation
 * stores optional font properties and writes only the ones given into a Font; each Apply method
 * reports whether anything changed. When it works in sheet scale, it builds matrices from the
 * model's root scale and the element's section matrices. It uses them to turn the text angle into
 * sheet space and to rescale size, spacing and line spacing back into element space. The two
 * marker operations hold one marker type to set, or gather the marker types of many elements.
 */
using System;
using System.ComponentModel;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public sealed class SetFontElementOperation : ElementOperation
    {
        /// <summary>
        /// Every nullable argument means leave this property alone. A styleMask of zero means leave
        /// the style alone. The model is read only when inSheetScale is true, through the two
        /// matrix methods.
        /// </summary>
        public SetFontElementOperation(
            Model model,
            bool inSheetScale,
            bool setsFamilyName,
            String familyName,
            Double? size,
            FontStyle styleMask,
            FontStyle style,
            Double? stretch,
            Double? spacing,
            Double? lineSpacing,
            Double? orientation,
            UInt32? penColor)
            : base(true, true, true, false)
        {
            m_Model = model;
            m_InSheetScale = inSheetScale;
            m_SetsFamilyName = setsFamilyName;
            // The family name is kept only when setsFamilyName is true; otherwise it is stored as
            // null, so FamilyName never shows a name that ApplyFamilyName will not write.
            if (setsFamilyName) {
                familyName = Font.GetOmittedFamilyName(familyName);
            } else {
                familyName = null;
            }
            m_FamilyName = familyName;
            m_Size = size;
            m_StyleMask = styleMask;
            m_Style = style;
            m_Stretch = stretch;
            m_Spacing = spacing;
            m_LineSpacing = lineSpacing;
            m_Orientation = orientation;
            m_PenColor = penColor;
        }
        /// <summary>
        /// Passes no model and turns sheet scale off, so the matrix methods return null at once and
        /// never read the model.
        /// </summary>
        public SetFontElementOperation(
            Boolean setsFamilyName,
            String familyName,
            Double? size,
            FontStyle styleMask,
            FontStyle style,
            Double? stretch,
            Double? spacing,
            Double? lineSpacing,
            Double? orientation,
            UInt32? penColor)
            : this(
            null,
            false,
            setsFamilyName,
            familyName,
            size,
            styleMask,
            style,
            stretch,
            spacing,
            lineSpacing,
            orientation,
            penColor)
        {
        }

        /// <summary>
        /// Has no line spacing argument; it forwards null, so line spacing is left unchanged.
        /// </summary>
        [Obsolete("SetFontElementOperation(Model,bool,bool,string,double?,FontStyle,FontStyle,double?,double?,double?,double?,uint?)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SetFontElementOperation(
            Model model,
            bool inSheetScale,
            bool setsFamilyName,
            String familyName,
            Double? size,
            FontStyle styleMask,
            FontStyle style,
            Double? stretch,
            Double? spacing,
            Double? orientation,
            UInt32? penColor)
            : this(
            model,
            inSheetScale,
            setsFamilyName,
            familyName,
            size,
            styleMask,
            style,
            stretch,
            spacing,
            null,
            orientation,
            penColor)
        {
        }
        /// <summary>
        /// Like the other old overload, it forwards null line spacing.
        /// </summary>
        [Obsolete("SetFontElementOperation(bool,string,double?,FontStyle,FontStyle,double?,double?,double?,double?,uint?)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public SetFontElementOperation(
            Boolean setsFamilyName,
            String familyName,
            Double? size,
            FontStyle styleMask,
            FontStyle style,
            Double? stretch,
            Double? spacing,
            Double? orientation,
            UInt32? penColor)
            : this(
            setsFamilyName,
            familyName,
            size,
            styleMask,
            style,
            stretch,
            spacing,
            null,
            orientation,
            penColor)
        {
        }

        public Boolean InSheetScale
        {
            get
            {
                return m_InSheetScale;
            }
        }
        public Boolean SetsFamilyName
        {
            get
            {
                return m_SetsFamilyName;
            }
        }
        public String FamilyName
        {
            get
            {
                return m_FamilyName;
            }
        }
        public Double? Size
        {
            get
            {
                return m_Size;
            }
        }
        public FontStyle StyleMask
        {
            get
            {
                return m_StyleMask;
            }
        }
        public FontStyle Style
        {
            get
            {
                return m_Style;
            }
        }
        public Double? Stretch
        {
            get
            {
                return m_Stretch;
            }
        }
        public Double? Spacing
        {
            get
            {
                return m_Spacing;
            }
        }
        public Double? LineSpacing
        {
            get
            {
                return m_LineSpacing;
            }
        }
        public Double? Orientation
        {
            get
            {
                return m_Orientation;
            }
        }
        public UInt32? PenColor
        {
            get
            {
                return m_PenColor;
            }
        }

        /// <summary>
        /// A null result means no transform is needed: sheet scale is off, or the root scale is 1
        /// and the modifier gives no matrix. Otherwise a scaling by 1/rootScale is put in front of
        /// the section-to-element matrix. For example, a root scale of 2 gives a factor of 0.5.
        /// </summary>
        public Matrix2D? GetSheetToElementMatrix(OperationElementModifier modifier)
        {
            if (!m_InSheetScale) {
                return null;
            }
            Double rootScale = m_Model.FigureMap.RootScale;
            Matrix2D? m = modifier != null ? modifier.SectionToElementMatrix2D : null;
            // The scaling step is skipped when the root scale is exactly 1; the modifier's matrix,
            // or null, is returned as it stands.
            if (rootScale == 1.0D) {
                return m;
            }
            Matrix2D w = Matrix2D.Scaling(1.0D / rootScale);
            if (m == null) {
                return w;
            }
            return w * m.Value;
        }
        /// <summary>
        /// Mirrors GetSheetToElementMatrix: it scales by rootScale rather than its reciprocal and
        /// puts the operands in reverse order. With a root scale of 2 and no modifier, it returns a
        /// plain doubling.
        /// </summary>
        public Matrix2D? GetElementToSheetMatrix(OperationElementModifier modifier)
        {
            if (!m_InSheetScale) {
                return null;
            }
            Double rootScale = m_Model.FigureMap.RootScale;
            Matrix2D? m = modifier != null ? modifier.ElementToSectionMatrix2D : null;
            if (rootScale == 1.0D) {
                return m;
            }
            Matrix2D w = Matrix2D.Scaling(rootScale);
            if (m == null) {
                return w;
            }
            return m.Value * w;
        }
        /// <summary>
        /// Sends a unit vector at the element's text angle through the matrix and reads back its
        /// direction. A null matrix or a uniform scaling leaves the angle unchanged, while a
        /// non-uniform scaling can turn it.
        /// </summary>
        public Double GetTextAngleInSheet(Double textAngle, Matrix2D? elementToSheetMatrix)
        {
            if (elementToSheetMatrix == null) {
                return textAngle;
            }
            Vector2 v = Vector2.PolarVector(1.0D, textAngle);
            v.TransformVector(elementToSheetMatrix.Value);
            return v.Angle;
        }

        /// <summary>
        /// Each Apply method for a single property follows one rule: it returns true and overwrites
        /// the target only when this operation holds a value, and otherwise leaves the target
        /// untouched.
        /// </summary>
        public Boolean ApplyFamilyName(ref String familyName)
        {
            if (!m_SetsFamilyName) {
                return false;
            }
            familyName = m_FamilyName;
            return true;
        }
        public Boolean ApplySize(ref Double size)
        {
            Double? v = m_Size;
            if (v == null) {
                return false;
            }
            size = m_Size.Value;
            return true;
        }
        /// <summary>
        /// A size set in sheet units is converted to element units along the text's sheet angle.
        /// Nothing is converted when sheet scale is off or no matrix was given.
        /// </summary>
        public Boolean ApplySize(
            ref Double size,
            Matrix2D? sheetToElementMatrix,
            Double textAngleInSheet)
        {
            if (!ApplySize(ref size)) {
                return false;
            }
            if (sheetToElementMatrix != null && m_InSheetScale) {
                size = TextUtility.TransformFontSize(size, textAngleInSheet, sheetToElementMatrix);
            }
            return true;
        }
        /// <summary>
        /// Clears the masked bits and then sets m_Style. For example, style 0b0110 with mask 0b0010
        /// and m_Style 0 gives 0b0100. Bits in m_Style outside the mask are set as well.
        /// </summary>
        public Boolean ApplyStyle(ref FontStyle style)
        {
            if (0 == (UInt32)m_StyleMask) {
                return false;
            }
            style &= ~m_StyleMask;
            style |= m_Style;
            return true;
        }
        public Boolean ApplyStretch(ref Double stretch)
        {
            Double? v = m_Stretch;
            if (v == null) {
                return false;
            }
            stretch = m_Stretch.Value;
            return true;
        }
        public Boolean ApplySpacing(ref Double spacing)
        {
            Double? v = m_Spacing;
            if (v == null) {
                return false;
            }
            spacing = m_Spacing.Value;
            return true;
        }
        public Boolean ApplyLineSpacing(ref Double lineSpacing)
        {
            Double? v = m_LineSpacing;
            if (v == null) {
                return false;
            }
            lineSpacing = m_LineSpacing.Value;
            return true;
        }
        /// <summary>
        /// Spacing runs along the text direction, so a vector of that length at the sheet text
        /// angle is transformed and its length becomes the new spacing. Under a uniform 0.5
        /// scaling, a spacing of 4 becomes 2.
        /// </summary>
        public Boolean ApplySpacing(
            ref Double spacing,
            Matrix2D? sheetToElementMatrix,
            Double textAngleInSheet)
        {
            if (!ApplySpacing(ref spacing)) {
                return false;
            }
            if (sheetToElementMatrix != null && m_InSheetScale) {
                Vector2 v = Vector2.PolarVector(spacing, textAngleInSheet);
                v.TransformVector(sheetToElementMatrix.Value);
                spacing = v.Length;
            }
            return true;
        }
        /// <summary>
        /// Line spacing runs across the text, so it is measured at the text angle plus π/2 before
        /// it is transformed.
        /// </summary>
        public Boolean ApplyLineSpacing(
            ref Double lineSpacing,
            Matrix2D? sheetToElementMatrix,
            Double textAngleInSheet)
        {
            if (!ApplyLineSpacing(ref lineSpacing)) {
                return false;
            }
            if (sheetToElementMatrix != null && m_InSheetScale) {
                Vector2 v = Vector2.PolarVector(
                    lineSpacing, textAngleInSheet + AngleType.Pi / 2.0D);
                v.TransformVector(sheetToElementMatrix.Value);
                lineSpacing = v.Length;
            }
            return true;
        }
        public Boolean ApplyOrientation(ref Double orientation)
        {
            Double? v = m_Orientation;
            if (v == null) {
                return false;
            }
            orientation = m_Orientation.Value;
            return true;
        }
        public Boolean ApplyPenColor(ref UInt32 penColor)
        {
            UInt32? v = m_PenColor;
            if (v == null) {
                return false;
            }
            penColor = m_PenColor.Value;
            return true;
        }
        /// <summary>
        /// The results are joined with |= rather than ||, so every setter runs even after an
        /// earlier one reports a change. Line spacing is applied only to multiline text.
        /// </summary>
        public Boolean Apply(ref Font font, Boolean isMultiline)
        {
            Boolean isChanged = false;
            isChanged |= ApplyFamilyName(ref font.FamilyName);
            isChanged |= ApplySize(ref font.Size);
            isChanged |= ApplyStyle(ref font.Style);
            isChanged |= ApplyStretch(ref font.Stretch);
            isChanged |= ApplySpacing(ref font.Spacing);
            if (isMultiline) {
                isChanged |= ApplyLineSpacing(ref font.LineSpacing);
            }
            isChanged |= ApplyOrientation(ref font.Orientation);
            isChanged |= ApplyPenColor(ref font.PenColor);
            return isChanged;
        }
        /// <summary>
        /// Returns false before any scaling when no property changed. Only the values this
        /// operation set are rescaled; values already on the font keep their units.
        /// </summary>
        public Boolean Apply(
            ref Font font, Matrix2D? sheetToElementMatrix, Double textAngleInSheet, Boolean isMultiline)
        {
            if (!Apply(ref font, isMultiline)) {
                return false;
            }
            if (m_InSheetScale && sheetToElementMatrix != null) {
                Boolean scalesSize = m_Size != null;
                Boolean scalesSpacing = m_Spacing != null;
                Boolean scalesLineSpacing = isMultiline && m_LineSpacing != null;
                // A unit rectangle turned to the text angle is passed through the matrix. Its
                // height scales size and line spacing, and its width scales spacing. Under a
                // uniform 0.5 scaling, a size of 12 becomes 6.
                if (scalesSize || scalesSpacing || scalesLineSpacing) {
                    RotatedRect2D t = new RotatedRect2D(
                        0.0D, 0.0D, 1.0D, 1.0D, textAngleInSheet);
                    t = TextUtility.Transform(t, sheetToElementMatrix.Value);
                    if (scalesSize) {
                        font.Size = font.Size * t.Size.Y;
                    }
                    if (scalesSpacing) {
                        font.Spacing = font.Spacing * t.Size.X;
                    }
                    if (scalesLineSpacing) {
                        font.LineSpacing = font.LineSpacing * t.Size.Y;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// The element-to-sheet matrix turns the element's text angle into the sheet angle. The
        /// sheet-to-element matrix then converts the sheet values back into element units.
        /// </summary>
        public Boolean Apply(
            ref Font font, OperationElementModifier modifier, Double textAngle, Boolean isMultiline)
        {
            Matrix2D? m = GetSheetToElementMatrix(modifier);
            Matrix2D? elementToSheetMatrix = GetElementToSheetMatrix(modifier);
            Double s = GetTextAngleInSheet(textAngle, elementToSheetMatrix);
            return Apply(ref font, m, s, isMultiline);
        }

        /// <summary>
        /// Treats the text as single-line, so line spacing is never applied. The other two old
        /// overloads below do the same.
        /// </summary>
        [Obsolete("Apply(ref Font,bool)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean Apply(ref Font font)
        {
            return Apply(ref font, false);
        }
        [Obsolete("Apply(ref font,Matrix2D?,double,bool)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean Apply(
            ref Font font, Matrix2D? sheetToElementMatrix, Double textAngleInSheet)
        {
            return Apply(ref font, sheetToElementMatrix, textAngleInSheet, false);
        }
        [Obsolete("Apply(ref font,OperationElementModifier,double,bool)")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public Boolean Apply(
            ref Font font, OperationElementModifier modifier, Double textAngle)
        {
            return Apply(ref font, modifier, textAngle, false);
        }

        /// <summary>
        /// Null unless the first constructor received a model; it is read only when m_InSheetScale
        /// is true.
        /// </summary>
        private readonly Model m_Model;
        private readonly Boolean m_InSheetScale;
        private readonly Boolean m_SetsFamilyName;
        private readonly String m_FamilyName;
        private readonly Double? m_Size;
        private readonly FontStyle m_StyleMask;
        private readonly FontStyle m_Style;
        private readonly Double? m_Stretch;
        private readonly Double? m_Spacing;
        private readonly Double? m_LineSpacing;
        private readonly Double? m_Orientation;
        private readonly UInt32? m_PenColor;
    }
    /// <summary>
    /// Gathers marker types into one UniformValue so a caller can see whether they all agree.
    /// </summary>
    public sealed class GetMarkerTypeElementOperation : ElementOperation
    {
        public GetMarkerTypeElementOperation()
            : base(false, false, false, false)
        {
        }

        public UniformValue<MarkerType> MarkerType
        {
            get
            {
                return m_MarkerType;
            }
        }

        /// <summary>
        /// Once the gathered value reports IsPlural, Aborts is set on the base operation. Each
        /// later add sets it again.
        /// </summary>
        private void AddMarkerType()
        {
            if (m_MarkerType.IsPlural) {
                base.Aborts = true;
            }
        }

        public void AddMarkerType(MarkerType markerType)
        {
            m_MarkerType.Add(markerType);
            AddMarkerType();
        }

        private readonly UniformValue<MarkerType> m_MarkerType =
            new UniformValue<MarkerType>();
    }
    /// <summary>
    /// Holds one marker type, which may be null, and exposes it read-only.
    /// </summary>
    public sealed class SetMarkerTypeElementOperation : ElementOperation
    {
        public SetMarkerTypeElementOperation(MarkerType? markerType)
            : base(false, true, true, false)
        {
            m_MarkerType = markerType;
        }

        public MarkerType? MarkerType
        {
            get
            {
                return m_MarkerType;
            }
        }

        private readonly MarkerType? m_MarkerType;
    }
}
