/*
 * Reads a line-attribute XML file forward-only and applies its elements either to a conversion
 * configuration or to a model, not both in one pass. ReadMetaData opens the file and, when a model
 * is given, seeds the model's pen maps. ParseDocument then sends each element start to one of two
 * ParseElement overloads, chosen by whether conf is null. The model overload fills the pen colour,
 * thickness and dash-style maps from color, width and style elements; the configuration overload
 * fills the line-terminal values from terminal elements. DefaultLType builds dash patterns from
 * numeric or code strings.
 */
using System;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using CyteNo.TrendX.VisualModel;
using System.Drawing;
using CyteNo.TrendX.Collections.Extended;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// 変換用パラメーターのアトリビュートXMLを読み込む
    /// </summary>
    /// <changed date="2012/2/3">属性設定ファイルの多項目化</changed>
    internal class DrawerMetaDataParser
    {

        const int AgdSTYLE_SOLID = 0;
        const int AgdSTYLE_DASH = 1;
        const int AgdSTYLE_DASH_SPACE = 2;
        const int AgdSTYLE_LDASH_DOT = 3;
        const int AgdSTYLE_LDASH_DDOT = 4;
        const int AgdSTYLE_LDASH_TDOT = 5;
        const int AgdSTYLE_DOT = 6;
        const int AgdSTYLE_LDASH_SDASH = 7;
        const int AgdSTYLE_LDASH_DSDASH = 8;
        const int AgdSTYLE_DASH_DOT = 9;
        const int AgdSTYLE_DDASH_DOT = 10;
        const int AgdSTYLE_DASH_DDOT = 11;
        const int AgdSTYLE_DDASH_DDOT = 12;
        const int AgdSTYLE_DASH_TDOT = 13;
        const int AgdSTYLE_DDASH_TDOT = 14;
        const int AgdSTYLE_INVISIBLE = 15;

        /// <summary>
        /// Set by the constructor; Execute passes true when the source file is ecd.
        /// </summary>
        protected bool IsOlderType { get; set; }

        /// <summary>
        /// 点線の定義
        /// </summary>
        public class DefaultLType
        {
            /// <summary>ペン番号</summary>
            public uint Index;

            /// <summary>値</summary>
            public PenDashStyleItem Item { get; set; }

            /// <summary>
            /// インスタンス
            /// </summary>
            public DefaultLType()
            {
                // Every other constructor chains here, so each item starts opaque black, with its
                // dash style left as PenDashStyleItem creates it.
                Item = new PenDashStyleItem();
                // ToArgb returns a signed int and the cast keeps its bits, so opaque black becomes
                // 0xFF000000.
                Item.Color = (uint)Color.Black.ToArgb();
            }

            /// <summary>
            /// 配列で
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="num"></param>
            /// <param name="ptn"></param>
            public DefaultLType(uint idx, uint num, double[] ptn)
                : this()
            {
                this.Index = idx;
                // The values are copied one by one, so later changes to ptn do not reach the item;
                // an empty array leaves the default dash style.
                if (ptn.Length > 0)
                {
                    Item.DashStyle = new double[ptn.Length];
                    for (int i = 0; i < ptn.Length; i++) Item.DashStyle[i] = ptn[i];
                }
            }

            /// <summary>
            /// 文字列で
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="num"></param>
            /// <param name="ptnStr"></param>
            public DefaultLType(uint idx, uint num, string ptnStr)
                : this()
            {
                this.Index = idx;
                if (ptnStr.Length == 0) return;
                string[] pstr = ptnStr.Split(new char[] { ',' });
                if (pstr.Length == 0) return;
                if ((pstr.Length == 1) && (Convert.ToDouble(pstr[0]) == 0.0)) return;

                this.Item.DashStyle = new double[pstr.Length];
                for (int i = 0; i < pstr.Length; i++)
                {
                    this.Item.DashStyle[i] = Convert.ToDouble(pstr[i]);
                }
            }

            /// <summary>
            /// マクロ文の長さを返す。認識できない場合は0を返す
            /// </summary>
            /// <param name="mp"></param>
            /// <returns></returns>
            public static double convMacroLen(string mp)
            {
                // Codes are trimmed before matching, so " 14 " gives 3.50; any code outside the
                // five listed, "1" without its leading zero included, gives 0.0.
                double len = 0.0;
                switch (mp.Trim().ToUpper())
                {
                    case "01":
                        len = 0.25;
                        break;
                    case "06":
                        len = 1.50;
                        break;
                    case "14":
                        len = 3.50;
                        break;
                    case "24":
                        len = 6.00;
                        break;
                    case "48":
                        len = 12.0;
                        break;
                }
                return len;
            }

            /// <summary>
            /// マクロ文で
            /// </summary>
            /// <param name="idx"></param>
            /// <param name="ptnStr"></param>
            public DefaultLType(uint idx, string ptnStr)
                : this()
            {
                this.Index = idx;
                if (ptnStr.Length == 0) return;
                string[] pstr = ptnStr.Split(new char[] { ',' });
                if (pstr.Length == 0) return;
                // The first value is the count of codes that follow. It must be at least 1 and
                // less than the number of comma-separated values. Example: "2,01,48" gives {0.25,
                // 12.0}, while "3,01,48" returns with the default dash style because 3 is not
                // below 3. Codes beyond the count are ignored.
                int llen = Convert.ToInt32(pstr[0].Trim());
                if (llen < 1) return;
                if (llen >= pstr.Length) return;

                this.Item.DashStyle = new double[llen];
                for (int i = 0; i < llen; i++)
                {
                    this.Item.DashStyle[i] = convMacroLen(pstr[i + 1]);
                }
                return;
            }
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="isOlderType"></param>
        public DrawerMetaDataParser(bool isOlderType)
        {
            this.IsOlderType = isOlderType;
        }

        /// <summary>
        /// 設定
        /// </summary>
        /// <param name="model"></param>
        /// <param name="conf"></param>
        /// <param name="path"></param>
        public bool ReadMetaData(Model model, ConverterConfiguration conf, string path)
        {
            // With a model, all three pen maps are emptied, and pen 0 gets black colour and
            // thickness 0.13 before the file's own entries are added; the dash-style map starts
            // empty. With a null model, as in the configuration pass, the maps are left alone.
            if (model != null)
            {
                model.PenColorMap.Clear();
                model.PenThicknessMap.Clear();
                model.PenDashStyleMap.Clear();
                PenColorItem pc = new PenColorItem();
                pc.Color = (uint)Color.Black.ToArgb();

                model.PenColorMap.Add(0, pc);
                PenThicknessItem pw = new PenThicknessItem();
                pw.Thickness = 0.13;

                model.PenThicknessMap.Add(0, pw);
            }

            bool ret = false;
            StreamReader sr = null;
            XmlTextReader reader = null;
            try
            {
                sr = new StreamReader(path);
                reader = new XmlTextReader(sr);
                // With no resolver, external resources referenced by the document are not fetched.
                reader.XmlResolver = null;

                ParseDocument(model, conf, reader);
                ret = true;
            }
            catch (Exception ex)
            {
                // Any failure, from opening the file to a bad attribute value, is rethrown, so the
                // method either returns true or throws; the finally block closes the reader and
                // the stream either way.
                ex.ToString();
                ret = false;
                throw ex;
            }
            finally
            {
                if (reader != null) reader.Close();
                if (sr != null) sr.Close();
            }

            return ret;
        }

        /// <summary>
        /// xmlを読み込む。
        /// </summary>
        /// <param name="reader">対象のXmlTextReader</param>
        public void ParseDocument(Model model, ConverterConfiguration conf, XmlTextReader reader)
        {
            // Only element start nodes are acted on; conf picks the target, so a call given both a
            // model and a configuration fills only the configuration.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (conf == null) this.ParseElement(model, reader);
                        else this.ParseElement(conf, reader);
                        break;

                    case XmlNodeType.Attribute:
                        break;

                    case XmlNodeType.Text:
                        break;

                    case XmlNodeType.ProcessingInstruction:
                        break;

                    case XmlNodeType.Comment:
                        break;

                    case XmlNodeType.Document:
                        break;

                    case XmlNodeType.DocumentType:
                        break;

                    case XmlNodeType.DocumentFragment:
                        break;

                    case XmlNodeType.Notation:
                        break;

                    case XmlNodeType.Whitespace:
                        break;
                }
            }
        }

        //SAXでの解析を行う。
        /// <summary>
        /// 要素開始タグ
        /// </summary>
        /// <param name="reader">XmlReader</param>
        protected void ParseElement(Model model, XmlReader reader)
        {
            // Element names match case-insensitively and unknown elements are skipped; only each
            // element's own attributes are read.
            switch (reader.Name.ToLower())
            {
                case "lineattribute":
                    parseRoot(model, reader);
                    break;
                case "color":
                    parseColor(model, reader);
                    break;
                case "width":
                    parseWidth(model, reader);
                    break;
                case "style":
                    parseStyle(model, reader);
                    break;
            }
        }

        //属性情報処理
        protected static void parseRoot(Model model, XmlReader reader)
        {

        }

        //カラーのパース
        protected static void parseColor(Model model, XmlReader reader)
        {
            // An element without attributes adds nothing. Attributes may come in any order. A
            // missing no, or no="-1", sends the entry through the keyless Add of UndoableObjectMap
            // instead of a numbered slot; other negative numbers wrap when cast to uint, e.g. -2
            // becomes 4294967294.
            if (reader.HasAttributes)
            {
                PenColorItem pc = new PenColorItem();
                int pidx = -1;
                while (reader.MoveToNextAttribute())
                {
                    string val = reader.Value;
                    switch (reader.Name.ToLower())
                    {
                        case "no":
                            pidx = Convert.ToInt32(val);
                            break;
                        case "value":
                            // FromHtml accepts forms such as #RRGGBB or a known colour name;
                            // without a value attribute the colour stays as PenColorItem creates
                            // it.
                            pc.Color = (uint)ColorTranslator.FromHtml(val).ToArgb();
                            break;
                    }
                }
                if (pidx != -1)
                {
                    model.PenColorMap.Add((uint)pidx, pc);
                }
                else
                {
                    ((UndoableObjectMap<PenColorItem>)model.PenColorMap).Add(pc);
                }
            }
        }

        //ペン幅のパース
        protected static void parseWidth(Model model, XmlReader reader)
        {
            // Keying follows the same rules as parseColor; without a value attribute the entry
            // keeps PenThicknessItem's initial thickness.
            if (reader.HasAttributes)
            {
                PenThicknessItem pw = new PenThicknessItem();
                int pidx = -1;
                while (reader.MoveToNextAttribute())
                {
                    string val = reader.Value;
                    switch (reader.Name.ToLower())
                    {
                        case "no":
                            pidx = Convert.ToInt32(val);
                            break;
                        case "value":
                            pw.Thickness = Convert.ToDouble(val);
                            break;
                    }
                }

                if (pidx != -1)
                {
                    model.PenThicknessMap.Add((uint)pidx, pw);
                }
                else
                {
                    ((UndoableObjectMap<PenThicknessItem>)model.PenThicknessMap).Add(pw);
                }
            }
        }

        /// <summary>
        /// パターンのパース
        /// </summary>
        /// <param name="pd"></param>
        /// <param name="pattern"></param>
        public static void parseStylePattern(PenDashStyleItem pd, string pattern)
        {
            // Same rules as the DefaultLType string constructor: empty text or a lone zero such as
            // "0" or "0.0" leaves pd unchanged. Otherwise each comma-separated number becomes one
            // dash entry, replacing any earlier array.
            if (pattern.Length == 0) return;
            string[] pstr = pattern.Split(new char[] { ',' });
            if (pstr.Length == 0) return;
            if ((pstr.Length == 1) && (Convert.ToDouble(pstr[0]) == 0.0)) return;

            pd.DashStyle = new double[pstr.Length];
            for (int i = 0; i < pstr.Length; i++)
            {
                pd.DashStyle[i] = Convert.ToDouble(pstr[i]);
            }
        }

        //ペンスタイルのパース
        protected static void parseStyle(Model model, XmlReader reader)
        {
            // Each style entry starts opaque black, as DefaultLType does; a missing or zero
            // pattern keeps the initial dash style, and keying by no follows parseColor.
            if (reader.HasAttributes)
            {
                PenDashStyleItem ps = new PenDashStyleItem();
                ps.Color = (uint)Color.Black.ToArgb();
                int pidx = -1;
                while (reader.MoveToNextAttribute())
                {
                    string val = reader.Value;
                    switch (reader.Name.ToLower())
                    {
                        case "no":
                            pidx = Convert.ToInt32(val);
                            break;
                        case "pattern":
                            parseStylePattern(ps, val);
                            break;
                    }
                }
                if (pidx != -1)
                {
                    model.PenDashStyleMap.Add((uint)pidx, ps);
                }
                else
                {
                    ((UndoableObjectMap<PenDashStyleItem>)model.PenDashStyleMap).Add(ps);
                }
            }
        }


        //SAXでの解析を行う。
        /// <summary>
        /// 要素開始タグ
        /// </summary>
        /// <param name="reader">XmlReader</param>
        protected void ParseElement(ConverterConfiguration conf, XmlReader reader)
        {
            // Only terminal elements change the configuration; color, width and style elements are
            // ignored on this pass, and lineattribute does nothing.
            switch (reader.Name.ToLower())
            {
                case "lineattribute":
                    parseRoot(null, reader);
                    break;
                case "terminal":
                    parseTerminal(conf, reader);
                    break;
            }
        }

        /// <summary>
        /// 端コロ
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="reader"></param>
        protected static void parseTerminal(ConverterConfiguration conf, XmlReader reader)
        {
            // Each recognised attribute overwrites its LineTerm field, so with several terminal
            // elements the last value for each wins, and attributes left out keep their earlier
            // values.
            if (reader.HasAttributes)
            {
                while (reader.MoveToNextAttribute())
                {
                    string val = reader.Value;
                    switch (reader.Name.ToLower())
                    {
                        case "radius":
                            conf.LineTermRadius = Convert.ToDouble(val);
                            break;
                        case "length":
                            conf.LineTermLength = Convert.ToDouble(val);
                            break;
                        case "angle":
                            conf.LineTermAngle = Convert.ToDouble(val);
                            break;
                        case "distance":
                            conf.LineTermDistance = Convert.ToDouble(val);
                            break;
                    }
                }
            }
        }
    }
}
