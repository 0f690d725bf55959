/*
 * Holds one notation setting: an output notation, a looping list of UI notations, and a flag that
 * defaults to true. CreateFullNotation and CreateDefaultNotation both go through CreateNotation,
 * which picks a builder by the measure type of the purpose. Each builder fixes units and decimal
 * places for the situation, and the full or default choice decides how many UI notations go into
 * the loop. WriteXml and ReadXml carry the purpose as an attribute and the two parts as child
 * elements, and ReadXml hands the purpose back through an out parameter instead of storing it.
 * Clone and SetRegulatesAngle act on both parts and skip any part that is null.
 */
using System;
using System.IO;
using System.Xml;

namespace CyteNo.TrendX.Data.NotationManager {
    /// <summary>
    /// 表記を表します。
    /// </summary>
    public sealed class Notation {
        #region Fields

        /// <summary>
        /// Null after the parameterless constructor, and reset to null at the start of ReadXml, so
        /// every user must allow for its absence.
        /// </summary>
        OutputNotation outputNotation;

        /// <summary>
        /// Same null rules as the output notation: a Notation may hold neither part, either part or
        /// both.
        /// </summary>
        UINotationLoop uiNotationLoop;

        /// <summary>
        /// Starts true and is copied by Clone, but neither WriteXml nor ReadXml touches it, so
        /// reading XML into an existing instance keeps that instance's current value.
        /// </summary>
        Boolean allowsSetting = true;

        #endregion

        #region Constructors

        /// <summary>
        /// 初期化を実行します。
        /// </summary>
        /// <param name="outputNotation">出力表記</param>
        /// <param name="uiNotationLoop">UI表記を表現する循環リスト</param>
        public Notation(OutputNotation outputNotation, UINotationLoop uiNotationLoop) {
            // Stores both arguments as given without a null check; the array-based constructors
            // and every factory builder end up here.
            OutputNotation = outputNotation;
            UINotationLoop = uiNotationLoop;
        }

        /// <summary>
        /// 初期化を実行します。
        /// </summary>
        /// <param name="outputNotation">出力表記</param>
        /// <param name="uiNotations">UI表記列</param>
        /// <param name="defaultMeasure">既定の尺度</param>
        public Notation(OutputNotation outputNotation, UINotation[] uiNotations, Measure defaultMeasure)
            : this(outputNotation, new UINotationLoop(uiNotations, defaultMeasure)) {
        }

        /// <summary>
        /// 初期化を実行します。
        /// </summary>
        /// <param name="outputNotation">出力表記</param>
        /// <param name="uiNotations">循環リストを構成する表記可能な表記列</param>
        public Notation(OutputNotation outputNotation, params UINotation[] uiNotations)
            : this(outputNotation, new UINotationLoop(uiNotations)) {
        }

        /// <summary>
        /// 初期化を実行します。
        /// </summary>
        public Notation() {
        }

        #endregion

        #region Properties

        /// <summary>
        /// 出力表記を取得または設定します。
        /// </summary>
        /// <value>出力表記</value>
        public OutputNotation OutputNotation {
            get { return outputNotation; } set { outputNotation = value; }
        }

        /// <summary>
        /// UI表記を取得または設定します。
        /// </summary>
        /// <value>UI表記を表現する循環リスト</value>
        public UINotationLoop UINotationLoop {
            get { return uiNotationLoop; } set { uiNotationLoop = value; }
        }

