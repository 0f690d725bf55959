/*
 * Describes one node of a mesh tree at a given depth, for use in flat XML storage. Save writes the
 * depth and the node's own fields as one element, but not its children. AnimationMesh3DNode writes
 * one such element per node in pre-order. Load reads an element back into a description that holds
 * a new node with no children, and the tree builder attaches the children later from the Depth
 * values. Reading also accepts a single Mesh attribute written directly on the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
    /// <summary>
    /// 単体のメッシュを表します。
    /// </summary>
    sealed class AnimationMesh3DNodeDescription
    {
        /// <summary>
        /// 階層数を取得または設定します。
        /// </summary>
        public int Depth;

        /// <summary>
        /// ノードを取得または設定します。
        /// </summary>
        public AnimationMesh3DNode Node;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="depth">階層数。</param>
        /// <param name="node">ノード。</param>
        public AnimationMesh3DNodeDescription(int depth, AnimationMesh3DNode node)
        {
            // Depth is relative to the root the list was made from, which is 0, and each level
            // adds one.
            this.Depth = depth;
            this.Node = node;
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public AnimationMesh3DNodeDescription()
        {
        }

        /// <summary>
        /// XML要素に保存します。
        /// </summary>
        /// <param name="storer">ドキュメント渡し。</param>
        /// <param name="element">XML要素。</param>
        /// <param name="name">要素名。</param>
        public void Save(DocumentStorer storer, XmlElement element, string name)
        {
            XmlDocument doc = storer.Document;
            XmlElement elm = doc.CreateElement(name);
            element.AppendChild(elm);
            // Children are not written here. Nesting is rebuilt on load from Depth and element
            // order.
            elm.SetAttribute("Depth", this.Depth.ToString());
            elm.SetAttribute("Id", this.Node.Id);
            elm.SetAttribute("Transform", this.Node.Transform.ToString());
            if (this.Node.Materials != null)
            {
                XmlElement elm1 = doc.CreateElement("Materials");
                elm.AppendChild(elm1);
                foreach (var mtr in this.Node.Materials)
                {
                    if (mtr != null)
                    {
                        mtr.Save(storer, elm1, "Material");
                    }
                    else
                    {
                        // A null material still writes an empty Material element, so the positions
                        // of material entries stay in step with the mesh entries.
                        XmlElement elm2 = doc.CreateElement("Material");
                        elm1.AppendChild(elm2);
                    }
                }
            }
            if (this.Node.Meshes != null)
            {
                XmlElement elm1 = doc.CreateElement("Meshes");
                elm.AppendChild(elm1);
                foreach (var msh in this.Node.Meshes)
                {
                    XmlElement elm2 = doc.CreateElement("Mesh");
                    elm1.AppendChild(elm2);
                    // Each mesh is stored as its string form in an attribute, and LoadCore reads
                    // it back with Mesh3D.TryParse.
                    elm2.SetAttribute("Mesh", msh.ToString());
                }
            }
        }

        //XMLから読みこむ処理
        void LoadCore(DocumentLoader loader, XmlElement element)
        {
            //初期化
            Depth = 0;
            // A new node is built up here, and its Children stay null. CreateFromDescriptionsCore
            // assigns children afterwards.
            Node = new AnimationMesh3DNode();
            var mtrs = new List<Material>();
            var msh = new List<Mesh3D>();
            //子要素名
            object aDepth = loader.GetAtomizedName("Depth"),
                aId = loader.GetAtomizedName("Id"),
                aTransform = loader.GetAtomizedName("Transform"),
                aMaterials = loader.GetAtomizedName("Materials"),
                aMaterial = loader.GetAtomizedName("Material"),
                aMeshes = loader.GetAtomizedName("Meshes"),
                aMesh = loader.GetAtomizedName("Mesh");
            //属性
            foreach (XmlAttribute attr in element.Attributes)
            {
                string name = attr.Name;
                string value = attr.Value;
                if (Object.ReferenceEquals((object)name, aDepth))
                {
                    int num;
                    if (int.TryParse(value, out num))
                    {
                        // A missing or unparsable Depth leaves 0, which places the node at root
                        // level when the tree is rebuilt.
                        Depth = num;
                    }
                }
                else if (Object.ReferenceEquals((object)name, aId))
                {
                    Node.Id = (string)value;
                }
                else if (Object.ReferenceEquals((object)name, aTransform))
                {
                    Matrix4 matrix;
                    if (Matrix4.TryParse(value, out matrix))
                    {
                        Node.Transform = matrix;
                    }
                }
                else if (Object.ReferenceEquals((object)name, aMesh))
                {
                    // A Mesh attribute on the node element itself adds a mesh together with a
                    // default SolidMaterial, which keeps the material and mesh lists paired, just
                    // as the Mesh property setter does.
                    Mesh3D m;
                    if (Mesh3D.TryParse(value, out m))
                    {
                        mtrs.Add(new Materials.SolidMaterial(0xff808080));
                        msh.Add(m);
                    }
                }
            }
            //子要素
            foreach (XmlNode nd in element.ChildNodes)
            {
                if (nd.NodeType == XmlNodeType.Element)
                {
                    XmlElement elm = (XmlElement)nd;
                    object name = elm.Name;
                    if (Object.ReferenceEquals((object)name, aMaterials))
                    {
                        foreach (XmlNode nd1 in elm.ChildNodes)
                        {
                            if (nd1.NodeType == XmlNodeType.Element)
                            {
                                XmlElement elm1 = (XmlElement)nd1;
                                object name1 = elm1.Name;
                                if (Object.ReferenceEquals((object)name1, aMaterial))
                                {
                                    // Every Material element is handed to Material.Load, including
                                    // the empty ones written for null materials, so entries keep
                                    // their position.
                                    Material mtr = Material.Load(loader, elm1);
                                    mtrs.Add(mtr);
                                }
                            }
                        }
                    }
                    else if (Object.ReferenceEquals((object)name, aMeshes))
                    {
                        foreach (XmlNode nd1 in elm.ChildNodes)
                        {
                            if (nd1.NodeType == XmlNodeType.Element)
                            {
                                XmlElement elm1 = (XmlElement)nd1;
                                object name1 = elm1.Name;
                                if (Object.ReferenceEquals((object)name1, aMesh))
                                {
                                    foreach (XmlAttribute attr in elm1.Attributes)
                                    {
                                        object name2 = attr.Name;
                                        string value2 = attr.Value;
                                        if (Object.ReferenceEquals((object)name2, aMesh))
                                        {
                                            Mesh3D m;
                                            // The mesh is added whatever TryParse returns, so
                                            // there is one mesh entry per Mesh attribute.
                                            // Unparsable text yields the value TryParse puts in
                                            // its out parameter.
                                            Mesh3D.TryParse(value2, out m);
                                            msh.Add(m);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //写し
            if (mtrs.Count != 0)
            {
                // Lists are copied only when non-empty, so a node with nothing read keeps null
                // arrays, as the node constructor would produce.
                Node.Materials = mtrs.ToArray();
            }
            if (msh.Count != 0)
            {
                Node.Meshes = msh.ToArray();
            }
        }

        /// <summary>
        /// XML要素から読み込みます。
        /// </summary>
        /// <param name="loader">ドキュメント渡し。</param>
        /// <param name="element">XML要素。</param>
        /// <returns>生成されたインスタンス。</returns>
        public static AnimationMesh3DNodeDescription Load(DocumentLoader loader, XmlElement element)
        {
            // The default constructor leaves the fields unset, and LoadCore fills them all.
            AnimationMesh3DNodeDescription ret = new AnimationMesh3DNodeDescription();
            ret.LoadCore(loader, element);
            return ret;
        }
    }
}
