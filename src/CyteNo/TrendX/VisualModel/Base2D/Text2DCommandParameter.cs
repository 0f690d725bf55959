/*
 * Holds the settings that a text-drawing command uses: font, single-line and multiline text,
 * alignment, insertion methods, angle and direction handling. Each change is reported through
 * RaiseChanged. Every setter returns early when the new value equals the stored one, so only real
 * changes raise the event. SaveCore writes an XML attribute only for values that differ from their
 * defaults. LoadCore first resets each property to those defaults and then applies whatever
 * attributes and Font child element are present, so a value omitted on save comes back as its
 * default. ActualFont derives a zoom-adjusted font for drawing from the stored one.
 */
using System;
using System.ComponentModel;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Math.Geometry;
using System.Xml;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    /// <summary>
    /// Text2DCommandのパラメータです。
    /// </summary>
    public sealed class Text2DCommandParameter : CommandParameter
    {
        /// <summary>
        /// These are the default texts: SaveCore omits an attribute whose text equals one of them,
        /// and LoadCore restores them when the attribute is absent.
        /// </summary>
        private const String DefaultSingleLineText = "文字列を入力してください。";
        private const String DefaultMultilineText = "文字列を入力してください。\n文字列を入力してください。";
        /// <summary>
        /// Baseline for single-line and Rect for multiline are the defaults that LoadCore restores,
        /// and SaveCore compares against the same pair when deciding whether to write an attribute.
        /// </summary>
        private const TextInputMethod DefaultSingleLineInputMethod = TextInputMethod.Baseline;
        private const TextInputMethod DefaultMultilineInputMethod = TextInputMethod.Rect;

        //状態管理用変数
        private Font ___Font;
        /// <summary>
        /// These are the backing fields for the properties below. They are written directly only in
        /// the constructor, and everywhere else they change through the setters, so Changed is
        /// raised.
        /// </summary>
        private String ___SingleLineText;
        private String ___MultilineText;
        private TextAlignment ___Alignment;
        private TextInputMethod ___SingleLineInputMethod;
        private TextInputMethod ___MultilineInputMethod;
        /// <summary>
        /// ___TextAngle, ___Alignment and ___DirectionTransformMethod are not set in the
        /// constructor and start at their type's default value; for the angle that is 0, which
        /// SaveCore treats as the default and does not write.
        /// </summary>
        private double ___TextAngle;
        private DirectionTransformMethod ___DirectionTransformMethod;
        private AngleRange ___DirectionAdjustRange;

        /// <summary>
        /// Builds a font with the default family and stretch and size 5, then fills the text,
        /// input-method and direction-range fields from their defaults, writing fields directly so
        /// no Changed event is raised during construction.
        /// </summary>
        public Text2DCommandParameter(CommandManager manager) : base(manager)
        {
            ___Font = new Font()
            {
                FamilyName = Font.DefaultFamilyName,
                Size = 5,
                Stretch = Font.DefaultStretch
            };
            ___SingleLineText = DefaultSingleLineText;
            ___MultilineText = DefaultMultilineText;
            ___SingleLineInputMethod = DefaultSingleLineInputMethod;
            ___MultilineInputMethod = DefaultMultilineInputMethod;
            ___DirectionAdjustRange = TextUtility.DefaultDirectionAdjustRange;
        }

        /// <summary>
        /// Creates a parameter with no command manager by passing null to the other constructor.
        /// </summary>
        public Text2DCommandParameter() : this((CommandManager)null) { }

        /// <summary>
        /// 文字列描画に用いるフォントを取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public Font Font
        {
            get
            {
                return ___Font;
            }
            set
            {
                // Assigning a value equal to the current one returns here without raising Changed,
                // and every setter below has the same guard.
                if (___Font == value) return;

                ___Font = value;
                RaiseChanged("Font");
            }
        }

        /// <summary>
        /// 文字列を表示する際に用いる、ズーム率を加味したフォントを取得します。
        /// <note>この値を設定することはできません。この値はあくまでも描画専用の値です。</note>
        /// </summary>
        public Font ActualFont
        {
            get
            {
                // Each size-like measure is divided by the figure map's root scale, so with Size 5
                // and RootScale 2 the drawing font gets Size 2.5, and Spacing and LineSpacing
                // shrink the same way.
                Double actualScale = Model.FigureMap.RootScale;
                Font font = Font;
                // The family name and stretch are replaced by their Omitted counterparts instead
                // of being scaled.
                font.FamilyName = font.OmittedFamilyName;
                font.Size /= actualScale;
                font.Stretch = font.OmittedStretch;
                font.Spacing /= actualScale;
                font.LineSpacing /= actualScale;
                // Nothing here calls the Font setter, so reading ActualFont does not raise
                // Changed.
                return font;
            }
        }

        /// <summary>
        /// 単一行文字列の表示する文字列を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public String SingleLineText
        {
            get
            {
                return ___SingleLineText;
            }
            set
            {
                // String comparison is by value, so assigning an equal string held in a different
                // instance raises nothing.
                if (___SingleLineText == value) return;

                ___SingleLineText = value;
                RaiseChanged("SingleLineText");
            }
        }

        /// <summary>
        /// 複数行文字列の表示する文字列を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public String MultilineText
        {
            get
            {
                return ___MultilineText;
            }
            set
            {
                if (___MultilineText == value) return;

                ___MultilineText = value;
                RaiseChanged("MultilineText");
            }
        }

        /// <summary>
        /// This hidden, obsolete alias forwards to SingleLineText, so reads and writes behave
        /// exactly like that property, including its Changed event.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("SingleLineText")]
        public String Text
        {
            get
            {
                return SingleLineText;
            }
            set
            {
                SingleLineText = value;
            }
        }

        /// <summary>
        /// 図形に対して行に対する文字の配置を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public TextAlignment Alignment
        {
            get
            {
                return ___Alignment;
            }
            set
            {
                if (___Alignment == value) return;

                ___Alignment = value;
                RaiseChanged("Alignment");
            }
        }

        /// <summary>
        /// 単一行文字列の図形に対する挿入方式を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public TextInputMethod SingleLineInputMethod
        {
            get
            {
                return ___SingleLineInputMethod;
            }
            set
            {
                if (___SingleLineInputMethod == value) return;

                ___SingleLineInputMethod = value;
                RaiseChanged("SingleLineInputMethod");
            }
        }

        /// <summary>
        /// 複数行文字列の図形に対する挿入方式を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public TextInputMethod MultilineInputMethod
        {
            get
            {
                return ___MultilineInputMethod;
            }
            set
            {
                if (___MultilineInputMethod == value) return;

                ___MultilineInputMethod = value;
                RaiseChanged("MultilineInputMethod");
            }
        }

        /// <summary>
        /// This hidden, obsolete alias forwards to SingleLineInputMethod, so assigning it raises
        /// that property's SingleLineInputMethod change.
        /// </summary>
        [Obsolete("SingleLineInputMethod")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TextInputMethod InputMethod
        {
            get
            {
                return SingleLineInputMethod;
            }
            set
            {
                SingleLineInputMethod = value;
            }
        }

        /// <summary>
        /// 文字列を描画する角度を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public Double TextAngle
        {
            get
            {
                return ___TextAngle;
            }
            set
            {
                // Exact floating-point comparison means any difference, however small, raises
                // Changed.
                if (___TextAngle == value) return;

                ___TextAngle = value;
                RaiseChanged("TextAngle");
            }
        }

        /// <summary>
        /// 文字列の方向を取得・設定します。
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public DirectionTransformMethod DirectionTransformMethod
        {
            get
            {
                return ___DirectionTransformMethod;
            }
            set
            {
                if (___DirectionTransformMethod == value) return;

                ___DirectionTransformMethod = value;
                // The event carries the name TextDirection rather than the property name, the same
                // keyword that SaveCore and LoadCore use for this value.
                RaiseChanged("TextDirection");
            }
        }

        /// <summary>
        /// 文字列定義時の角度差が[180+tiltDirection-tiltRange～180+tiltDirection+tiltRange]の範囲時に、文字列の方向を限らせる範囲を取得・設定します。（角度単位は：弧度法）
        /// <note>この値が変更されたときは、<see cref="CommandParameter.Changed"/>イベントが発生します。</note>
        /// </summary>
        public AngleRange DirectionAdjustRange
        {
            get 
            {
                return ___DirectionAdjustRange;
            }
            set
            {
                // Origin and Size are compared member by member, and a difference in either one
                // replaces the range.
                if (___DirectionAdjustRange.Origin == value.Origin && ___DirectionAdjustRange.Size == value.Size) return;
                ___DirectionAdjustRange = value;
                // Raised under the name TiltRange, so a listener filtering by name must use this
                // string rather than DirectionAdjustRange.
                RaiseChanged("TiltRange");
            }
        }

        /// <summary>
        /// Writes the base data first, then one attribute per non-default value; for example, a
        /// TextAngle of 0 or Alignment Left writes nothing, and LoadCore restores those defaults
        /// when the attribute is missing.
        /// </summary>
        protected override void SaveCore(DocumentStorer storer, XmlElement element)
        {
            const string SingleLineTextKeyword = "SingleLineText";
            const string MultilineTextKeyword = "MultilineText";
            const string AlignmentKeyword = "Alignment";
            const string SingleLineInputMethodKeyword = "SingleLineInputMethod";
            const string MultilineInputMethodKeyword = "MultilineInputMethod";
            const string TextAngleKeyword = "TextAngle";
            const string TextDirectionKeyword = "TextDirection";
            const string DirectionAdjustRangeKeyword = "DirectionAdjustRange";
            const string FontKeyword = "Font";

            base.SaveCore(storer, element);

            if (SingleLineText != DefaultSingleLineText)
            {
                element.SetAttribute(SingleLineTextKeyword, SingleLineText);
            }
            if (MultilineText != DefaultMultilineText)
            {
                element.SetAttribute(MultilineTextKeyword, MultilineText);
            }
            if (Alignment != TextAlignment.Left)
            {
                element.SetAttribute(AlignmentKeyword, Alignment.ToString());
            }
            if (SingleLineInputMethod != TextInputMethod.Baseline)
            {
                element.SetAttribute(SingleLineInputMethodKeyword, SingleLineInputMethod.ToString());
            }
            if (MultilineInputMethod != TextInputMethod.Rect)
            {
                element.SetAttribute(MultilineInputMethodKeyword, MultilineInputMethod.ToString());
            }
            if (TextAngle != 0)
            {
                // The angle is formatted by AngleType, and LoadCore reads it back with
                // AngleType.TryParse.
                element.SetAttribute(TextAngleKeyword, AngleType.ToString(TextAngle));
            }
            if (DirectionTransformMethod != DirectionTransformMethod.Normal)
            {
                element.SetAttribute(TextDirectionKeyword, DirectionTransformMethod.ToString());
            }
            // The range is compared member by member against the TextUtility default, matching the
            // setter's equality rule.
            if (DirectionAdjustRange.Origin != TextUtility.DefaultDirectionAdjustRange.Origin 
                || DirectionAdjustRange.Size != TextUtility.DefaultDirectionAdjustRange.Size)
            {
                element.SetAttribute(DirectionAdjustRangeKeyword, DirectionAdjustRange.ToString());
            }
            // Unlike the other values, the font is saved unconditionally under the Font keyword.
            Font font = Font;
            font.Save(storer, element, FontKeyword, true);
        }

        /// <summary>
        /// Loads the base data, resets every property to a default through the setters, and then
        /// applies the attributes and the Font child. Because of the reset, a value missing from
        /// the element ends up at its default rather than at what the object held before. Each
        /// property whose value actually changes raises Changed along the way.
        /// </summary>
        protected override void LoadCore(DocumentLoader loader, XmlElement element)
        {
            const string SingleLineTextKeyword = "SingleLineText";
            const string MultilineTextKeyword = "MultilineText";
            const string AlignmentKeyword = "Alignment";
            const string SingleLineInputMethodKeyword = "SingleLineInputMethod";
            const string MultilineInputMethodKeyword = "MultilineInputMethod";
            const string TextAngleKeyword = "TextAngle";
            const string TextDirectionKeyword = "TextDirection";
            const string DirectionAdjustRangeKeyword = "DirectionAdjustRange";
            const string FontKeyword = "Font";
            const string MultilineInsertMethodElementKeyword = "MultilineInsertMethod";

            base.LoadCore(loader, element);

            Font = new Font();
            SingleLineText = DefaultSingleLineText;
            MultilineText = DefaultMultilineText;
            Alignment = TextAlignment.Left;
            SingleLineInputMethod = DefaultSingleLineInputMethod;
            MultilineInputMethod = DefaultMultilineInputMethod;
            TextAngle = 0;
            DirectionTransformMethod = DirectionTransformMethod.Normal;
            DirectionAdjustRange = TextUtility.DefaultDirectionAdjustRange;

            // Atomized names are fetched once before the loops so that each attribute name can be
            // matched by reference below.
            Object fontKeyword = loader.GetAtomizedName(FontKeyword);
            Object singleLineTextName = loader.GetAtomizedName(SingleLineTextKeyword);
            Object multilineTextName = loader.GetAtomizedName(MultilineTextKeyword);
            Object alignmentName = loader.GetAtomizedName(AlignmentKeyword);
            Object singleLineInputMethodName = loader.GetAtomizedName(SingleLineInputMethodKeyword);
            Object multilineInputMethodName = loader.GetAtomizedName(MultilineInputMethodKeyword);
            Object textAngleName = loader.GetAtomizedName(TextAngleKeyword);
            Object textDirectionName = loader.GetAtomizedName(TextDirectionKeyword);
            Object directionAdjustRangeName = loader.GetAtomizedName(DirectionAdjustRangeKeyword);
            Object multilineInsertMethodName = loader.GetAtomizedName(MultilineInsertMethodElementKeyword);

            foreach (XmlAttribute attribute in element.Attributes)
            {
                // name is typed Object, so the == checks below compare references, not text: a
                // match needs attribute.Name to be the very instance that GetAtomizedName
                // returned.
                Object name = attribute.Name;
                String value = attribute.Value;

                if (name == singleLineTextName)
                {
                    SingleLineText = value;
                    continue;
                }
                if (name == multilineTextName)
                {
                    MultilineText = value;
                    continue;
                }

                // When a parse fails there is no continue, so the attribute falls through tests
                // for other names that cannot match, is ignored, and the reset default stays.
                TextAlignment alignment;
                if (name == alignmentName)
                {
                    // Enum.TryParse here is case-sensitive and also accepts numeric strings.
                    if (Enum.TryParse(value, out alignment))
                    {
                        Alignment = alignment;
                        continue;
                    }
                }

                // inputMethod is shared by the three attributes that parse a TextInputMethod.
                TextInputMethod inputMethod;
                if (name == singleLineInputMethodName)
                {
                    if (Enum.TryParse(value, out inputMethod))
                    {
                        SingleLineInputMethod = inputMethod;
                        continue;
                    }
                }

                if (name == multilineInputMethodName)
                {
                    if (Enum.TryParse(value, out inputMethod))
                    {
                        MultilineInputMethod = inputMethod;
                        continue;
                    }
                }

                Double angle;
                if (name == textAngleName)
                {
                    if (AngleType.TryParse(value, out angle))
                    {
                        TextAngle = angle;
                        continue;
                    }
                }

                DirectionTransformMethod directionTransformMethod;
                if (name == textDirectionName)
                {
                    if (Enum.TryParse(value, out directionTransformMethod))
                    {
                        DirectionTransformMethod = directionTransformMethod;
                        continue;
                    }
                }

                AngleRange tiltRange;
                if(name == directionAdjustRangeName)
                {
                    // Parsed by AngleRange.TryParse, the counterpart of the ToString call used in
                    // SaveCore.
                    if (AngleRange.TryParse(value, out tiltRange))
                    {
                        DirectionAdjustRange = tiltRange;
                        continue;
                    }
                }

                // An attribute named MultilineInsertMethod also sets MultilineInputMethod; if both
                // names appear, whichever comes later in the attribute list wins.
                if (name == multilineInsertMethodName)
                {
                    if (Enum.TryParse(value, out inputMethod))
                    {
                        MultilineInputMethod = inputMethod;
                        continue;
                    }
                }
            }

            //子要素
            foreach (XmlNode child in element.ChildNodes)
            {
                // Only element nodes are considered, so text, comment and whitespace children are
                // skipped.
                if (child.NodeType == XmlNodeType.Element)
                {
                    XmlElement childElement = (XmlElement)child;
                    Object elementName = childElement.Name;

                    // This is again a reference comparison against the atomized Font name, and
                    // when several Font children exist the last one loaded is kept.
                    if (elementName == fontKeyword)
                    {
                        // The child is loaded into a new font first and assigned through the
                        // setter afterwards, so Changed fires at most once for the whole font.
                        Font font = new Font();
                        font.Load(loader, childElement);
                        Font = font;
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the base debug output, then the font in its own section, followed by one
        /// paragraph per setting; the two input methods share a paragraph, as do the direction
        /// method and its adjust range.
        /// </summary>
        protected override void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            const String FontSection = "Font";
            const String singleLineTextKeyword = "SingleLineText";
            const String multilineTextKeyword = "MultilineText";
            const String alignmentKeyword = "Alignment";
            const String inputMethodKeyword = "InputMethod";
            const String angleKeyword = "Angle";
            const String directionKeyword = "Direction";

            base.OutputDebugDocument(documentator);

            documentator.BeginSection(FontSection);
            Font font = Font;
            font.OutputDebugDocument(documentator);
            documentator.EndSection();

            documentator.AddParagraph(singleLineTextKeyword, SingleLineText);
            // Carriage-return and line-feed pairs are reduced to line feeds before output, while a
            // lone carriage return is left as it is.
            documentator.AddParagraph(multilineTextKeyword, MultilineText.Replace("\r\n", "\n"));
            documentator.AddParagraph(alignmentKeyword, Alignment);
            documentator.AddParagraph(inputMethodKeyword, SingleLineInputMethod, MultilineInputMethod);
            documentator.AddParagraph(angleKeyword, AngleType.ToString(TextAngle));
            documentator.AddParagraph(directionKeyword, DirectionTransformMethod, DirectionAdjustRange);
        }
    }
}