        /// <summary>
        /// 設定可であるかどうかを取得または設定します。
        /// </summary>
        /// <value>設定可であるかどうか</value>
        public Boolean AllowsSetting {
            get { return allowsSetting; }
            set { allowsSetting = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 自身の複製インスタンスを返します。
        /// </summary>
        /// <returns>自身の複製インスタンス</returns>
        public Notation Clone() {
            // The parameterless constructor leaves both parts null, so a null part stays null in
            // the copy. A non-null part is replaced by the result of its own Clone rather than
            // shared by reference.
            Notation answer = new Notation();
            answer.OutputNotation = OutputNotation != null ? OutputNotation.Clone() : null;
            answer.UINotationLoop = UINotationLoop != null ? UINotationLoop.Clone() : null;
            answer.AllowsSetting = AllowsSetting;
            return answer;
        }

        /// <summary>
        /// 角度を本体とする（数値を表す文字列と単位を示す記号までを、角度単位ではなく角度を単位とするという意味で）かどうかを設定します。
        /// </summary>
        /// <param name="value">角度を本体とするかどうか</param>
        public void SetRegulatesAngle(Boolean value) {
            // Pushes one value into the output notation and into every element of the loop's Items
            // array, so all notations of this instance agree afterwards. A null part is skipped,
            // not created.
            if (OutputNotation != null) OutputNotation.RegulatesAngle = value;
            if (UINotationLoop != null) {
                UINotation[] items = UINotationLoop.Items;
                for (Int32 i = 0; i < items.Length; i++) {
                    UINotation item = items[i];
                    item.RegulatesAngle = value;
                }
            }
        }

        #endregion
        #region 内部メソッド

        /// <summary>
        /// The purpose is written with ToString so that ReadXml can turn it back with
        /// Enum.TryParse. Only non-null parts get child elements, the output notation first and
        /// then the loop, and ReadXml accepts them in either order.
        /// </summary>
        internal void WriteXml(XmlWriter writer, String elementName, NotationPurpose purpose) {
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString("", purpose.ToString());
            if (OutputNotation != null) OutputNotation.WriteXml(writer, "");
            if (UINotationLoop != null) UINotationLoop.Save(writer, "");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader on the start tag of the element written by WriteXml, and leaves it on
        /// the node after that element's end.
        /// </summary>
        internal void ReadXml(XmlReader reader, out NotationPurpose purpose) {
            NotationPurpose? readPurpose = default(NotationPurpose?);
            // Both parts are cleared first, so a child element missing from the XML leaves that
            // part null instead of keeping an old value.
            OutputNotation = null;
            UINotationLoop = null;
            // Names are compared by reference against strings atomized in the reader's own name
            // table. That works because the reader returns atomized name strings, and it saves a
            // string comparison per node.
            XmlNameTable nameTable = reader.NameTable;
            Object purposeName = nameTable.Add("");
            Object outputNotationName = nameTable.Add("");
            Object uiNotationLoopName = nameTable.Add("");
            // Scans every attribute. A value that Enum.TryParse rejects is ignored rather than
            // raising an error, and if the attribute appears more than once the last value that
            // parses wins.
            while (reader.MoveToNextAttribute()) {
                Object attributeName = reader.Name;
                String attributeValue = reader.Value;
                if (attributeName != purposeName) continue;
                NotationPurpose parsedPurpose;
                if (Enum.TryParse(attributeValue, out parsedPurpose)) readPurpose = parsedPurpose;
            }
            // Returns from the attributes to the element node, so that IsEmptyElement and the
            // reads below apply to the element itself.
            reader.MoveToElement();
            // An empty element has no end tag, so Skip is the only step needed to move past it;
            // ReadStartElement followed by ReadEndElement would fail on it.
            if (reader.IsEmptyElement) {
                reader.Skip();
            } else {
                reader.ReadStartElement();
                // Each branch has to move the reader past the current child, or the loop never
                // reaches the end tag. Unknown children are skipped whole, which lets unrecognized
                // content pass through.
                while (reader.NodeType != XmlNodeType.EndElement) {
                    Object elementName = reader.Name;
                    if (elementName == outputNotationName) {
                        OutputNotation = CyteNo.TrendX.Data.NotationManager.OutputNotation.ReadXml(reader);
                    } else if (elementName == uiNotationLoopName) {
                        // A fresh loop is created and then loaded, instead of reusing any earlier
                        // one, because the parts were cleared above.
                        UINotationLoop = new UINotationLoop();
                        UINotationLoop.Load(reader);
                    } else {
                        reader.Skip();
                    }
                }
                reader.ReadEndElement();
            }
            // The missing-purpose check runs only after the whole element has been consumed, so
            // the reader has already moved past it when FileFormatException is thrown.
            if (!readPurpose.HasValue) throw new FileFormatException();
            purpose = readPurpose.Value;
        }

        /// <summary>
        /// The output notation always uses millimetres, and only the Dimension situation makes it
        /// add the measure. The UI loop runs through mm, cm and m, and the decimal places grow with
        /// the unit so the resolution stays the same. In Sheet that is 0.1 mm = 0.01 cm = 0.0001 m.
        /// Otherwise it is 0.001 mm = 0.0001 cm = 0.000001 m.
        /// </summary>
        static Notation CreateLengthNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit10 = new DecimalUINotation();
            DecimalUINotation unit100 = new DecimalUINotation();
            DecimalUINotation unit1000 = new DecimalUINotation();
            answer.Measure = Measures.Millimeter;
            unit10.Measure = Measures.Millimeter;
            unit100.Measure = Measures.Centimeter;
            unit1000.Measure = Measures.Meter;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            if (situation == NotationSituations.Sheet) {
                answer.DecimalPlaces = 1;
                unit10.DecimalPlaces = 1;
                unit100.DecimalPlaces = 2;
                unit1000.DecimalPlaces = 4;
                // A default notation on a sheet leaves metres out of the loop. Outside Sheet there
                // is no such early return, so all three units are kept.
                if (!isFull) return new Notation(answer, unit10, unit100);
            } else {
                answer.DecimalPlaces = 3;
                unit10.DecimalPlaces = 3;
                unit100.DecimalPlaces = 4;
                unit1000.DecimalPlaces = 6;
            }
            return new Notation(answer, unit10, unit100, unit1000);
        }

        /// <summary>
        /// The output is in square metres with 2 places in Sheet and 4 otherwise. The mm² and cm²
        /// UI entries get 0 places, and the m² entry gets the same places as the output.
        /// </summary>
        static Notation CreateAreaNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit10 = new DecimalUINotation();
            DecimalUINotation unit100 = new DecimalUINotation();
            DecimalUINotation unit1000 = new DecimalUINotation();
            answer.Measure = Measures.SquareMeter;
            unit10.Measure = Measures.SquareMillimeter;
            unit100.Measure = Measures.SquareCentimeter;
            unit1000.Measure = Measures.SquareMeter;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            if (situation == NotationSituations.Sheet) {
                answer.DecimalPlaces = 2;
                unit10.DecimalPlaces = 0;
                unit100.DecimalPlaces = 0;
                unit1000.DecimalPlaces = 2;
                // A default notation on a sheet keeps mm² and cm² and uses the params constructor,
                // with no default measure given.
                if (!isFull) return new Notation(answer, unit10, unit100);
            } else {
                answer.DecimalPlaces = 4;
                unit10.DecimalPlaces = 0;
                unit100.DecimalPlaces = 0;
                unit1000.DecimalPlaces = 4;
                // Outside Sheet, a default notation keeps cm² and m² instead. It goes through the
                // constructor that takes a default measure, with m² named as that measure.
                if (!isFull) return new Notation(answer, new DecimalUINotation[] { unit100, unit1000 }, unit1000.Measure);
            }
            return new Notation(answer, unit10, unit100, unit1000);
        }

        /// <summary>
        /// Same layout as the area builder with cubic units: m³ output, mm³, cm³ and m³ in the
        /// loop, and the same decimal places and default subsets for each situation.
        /// </summary>
        static Notation CreateVolumeNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit10 = new DecimalUINotation();
            DecimalUINotation unit100 = new DecimalUINotation();
            DecimalUINotation unit1000 = new DecimalUINotation();
            answer.Measure = Measures.CubicMeter;
            unit10.Measure = Measures.CubicMillimeter;
            unit100.Measure = Measures.CubicCentimeter;
            unit1000.Measure = Measures.CubicMeter;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            if (situation == NotationSituations.Sheet) {
                answer.DecimalPlaces = 2;
                unit10.DecimalPlaces = 0;
                unit100.DecimalPlaces = 0;
                unit1000.DecimalPlaces = 2;
                if (!isFull) return new Notation(answer, unit10, unit100);
            } else {
                answer.DecimalPlaces = 4;
                unit10.DecimalPlaces = 0;
                unit100.DecimalPlaces = 0;
                unit1000.DecimalPlaces = 4;
                if (!isFull) return new Notation(answer, new DecimalUINotation[] { unit100, unit1000 }, unit1000.Measure);
            }
            return new Notation(answer, unit10, unit100, unit1000);
        }

