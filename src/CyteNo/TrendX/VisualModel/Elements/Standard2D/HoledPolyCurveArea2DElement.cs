/*
 * Models a filled 2D area made of one outer frame loop and optional hole loops, drawn with an
 * outline pen, a fill material and a separate pen for each hole. Its state lives in public fields
 * that the constructors, XML loading, cloning and the editing operations all read and change in
 * place. The hole pens are either null or an array that SetGeometries keeps matched in length to
 * the holes. SaveCore and LoadCore round-trip this state through XML attributes and a material
 * child element. Draw checks the frame and then hands off to a backend-specific overload that
 * builds pens, a brush and one draw fragment, while OperateCore routes each editing operation by
 * its runtime type to a typed handler.
 */
using System;
using System.Linq;
using System.Text;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D
{
    /// <summary>
    /// The base Element holds the factory, states and header. This class overrides cloning,
    /// persistence, drawing, debug output and operation dispatch for the holed-area geometry.
    /// </summary>
    public class HoledPolyCurveArea2DElement : Element
    {
        #region HolePen
        /// <summary>
        /// Outline settings for one hole loop. It is a mutable value type, so assigning it to a
        /// variable makes an independent copy, and changing that copy does not change the pen
        /// stored in an array.
        /// </summary>
        public struct HolePen
        {
            public HolePen(bool isVisible, uint thickness, uint dashStyle, uint color)
            {
                this.isVisible = isVisible;
                this.thickness = thickness;
                this.dashStyle = dashStyle;
                this.color = color;
            }

            #region Functions
            /// <summary>
            /// Backing fields for the four properties below. A default HolePen has visibility false
            /// and every number zero.
            /// </summary>
            private bool isVisible;
            private uint thickness;
            private uint dashStyle;
            private uint color;
            public bool IsVisible
            {
                get
                {
                    return isVisible;
                }
                set
                {
                    isVisible = value;
                }
            }
            public uint Thickness
            {
                get
                {
                    return thickness;
                }
                set
                {
                    thickness = value;
                }
            }
            public uint DashStyle
            {
                get
                {
                    return dashStyle;
                }
                set
                {
                    dashStyle = value;
                }
            }
            public uint Color
            {
                get
                {
                    return color;
                }
                set
                {
                    this.color = value;
                }
            }
            /// <summary>
            /// このインスタンスのクローンを返します。
            /// </summary>
            /// <returns>このインスタンスと等価な値を持つ HolePen オブジェクト</returns>
            public HolePen Clone()
            {
                // All fields are plain values, so the result is the same as a plain copy.
                // CloneCore calls it for each element when it rebuilds the hole-pen array.
                return new HolePen(IsVisible, Thickness, DashStyle, Color);
            }
            #endregion

            #region XML Serialization
            /// <summary>
            /// Writes each pen as four comma-separated values in the order visibility, thickness,
            /// dash style, color, and puts a single space between pens. For example, the pens
            /// {true,2,0,255} and {false,1,3,0} give "True,2,0,255 False,1,3,0". A null array gives
            /// an empty string, and so does an empty array because the loop never runs.
            /// TryParseHolePens reads both of those back as null.
            /// </summary>
            internal static string SerializeHolePens(HolePen[] holePens)
            {
                StringBuilder sb;
                if (holePens == null)
                {
                    return string.Empty;
                }
                else
                {

                    sb = new StringBuilder();
                    for (int index = 0; index < holePens.Length; index++)
                    {
                        // The space goes only between pens, so the text has no leading separator.
                        // TryParseHolePens splits on both characters and reads the result as a
                        // flat token list in groups of four.
                        if (index != 0)
                        {
                            sb.Append(' ');
                        }
                        HolePen holePen = holePens[index];
                        sb.Append(holePen.IsVisible.ToString());
                        sb.Append(',');
                        sb.Append(holePen.Thickness.ToString());
                        sb.Append(',');
                        sb.Append(holePen.DashStyle.ToString());
                        sb.Append(',');
                        sb.Append(holePen.Color.ToString());
                    }
                    return sb.ToString();
                }
            }

            /// <summary>
            /// Reverses SerializeHolePens. Null or empty input counts as success and yields a null
            /// array, which matches an element with no hole pens. Otherwise the text is split on
            /// commas and spaces into one token list and read four tokens per pen. The pen count is
            /// the token count divided by four, with any remainder dropped: ten tokens give two
            /// pens, and the last two tokens are ignored. The first token that fails to parse makes
            /// the method return false.
            /// </summary>
            internal static bool TryParseHolePens(string value, out HolePen[] paremeters)
            {
                string[] holePenAsString;

                if (string.IsNullOrEmpty(value))
                {
                    paremeters = null;
                    return true;
                }
                else
                {
                    char[] separator = new char[] { ',', ' ' };
                    // Split keeps empty entries, so two separators in a row produce an empty
                    // token. An empty token fails bool or uint parsing and makes the whole call
                    // return false.
                    holePenAsString = value.Split(separator);
                    // The output array is assigned before any token is parsed. On a false return
                    // it holds the pens parsed so far, with the remaining slots left at their
                    // defaults. LoadCore does not use the output when the method returns false.
                    paremeters =
                        new HolePen[holePenAsString.Length / 4];

                    for (int index = 0; index < paremeters.Length; index++)
                    {
                        string isVisibleAsString = holePenAsString[index * 4];
                        string thicknessAsString = holePenAsString[index * 4 + 1];
                        string dashStyleAsString = holePenAsString[index * 4 + 2];
                        string colorAsString = holePenAsString[index * 4 + 3];

                        bool isVisible;
                        uint thickness, dashStyle, color;
                        // bool.TryParse accepts "True" and "False" in any letter case, which
                        // covers the text that bool.ToString writes in SerializeHolePens.
                        if (!bool.TryParse(isVisibleAsString, out isVisible))
                        {
                            return false;
                        }
                        if (!uint.TryParse(thicknessAsString, out thickness))
                        {
                            return false;
                        }
                        if (!uint.TryParse(dashStyleAsString, out dashStyle))
                        {
                            return false;
                        }
                        if (!uint.TryParse(colorAsString, out color))
                        {
                            return false;
                        }
                        HolePen pen = new HolePen(
                            isVisible,
                            thickness,
                            dashStyle,
                            color);
                        paremeters[index] = pen;
                    }
                    return true;
                }
            }


            #endregion

            #region Debug

            #region Debug -- Variable

            /// <summary>
            /// Adds two debug paragraphs for this pen: first the visibility flag, then thickness,
            /// dash style and color. OutputDebugDocument calls it once per pen, inside a section
            /// that OutputDebugDocument opens.
            /// </summary>
            internal void OutputPenDocument(DebuggeeDocumentator documentator)
            {
                documentator.AddParagraph(
                    Resources.Holeds,
                    IsVisible);
                documentator.AddParagraph(
                    Resources.HoldPen,
                    Thickness,
                    DashStyle,
                    Color);
            }
            #endregion

            #endregion
        }
        #endregion

        #region コンストラクタ・デストラクタ
        /// <summary>
        /// Variable 以外の値で初期化します。
        /// </summary>
        /// <param name="factory">Factory 対象要素の値。</param>
        /// <param name="states">State 対象要素の値。</param>
        /// <param name="header">Header 対象要素の値。</param>
        /// <param name="penThickness">PenThickness 対象要素の値。</param>
        /// <param name="penDashStyle">PenDashStyle 対象要素の値。</param>
        /// <param name="penColor">PenColor 対象要素の値。</param>
        /// <param name="material">Material 対象要素の値。</param>
        /// <param name="holePens">HolePens 対象要素の値。</param>
        /// <param name="holedPolyCurveArea">HoledPolyCurveArea 対象要素の値。</param>
        protected HoledPolyCurveArea2DElement(
            ElementFactory factory,
            ElementStates states,
            ElementHeader header,
            uint penThickness,
            uint penDashStyle,
            uint penColor,
            Material material,
            HolePen[] holePens,
            CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D holedPolyCurveArea
            )
            : base(factory, states, header)
        {
            // The fields are assigned as given. The hole-pen array is an array reference and is
            // not copied, so the caller and this element share it. CloneCore passes freshly built
            // copies to this constructor for that reason.
            this.PenThickness = penThickness;
            this.PenDashStyle = penDashStyle;
            this.PenColor = penColor;
            this.Material = material;
            this.HolePens = holePens;
            this.HoledPolyCurveArea = holedPolyCurveArea;
        }

        /// <summary>
        /// Leaves every field of this class at its type default. LoadCore later sets each of those
        /// fields explicitly, whether or not the matching attribute is present.
        /// </summary>
        protected HoledPolyCurveArea2DElement(ElementFactory factory)
            : base(factory)
        {
        }

        /// <summary>
        /// Uses the shared factory instance, so elements created this way share one factory. The
        /// fields stay at their defaults until something sets them, such as LoadCore.
        /// </summary>
        public HoledPolyCurveArea2DElement()
            : this(HoledPolyCurveArea2DElementFactory.Instance)
        {
        }
        #endregion


        /// <summary>
        /// Builds a copy that does not share mutable parts with this element. The hole-pen array is
        /// rebuilt pen by pen, the material is cloned when present, and the geometry is cloned, so
        /// transforming or re-penning the copy leaves this element unchanged. Factory, States and
        /// Header are passed as they are. A null HolePens stays null rather than becoming an empty
        /// array, so the copy saves the same attributes as this element.
        /// </summary>
        protected override Element CloneCore()
        {
            HolePen[] holePens = null;
            if (HolePens != null)
            {
                holePens = HolePens.Select(
                    delegate(HolePen holePen)
                    {
                        return holePen.Clone();
                    }).ToArray();
            }

            Material material = null;
            if (Material != null)
            {
                material = Material.Clone();
            }

            return new HoledPolyCurveArea2DElement(
                Factory,
                States,
                Header,
                PenThickness,
                PenDashStyle,
                PenColor,
                material,
                holePens,
                HoledPolyCurveArea.Clone());
        }


        /// <summary>
        /// The base attributes are written first, then this element's. Thickness, dash style and
        /// color are written only when non-zero. LoadCore resets them to zero before reading, so an
        /// omitted attribute loads back as zero. The geometry attribute is always written, using
        /// the geometry's ToString, and LoadCore reads it back with HoledPolyCurveArea2D.TryParse.
        /// The material is written as a child element through Material.Save.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, System.Xml.XmlElement element)
        {
            base.SaveCore(storer, element);

            if (PenThickness != 0)
            {
                element.SetAttribute(
                    Resources.PenThickness,
                    PenThickness.ToString());
            }
            if (PenDashStyle != 0)
            {
                element.SetAttribute(
                    Resources.PenDashStyle,
                    PenDashStyle.ToString());
            }
            if (PenColor != 0)
            {
                element.SetAttribute(
                    Resources.PenColor,
                    PenColor.ToString());
            }

            // The attribute is written only for a non-null array. An empty array becomes an empty
            // value, which TryParseHolePens loads back as null.
            if (HolePens != null)
            {
                element.SetAttribute(
                    Resources.HolePens,
                    HolePen.SerializeHolePens(HolePens));
            }
            element.SetAttribute(
                Resources.HoledPolyCurveArea,
                this.HoledPolyCurveArea.ToString());

            if (Material != null)
            {
                Material.Save(storer, element, Resources.Material);
            }
        }

        /// <summary>
        /// First resets every field to the value that a missing attribute should mean, so nothing
        /// from earlier state survives a load into a reused element. It then scans the child
        /// elements for the material, and after that the attributes for the pen values, hole pens
        /// and geometry. A value that fails to parse is skipped silently, and its field keeps the
        /// reset value. For example, a PenColor of "-1" fails uint.TryParse and leaves the color at
        /// zero.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, System.Xml.XmlElement element)
        {
            uint thickness;
            uint dashStyle;
            uint color;
            CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D holedPolyCurveArea;
            HolePen[] holePens;

            base.LoadCore(loader, element);

            this.PenColor = this.PenDashStyle = this.PenThickness = 0u;
            this.Material = null;
            this.HolePens = null;
            // A freshly constructed geometry is in place before any attribute is read. The area
            // field is therefore never null after loading, even when the geometry attribute is
            // missing or unparsable.
            this.HoledPolyCurveArea = new CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D();

            // Each name is atomized once through the loader before the loops below. Both operands
            // of the later == checks are typed object, so the checks compare references, not
            // string contents. A match therefore needs the loader to return the same string
            // instance that the XML node reports as its name.
            object nameResourcesPenThickness =
                loader.GetAtomizedName(Resources.PenThickness),
                nameResourcesPenDashStyle =
                loader.GetAtomizedName(Resources.PenDashStyle),
                nameResourcesMaterial =
                loader.GetAtomizedName(Resources.Material),
                nameResourcesPenColor =
                loader.GetAtomizedName(Resources.PenColor),
                nameResourcesHolePens =
                loader.GetAtomizedName(Resources.HolePens),
                nameResourcesHoledPolyCurveArea =
                loader.GetAtomizedName(Resources.HoledPolyCurveArea);

            // Only element nodes are considered; text, comment and whitespace nodes are skipped
            // before the cast. If several material children are present, each one replaces the
            // previous one, so the last one read is kept.
            foreach (System.Xml.XmlNode node in element.ChildNodes)
            {
                if (node.NodeType != System.Xml.XmlNodeType.Element)
                {
                    continue;
                }
                System.Xml.XmlElement elementChild =
                (System.Xml.XmlElement)node;
                object name = elementChild.Name;
                if (name == nameResourcesMaterial)
                {
                    Material = Material.Load(loader, elementChild);
                }
            }

            // Attributes that match none of these names, such as those the base class reads, pass
            // through every check without effect. Each matched branch ends with continue, so one
            // attribute sets at most one field.
            foreach (System.Xml.XmlAttribute attribute in element.Attributes)
            {
                object name = attribute.Name;
                string value = attribute.Value;
                if (name == nameResourcesPenThickness)
                {
                    if (uint.TryParse(value, out thickness))
                    {
                        this.PenThickness = thickness;
                    }
                    continue;
                }
                if (name == nameResourcesPenDashStyle)
                {
                    if (uint.TryParse(value, out dashStyle))
                    {
                        this.PenDashStyle = dashStyle;
                    }
                    continue;
                }
                if (name == nameResourcesPenColor)
                {
                    if (uint.TryParse(value, out color))
                    {
                        this.PenColor = color;
                    }
                    continue;
                }
                if (name == nameResourcesHolePens)
                {
                    // When parsing fails, HolePens stays null from the reset instead of taking a
                    // partly filled array.
                    if (HolePen.TryParseHolePens(value, out holePens))
                    {
                        HolePens = holePens;
                    }
                    continue;
                }
                if (name == nameResourcesHoledPolyCurveArea)
                {
                    if (CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D.TryParse(value, out holedPolyCurveArea))
                    {
                        HoledPolyCurveArea = holedPolyCurveArea;
                    }
                    continue;
                }
            }
        }

        #region Debug -- IDebuggee メンバ

        /// <summary>
        /// Output order is the base content, the pen parameters, the geometry, then a material
        /// section when a material exists. A hole-pen section with one nested section per pen comes
        /// last, when hole pens exist. Each BeginSection is paired with an EndSection, so the
        /// nesting stays balanced.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph(
                Resources.PenParameters,
                PenThickness,
                PenDashStyle,
                PenColor);

            documentator.AddParagraph(
                Resources.HoledPolyCurveArea,
                HoledPolyCurveArea);

            if (Material != null)
            {
                documentator.BeginSection(Resources.MaterialSection);
                ((IDebuggee)Material).OutputDocument(documentator);
                documentator.EndSection();
            }
            if (HolePens != null)
            {
                documentator.BeginSection(Resources.HolePens);
                foreach (var holePen in HolePens)
                {
                    documentator.BeginSection(Resources.HoledPolyCurveArea);
                    holePen.OutputPenDocument(documentator);
                    documentator.EndSection();
                }
                documentator.EndSection();
            }
        }
        #endregion

        #region パブリック メソッド

        #region 描画

        #region 表示

        /// <summary>
        /// Base drawing runs first. A frame whose points are null, or has fewer than two points
        /// (for example a lone point), produces nothing further. The runtime type of the context
        /// then selects one of the backend overloads. A context of any other type gets only the
        /// base drawing.
        /// </summary>
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier)
        {
            base.Draw(context, modifier);

            if (this.HoledPolyCurveArea.Frame.Points == null)
            {
                return;
            }
            else
            {
                if (this.HoledPolyCurveArea.Frame.Points.Length < 2)
                {
                    return;
                }
            }

            // Each cast follows the matching is check, so it cannot fail. The return after each
            // call stops the later type checks from running.
            if (context is CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D)
            {
                this.Draw((CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D)context, modifier);
                return;
            }
            if (context is CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1)
            {
                this.Draw((CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1)context, modifier);
                return;
            }
            if (context is CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementDrawContextWpf2D)
            {
                this.Draw((CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementDrawContextGdi2D)
            {
                this.Draw((CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementDrawContextGdi2D)context, modifier);
            }
        }

        /// <summary>
        /// Returns true when the context reports that the material needs a render update. In that
        /// case it passes the element's rough bounds, computed with no extra matrix, to the
        /// context, and the GDI Draw adds no fragment on this call. When it returns false, drawing
        /// goes ahead as usual.
        /// </summary>
        private bool UpdateRender(CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
            {
                return false;
            }

            CyteNo.TrendX.Math.Geometry2D.Rect2D bounds = this.GetBoundsCore(false, modifier, null);
            context.UpdateRender(bounds);
            return true;
        }

        /// <summary>
        /// Builds the outline pen from the element's pen values and material, a material brush, and
        /// one pen per hole. It then adds a single fragment that combines these with the
        /// element-to-section matrix and the geometry. A pending render update, reported by
        /// UpdateRender, ends the call before any of this is built.
        /// </summary>
        private void Draw(CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementDrawContextGdi2D context, OperationElementModifier modifier)
        {
            CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementPenFragmentGdi2D pen;
            CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementBrushFragmentGdi2D brush;

            if (this.UpdateRender(context, modifier))
            {
                return;
            }

            pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);

            // The callback gets the matrix the brush works in. Without a matrix it returns the
            // untransformed exact bounds of the area; with one it returns the bounds of the
            // transformed area.
            brush = context.CreateMaterialBrush(modifier, this.States, this.Material, (CyteNo.TrendX.Math.Geometry.Matrix2D? curMatrix) =>
                {
                    if (!curMatrix.HasValue)
                    {
                        return this.HoledPolyCurveArea.Bounds;
                    }
                    return this.HoledPolyCurveArea.GetTransformedBounds(curMatrix.Value);
                });

            // The array keeps one slot per entry of HolePens and holds null for an invisible pen
            // instead of dropping it, so positions stay in step with HolePens. Hole pens are
            // created with a null material, unlike the outline pen.
            CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementPenFragmentGdi2D[] holePens = null;
            if (this.HolePens != null)
            {
                holePens = this.HolePens.Select(
                    delegate (HolePen holePen)
                    {
                        if (!holePen.IsVisible)
                        {
                            return null;
                        }
                        return context.CreatePen(this.States, holePen.Thickness, holePen.DashStyle, holePen.Color, null);
                    }).ToArray();
            }

            // Nothing is added when there is no outline pen, no brush and no visible hole pen. For
            // example, a null pen, a null brush and hole pens [invisible, invisible] give an
            // all-null array and an early return. If any one of the three exists, the fragment is
            // built.
            if (pen == null && brush == null)
            {
                if (holePens == null || holePens.All((CyteNo.TrendX.VisualModel.Devices.Gdi2D.ElementPenFragmentGdi2D holePen) => holePen == null))
                {
                    return;
                }
            }

            HoledPolyCurveAreaElementDrawFragmentGdi2D holedPolyCurveArea;
            CyteNo.TrendX.Math.Geometry.Matrix2D? matrix;
            matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            holedPolyCurveArea = new HoledPolyCurveAreaElementDrawFragmentGdi2D(brush, pen, holePens, matrix, this.HoledPolyCurveArea);
            context.AddFragment(holedPolyCurveArea);

        }


        /// <summary>
        /// Same steps as the GDI UpdateRender, applied to the WPF context.
        /// </summary>
        private bool UpdateRender(CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            if (!context.NeedsUpdateRender(this.Material))
            {
                return false;
            }

            CyteNo.TrendX.Math.Geometry2D.Rect2D bounds = this.GetBoundsCore(false, modifier, null);
            context.UpdateRender(bounds);
            return true;
        }

        /// <summary>
        /// Same sequence as the GDI Draw, with the WPF pen, brush and fragment types. The
        /// visibility test is written the other way round but still gives null for each invisible
        /// pen.
        /// </summary>
        private void Draw(CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementDrawContextWpf2D context, OperationElementModifier modifier)
        {
            CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementPenFragmentWpf2D pen;
            CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementBrushFragmentWpf2D brush;

            if (this.UpdateRender(context, modifier))
            {
                return;
            }

            pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);

            brush = context.CreateMaterialBrush(modifier, this.States, this.Material, (CyteNo.TrendX.Math.Geometry.Matrix2D? curMatrix) =>
            {
                if (!curMatrix.HasValue)
                {
                    return this.HoledPolyCurveArea.Bounds;
                }
                return this.HoledPolyCurveArea.GetTransformedBounds(curMatrix.Value);
            });

            CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementPenFragmentWpf2D[] holePens = null;
            if (this.HolePens != null)
            {
                holePens = this.HolePens.Select(
                    delegate (HolePen holePen)
                    {
                        if (holePen.IsVisible)
                        {
                            return context.CreatePen(this.States, holePen.Thickness, holePen.DashStyle, holePen.Color, null);
                        }
                        return null;
                    }).ToArray();
            }

            if (pen == null && brush == null)
            {
                if (holePens == null || holePens.All((CyteNo.TrendX.VisualModel.Devices.Wpf2D.ElementPenFragmentWpf2D holePen) => holePen == null))
                {
                    return;
                }
            }


            HoledPolyCurveAreaElementDrawFragmentWpf2D holedPolyCurveArea;
            CyteNo.TrendX.Math.Geometry.Matrix2D? matrix;
            matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            holedPolyCurveArea = new HoledPolyCurveAreaElementDrawFragmentWpf2D(brush, pen, holePens, matrix, this.HoledPolyCurveArea);
            context.AddFragment(holedPolyCurveArea);
        }




        /// <summary>
        /// This path has no UpdateRender step, so every call that passes the empty check adds a
        /// fragment. The pen, brush, hole-pen and empty-check steps match the GDI Draw.
        /// </summary>
        private void Draw(CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementDrawContextDirect3D112D context, OperationElementModifier modifier)
        {
            CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementPenFragmentDirect3D112D pen;
            CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementBrushFragmentDirect3D112D brush;

            pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);

            brush = context.CreateMaterialBrush(modifier, this.States, this.Material, (CyteNo.TrendX.Math.Geometry.Matrix2D? curMatrix) =>
            {
                if (!curMatrix.HasValue)
                {
                    return this.HoledPolyCurveArea.Bounds;
                }
                return this.HoledPolyCurveArea.GetTransformedBounds(curMatrix.Value);
            });

            CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementPenFragmentDirect3D112D[] holePens = null;
            if (this.HolePens != null)
            {
                holePens = this.HolePens.Select(
                    delegate (HolePen holePen)
                    {
                        if (holePen.IsVisible)
                        {
                            return context.CreatePen(this.States, holePen.Thickness, holePen.DashStyle, holePen.Color, null);
                        }
                        return null;
                    }).ToArray();
            }

            if (pen == null && brush == null)
            {
                if (holePens == null || holePens.All((CyteNo.TrendX.VisualModel.Devices.Direct3D112D.ElementPenFragmentDirect3D112D holePen) => holePen == null))
                {
                    return;
                }
            }
            HoledPolyCurveAreaElementDrawFragmentDirect3D112D holedPolyCurveArea;
            CyteNo.TrendX.Math.Geometry.Matrix2D? matrix;
            matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            holedPolyCurveArea = new HoledPolyCurveAreaElementDrawFragmentDirect3D112D(brush, pen, holePens, matrix, this.HoledPolyCurveArea);
            context.AddFragment(holedPolyCurveArea);
        }






        /// <summary>
        /// Like the Direct3D112D overload, this has no UpdateRender step. The brush callback tests
        /// the matrix the other way round but gives the same bounds as the other paths.
        /// </summary>
        private void Draw(CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementDrawContextDirect2D1 context, OperationElementModifier modifier)
        {
            CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 pen;
            CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementBrushFragmentDirect2D1 brush;

            pen = context.CreatePen(this.States, this.PenThickness, this.PenDashStyle, this.PenColor, this.Material);

            brush = context.CreateMaterialBrush(modifier, this.States, this.Material, (CyteNo.TrendX.Math.Geometry.Matrix2D? curMatrix) =>
                {
                    if (curMatrix.HasValue)
                    {
                        return this.HoledPolyCurveArea.GetTransformedBounds(curMatrix.Value);
                    }
                    return this.HoledPolyCurveArea.Bounds;
                });

            CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1[] holePens = null;

            if (this.HolePens != null)
            {
                holePens = this.HolePens.Select(
                    delegate(HolePen holePen)
                    {
                        if (holePen.IsVisible)
                        {
                            return context.CreatePen(this.States, holePen.Thickness, holePen.DashStyle, holePen.Color, null);
                        }
                        return null;
                    }).ToArray();
            }

            if (pen == null && brush == null)
            {
                if (holePens == null || holePens.All((CyteNo.TrendX.VisualModel.Devices.Direct2D1.ElementPenFragmentDirect2D1 holePen) => holePen == null))
                {
                    return;
                }
            }
            CyteNo.TrendX.Math.Geometry.Matrix2D? matrix;
            matrix = OperationElementModifier.GetElementToSectionMatrix2D(modifier);
            HoledPolyCurveAreaElementDrawFragmentDirect2D1 holedPolyCurveArea;
            holedPolyCurveArea = new HoledPolyCurveAreaElementDrawFragmentDirect2D1(brush, pen, holePens, matrix, this.HoledPolyCurveArea);
            context.AddFragment(holedPolyCurveArea);
        }
        #endregion
        #endregion

        #region 枠取り
        /// <summary>
        /// GetBoundsElementOperation.GetMatrix2D combines the modifier and the optional extra
        /// matrix into one optional matrix. The result then comes from one of four geometry
        /// queries: rough or exact bounds, each untransformed when there is no matrix and
        /// transformed when there is one. For example, requiresExact false with no matrix returns
        /// RoughBounds, which is the case UpdateRender uses. requiresExact true with a matrix
        /// returns GetTransformedBounds.
        /// </summary>
        private CyteNo.TrendX.Math.Geometry2D.Rect2D GetBoundsCore(bool requiresExact, OperationElementModifier modifier, CyteNo.TrendX.Math.Geometry.Matrix2D? matrix2D)
        {
            CyteNo.TrendX.Math.Geometry.Matrix2D? actualMatrix = GetBoundsElementOperation.GetMatrix2D(modifier, matrix2D);

            if (!requiresExact)
            {
                if (!actualMatrix.HasValue)
                {
                    return this.HoledPolyCurveArea.RoughBounds;
                }
                else
                {
                    return this.HoledPolyCurveArea.GetTransformedRoughBounds(actualMatrix.Value);
                }
            }

            if (!actualMatrix.HasValue)
            {
                return this.HoledPolyCurveArea.Bounds;
            }
            else
            {
                return this.HoledPolyCurveArea.GetTransformedBounds(actualMatrix.Value);
            }
        }
        #endregion

        #region Variables
        /// <summary>
        /// These are fields, not properties, so the SetPen handler can pass them to the operation
        /// by ref. Zero is the default for each of them, and SaveCore does not write a zero value.
        /// </summary>
        public uint PenThickness,
            PenDashStyle,
            PenColor;

        /// <summary>
        /// May be null. Cloning, saving, debug output and the null check in Draw all allow for
        /// that, and SetMaterial replaces it through a ref argument.
        /// </summary>
        public Material Material;

        /// <summary>
        /// Null means there are no hole pens and is the value LoadCore starts from. SetGeometries
        /// sets it to null when its length no longer matches the hole count of a new geometry.
        /// </summary>
        public HolePen[] HolePens;
        /// <summary>
        /// LoadCore always leaves a non-null instance here. The Translate, Scale, Transform2D and
        /// ChangeCoordinateSystem handlers change it in place rather than replacing it.
        /// </summary>
        public CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D HoledPolyCurveArea;
        #endregion


        #region 操作

        #region GetBounds
        /// <summary>
        /// Reports bounds computed with the operation's own matrix and exactness flag, tagged as
        /// accurate bounds for the whole element, and always returns true.
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            bool requireExact = operation.RequiresExact;
            CyteNo.TrendX.Math.Geometry2D.Rect2D bounds = this.GetBoundsCore(requireExact, modifier, operation.Matrix2D);
            operation.SetBounds(bounds, ElementBoundsPurpose.WholeAccurate, requireExact, false);
            return true;
        }
        #endregion

        #region Get/SetPen
        /// <summary>
        /// Adds the outline pen first, then every hole pen in array order, including invisible
        /// ones. With two hole pens the operation receives three entries.
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            operation.Add(this.PenThickness, this.PenDashStyle, this.PenColor);
            if (this.HolePens != null)
            {
                CyteNo.TrendX.VisualModel.Elements.Standard2D.HoledPolyCurveArea2DElement.HolePen[] holePens;
                holePens = HolePens;
                for (int index = 0; index < holePens.Length; index++)
                {
                    HolePen holePen;
                    holePen = holePens[index];
                    operation.Add(holePen.Thickness, holePen.DashStyle, holePen.Color);
                }
            }
            return true;
        }
        /// <summary>
        /// Applies the operation to the three outline pen fields by ref, then to each hole pen in
        /// turn. Hole visibility flags are never changed here.
        /// </summary>
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            int holePensIndex;

            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);

            if (this.HolePens != null)
            {
                for (holePensIndex = 0;
                    holePensIndex < this.HolePens.Length;
                    holePensIndex++)
                {
                    // Properties of a struct cannot be passed by ref, so each value is copied to a
                    // local, updated, and written back. Writing through the indexed array element
                    // changes the stored pen, whereas writing to a copied HolePen variable would
                    // not.
                    uint thickness = this.HolePens[holePensIndex].Thickness;
                    uint dashStyle = this.HolePens[holePensIndex].DashStyle;
                    uint color = this.HolePens[holePensIndex].Color;

                    operation.Apply(ref thickness, ref dashStyle, ref color);

                    this.HolePens[holePensIndex].Thickness = thickness;
                    this.HolePens[holePensIndex].DashStyle = dashStyle;
                    this.HolePens[holePensIndex].Color = color;
                }
            }

            return true;
        }
        #endregion

        #region Get/SetMaterial
        /// <summary>
        /// Hands the material, which may be null, to the operation and reports success.
        /// </summary>
        protected bool OperateCore(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.Act(this.Material);
            return true;
        }
        protected bool OperateCore(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(this.Material);
            return true;
        }
        /// <summary>
        /// The field is passed by ref, so the operation can replace the element's material
        /// directly.
        /// </summary>
        protected bool OperateCore(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.UpdateMaterial(ref this.Material);
            return true;
        }
        #endregion

        #region EnumeratePrimitive2D
        /// <summary>
        /// Each loop in Loops goes to the operation as a closed area with the element's material.
        /// The |= operator does not short-circuit, so Act runs for every loop even after one
        /// reports a change. The result is true if any call returned true.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            bool hasChangedMaterial = false;
            foreach (CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D loop in this.HoledPolyCurveArea.Loops)
            {
                hasChangedMaterial |= operation.Act(modifier, loop, true, this.Material);
            }

            return hasChangedMaterial;
        }
        #endregion

        #region HitTest2D
        /// <summary>
        /// Hit testing is handled by the shared 2D implementer, which receives this element.
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return CyteNo.TrendX.VisualModel.Base2D.HitTest2DElementImplementer.Operate(operation, modifier, this);
        }
        #endregion

        #region ChangeCoordinateSystem
        /// <summary>
        /// When the modifier yields no actual matrix, the geometry is left unchanged and false is
        /// returned. Otherwise the area is transformed in place and true is returned.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Math.Geometry.Matrix2D? matrix = operation.GetActualMatrix(modifier);
            if (matrix.HasValue)
            {
                HoledPolyCurveArea.Transform(matrix.Value);
                return true;
            }
            return false;
        }
        #endregion

        #region Translate
        /// <summary>
        /// Moves each point's Position by the vector in place, through a ref local that points at
        /// the array entry. For example, a point at (1, 2) moved by (3, -1) ends at (4, 1). Loops
        /// whose Points is null are skipped, and no field of a point other than Position is
        /// touched.
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Math.Geometry.Vector2 translationVector2D;
            translationVector2D = operation.GetTranslationVector2D(modifier);
            foreach (CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D curve in this.HoledPolyCurveArea.Loops)
            {
                if (curve.Points == null)
                {
                    continue;
                }
                for (int index = 0; index < curve.Points.Length; index++)
                {
                    ref CyteNo.TrendX.Math.Geometry2D.PolyCurvePoint2D polyCurvePoint2D = ref curve.Points[index];
                    polyCurvePoint2D.Position = polyCurvePoint2D.Position + translationVector2D;
                }
            }
            return true;
        }
        #endregion

        #region TransformScale
        /// <summary>
        /// The scaling matrix built from the operation and the modifier is applied in place to the
        /// whole area.
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Math.Geometry.Matrix2D matrix2D = operation.GetScalingMatrix2D(modifier);
            HoledPolyCurveArea.Transform(matrix2D);
            return true;
        }
        #endregion

        #region Transform2D
        /// <summary>
        /// Unlike ChangeCoordinateSystem, this matrix is not optional, so the transform is always
        /// applied and true is returned.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Math.Geometry.Matrix2D matrix;
            matrix = operation.GetActualMatrix(modifier);
            HoledPolyCurveArea.Transform(matrix);
            return true;
        }
        #endregion

        #region Get/SetGeometries
        /// <summary>
        /// Returns a clone, so the caller can edit the geometry without changing this element.
        /// </summary>
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            operation.Geometries.Add(this.HoledPolyCurveArea.Clone());
            return true;
        }
        /// <summary>
        /// Takes the first queued geometry off the list even when it is not a holed area; in that
        /// case it returns false and leaves the element unchanged. An accepted geometry is stored
        /// as given. Hole pens are kept only when they still fit: a geometry with null holes clears
        /// them, and a length mismatch also clears them, for example three pens against two holes.
        /// Equal counts keep the pens unchanged.
        /// </summary>
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            Object geometry;
            geometry = operation.Geometries[0];
            operation.Geometries.RemoveAt(0);
            if (!(geometry is CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D))
            {
                return false;
            }
            HoledPolyCurveArea =
              (CyteNo.TrendX.Math.Geometry2D.HoledPolyCurveArea2D)geometry;
            if (HolePens == null)
            {
                return true;
            }
            if (this.HoledPolyCurveArea.Holes == null)
            {
                HolePens = null;
                return true;
            }
            if (HolePens.Length != HoledPolyCurveArea.Holes.Length)
            {
                HolePens = null;
            }
            return true;
        }
        #endregion

        #region Track
        /// <summary>
        /// Adds trackers for the frame, then for each hole, passing a running point offset so that
        /// each point gets a distinct index across all loops. With a frame of 4 points and holes of
        /// 3 and 5 points, the offsets are 0, 4 and 7. The Track handler below uses the same
        /// offsets, so both must visit the loops in the same order.
        /// </summary>
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D curve;
            CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D[] holeds;

            int pointTypeCount;
            bool hasChanged = false;
            curve = this.HoledPolyCurveArea.Frame;
            holeds = this.HoledPolyCurveArea.Holes;
            pointTypeCount = 0;
            hasChanged = false;
            PolyCurve2DElement.AddTrackers(
                operation,
                modifier,
                curve.Points,
                curve.Edges,
                true,
                pointTypeCount);

            pointTypeCount += curve.Points.Length;

            if (holeds != null)
            {
                foreach (CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D hole in holeds)
                {
                    hasChanged |= PolyCurve2DElement.AddTrackers(
                           operation,
                           modifier,
                           hole.Points,
                           hole.Edges,
                           true,
                           pointTypeCount);

                    pointTypeCount += hole.Points.Length;
                }
            }

            return hasChanged;
        }
        /// <summary>
        /// Offers the frame points to the operation first, then each hole's points, with the same
        /// running offsets as GetTrackers. It stops at the first loop whose Track call returns
        /// true. The method returns true in every case.
        /// </summary>
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier)
        {
            int pointTypeCount;
            CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D curve;
            CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D[] holeds;

            curve = this.HoledPolyCurveArea.Frame;
            holeds = this.HoledPolyCurveArea.Holes;
            pointTypeCount = 0;
            if (PolyCurve2DElement.Track(
                    operation,
                    modifier,
                    curve.Points,
                    true,
                    pointTypeCount))
            {
                return true;
            }
            pointTypeCount += curve.Points.Length;
            if (holeds == null)
            {
                return true;
            }
            foreach (CyteNo.TrendX.Math.Geometry2D.PolyCurveArea2D hole in holeds)
            {
                if (PolyCurve2DElement.Track(operation, modifier, hole.Points, true, pointTypeCount))
                {
                    return true;
                }
                pointTypeCount += hole.Points.Length;
            }

            return true;
        }
        #endregion

        #region DisassembleMaterial2D
        /// <summary>
        /// Reports the material together with a bounds callback. The callback returns exact area
        /// bounds, transformed when a matrix is given, which is the same rule the brush callbacks
        /// in Draw follow.
        /// </summary>
        protected bool OperateCore(CyteNo.TrendX.VisualModel.Base2D.DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            operation.AddMaterial(
                this.Material,
                modifier,
                delegate(CyteNo.TrendX.Math.Geometry.Matrix2D? matrix)
                {
                    if (matrix == null)
                    {
                        return this.HoledPolyCurveArea.Bounds;
                    }
                    return this.HoledPolyCurveArea.GetTransformedBounds(matrix.Value);
                });
            return true;
        }
        #endregion

        #region Disassemble
        /// <summary>
        /// Adds a clone when the operation asks for cloned standard elements, and otherwise this
        /// instance itself. In the second case, later changes to the added element are changes to
        /// this one.
        /// </summary>
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            Element element;
            if (operation.ClonesStandardElement)
            {
                element = this.Clone();
            }
            else
            {
                element = this;
            }
            operation.AddElement(element);
            return true;
        }
        #endregion

        #region GetInformation
        /// <summary>
        /// The count entry is the number of frame edges, and the two coordinate entries are the
        /// first frame point's X and Y, formatted with the label notation. When the frame's Points
        /// array is null, all three values stay null. An empty array gives a count but null
        /// coordinates. Entries are added in a fixed order: type, layer, figure, the three pen
        /// values, the count, then X and Y.
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            CyteNo.TrendX.Data.NotationManager.OutputNotation notation;
            string countAsString, xAsString, yAsString;

            notation = operation.GetNotation(CyteNo.TrendX.Data.NotationManager.NotationPurpose.Label);

            countAsString = null;
            xAsString = null;
            yAsString = null;
            if (this.HoledPolyCurveArea.Frame.Points != null)
            {
                int count =
                    Enumerable.Count<object>(this.HoledPolyCurveArea.Frame.Edges);
                countAsString = count.ToString();
                if (this.HoledPolyCurveArea.Frame.Points.Length > 0)
                {
                    CyteNo.TrendX.Math.Geometry.Vector2 vector;
                    vector = this.HoledPolyCurveArea.Frame.Points[0].Position;
                    xAsString = notation.ToString(vector.X);
                    yAsString = notation.ToString(vector.Y);
                }
            }
            operation.AddInformation(Resources.Type, Resources.HoledPolyCurveArea2D);
            operation.AddLayerInformation(base.Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation(Resources.Holeds, countAsString);
            operation.AddInformation(Resources.HoledPolyCurveArea, xAsString);
            operation.AddInformation(Resources.HoledPolyCurveArea, yAsString);
            return true;
        }
        #endregion

        #region Operate
        /// <summary>
        /// Tests the operation against each supported type in order and passes it to the first
        /// typed handler it matches. Because is also matches derived types, an operation derived
        /// from a listed type goes to the earliest check it passes. Any other operation goes to the
        /// base class, and the handler's return value is passed back unchanged.
        /// </summary>
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier)
        {
            if (operation is GetBoundsElementOperation)
            {
                return this.OperateCore((GetBoundsElementOperation)operation, modifier);
            }
            if (operation is GetPensElementOperation)
            {
                return this.OperateCore((GetPensElementOperation)operation, modifier);
            }
            if (operation is SetPenElementOperation)
            {
                return this.OperateCore((SetPenElementOperation)operation, modifier);
            }
            if (operation is EnumerateMaterials2DElementOperation)
            {
                return this.OperateCore((EnumerateMaterials2DElementOperation)operation, modifier);
            }
            if (operation is GetMaterial2DElementOperation)
            {
                return this.OperateCore((GetMaterial2DElementOperation)operation, modifier);
            }
            if (operation is SetMaterial2DElementOperation)
            {
                return this.OperateCore((SetMaterial2DElementOperation)operation, modifier);
            }
            if (operation is CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation)
            {
                return this.OperateCore((CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation)operation, modifier);
            }
            if (operation is HitTestElementOperation)
            {
                return this.OperateCore((HitTestElementOperation)operation, modifier);
            }
            if (operation is CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation)
            {
                return this.OperateCore((CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation)operation, modifier);
            }
            if (operation is TranslateElementOperation)
            {
                return this.OperateCore((TranslateElementOperation)operation, modifier);
            }
            if (operation is ScaleElementOperation)
            {
                return this.OperateCore((ScaleElementOperation)operation, modifier);
            }
            if (operation is CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation)
            {
                return this.OperateCore((CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation)operation, modifier);
            }
            if (operation is GetGeometriesElementOperation)
            {
                return this.OperateCore((GetGeometriesElementOperation)operation, modifier);
            }
            if (operation is SetGeometriesElementOperation)
            {
                return this.OperateCore((SetGeometriesElementOperation)operation, modifier);
            }
            if (operation is GetTrackersElementOperation)
            {
                return this.OperateCore((GetTrackersElementOperation)operation, modifier);
            }
            if (operation is TrackElementOperation)
            {
                return this.OperateCore((TrackElementOperation)operation, modifier);
            }
            if (operation is CyteNo.TrendX.VisualModel.Base2D.DisassembleMaterial2DElementOperation)
            {
                return this.OperateCore((CyteNo.TrendX.VisualModel.Base2D.DisassembleMaterial2DElementOperation)operation, modifier);
            }
            if (operation is DisassembleElementOperation)
            {
                return this.OperateCore((DisassembleElementOperation)operation, modifier);
            }
            if (operation is GetInformationElementOperation)
            {
                return this.OperateCore((GetInformationElementOperation)operation, modifier);
            }
            return base.OperateCore(operation, modifier);
        }
        #endregion

        #region Operate Obsolete

        // 名前変更により廃止予定。
        #region GetBounds
        [System.Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier)
        {
            // Each Operate overload in this region only forwards to the OperateCore overload for
            // the same operation type, and is hidden from editor browsing. Overload resolution
            // picks the typed OperateCore, not the ElementOperation dispatcher, because the
            // argument's static type matches it exactly.
            return OperateCore(operation, modifier);
        }
        #endregion

        #region Get/SetPen
        [System.Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [System.Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region Get/SetMaterials
        [System.Obsolete("OperateCore(EnumerateMaterials2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(EnumerateMaterials2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [System.Obsolete("OperateCore(GetMaterial2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [System.Obsolete("OperateCore(SetMaterial2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(SetMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region EnumeratePrimitive2D
        [System.Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region HitTest2D
        [System.Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region ChangeCoordinateSystem
        [System.Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion

        #region Translate
        [System.Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region TransformScale
        [System.Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region Transform2D
        [System.Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.Transform2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion

        #region Get/SetGeometries
        [System.Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }

        [System.Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region Track
        [System.Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        [System.Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region DisassembleMaterial2D
        [System.Obsolete("OperateCore(DisassembleMaterial2DElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(CyteNo.TrendX.VisualModel.Base2D.DisassembleMaterial2DElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion
        #region Disassemble
        [System.Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion

        #region GetInformation
        [System.Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")] [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier)
        {
            return OperateCore(operation, modifier);
        }
        #endregion

        #endregion

        #endregion

        #endregion
    }
}
