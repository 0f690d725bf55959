/*
 * Reads an XML file of layer numbers and names into a dictionary the caller supplies.
 * ReadLayerNames opens the file and hands the reader to ParseDocument, which passes each element
 * start to ParseElement. Layer elements are added by parseLayer; every other element,
 * lineattribute included, changes nothing.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// レイヤー名称のセットを読み込む
    /// </summary>
    public class LayerDataParser
    {
        /// <summary>
        /// レイヤーの名称を取得する
        /// </summary>
        /// <param name="lnameMap"></param>
        /// <param name="path"></param>
        public bool ReadLayerNames(Dictionary<int, string> lnameMap, string path)
        {

            // The dictionary is filled in place, so entries added before a failure stay in it. Any
            // exception is rethrown after the reader and stream are closed, so the result is
            // either true or an exception.
            bool ret = false;
            StreamReader sr = null;
            XmlTextReader reader = null;
            try
            {
                sr = new StreamReader(path);
                reader = new XmlTextReader(sr);
                // With no resolver, external resources referenced by the document are not fetched.
                reader.XmlResolver = null;

                ParseDocument(lnameMap, reader);
                ret = true;
            }
            catch (Exception ex)
            {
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

        public void ParseDocument(Dictionary<int, string> lnameMap, XmlTextReader reader)
        {
            // Only element start nodes do anything; the other listed node types fall through with
            // no effect.
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        this.ParseElement(lnameMap, reader);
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

        //属性情報処理
        protected static void parseRoot(Dictionary<int, string> lnameMap, XmlReader reader)
        {

        }

        protected static void parseLayer(Dictionary<int, string> lnameMap, XmlReader reader)
        {
            if (reader.HasAttributes)
            {
                // The key and name default to -1 and empty text when their attributes are missing,
                // so a layer element with neither still adds key -1 with an empty name.
                int pidx = -1;
                string lname = "";
                while (reader.MoveToNextAttribute())
                {
                    string val = reader.Value;
                    switch (reader.Name.ToLower())
                    {
                        case "no":
                            pidx = Convert.ToInt32(val);
                            break;
                        case "name":
                            lname = Convert.ToString(val);
                            break;
                    }
                }
                // Dictionary.Add throws ArgumentException on a repeated number, including two
                // layers without no, and that stops the whole read; a non-numeric no throws
                // FormatException earlier.
                lnameMap.Add(pidx, lname);
            }
        }

        //SAXでの解析を行う。
        /// <summary>
        /// 要素開始タグ
        /// </summary>
        /// <param name="reader">XmlReader</param>
        protected void ParseElement(Dictionary<int, string> lnameMap, XmlReader reader)
        {
            // Element names match case-insensitively.
            switch (reader.Name.ToLower())
            {
                case "lineattribute":
                    parseRoot(lnameMap, reader);
                    break;
                case "layer":
                    parseLayer(lnameMap, reader);
                    break;
            }
        }
    }
}