        /// <summary>
        /// The loop always holds a decimal degree entry and a degree-minute-second entry. The
        /// decimal places here are set only on the output and the decimal entry, 1 in Sheet and 3
        /// otherwise.
        /// </summary>
        static Notation CreateAngleNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit = new DecimalUINotation();
            SexagesimalUINotation exUnit = new SexagesimalUINotation();
            answer.Measure = Measures.Degree;
            unit.Measure = Measures.Degree;
            exUnit.Measure = Measures.DegreeMinuteSecond;
            // The chained assignment gives all three notations one value, which is true only when
            // the purpose is Direction.
            answer.RegulatesAngle = unit.RegulatesAngle = exUnit.RegulatesAngle = purpose == NotationPurpose.Direction;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            if (situation == NotationSituations.Sheet) {
                answer.DecimalPlaces = 1;
                unit.DecimalPlaces = 1;
            } else {
                answer.DecimalPlaces = 3;
                unit.DecimalPlaces = 3;
            }
            return new Notation(answer, unit, exUnit);
        }

        /// <summary>
        /// The output uses the plain ratio measure. The other nine entries each get their own
        /// measure, and each measure's decimal places are set for both situations.
        /// </summary>
        static Notation CreateRatioNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit = new DecimalUINotation();
            DecimalUINotation per10 = new DecimalUINotation();
            DecimalUINotation per100 = new DecimalUINotation();
            DecimalUINotation colon1 = new DecimalUINotation();
            DecimalUINotation colon10 = new DecimalUINotation();
            DecimalUINotation colon100 = new DecimalUINotation();
            DecimalUINotation percent = new DecimalUINotation();
            DecimalUINotation reciprocal = new DecimalUINotation();
            DecimalUINotation reciprocalColon = new DecimalUINotation();
            answer.Measure = Measures.Per1;
            unit.Measure = Measures.Per1;
            per10.Measure = Measures.Per10;
            per100.Measure = Measures.Per100;
            colon1.Measure = Measures.Colon1;
            colon10.Measure = Measures.Colon10;
            colon100.Measure = Measures.Colon100;
            percent.Measure = Measures.Percent;
            reciprocal.Measure = Measures.Reciprocal;
            reciprocalColon.Measure = Measures.ReciprocalColon;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            if (situation == NotationSituations.Sheet) {
                answer.DecimalPlaces = 2;
                unit.DecimalPlaces = 2;
                per10.DecimalPlaces = 1;
                per100.DecimalPlaces = 1;
                colon1.DecimalPlaces = 2;
                colon10.DecimalPlaces = 1;
                colon100.DecimalPlaces = 1;
                percent.DecimalPlaces = 1;
                reciprocal.DecimalPlaces = 1;
                reciprocalColon.DecimalPlaces = 1;
            } else {
                answer.DecimalPlaces = 3;
                unit.DecimalPlaces = 3;
                per10.DecimalPlaces = 2;
                per100.DecimalPlaces = 1;
                colon1.DecimalPlaces = 3;
                colon10.DecimalPlaces = 2;
                colon100.DecimalPlaces = 1;
                percent.DecimalPlaces = 1;
                reciprocal.DecimalPlaces = 1;
                reciprocalColon.DecimalPlaces = 1;
            }
            // A default ratio loop holds 5 entries: plain, per 10, per 100 and reciprocal, after
            // the output notation. A full loop holds 9 entries and adds the three colon forms,
            // percent and reciprocal colon.
            if (!isFull) return new Notation(answer, unit, per10, per100, reciprocal);
            return new Notation(answer, unit, per10, per100, colon1, colon10, colon100, percent, reciprocal, reciprocalColon);
        }

        /// <summary>
        /// The decimal places are the same in every situation, and they keep the resolution equal:
        /// 0.1 kg in the kilogram entry matches 0.0001 t in the ton entry.
        /// </summary>
        static Notation CreateWeightNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            DecimalOutputNotation answer = new DecimalOutputNotation();
            DecimalUINotation unit = new DecimalUINotation();
            DecimalUINotation per100 = new DecimalUINotation();
            answer.Measure = Measures.Kilogram;
            unit.Measure = Measures.Kilogram;
            per100.Measure = Measures.Ton;
            if (situation == NotationSituations.Dimension) {
                answer.AddsMeasure = true;
            }
            answer.DecimalPlaces = 1;
            unit.DecimalPlaces = 1;
            per100.DecimalPlaces = 4;
            return new Notation(answer, unit, per100);
        }

        /// <summary>
        /// Dispatches on the measure type that NotationPurposeUtility assigns to the purpose. A
        /// type with no builder yields null, so both public factories can return null.
        /// </summary>
        static Notation CreateNotation(NotationSituation situation, NotationPurpose purpose, Boolean isFull) {
            switch (NotationPurposeUtility.GetMeasureType(purpose)) {
                case MeasureType.Length:
                    return CreateLengthNotation(situation, purpose, isFull);
                case MeasureType.Area:
                    return CreateAreaNotation(situation, purpose, isFull);
                case MeasureType.Volume:
                    return CreateVolumeNotation(situation, purpose, isFull);
                case MeasureType.Angle:
                    return CreateAngleNotation(situation, purpose, isFull);
                case MeasureType.Ratio:
                    return CreateRatioNotation(situation, purpose, isFull);
                case MeasureType.Weight:
                    return CreateWeightNotation(situation, purpose, isFull);
                default:
                    return null;
            }
        }
        #endregion
        #region 静的メソッド

        /// <summary>
        /// 選択可能なすべてのUI表記を持つ表記を生成します。
        /// </summary>
        public static Notation CreateFullNotation(NotationSituation situation, NotationPurpose purpose) {
            // Passes true so the builders put every selectable UI notation into the loop.
            return CreateNotation(situation, purpose, true);
        }

        /// <summary>
        /// 既定のUI表記を持つ表記を生成します。
        /// </summary>
        public static Notation CreateDefaultNotation(NotationSituation situation, NotationPurpose purpose) {
            // Passes false so the builders that check the flag return their shorter default loop.
            return CreateNotation(situation, purpose, false);
        }
        #endregion
    }
}
