/*
 * Models a dimension drawn along an elliptical arc, with a start and an end terminal, two
 * reference lines and a text label, each switched on by a bit in Component. The element saves
 * itself to XML attributes and child elements and loads itself back from them. It clones itself
 * with its text component cloned, and draws through one of four device overloads that each add a
 * single terminal arc fragment and then draw the references and text. Every other request arrives
 * as an ElementOperation and is routed by type to a specific OperateCore overload for bounds,
 * pens, fonts, text, primitives, hit testing, transforms, geometry, trackers and dragging.
 * Terminals are kept as shares of the arc's trim, so transforms and moves change only the arc, the
 * references and the text, and the handle tags set by GetTrackersElementOperation are the cases
 * TrackElementOperation switches on, so those two must change together.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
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
    /// <summary>
    /// 円弧に沿ったディメンションを提供します。
    /// </summary>
    /// <remarks>
    /// <para>
    /// <see cref="ArcDimension2DElement"/> は、円弧に沿ったディメンションを提供します。
    /// </para>
    /// </remarks>
    public class ArcDimension2DElement : Dimension2DElement {
        #region フィールド定義

        /// <summary>
        /// ディメンション円弧を取得または設定されます。
        /// </summary>
        public EllipticalArc2D EllipticalArc;

        /// <summary>
        /// ディメンション構成要素を取得または設定されます。開始端子コンポーネントです。
        /// </summary>
        public DimensionTerminal2DElementComponent Terminal0;

        /// <summary>
        /// ディメンション構成要素を取得または設定されます。終了端子コンポーネントです。
        /// </summary>
        public DimensionTerminal2DElementComponent Terminal1;

        /// <summary>
        /// ディメンション構成要素を取得または設定されます。開始参照線コンポーネントです。
        /// </summary>
        public DimensionReference2DElementComponent Reference0;

        /// <summary>
        /// ディメンション構成要素を取得または設定されます。終了参照線コンポーネントです。
        /// </summary>
        public DimensionReference2DElementComponent Reference1;

        /// <summary>
        /// ディメンション構成要素を取得または設定されます。文字列コンポーネントです。
        /// </summary>
        public Text2DElementComponent Text;

        #endregion

        /// <summary>
        /// <see cref="ArcDimension2DElement"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        protected ArcDimension2DElement(ElementFactory factory, ElementStates states, ElementHeader header, DimensionPurpose purpose, DimensionComponents2D component, uint penThickness, uint penDashStyle, uint penColor, EllipticalArc2D ellipticalArc, DimensionTerminal2DElementComponent terminal0, DimensionTerminal2DElementComponent terminal1, DimensionReference2DElementComponent reference0, DimensionReference2DElementComponent reference1, Text2DElementComponent text)
            : base(factory, states, header, purpose, component, penThickness, penDashStyle, penColor) {
            // The constructor stores each component as passed; CloneCore relies on this to rebuild
            // an element with only the text component replaced by its clone.
            this.EllipticalArc = ellipticalArc;
            this.Terminal0 = terminal0;
            this.Terminal1 = terminal1;
            this.Reference0 = reference0;
            this.Reference1 = reference1;
            this.Text = text;
        }

        /// <summary>
        /// <see cref="ArcDimension2DElement"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        protected ArcDimension2DElement(ElementFactory factory)
            : base(factory) {
        }

        /// <summary>
        /// <see cref="ArcDimension2DElement"/> クラスの新しいインスタンスを初期化します。
        /// </summary>
        public ArcDimension2DElement()
            : this(ArcDimension2DElementFactory.Instance) {
        }

        #region インターフェイスの実装

        /// <summary>
        /// Builds the copy through the full constructor with the same factory, states, header,
        /// purpose, component bits and pen values; only the text component goes through its own
        /// Clone(), while the arc, terminals and references are handed on as they are.
        /// </summary>
        protected override Element CloneCore() {
            // 文字列を複製する。
            Text2DElementComponent text = this.Text.Clone();

            return new ArcDimension2DElement(base.Factory, this.States, this.Header, this.Purpose, this.Component, this.PenThickness, this.PenDashStyle, this.PenColor, this.EllipticalArc, this.Terminal0, this.Terminal1, this.Reference0, this.Reference1, text);
        }

        /// <summary>
        /// Takes resource state from the source element into this one; the text component is the
        /// only member with resources here. The cast throws InvalidCastException when the source is
        /// not an ArcDimension2DElement.
        /// </summary>
        protected override void CloneResource(Element source) {
            ArcDimension2DElement element = (ArcDimension2DElement)source;

            this.Text.CloneResource(element.Text);
        }

        // ハンドルと実リソースを開放する。
        public override void DisposeResource(ResourceDisposeContext context, bool completely) {
            // The text component's resources are released before the base class releases its own,
            // and both get the same context and completely flag.
            this.Text.DisposeResource(context, completely);
            base.DisposeResource(context, completely);
        }

        /// <summary>
        /// Base attributes are written first, then the arc as one attribute and each component
        /// under its own name; LoadCore matches exactly these names, so renaming one here needs the
        /// same change there.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element) {
            base.SaveCore(storer, element);

            // LoadCore reads this text back with EllipticalArc2D.TryParse, so the ToString() form
            // and the parser have to stay in step.
            element.SetAttribute("EllipticalArc", this.EllipticalArc.ToString());
            this.Terminal0.WriteXml(storer, element, "Terminal0");
            this.Terminal1.WriteXml(storer, element, "Terminal1");
            // Terminals are written with WriteXml, references with SaveToDocument and the text
            // with Save; LoadCore calls the matching ReadXml, LoadFromDocument and Load.
            this.Reference0.SaveToDocument(storer, element, "Reference0");
            this.Reference1.SaveToDocument(storer, element, "Reference1");
            this.Text.Save(storer, element, "Text");
        }

        protected override void LoadCore(DocumentLoader loader, XmlElement element) {
            // Base attributes are loaded before any of this element's own members are touched.
            base.LoadCore(loader, element);

            // 初期化子を設定する。
            this.EllipticalArc = default(EllipticalArc2D);
            // Every member is reset to its default before parsing, so any attribute or child
            // element absent from the XML leaves that member at its default rather than at the
            // value it held before loading.
            this.Terminal0 = default(DimensionTerminal2DElementComponent);
            this.Terminal1 = default(DimensionTerminal2DElementComponent);
            this.Reference0 = default(DimensionReference2DElementComponent);
            this.Reference1 = default(DimensionReference2DElementComponent);
            this.Text = default(Text2DElementComponent);

            // 名前を取得する。
            object ellipticalArc = loader.GetAtomizedName("EllipticalArc");
            // The atomized names are fetched once, so that each attribute and child name below can
            // be matched by reference instead of by comparing string contents.
            object terminal0 = loader.GetAtomizedName("Terminal0");
            object terminal1 = loader.GetAtomizedName("Terminal1");
            object reference0 = loader.GetAtomizedName("Reference0");
            object reference1 = loader.GetAtomizedName("Reference1");
            object text = loader.GetAtomizedName("Text");

            // 属性を解析する。
            foreach (XmlAttribute attribute in element.Attributes) {
                // The for(;;) runs at most once per attribute; break serves as an early exit, as
                // when TryParse fails, and the closing break ends the single pass. Attributes with
                // any other name are ignored.
                for (; ; ) {
                    object name = attribute.Name;

                    string value = attribute.Value;
                    // Both sides are typed object, so == compares references; it matches only when
                    // the loader returns the same string instance the XML document uses for the
                    // attribute name.
                    if (name == ellipticalArc) {
                        EllipticalArc2D ellipticalArcValue;
                        // When the text does not parse, EllipticalArc keeps the default set above
                        // and loading carries on without reporting an error.
                        if (!EllipticalArc2D.TryParse(value, out ellipticalArcValue))
                            break;

                        // 変数に格納する。
                        this.EllipticalArc = ellipticalArcValue;
                    }
                    break;
                }
            }

            // 子要素を解析する。
            foreach (XmlNode childNode in element.ChildNodes) {
                // Same single-pass pattern as for attributes; comments, whitespace and other
                // non-element nodes are skipped by the first check, so the cast below only ever
                // sees element nodes.
                for (; ; ) {
                    if (childNode.NodeType != XmlNodeType.Element)
                        break;
                    XmlElement childElement = (XmlElement)childNode;
                    object name = childElement.Name;
                    // Each recognised child resets its member to default before reading, so when
                    // the same name appears twice the later element wins instead of merging with
                    // the earlier one. Child elements with other names are ignored.
                    if (name == terminal0) {
                        this.Terminal0 = default(DimensionTerminal2DElementComponent);
                        this.Terminal0.ReadXml(loader, childElement);
                    } else if (name == terminal1) {
                        this.Terminal1 = default(DimensionTerminal2DElementComponent);
                        this.Terminal1.ReadXml(loader, childElement);
                    } else if (name == reference0) {
                        this.Reference0 = default(DimensionReference2DElementComponent);
                        this.Reference0.LoadFromDocument(loader, childElement);
                    } else if (name == reference1) {
                        this.Reference1 = default(DimensionReference2DElementComponent);
                        this.Reference1.LoadFromDocument(loader, childElement);
                    } else if (name == text) {
                        this.Text = default(Text2DElementComponent);
                        this.Text.Load(loader, childElement);
                    }
                    break;
                }
            }
        }

        #endregion

        #region デバッグ向け処理

        /// <summary>
        /// Writes the base debug output, then the arc as one paragraph and each component inside
        /// its own named section, in the same order SaveCore writes them.
        /// </summary>
        public override void OutputDebugDocument(DebuggeeDocumentator documentator) {
            base.OutputDebugDocument(documentator);

            documentator.AddParagraph("EllipticalArc", this.EllipticalArc);
            documentator.BeginSection("Terminal0");
            this.Terminal0.WriteDebugParagraph(documentator);
            documentator.EndSection();
            documentator.BeginSection("Terminal1");
            this.Terminal1.WriteDebugParagraph(documentator);
            documentator.EndSection();
            documentator.BeginSection("Reference0");
            this.Reference0.AddDebugParagraphs(documentator);
            documentator.EndSection();
            documentator.BeginSection("Reference1");
            this.Reference1.AddDebugParagraphs(documentator);
            documentator.EndSection();
            documentator.BeginSection("Text");
            this.Text.OutputDebugDocument(documentator);
            documentator.EndSection();
        }

        #endregion

        /// <summary>
        /// 指定したデバイスにて <see cref="ArcDimension2DElement"/> を描画します。
        /// </summary>
        /// <param name="context">描画に使用するコンテキスト。</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:引数を検証します", Justification = "<保留中>")]
        public override void Draw(ElementDrawContext context, OperationElementModifier modifier) {
            // 既定実装を呼び出す。
            base.Draw(context, modifier);

            // デバイスごとのディスパッチを行う。
            if (context is ElementDrawContextDirect3D112D) {
                // base.Draw runs first, then the first context type that matches gets its device
                // overload; a context of none of these four types gets only what base.Draw
                // produced. The Gdi2D branch is last, so it needs no return.
                Draw((ElementDrawContextDirect3D112D)context, modifier);
                return;
            }
            if (context is ElementDrawContextDirect2D1) {
                Draw((ElementDrawContextDirect2D1)context, modifier);
                return;
            }
            if (context is ElementDrawContextWpf2D) {
                Draw((ElementDrawContextWpf2D)context, modifier);
                return;
            }
            if (context is ElementDrawContextGdi2D) {
                Draw((ElementDrawContextGdi2D)context, modifier);
            }
        }

        #region デバイスごとの描画処理

        /// <summary>
        /// Builds the drawing for ElementDrawContextDirect3D112D. Under the Normal condition bit a
        /// pen is created and, if it is not null, one terminal arc fragment holding the arc and
        /// both terminals is added; the reference lines are drawn under the same condition even
        /// when the pen is null. The text is drawn whenever its component bit is set, whatever the
        /// condition.
        /// </summary>
        private void Draw(ElementDrawContextDirect3D112D context, OperationElementModifier modifier) {
            Model model = context.Model;
            // The matrix is nullable; when it has no value, no point, direction or arc below is
            // transformed.
            Matrix2D? transform = modifier.GetElementToSectionMatrix2D();

            if ((context.Condition & ElementDrawCondition2D.Normal) != 0) {
                // ペンを作成する。
                ElementPenFragmentDirect3D112D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);

                if (pen != null) {
                    // 円弧を取得する。
                    EllipticalArc2D ellipse = EllipticalArc;
                    if (transform.HasValue) {
                        // The terminal points further down are computed from the EllipticalArc
                        // field, not from this local ellipse, and are transformed point by point.
                        ellipse.Transform(transform.Value);
                    }

                    // ヌルターミネータの区間を設定する。
                    Vector2? nullPosition0, nullPosition1;
                    // GetLinePositions turns the two terminal positions into optional (X, Y)
                    // pairs; each present pair becomes an AngleRange below and each absent one
                    // leaves its range null.
                    GetLinePositions(Terminal0.Position, Terminal1.Position, out nullPosition0, out nullPosition1);

                    // 楕円を取得する。
                    Ellipse2D ellipse1 = ellipse.GetEllipse();

                    AngleRange? angleRange0 = null, angleRange1 = null;
                    if (nullPosition0.HasValue) {
                        // X places the start and Y the length of the range as shares of the trim
                        // size, counted from the trim origin; for example Trim.Origin 0.5,
                        // Trim.Size 2 and a pair (0.1, 0.2) give a range starting at 0.7 with size
                        // 0.4.
                        angleRange0 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition0.Value.X, ellipse.Trim.Size * nullPosition0.Value.Y);
                    }
                    if (nullPosition1.HasValue) {
                        angleRange1 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition1.Value.X, ellipse.Trim.Size * nullPosition1.Value.Y);
                    }

                    // 端子を設定する。
                    TerminalType terminalType0 = default(TerminalType), terminalType1 = default(TerminalType);
                    // A terminal whose component bit is off keeps these values: the default
                    // terminal type with a zero point, size and angle.
                    Vector2 terminalPoint0 = Vector2.Zero, terminalPoint1 = Vector2.Zero;
                    double terminalSize0 = 0, terminalSize1 = 0;
                    double terminalRad0 = 0, terminalRad1 = 0;

                    if ((Component & DimensionComponents2D.Terminal0) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal0);
                        // The start terminal sits at the share Position of the trim counted from
                        // Trim.Start; for example Start 0, Size π and Position 0.25 give the
                        // parameter 0.25π.
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * Terminal0.Position;
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        // The tangent is negated at the start terminal and left as is at the end
                        // terminal, so the two terminal angles point in opposite directions along
                        // the arc.
                        Vector2 terminalVector = -EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            // Point and direction are transformed separately, the direction with
                            // TransformVector, before its angle is read, so a mirroring or skewing
                            // matrix changes the angle along with the point.
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType0 = Terminal0.Type;
                        terminalPoint0 = terminalPoint;
                        terminalSize0 = terminalSize;
                        terminalRad0 = terminalVector.Angle;
                    }
                    if ((Component & DimensionComponents2D.Terminal1) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal1);
                        // The end terminal uses 1 - Position, so its Position is counted back from
                        // the far end of the trim; with Start 0, Size π and Position 0.25 the
                        // parameter is 0.75π.
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * (1 - Terminal1.Position);
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType1 = Terminal1.Type;
                        terminalPoint1 = terminalPoint;
                        terminalSize1 = terminalSize;
                        terminalRad1 = terminalVector.Angle;
                    }

                    // 円弧を設定する。
                    TerminalArcElementDrawFragmentDirect3D112D fragment = new TerminalArcElementDrawFragmentDirect3D112D(pen, ellipse1, angleRange0, angleRange1, terminalType0, terminalPoint0, terminalSize0, terminalRad0, terminalType1, terminalPoint1, terminalSize1, terminalRad1);
                    // One fragment carries the arc, its two optional null ranges and both
                    // terminals, so they all share the single pen created above.
                    context.AddFragment(fragment);
                }

                // 参照線を更新する。
                if ((Component & DimensionComponents2D.Reference0) != 0) {
                    // Reference lines receive the element's PenColor and the same nullable
                    // transform; no color of their own is used here.
                    Reference0.Draw(context, States, PenColor, transform);
                }
                if ((Component & DimensionComponents2D.Reference1) != 0) {
                    Reference1.Draw(context, States, PenColor, transform);
                }
            }

            // 文字列を更新する。
            if ((Component & DimensionComponents2D.Text) != 0) {
                Text.Draw(context, modifier, States, true);
            }
        }

        /// <summary>
        /// Same steps as the ElementDrawContextDirect3D112D overload, with the Direct2D1 pen and
        /// fragment types; any change to the null range or terminal arithmetic has to be made in
        /// all four device overloads alike.
        /// </summary>
        private void Draw(ElementDrawContextDirect2D1 context, OperationElementModifier modifier) {
            Model model = context.Model;
            Matrix2D? transform = modifier.GetElementToSectionMatrix2D();

            if ((context.Condition & ElementDrawCondition2D.Normal) != 0) {
                // ペンを作成する。
                ElementPenFragmentDirect2D1 pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);

                // A null pen skips the arc fragment and both terminals, while the reference lines
                // below are still drawn.
                if (pen != null) {
                    // 円弧を取得する。
                    EllipticalArc2D ellipse = EllipticalArc;
                    if (transform.HasValue) {
                        ellipse.Transform(transform.Value);
                    }

                    // ヌルターミネータの区間を設定する。
                    Vector2? nullPosition0, nullPosition1;
                    GetLinePositions(Terminal0.Position, Terminal1.Position, out nullPosition0, out nullPosition1);

                    // 楕円を取得する。
                    Ellipse2D ellipse1 = ellipse.GetEllipse();

                    AngleRange? angleRange0 = null, angleRange1 = null;
                    if (nullPosition0.HasValue) {
                        angleRange0 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition0.Value.X, ellipse.Trim.Size * nullPosition0.Value.Y);
                    }
                    if (nullPosition1.HasValue) {
                        angleRange1 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition1.Value.X, ellipse.Trim.Size * nullPosition1.Value.Y);
                    }

                    // 端子を設定する。
                    TerminalType terminalType0 = default(TerminalType), terminalType1 = default(TerminalType);
                    Vector2 terminalPoint0 = Vector2.Zero, terminalPoint1 = Vector2.Zero;
                    double terminalSize0 = 0, terminalSize1 = 0;
                    double terminalRad0 = 0, terminalRad1 = 0;

                    if ((Component & DimensionComponents2D.Terminal0) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal0);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * Terminal0.Position;
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = -EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType0 = Terminal0.Type;
                        terminalPoint0 = terminalPoint;
                        terminalSize0 = terminalSize;
                        terminalRad0 = terminalVector.Angle;
                    }
                    if ((Component & DimensionComponents2D.Terminal1) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal1);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * (1 - Terminal1.Position);
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType1 = Terminal1.Type;
                        terminalPoint1 = terminalPoint;
                        terminalSize1 = terminalSize;
                        terminalRad1 = terminalVector.Angle;
                    }

                    // 円弧を設定する。
                    TerminalArcElementDrawFragmentDirect2D1 fragment = new TerminalArcElementDrawFragmentDirect2D1(pen, ellipse1, angleRange0, angleRange1, terminalType0, terminalPoint0, terminalSize0, terminalRad0, terminalType1, terminalPoint1, terminalSize1, terminalRad1);
                    context.AddFragment(fragment);
                }

                // 参照線を更新する。
                if ((Component & DimensionComponents2D.Reference0) != 0) {
                    Reference0.Draw(context, States, PenColor, transform);
                }
                if ((Component & DimensionComponents2D.Reference1) != 0) {
                    Reference1.Draw(context, States, PenColor, transform);
                }
            }

            // 文字列を更新する。
            if ((Component & DimensionComponents2D.Text) != 0) {
                // The text gets the modifier rather than the matrix, and the same true argument is
                // passed in every device overload.
                Text.Draw(context, modifier, States, true);
            }
        }

        /// <summary>
        /// Same steps again, producing a TerminalArcElementDrawFragmentGdi2D from a Gdi2D pen.
        /// </summary>
        private void Draw(ElementDrawContextGdi2D context, OperationElementModifier modifier) {
            Model model = context.Model;
            Matrix2D? transform = modifier.GetElementToSectionMatrix2D();

            if ((context.Condition & ElementDrawCondition2D.Normal) != 0) {
                // ペンを作成する。
                ElementPenFragmentGdi2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);

                if (pen != null) {
                    // 円弧を取得する。
                    EllipticalArc2D ellipse = EllipticalArc;
                    if (transform.HasValue) {
                        ellipse.Transform(transform.Value);
                    }

                    // ヌルターミネータの区間を設定する。
                    Vector2? nullPosition0, nullPosition1;
                    GetLinePositions(Terminal0.Position, Terminal1.Position, out nullPosition0, out nullPosition1);

                    // 楕円を取得する。
                    Ellipse2D ellipse1 = ellipse.GetEllipse();

                    AngleRange? angleRange0 = null, angleRange1 = null;
                    if (nullPosition0.HasValue) {
                        angleRange0 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition0.Value.X, ellipse.Trim.Size * nullPosition0.Value.Y);
                    }
                    if (nullPosition1.HasValue) {
                        angleRange1 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition1.Value.X, ellipse.Trim.Size * nullPosition1.Value.Y);
                    }

                    // 端子を設定する。
                    TerminalType terminalType0 = default(TerminalType), terminalType1 = default(TerminalType);
                    Vector2 terminalPoint0 = Vector2.Zero, terminalPoint1 = Vector2.Zero;
                    double terminalSize0 = 0, terminalSize1 = 0;
                    double terminalRad0 = 0, terminalRad1 = 0;

                    if ((Component & DimensionComponents2D.Terminal0) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal0);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * Terminal0.Position;
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = -EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType0 = Terminal0.Type;
                        terminalPoint0 = terminalPoint;
                        terminalSize0 = terminalSize;
                        terminalRad0 = terminalVector.Angle;
                    }
                    if ((Component & DimensionComponents2D.Terminal1) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal1);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * (1 - Terminal1.Position);
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType1 = Terminal1.Type;
                        terminalPoint1 = terminalPoint;
                        terminalSize1 = terminalSize;
                        terminalRad1 = terminalVector.Angle;
                    }

                    // 円弧を設定する。
                    TerminalArcElementDrawFragmentGdi2D fragment = new TerminalArcElementDrawFragmentGdi2D(pen, ellipse1, angleRange0, angleRange1, terminalType0, terminalPoint0, terminalSize0, terminalRad0, terminalType1, terminalPoint1, terminalSize1, terminalRad1);
                    context.AddFragment(fragment);
                }

                // 参照線を更新する。
                if ((Component & DimensionComponents2D.Reference0) != 0) {
                    Reference0.Draw(context, States, PenColor, transform);
                }
                if ((Component & DimensionComponents2D.Reference1) != 0) {
                    Reference1.Draw(context, States, PenColor, transform);
                }
            }

            // 文字列を更新する。
            if ((Component & DimensionComponents2D.Text) != 0) {
                Text.Draw(context, modifier, States, true);
            }
        }

        /// <summary>
        /// Same steps again for ElementDrawContextWpf2D, producing a
        /// TerminalArcElementDrawFragmentWpf2D.
        /// </summary>
        private void Draw(ElementDrawContextWpf2D context, OperationElementModifier modifier) {
            Model model = context.Model;
            Matrix2D? transform = modifier.GetElementToSectionMatrix2D();

            if ((context.Condition & ElementDrawCondition2D.Normal) != 0) {
                // ペンを作成する。
                ElementPenFragmentWpf2D pen = context.CreatePen(States, PenThickness, PenDashStyle, PenColor);

                if (pen != null) {
                    // 円弧を取得する。
                    EllipticalArc2D ellipse = EllipticalArc;
                    if (transform.HasValue) {
                        ellipse.Transform(transform.Value);
                    }

                    // ヌルターミネータの区間を設定する。
                    Vector2? nullPosition0, nullPosition1;
                    GetLinePositions(Terminal0.Position, Terminal1.Position, out nullPosition0, out nullPosition1);

                    // 楕円を取得する。
                    Ellipse2D ellipse1 = ellipse.GetEllipse();

                    AngleRange? angleRange0 = null, angleRange1 = null;
                    if (nullPosition0.HasValue) {
                        angleRange0 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition0.Value.X, ellipse.Trim.Size * nullPosition0.Value.Y);
                    }
                    if (nullPosition1.HasValue) {
                        angleRange1 = new AngleRange(ellipse.Trim.Origin + ellipse.Trim.Size * nullPosition1.Value.X, ellipse.Trim.Size * nullPosition1.Value.Y);
                    }

                    // 端子を設定する。
                    TerminalType terminalType0 = default(TerminalType), terminalType1 = default(TerminalType);
                    Vector2 terminalPoint0 = Vector2.Zero, terminalPoint1 = Vector2.Zero;
                    double terminalSize0 = 0, terminalSize1 = 0;
                    double terminalRad0 = 0, terminalRad1 = 0;

                    if ((Component & DimensionComponents2D.Terminal0) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal0);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * Terminal0.Position;
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = -EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType0 = Terminal0.Type;
                        terminalPoint0 = terminalPoint;
                        terminalSize0 = terminalSize;
                        terminalRad0 = terminalVector.Angle;
                    }
                    if ((Component & DimensionComponents2D.Terminal1) != 0) {
                        double terminalSize = GetTerminalSize(model, Terminal1);
                        double trimRate = EllipticalArc.Trim.Start + EllipticalArc.Trim.Size * (1 - Terminal1.Position);
                        Vector2 terminalPoint = EllipticalArc.GetPoint(trimRate);
                        Vector2 terminalVector = EllipticalArc.GetTangentVector(trimRate);
                        if (transform.HasValue) {
                            terminalPoint.TransformPoint(transform.Value);
                            terminalVector.TransformVector(transform.Value);
                        }

                        terminalType1 = Terminal1.Type;
                        terminalPoint1 = terminalPoint;
                        terminalSize1 = terminalSize;
                        terminalRad1 = terminalVector.Angle;
                    }

                    // 円弧を設定する。
                    TerminalArcElementDrawFragmentWpf2D fragment = new TerminalArcElementDrawFragmentWpf2D(pen, ellipse1, angleRange0, angleRange1, terminalType0, terminalPoint0, terminalSize0, terminalRad0, terminalType1, terminalPoint1, terminalSize1, terminalRad1);
                    context.AddFragment(fragment);
                }

                // 参照線を更新する。
                if ((Component & DimensionComponents2D.Reference0) != 0) {
                    Reference0.Draw(context, States, PenColor, transform);
                }
                if ((Component & DimensionComponents2D.Reference1) != 0) {
                    Reference1.Draw(context, States, PenColor, transform);
                }
            }

            // 文字列を更新する。
            if ((Component & DimensionComponents2D.Text) != 0) {
                Text.Draw(context, modifier, States, true);
            }
        }

        #endregion

        #region ElementDrawer2D クラスの上書き

        /// <summary>
        /// 要素の境界矩形を取得します。
        /// </summary>
        protected bool OperateCore(GetBoundsElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            Matrix2D? transform = operation.GetMatrix2D(modifier);

            // 引数を設定する。
            EllipticalArc2D ellipse = this.EllipticalArc;

            // 場所決めが完了しているか否かを設定する。
            bool requiresExact = operation.RequiresExact;

            // 境界矩形を格納する。
            Rect2D bounds = Rect2D.Empty;

            // Bounds are built in layers: enabled references and, when its string is not empty,
            // the text go into one rectangle that every result shares; two copies of it then
            // collect the terminals' rectangles and the arc's bounds. The transform comes from the
            // operation's GetMatrix2D rather than from the modifier alone.
            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                // 境界矩形を更新する。
                Rect2D reference = this.Reference0.GetBounds(transform);
                bounds.Unite(reference);
            }

            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                // 境界矩形を更新する。
                Rect2D reference = this.Reference1.GetBounds(transform);
                bounds.Unite(reference);
            }

            // The text is left out when its string is null or empty, even if the Text bit is set.
            if ((this.Component & DimensionComponents2D.Text) != 0 && !String.IsNullOrEmpty(this.Text.Text)) {
                Rect2D text = this.Text.GetBounds(operation, modifier);
                bounds.Unite(text);
            }

            // From here the shared rectangle splits: bounds1 collects the first rectangle each
            // terminal reports and bounds2 the second.
            Rect2D bounds1 = bounds;
            Rect2D bounds2 = bounds;

            if ((this.Component & DimensionComponents2D.Terminal0) != 0) {
                // 端子点を取得する。
                double trimRate = ellipse.Trim.Start + ellipse.Trim.Size * this.Terminal0.Position;
                Vector2 terminalPoint = ellipse.GetPoint(trimRate);
                if (transform.HasValue) {
                    terminalPoint.TransformPoint(transform.Value);
                }

                // 境界矩形を更新する。
                double terminalSize = GetTerminalSize(operation.Model, this.Terminal0);
                Rect2D rect0, rect1;
                this.Terminal0.GetBounds(terminalPoint, terminalSize, out rect0, out rect1);
                bounds1.Unite(rect0);
                bounds2.Unite(rect1);
            }

            if ((this.Component & DimensionComponents2D.Terminal1) != 0) {
                // 端子点を取得する。
                double trimRate = ellipse.Trim.Start + ellipse.Trim.Size * (1 - this.Terminal1.Position);
                Vector2 terminalPoint = ellipse.GetPoint(trimRate);
                if (transform.HasValue) {
                    terminalPoint.TransformPoint(transform.Value);
                }

                // 境界矩形を更新する。
                double terminalSize = GetTerminalSize(operation.Model, this.Terminal1);
                Rect2D rect0, rect1;
                this.Terminal1.GetBounds(terminalPoint, terminalSize, out rect0, out rect1);
                bounds1.Unite(rect0);
                bounds2.Unite(rect1);
            }

            // 円弧の境界矩形を取得する。
            Rect2D arcBounds;
            Rect2D arcCenterBounds;
            // RequiresExact picks the exact or the rough arc bounds; in every branch
            // arcCenterBounds is those bounds widened to include the ellipse center, transformed
            // when a matrix is present.
            if (requiresExact) {
                if (transform.HasValue) {
                    arcBounds = ellipse.GetTransformedBounds(transform.Value);
                    arcCenterBounds = arcBounds;

                    // 楕円の中心を含むように修正する。
                    arcCenterBounds.Unite(Vector2.TransformPoint(ellipse.Center, transform.Value));
                } else {
                    arcBounds = ellipse.Bounds;
                    arcCenterBounds = arcBounds;

                    // 楕円の中心を含むように修正する。
                    arcCenterBounds.Unite(ellipse.Center);
                }
            } else {
                if (transform.HasValue) {
                    arcBounds = ellipse.GetTransformedRoughBounds(transform.Value);
                    arcCenterBounds = arcBounds;

                    // 楕円の中心を含むように修正する。
                    arcCenterBounds.Unite(Vector2.TransformPoint(ellipse.Center, transform.Value));
                } else {
                    arcBounds = ellipse.RoughBounds;
                    arcCenterBounds = arcBounds;

                    // 楕円の中心を含むように修正する。
                    arcCenterBounds.Unite(ellipse.Center);
                }
            }

            // 境界矩形を更新する。
            bounds1.Unite(arcBounds);
            bounds2.Unite(arcBounds);

            // bounds3 is bounds1 plus the ellipse center, and bounds4 joins bounds2 with bounds3,
            // so bounds4 contains every other rectangle built here.
            Rect2D bounds3 = Rect2D.Unite(bounds1, arcCenterBounds);
            Rect2D bounds4 = Rect2D.Unite(bounds2, bounds3);

            // 境界矩形を設定する。
            const ElementBoundsPurpose MinComponent = ElementBoundsPurpose.RoughDisplayWide;
            const ElementBoundsPurpose MediumComponent = ElementBoundsPurpose.FineDisplayWide;
            const ElementBoundsPurpose MaxComponent = ElementBoundsPurpose.PrintWide;
            // MiscComponents is every bit of All except the three named purposes, so each purpose
            // gets exactly one rectangle: bounds2 for RoughDisplayWide, bounds3 for
            // FineDisplayWide, bounds4 for PrintWide and bounds1 for all the rest.
            const ElementBoundsPurpose MiscComponents = ElementBoundsPurpose.All & ~MinComponent & ~MediumComponent & ~MaxComponent;
            operation.SetBounds(bounds1, MiscComponents, requiresExact, false);
            operation.SetBounds(bounds2, MinComponent, requiresExact, false);
            operation.SetBounds(bounds3, MediumComponent, requiresExact, false);
            operation.SetBounds(bounds4, MaxComponent, requiresExact, false);
            return true;
        }

        /// <summary>
        /// 要素がサポートしているペンの一覧を取得します。
        /// </summary>
        protected bool OperateCore(GetPensElementOperation operation, OperationElementModifier modifier) {
            // The element pen is reported as a full thickness, dash style and color triple; each
            // enabled reference adds only thickness and dash style, matching Draw, which hands the
            // references the element's PenColor.
            operation.Add(PenThickness, PenDashStyle, PenColor);

            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                // 折線のペンを取得する。
                operation.AddThickness(this.Reference0.PenThickness);
                operation.AddDashStyle(this.Reference0.PenDashStyle);
            }

            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                // 折線のペンを取得する。
                operation.AddThickness(this.Reference1.PenThickness);
                operation.AddDashStyle(this.Reference1.PenDashStyle);
            }
            return true;
        }

        /// <summary>
        /// 要素に指定したペンを設定します。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:外部から入ってくる変数を検証します", MessageId = "1", Justification = "<保留中>")]
        protected bool OperateCore(SetPenElementOperation operation, OperationElementModifier modifier) {
            // Apply receives the three pen fields by ref and writes any new values straight into
            // them; the reference components' pens are not changed here.
            operation.Apply(ref this.PenThickness, ref this.PenDashStyle, ref this.PenColor);
            return true;
        }

        /// <summary>
        /// 要素のフォントを取得します。
        /// </summary>
        protected bool OperateCore(GetFontElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // The font is reported together with the angle of the text's alignment rectangle.
            operation.Add(Text.Font, modifier, Text.AlignmentRect.Angle, false);
            return true;
        }

        /// <summary>
        /// 要素のフォントを設定します。
        /// </summary>
        protected bool OperateCore(SetFontElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // When Apply returns false the method returns false and the text keeps its resources;
            // after a change they are released with a null context and completely set to false.
            if (!operation.Apply(ref this.Text.Font, modifier, this.Text.AlignmentRect.Angle, false))
                return false;
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// 要素の文章を取得します。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:引数を検証します", Justification = "<保留中>")]
        protected bool OperateCore(GetTextElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // Only the string and alignment are reported here; GetTextsElementOperation also
            // reports the font and the alignment rectangle.
            operation.Add(Text.Text, Text.Alignment, false);
            return true;
        }

        /// <summary>
        /// 要素に文章を設定します。
        /// </summary>
        protected bool OperateCore(SetTextElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // Same rule as for the font: string and alignment are written by ref, and the text
            // resources are released only when Apply returns true.
            if (!operation.Apply(ref this.Text.Text, ref this.Text.Alignment, false))
                return false;
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// 要素の文章を取得します。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:引数を検証します", Justification = "<保留中>")]
        protected bool OperateCore(GetTextsElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // One TextItem holding font, string, alignment and alignment rectangle is appended;
            // SetTextsElementOperation reads items of the same shape back.
            TextItem text = new TextItem(Text.Font, Text.Text, Text.Alignment, Text.AlignmentRect, false);
            operation.Texts.Add(text);
            return true;
        }

        /// <summary>
        /// 要素に文章を設定します。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:外部から入ってくる変数を検証します", MessageId = "0", Justification = "<保留中>")]
        protected bool OperateCore(SetTextsElementOperation operation, OperationElementModifier modifier) {
            // 構成要素を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0)
                return false;
            // Takes the first item of the shared list and then removes it, so elements handled in
            // turn each consume the next item; the list must hold at least one item whenever the
            // text bit is set. Elements without the text bit return false before touching the
            // list.
            TextItem text = operation.Texts[0];
            text.Apply(ref this.Text.Font, ref this.Text.Text, ref this.Text.Alignment, ref this.Text.AlignmentRect);
            operation.Texts.RemoveAt(0);
            this.Text.DisposeResource(null, false);
            return true;
        }

        /// <summary>
        /// 要素を構成する 2D 図形を列挙します。
        /// </summary>
        protected bool OperateCore(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
            // 列挙する構成要素を決める。
            bool requireTerminal0 = (this.Component & DimensionComponents2D.Terminal0) != 0;
            // Terminals and text follow their component bits for every purpose; reference lines
            // are added only for Select and Snap, and then only when their bits are set.
            bool requireTerminal1 = (this.Component & DimensionComponents2D.Terminal1) != 0;
            bool requireReference0 = false;
            bool requireReference1 = false;
            bool requireText = (this.Component & DimensionComponents2D.Text) != 0;

            switch (operation.Purpose) {
                case EnumeratePrimitives2DPurpose.Select:
                case EnumeratePrimitives2DPurpose.Snap:
                    // 参照線も列挙する。
                    requireReference0 = (this.Component & DimensionComponents2D.Reference0) != 0;
                    requireReference1 = (this.Component & DimensionComponents2D.Reference1) != 0;
                    break;
            }

            // 円弧を列挙する。
            operation.Act(modifier, this.EllipticalArc);

            // 開始端子点を列挙する。
            if (requireTerminal0) {
                // The arc itself was enumerated whatever the component bits; terminal points use
                // the same parameters as Draw and stay untransformed, with the modifier handed to
                // Act.
                double trimRate0 = this.EllipticalArc.Trim.Start + this.EllipticalArc.Trim.Size * this.Terminal0.Position;
                Vector2 projectionPoint = this.EllipticalArc.GetPoint(trimRate0);
                operation.Act(modifier, projectionPoint);
            }

            // 終了端子点を列挙する。
            if (requireTerminal1) {
                double trimRate1 = this.EllipticalArc.Trim.Start + this.EllipticalArc.Trim.Size * (1 - this.Terminal1.Position);
                Vector2 projectionPoint = this.EllipticalArc.GetPoint(trimRate1);
                operation.Act(modifier, projectionPoint);
            }

            // 参照線を列挙する。
            if (requireReference0) {
                Line2D reference = this.Reference0.Line;
                // The line's origin is stored relative to the reference point, so it is shifted by
                // that point before being enumerated; GetTrackersElementOperation uses the same
                // sum for the reference end handle.
                reference.Origin += this.Reference0.Point;
                operation.Act(modifier, reference);
            }

            if (requireReference1) {
                Line2D reference = this.Reference1.Line;
                reference.Origin += this.Reference1.Point;
                operation.Act(modifier, reference);
            }

            // 文字列を列挙する。
            if (requireText) {
                Text.EnumeratePrimitives2D(operation, modifier);
            }
            return true;
        }

        /// <summary>
        /// 画面上の指定した点に最も近いの要素を探します。
        /// </summary>
        protected bool OperateCore(HitTestElementOperation operation, OperationElementModifier modifier) {
            // 当たり判定を行う。
            return HitTest2DElementImplementer.Operate(operation, modifier, this);
        }

        /// <summary>
        /// 要素に対して座標変換を実施します。
        /// </summary>
        protected bool OperateCore(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            Matrix2D? transform = operation.GetActualMatrix(modifier);
            // Without a matrix the operation is not handled: false is returned and nothing
            // changes.
            if (transform == null)
                return false;

            // 行列を取り出す。
            Matrix2D xform = (Matrix2D)transform;

            // 要素に座標変換を実施する。
            this.EllipticalArc.Transform(xform);
            // Terminals are not transformed because they are stored as shares of the arc's trim
            // and are placed on the transformed arc.
            this.Reference0.Transform(xform);
            this.Reference1.Transform(xform);
            this.Text.Transform(xform);
            return true;
        }

        /// <summary>
        /// 要素を並進させます。
        /// </summary>
        protected bool OperateCore(TranslateElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            Vector2 transform = operation.GetTranslationVector2D(modifier);

            // 要素を並進させる。
            EllipticalArc.Center = EllipticalArc.Center + transform;
            // The arc moves through its Center, and the references and text move by the same
            // vector.
            Reference0.Translate(transform);
            Reference1.Translate(transform);
            Text.Translate(transform);
            return true;
        }

        /// <summary>
        /// 要素に対して座標変換を実施します。
        /// </summary>
        protected bool OperateCore(ScaleElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            Matrix2D transform = operation.GetScalingMatrix2D(modifier);

            // 要素に座標変換を実施する。
            this.EllipticalArc.Transform(transform);
            // Same members as for ChangeCoordinateSystem2DElementOperation, but this matrix is not
            // nullable, so it is always applied and true is returned.
            this.Reference0.Transform(transform);
            this.Reference1.Transform(transform);
            this.Text.Transform(transform);
            return true;
        }

        /// <summary>
        /// 要素に対して座標変換を実施します。
        /// </summary>
        protected bool OperateCore(Transform2DElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            Matrix2D transform = operation.GetActualMatrix(modifier);

            // 要素に座標変換を実施する。
            this.EllipticalArc.Transform(transform);
            this.Reference0.Transform(transform);
            this.Reference1.Transform(transform);
            // Only the text takes the operation's direction transform method and adjust range; the
            // arc and references get the matrix alone.
            this.Text.Transform(transform, operation.DirectionTransformMethod, operation.DirectionAdjustRange);
            return true;
        }

        /// <summary>
        /// 要素から他の複数の要素を取り出します。
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:外部から入ってくる変数を検証します", MessageId = "0", Justification = "<保留中>")]
        protected bool OperateCore(DisassembleElementOperation operation, OperationElementModifier modifier) {
            // 分解した要素を追加する。
            Element element;
            // With ClonesStandardElement the output receives a copy made through Clone();
            // otherwise this instance itself is added.
            if (operation.ClonesStandardElement) {
                element = Clone();
            } else {
                element = this;
            }
            operation.AddElement(element);
            return true;
        }

        /// <summary>
        /// 要素の情報を取得します。
        /// </summary>
        protected bool OperateCore(GetInformationElementOperation operation, OperationElementModifier modifier) {
            // 表記オブジェクトを取得する。
            OutputNotation notation = operation.GetNotation(NotationPurpose.Distance);
            // Each value uses the notation for its purpose: Distance for the center, Radius for
            // both radii, Angle for the rotation and trim start, and AngleSize for the trim size.
            OutputNotation notation1 = operation.GetNotation(NotationPurpose.Radius);
            OutputNotation notation2 = operation.GetNotation(NotationPurpose.Angle);
            OutputNotation notation3 = operation.GetNotation(NotationPurpose.AngleSize);

            // 文字列を構築する。
            string xText = notation.ToString(EllipticalArc.Center.X);
            string yText = notation.ToString(EllipticalArc.Center.Y);
            string rText = notation1.ToString(EllipticalArc.Radius.X);
            string sText = notation1.ToString(EllipticalArc.Radius.Y);
            string angleText = notation2.ToString(EllipticalArc.Angle);
            string trimStartText = notation2.ToString(EllipticalArc.Trim.Start);
            string trimSizeText = notation3.ToString(EllipticalArc.Trim.Size);

            // 情報を更新する。
            operation.AddInformation("XamlInternalTypeHelper.a", "XamlInternalTypeHelper.b");
            // Entries are added in a fixed order: a leading labelled pair, layer, figure, the
            // element pen, the arc values, then reference pens and text information when their
            // bits are set.
            operation.AddLayerInformation(Header.Layer);
            operation.AddFigureInformation(modifier);
            operation.AddPenThicknessInformation(PenThickness);
            operation.AddPenDashStyleInformation(PenDashStyle);
            operation.AddPenColorInformation(PenColor);
            operation.AddInformation("Center.X", xText);
            operation.AddInformation("Center.Y", yText);
            operation.AddInformation("Radius.X", rText);
            operation.AddInformation("Radius.Y", sText);
            operation.AddInformation("Angle", angleText);
            operation.AddInformation("Trim.Start", trimStartText);
            operation.AddInformation("Trim.Size", trimSizeText);

            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                // 参照線の情報を取得する。
                operation.AddPenThicknessInformation("XamlInternalTypeHelper.a", Reference0.PenThickness);
                operation.AddPenDashStyleInformation("XamlInternalTypeHelper.a", Reference0.PenDashStyle);
            }

            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                // 参照線の情報を取得する。
                operation.AddPenThicknessInformation("XamlInternalTypeHelper.a", Reference1.PenThickness);
                operation.AddPenDashStyleInformation("XamlInternalTypeHelper.a", Reference1.PenDashStyle);
            }

            if ((this.Component & DimensionComponents2D.Text) != 0) {
                // 文字列の情報を取得する。
                Text.GetInformation(operation, modifier);
            }

            return true;
        }

        /// <summary>
        /// 要素の端子の種類を取得します。
        /// </summary>
        protected bool OperateCore(GetTerminalTypeElementOperation operation, OperationElementModifier modifier) {
            // 開始端子を取得する。
            if ((this.Component & DimensionComponents2D.Terminal0) != 0) {
                // The type falls back to default(TerminalType) when the terminal bit is off, while
                // the size is always the terminal's stored Size.
                operation.AddStartTerminalType(Terminal0.Type);
            } else {
                operation.AddStartTerminalType(default(TerminalType));
            }
            operation.AddStartTerminalSize(Terminal0.Size);

            // 終了端子を取得する。
            if ((this.Component & DimensionComponents2D.Terminal1) != 0) {
                operation.AddEndTerminalType(Terminal1.Type);
            } else {
                operation.AddEndTerminalType(default(TerminalType));
            }
            operation.AddEndTerminalSize(Terminal1.Size);
            return true;
        }

        /// <summary>
        /// 要素に端子の種類を設定します。
        /// </summary>
        protected bool OperateCore(SetTerminalTypeElementOperation operation, OperationElementModifier modifier) {
            // 開始端子を設定する。
            if (operation.StartTerminalType.HasValue) {
                // A non-default type turns the terminal's component bit on and the default type
                // turns it off; the type is stored in either case.
                if (operation.StartTerminalType.Value != default(TerminalType)) {
                    Component |= DimensionComponents2D.Terminal0;
                } else {
                    Component &= ~DimensionComponents2D.Terminal0;
                }
                Terminal0.Type = operation.StartTerminalType.Value;
            }
            if (operation.StartTerminalSize.HasValue) {
                // Size is applied on its own, even when the terminal bit is off, so a call can
                // change the size alone and it is kept for a later type.
                Terminal0.Size = operation.StartTerminalSize.Value;
            }

            // 終了端子を設定する。
            if (operation.EndTerminalType.HasValue) {
                if (operation.EndTerminalType.Value != default(TerminalType)) {
                    Component |= DimensionComponents2D.Terminal1;
                } else {
                    Component &= ~DimensionComponents2D.Terminal1;
                }
                Terminal1.Type = operation.EndTerminalType.Value;
            }
            if (operation.EndTerminalSize.HasValue) {
                Terminal1.Size = operation.EndTerminalSize.Value;
            }
            return true;
        }

        /// <summary>
        /// 指定した操作に対する要素の動作を処理します。
        /// </summary>
        /// <param name="operation">操作情報。</param>
        /// <param name="modifier">修飾子。</param>
        /// <returns>指定した操作に対応できる場合は true。一連の操作対象外の操作ならば false。</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:引数を検証します")]
        protected override bool OperateCore(ElementOperation operation, OperationElementModifier modifier) {
            // Operations are matched by type with as, in this order, and the first match decides;
            // anything unmatched goes to base.OperateCore. A new overload takes effect only once a
            // branch for it is added here, and since as also matches derived types, a derived
            // operation goes to the earliest listed type it derives from.
            GetBoundsElementOperation getBoundsElementOperation = operation as GetBoundsElementOperation;
            if (getBoundsElementOperation != null) {
                return OperateCore(getBoundsElementOperation, modifier);
            }

            GetPensElementOperation getPensElementOperation = operation as GetPensElementOperation;
            if (getPensElementOperation != null) {
                return OperateCore(getPensElementOperation, modifier);
            }

            SetPenElementOperation setPenElementOperation = operation as SetPenElementOperation;
            if (setPenElementOperation != null) {
                return OperateCore(setPenElementOperation, modifier);
            }

            GetFontElementOperation getFontElementOperation = operation as GetFontElementOperation;
            if (getFontElementOperation != null) {
                return OperateCore(getFontElementOperation, modifier);
            }

            SetFontElementOperation setFontElementOperation = operation as SetFontElementOperation;
            if (setFontElementOperation != null) {
                return OperateCore(setFontElementOperation, modifier);
            }

            GetTextElementOperation getTextElementOperation = operation as GetTextElementOperation;
            if (getTextElementOperation != null) {
                return OperateCore(getTextElementOperation, modifier);
            }

            SetTextElementOperation setTextElementOperation = operation as SetTextElementOperation;
            if (setTextElementOperation != null) {
                return OperateCore(setTextElementOperation, modifier);
            }

            GetTextsElementOperation getTextsElementOperation = operation as GetTextsElementOperation;
            if (getTextsElementOperation != null) {
                return OperateCore(getTextsElementOperation, modifier);
            }

            SetTextsElementOperation setTextsElementOperation = operation as SetTextsElementOperation;
            if (setTextsElementOperation != null) {
                return OperateCore(setTextsElementOperation, modifier);
            }

            EnumeratePrimitives2DElementOperation enumeratePrimitives2DElementOperation = operation as EnumeratePrimitives2DElementOperation;
            if (enumeratePrimitives2DElementOperation != null) {
                return OperateCore(enumeratePrimitives2DElementOperation, modifier);
            }

            HitTestElementOperation hitTestElementOperation = operation as HitTestElementOperation;
            if (hitTestElementOperation != null) {
                return OperateCore(hitTestElementOperation, modifier);
            }

            ChangeCoordinateSystem2DElementOperation changeCoordinateSystem2DOperation = operation as ChangeCoordinateSystem2DElementOperation;
            if (changeCoordinateSystem2DOperation != null) {
                return OperateCore(changeCoordinateSystem2DOperation, modifier);
            }

            TranslateElementOperation translateElementOperation = operation as TranslateElementOperation;
            if (translateElementOperation != null) {
                return OperateCore(translateElementOperation, modifier);
            }

            ScaleElementOperation scaleElementOperation = operation as ScaleElementOperation;
            if (scaleElementOperation != null) {
                return OperateCore(scaleElementOperation, modifier);
            }

            Transform2DElementOperation transform2DOperation = operation as Transform2DElementOperation;
            if (transform2DOperation != null) {
                return OperateCore(transform2DOperation, modifier);
            }

            GetGeometriesElementOperation getGeometriesElementOperation = operation as GetGeometriesElementOperation;
            if (getGeometriesElementOperation != null) {
                return OperateCore(getGeometriesElementOperation, modifier);
            }

            SetGeometriesElementOperation setGeometriesElementOperation = operation as SetGeometriesElementOperation;
            if (setGeometriesElementOperation != null) {
                return OperateCore(setGeometriesElementOperation, modifier);
            }

            GetTrackersElementOperation getTrackersElementOperation = operation as GetTrackersElementOperation;
            if (getTrackersElementOperation != null) {
                return OperateCore(getTrackersElementOperation, modifier);
            }

            TrackElementOperation trackElementOperation = operation as TrackElementOperation;
            if (trackElementOperation != null) {
                return OperateCore(trackElementOperation, modifier);
            }

            DisassembleElementOperation disassembleElementOperation = operation as DisassembleElementOperation;
            if (disassembleElementOperation != null) {
                return OperateCore(disassembleElementOperation, modifier);
            }

            GetInformationElementOperation getInformationElementOperation = operation as GetInformationElementOperation;
            if (getInformationElementOperation != null) {
                return OperateCore(getInformationElementOperation, modifier);
            }

            GetTerminalTypeElementOperation getTerminalTypeOperation = operation as GetTerminalTypeElementOperation;
            if (getTerminalTypeOperation != null) {
                return OperateCore(getTerminalTypeOperation, modifier);
            }

            SetTerminalTypeElementOperation setTerminalTypeOperation = operation as SetTerminalTypeElementOperation;
            if (setTerminalTypeOperation != null) {
                return OperateCore(setTerminalTypeOperation, modifier);
            }

            return base.OperateCore(operation, modifier);
        }

        #endregion

        #region 互換性のための処理

        /// <summary>
        /// These hidden, obsolete Operate overloads each forward to the OperateCore of the same
        /// operation type, so callers of the old names get the same behaviour.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetBoundsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetBoundsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetPensElementOperation,OperationElementModifier )")]
        protected bool Operate(GetPensElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetPenElementOperation,OperationElementModifier )")]
        protected bool Operate(SetPenElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetFontElementOperation,OperationElementModifier )")]
        protected bool Operate(GetFontElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetFontElementOperation,OperationElementModifier )")]
        protected bool Operate(SetFontElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTextElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTextElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetTextElementOperation,OperationElementModifier )")]
        protected bool Operate(SetTextElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTextsElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTextsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetTextsElementOperation,OperationElementModifier )")]
        protected bool Operate(SetTextsElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(EnumeratePrimitives2DElementOperation,OperationElementModifier )")]
        protected bool Operate(EnumeratePrimitives2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(HitTestElementOperation,OperationElementModifier )")]
        protected bool Operate(HitTestElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ChangeCoordinateSystem2DElementOperation,OperationElementModifier )")]
        protected bool Operate(ChangeCoordinateSystem2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TranslateElementOperation,OperationElementModifier )")]
        protected bool Operate(TranslateElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(ScaleElementOperation,OperationElementModifier )")]
        protected bool Operate(ScaleElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(Transform2DElementOperation,OperationElementModifier )")]
        protected bool Operate(Transform2DElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetGeometriesElementOperation,OperationElementModifier )")]
        protected bool Operate(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTrackersElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTrackersElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(TrackElementOperation,OperationElementModifier )")]
        protected bool Operate(TrackElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(DisassembleElementOperation,OperationElementModifier )")]
        protected bool Operate(DisassembleElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetInformationElementOperation,OperationElementModifier )")]
        protected bool Operate(GetInformationElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(GetTerminalTypeElementOperation,OperationElementModifier )")]
        protected bool Operate(GetTerminalTypeElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("OperateCore(SetTerminalTypeElementOperation,OperationElementModifier )")]
        protected bool Operate(SetTerminalTypeElementOperation operation, OperationElementModifier modifier) {
            return OperateCore(operation, modifier);
        }

        #endregion

        #region トラックの基礎となる点

        // トラックの基礎となる点を取得する。
        private Vector2? GetTrackingPoint0() {
            // 参照線の点を取得する。
            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                // Precedence for the start handle: the reference base point when Reference0 is on,
                // else the start terminal's point on the arc, else nothing when ClippedLine is
                // set, else the arc's own Start; all points are in element coordinates.
                return this.Reference0.Point;
            }

            // 開始端子の点を取得する。
            if ((this.Component & DimensionComponents2D.Terminal0) != 0) {
                double trimRate = this.EllipticalArc.Trim.Start + this.EllipticalArc.Trim.Size * this.Terminal0.Position;
                return this.EllipticalArc.GetPoint(trimRate);
            }

            // 中止条件を検査する。
            if ((this.Component & DimensionComponents2D.ClippedLine) != 0) {
                return null;
            }

            // 円弧の始点を取得する。
            return this.EllipticalArc.Start;
        }

        // トラックの基礎となる点を取得する。
        private Vector2? GetTrackingPoint1() {
            // 参照線の点を取得する。
            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                return this.Reference1.Point;
            }

            // 終了端子の点を取得する。
            if ((this.Component & DimensionComponents2D.Terminal1) != 0) {
                // The end terminal's parameter is counted back from Trim.End by the share Position
                // of the trim size; the rest mirrors GetTrackingPoint0 with Reference1 and End.
                double trimRate = this.EllipticalArc.Trim.End - this.EllipticalArc.Trim.Size * this.Terminal1.Position;
                return this.EllipticalArc.GetPoint(trimRate);
            }

            // 中止条件を検査する。
            if ((this.Component & DimensionComponents2D.ClippedLine) != 0) {
                return null;
            }

            // 円弧の終点を取得する。
            return this.EllipticalArc.End;
        }

        // トラックの基礎となる点を取得する。
        private Vector2? GetTrackingPoint2() {
            // 中止条件を検査する。
            if ((this.Component & DimensionComponents2D.Text) == 0) {
                // Without the text component there is no third handle; with it the handle is the
                // alignment origin derived from the text's rectangle and alignment.
                return null;
            }

            Vector2 alignmentOrigin = TextUtility.GetAlignmentOrigin(Text.AlignmentRect, Text.Alignment);
            return alignmentOrigin;
        }

        #endregion

        #region ElementOperation クラスに従前定義された処理

        // 要素に含まれる幾何図形を取得する。
        protected bool OperateCore(GetGeometriesElementOperation operation, OperationElementModifier modifier) {
            // 端子点、文字列原点を取得する。
            Vector2? terminalPoint0 = this.GetTrackingPoint0();
            // Up to three points are added in the order start, end, text, each only when its
            // tracking point exists; SetGeometriesElementOperation reads them back in this same
            // order.
            Vector2? terminalPoint1 = this.GetTrackingPoint1();
            Vector2? alignmentOrigin = this.GetTrackingPoint2();

            // 追加する。
            if (terminalPoint0.HasValue)
                operation.Geometries.Add(terminalPoint0.Value);

            if (terminalPoint1.HasValue)
                operation.Geometries.Add(terminalPoint1.Value);

            if (alignmentOrigin.HasValue)
                operation.Geometries.Add(alignmentOrigin.Value);

            return true;
        }

        // 要素に幾何図形を設定する。
        protected bool OperateCore(SetGeometriesElementOperation operation, OperationElementModifier modifier) {
            // 要素を更新したか否かを示すフラグ。
            bool changed = false;

            // 取得済みの部品の座標を取得する。
            Vector2? getTerminalPoint0 = this.GetTrackingPoint0();
            // The tracking points are computed again so each can be paired with the next list
            // entry; one entry is consumed for every point that exists, whatever its type, and
            // only Vector2 entries give a displacement.
            Vector2? getTerminalPoint1 = this.GetTrackingPoint1();
            Vector2? getAlignmentOrigin = this.GetTrackingPoint2();

            // 部品の移動量を格納する。
            Vector2? setTerminalPoint0 = null;
            Vector2? setTerminalPoint1 = null;

            if (getTerminalPoint0.HasValue) {
                // Geometries[0] is read and then removed, so the list acts as a queue and must
                // hold one entry for each existing tracking point, as
                // GetGeometriesElementOperation produces them.
                object geometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                if (geometry is Vector2) {
                    setTerminalPoint0 = (Vector2)geometry - getTerminalPoint0.Value;
                }
            }
            if (getTerminalPoint1.HasValue) {
                object geometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                if (geometry is Vector2) {
                    setTerminalPoint1 = (Vector2)geometry - getTerminalPoint1.Value;
                }
            }

            if (setTerminalPoint0.HasValue || setTerminalPoint1.HasValue) {
                // 移動量の大きい方で円弧の中心を移動する。
                double previousLengthA = setTerminalPoint0.HasValue ? setTerminalPoint0.Value.SquareLength : -1;
                double previousLengthB = setTerminalPoint1.HasValue ? setTerminalPoint1.Value.SquareLength : -1;
                Vector2 movingVector = previousLengthA >= previousLengthB ? setTerminalPoint0.Value : setTerminalPoint1.Value;

                // The center and both reference base points move together, and the terminals,
                // stored along the arc, follow it; the text is handled separately below.
                EllipticalArc.Center += movingVector;
                Reference0.Point += movingVector;
                Reference1.Point += movingVector;
                changed = true;
            }

            // 文字列原点を移動する。
            if (getAlignmentOrigin.HasValue) {
                object geometry = operation.Geometries[0];
                operation.Geometries.RemoveAt(0);
                if (geometry is Vector2) {
                    // The alignment rectangle is shifted by the difference between the new point
                    // and the current alignment origin.
                    Vector2 vector = (Vector2)geometry - getAlignmentOrigin.Value;
                    Text.AlignmentRect.Origin += vector;
                    changed = true;
                }
            }
            // Returns false when no entry was a Vector2, so callers can tell nothing changed even
            // though the entries were consumed.
            return changed;
        }

        // 図形の追跡を実施する。
        [SuppressMessage("Microsoft.Design", "CA1062:引数を検証します", Justification = "<保留中>")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:高度な計算量が必要なメソッドは、サイクロマチックな計算量が多すぎます", Justification = "<保留中>")]
        protected bool OperateCore(TrackElementOperation operation, OperationElementModifier modifier) {
            // 引数を検査する。
            EllipticalArc2D ellipse = EllipticalArc;
            // The drag vector is brought into element coordinates with the section-to-element
            // matrix when one is present.
            Vector2 vector = (Vector2)operation.Vector;
            Matrix2D? transform = modifier.GetSectionToElementMatrix2D();
            if (transform.HasValue) {
                vector.TransformVector(transform.Value);
            }

            // 文字列のトラックを行う。
            if (Text.Track(operation, modifier, 0x80000000U)) {
                return true;
            }

            // トラックの種類を選りわける。
            switch (operation.Tracker.Tag) {
                // Tag 0x0A is the Reference0 end handle. The drag is projected onto the reference
                // direction as unitVector times the dot product, so with direction (1, 0) a drag
                // of (3, 4) becomes (3, 0); the line end is then tracked against the arc with its
                // Start as anchor.
                case 0x0000000A: {
                        // 参照線の単位ベクトルを取得する。
                        Vector2 unitVector = Reference0.GetVector();
                        unitVector = unitVector * Vector2.DotProduct(vector, unitVector);

                        Reference0.TrackLineEnd(unitVector, ellipse, ellipse.Start);
                        return true;
                    }
                // Tag 0x0B mirrors 0x0A for Reference1, anchored at the arc's End.
                case 0x0000000B: {
                        // 参照線の単位ベクトルを取得する。
                        Vector2 unitVector = Reference1.GetVector();
                        unitVector = unitVector * Vector2.DotProduct(vector, unitVector);

                        Reference1.TrackLineEnd(unitVector, ellipse, ellipse.End);
                        return true;
                    }
                // Tags 0x14 and 0x15 are the arc start and end handles given when a reference line
                // exists; 0x15 drags End and 0x14 drags Start.
                case 0x00000014:
                case 0x00000015: {
                        // 半径を変更する。
                        Vector2 point = operation.Tracker.Tag == 0x00000015 ? ellipse.End : ellipse.Start;
                        // The new radius is the distance from the center to the dragged point; a
                        // tiny result rejects the drag with false before anything changes.
                        double r = ellipse.Center.GetDistance(point + vector);
                        if (CyteNo.TrendX.Math.Geometry.RealType.IsTiny(r)) {
                            return false;
                        }
                        double d = ellipse.Center.GetDistance(point);
                        // deltaR is added to both radii alike, so the axes keep their difference,
                        // not their ratio: center (0, 0), start (5, 0) and a drag of (1, 0) give r
                        // 6, d 5, deltaR 1, and radii (5, 3) become (6, 4). The drag is rejected
                        // if either radius ends at or below TinyValue.
                        double deltaR = r - d;

                        Vector2 radius = ellipse.Radius;
                        radius.X += deltaR;
                        radius.Y += deltaR;
                        if (radius.X <= CyteNo.TrendX.Math.Geometry.RealType.TinyValue || radius.Y <= CyteNo.TrendX.Math.Geometry.RealType.TinyValue) {
                            return false;
                        }

                        EllipticalArc.Radius = radius;

                        // The text origin is pushed by deltaR along the line from the center
                        // through it; each reference is then tracked by its own direction from the
                        // center scaled by deltaR, anchored at Start or End.
                        Vector2 textVector = Text.AlignmentRect.Origin - ellipse.Center;
                        textVector.Normalize();
                        textVector *= deltaR;

                        Text.AlignmentRect.Origin += textVector;

                        textVector = Reference0.GetVector(ellipse.Center);
                        textVector *= deltaR;
                        Reference0.TrackTerminal(textVector, ellipse, ellipse.Start);

                        textVector = Reference1.GetVector(ellipse.Center);
                        textVector *= deltaR;
                        Reference1.TrackTerminal(textVector, ellipse, ellipse.End);
                        return true;
                    }
                case 0x0000005A:
                case 0x0000005B: {
                        // 要素全体を移動する。
                        EllipticalArc.Center += vector;
                        Reference0.Point += vector;
                        Reference1.Point += vector;
                        Text.AlignmentRect.Origin += vector;
                        return true;
                    }
                default:
                    // Any other tag is not handled here and returns false.
                    return false;
            }
        }

        // 要素のトラッカ(マーカ)群を取得する。
        [SuppressMessage("Microsoft.Design", "CA1062:外部から入ってくる変数を検証します", MessageId = "0", Justification = "<保留中>")]
        protected bool OperateCore(GetTrackersElementOperation operation, OperationElementModifier modifier) {
            Matrix2D? transform = modifier.GetElementToSectionMatrix2D();

            // 文字列原点のトラッカを追加する。
            if ((this.Component & DimensionComponents2D.Text) != 0 && !String.IsNullOrEmpty(Text.Text)) {
                // The text origin handle is added only when the text bit is set and its string is
                // not empty, tagged 0x80000000 so that Text.Track picks it up when dragging.
                Text.AddOriginTracker(operation, modifier, 0x80000000U);
            }

            // 図形に追加するトラッカを格納する。
            TrackerType trackerType = TrackerType.Outline;

            // 参照線の端のトラッカを追加する。
            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                Vector2 point = Reference0.Point + Reference0.Line.Origin;
                // Reference end handles sit at the base point plus the line's origin, tagged 0x0A
                // and 0x0B for dragging the line end along its own direction.
                operation.AddTracker(transform, trackerType, point, 0x0A);
            }

            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                Vector2 point = Reference1.Point + Reference1.Line.Origin;
                operation.AddTracker(transform, trackerType, point, 0x0B);
            }

            // 円弧の両端のトラッカを追加する。
            uint tag;
            // With any reference line present the arc ends become Outline handles tagged 0x14 and
            // 0x15, which change the radius; without references they are Movable handles tagged
            // 0x5A and 0x5B, which move the whole element.
            if ((this.Component & DimensionComponents2D.Reference0) != 0 || (this.Component & DimensionComponents2D.Reference1) != 0) {
                trackerType = TrackerType.Outline;
                tag = 0x14;
            } else {
                trackerType = TrackerType.Movable;
                tag = 0x5A;
            }

            operation.AddTracker(transform, trackerType, EllipticalArc.Start, tag);
            // The end tag is always the start tag plus one, which TrackElementOperation relies on
            // when it pairs 0x14 with 0x15 and 0x5A with 0x5B.
            operation.AddTracker(transform, trackerType, EllipticalArc.End, tag + 1);

            // 参照線の基点のトラッカを追加する。
            trackerType = TrackerType.Movable;

            if ((this.Component & DimensionComponents2D.Reference0) != 0) {
                // Reference base points reuse the move tags 0x5A and 0x5B, so dragging either one
                // moves the whole element.
                operation.AddTracker(transform, trackerType, Reference0.Point, 0x5A);
            }

            if ((this.Component & DimensionComponents2D.Reference1) != 0) {
                operation.AddTracker(transform, trackerType, Reference1.Point, 0x5B);
            }

            return true;
        }

        #endregion
    }
}
