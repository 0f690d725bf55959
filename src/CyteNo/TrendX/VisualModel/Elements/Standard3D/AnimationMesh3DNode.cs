/*
 * Holds a tree of 3D mesh nodes, each carrying an id, a local transform, paired material and mesh
 * arrays, and child nodes. Callers use it to compute bounds and to flatten the tree into
 * transformed meshes. Bounds and flattening recurse over Children, combining each node's Transform
 * with its parent's and, where the animation set gives a state for the node's Id, with that
 * state's transform. For XML, the tree becomes a flat pre-order list of depth-tagged descriptions,
 * and loading rebuilds the tree from those depths. Empty arrays are stored as null, so every
 * reader checks only for null.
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
    /// Meshを表します。
    /// </summary>
    public sealed class AnimationMesh3DNode
    {
        /// <summary>
        /// Idを取得または設定します。
        /// </summary>
        public string Id;

        /// <summary>
        /// 直接的な変形を取得または設定します。
        /// </summary>
        public Matrix4 Transform;

        /// <summary>
        /// Materialsを取得します。
        /// </summary>
        public Material[] Materials;

        /// <summary>
        /// Meshes を取得します。
        /// </summary>
        public Mesh3D[] Meshes;

        /// <summary>
        /// 子孫メッシュを取得します。
        /// </summary>
        public AnimationMesh3DNode[] Children;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="id">Id。</param>
        /// <param name="transform">直接的な変形。</param>
        /// <param name="materials">材質コレクション。</param>
        /// <param name="meshes">メッシュコレクション。</param>
        /// <param name="children">子孫メッシュコレクション。</param>
        public AnimationMesh3DNode(string id, Matrix4 transform, Material[] materials, Mesh3D[] meshes, params AnimationMesh3DNode[] children)
        {
            //前処理
            Material[] m = materials;
            // Each array is reduced to null when it is null or empty, so a node with no materials,
            // meshes or children always holds null rather than a zero-length array.
            Mesh3D[] ms = meshes;
            AnimationMesh3DNode[] chn = children;
            m = (m != null && m.Length != 0 ? m : null);
            ms = (ms != null && ms.Length != 0 ? ms : null);
            chn = (chn != null && chn.Length != 0 ? chn : null);
            //写す
            this.Id = id;
            this.Transform = transform;
            this.Materials = m;
            this.Meshes = ms;
            this.Children = chn;
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public AnimationMesh3DNode()
        {
        }




        #region 公開用

        #region 隠すやつら

        /// <summary>
        /// 一つしかないMeshを取得します。
        /// </summary>
        [Obsolete("Meshes")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public Mesh3D Mesh
        {
            // Legacy single-mesh view: it reads the first entry of Meshes and gives
            // default(Mesh3D) when there is none.
            get
            {
                if (this.Meshes == null || this.Meshes.Length < 1)
                {
                    return default(Mesh3D);
                }
                else
                {
                    return this.Meshes[0];
                }
            }
            // Setting replaces both arrays with one-element arrays, so Materials and Meshes stay
            // paired by index as GetFixedCore expects. The material is a SolidMaterial with a
            // fixed color value, the same one LoadCore uses for the legacy Mesh attribute.
            set
            {
                this.Materials = new Elements.Materials.SolidMaterial[] { new Elements.Materials.SolidMaterial(0xff808080) };
                this.Meshes = new Mesh3D[] { value };
            }
        }

        #endregion

        /// <summary>
        /// 複製を作成します。
        /// </summary>
        /// <returns>生成された複製。</returns>
        public AnimationMesh3DNode Clone()
        {
            // Materials are cloned one by one and null entries stay null. Children are cloned
            // recursively, so the copy is a separate tree. The constructor again turns empty
            // arrays into null.
            Material[] mtrs = (this.Materials != null ? this.Materials.Select(itm => (itm != null ? itm.Clone() : null)).ToArray() : null);
            Mesh3D[] msh = (this.Meshes != null ? this.Meshes.Select(itm => itm.Clone()).ToArray() : null);
            AnimationMesh3DNode[] chn = (this.Children != null ? this.Children.Select(itm => itm.Clone()).ToArray() : null);
            return new AnimationMesh3DNode(this.Id, this.Transform, mtrs, msh, chn);
        }

        #endregion

        #region 文字列処理

        //サブ
        void GetDescriptionsCore(int depth, List<AnimationMesh3DNodeDescription> descriptions)
        {
            // Adds the node before its children (pre-order), and each child is one level deeper.
            // For a root with children A (which has child B) and C, the list is root:0, A:1, B:2,
            // C:1.
            AnimationMesh3DNodeDescription desc = new AnimationMesh3DNodeDescription(depth, this);
            descriptions.Add(desc);
            if (this.Children != null)
            {
                foreach (var itm in this.Children)
                {
                    itm.GetDescriptionsCore(depth + 1, descriptions);
                }
            }
        }

        //文字列の情報を作る
        List<AnimationMesh3DNodeDescription> GetDescriptions()
        {
            List<AnimationMesh3DNodeDescription> ret = new List<AnimationMesh3DNodeDescription>();
            this.GetDescriptionsCore(0, ret);
            return ret;
        }

        //サブ
        static AnimationMesh3DNode CreateFromDescriptionsCore(List<AnimationMesh3DNodeDescription> descriptions, ref int index)
        {
            // Takes the current entry and advances the shared index. Every following entry that is
            // deeper than this one is a descendant. Each recursive call consumes one child's whole
            // subtree, and the loop stops at the first entry at the same depth or shallower. For
            // depths 0,1,2,1 the root gets A (with B) and C.
            AnimationMesh3DNodeDescription desc = descriptions[index++];
            AnimationMesh3DNode node = desc.Node;
            var chn = new List<AnimationMesh3DNode>();
            while (index < descriptions.Count)
            {
                if (descriptions[index].Depth <= desc.Depth)
                {
                    break;
                }
                AnimationMesh3DNode cnd = CreateFromDescriptionsCore(descriptions, ref index);
                chn.Add(cnd);
            }
            if (chn.Count != 0)
            {
                // Children is assigned only when there is at least one child, so a leaf keeps
                // null, in line with the constructor's convention.
                node.Children = chn.ToArray();
            }
            return node;
        }

        //文字列の情報からツリーを構築する
        static AnimationMesh3DNode CreateFromDescriptions(List<AnimationMesh3DNodeDescription> descriptions)
        {
            // The index is passed by ref so that nested calls share one cursor through the flat
            // list.
            int index = 0;
            return CreateFromDescriptionsCore(descriptions, ref index);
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
            // The tree is written as sibling Node elements in pre-order. Nesting is carried only
            // by each element's Depth attribute, which Load relies on to rebuild parent and child
            // links.
            var descs = this.GetDescriptions();
            foreach (var desc in descs)
            {
                desc.Save(storer, elm, "Node");
            }
        }

        /// <summary>
        /// XML要素から読み込みます。
        /// </summary>
        /// <param name="loader">ドキュメント渡し。</param>
        /// <param name="element">XML要素。</param>
        /// <returns>生成されたインスタンス。</returns>
        public static AnimationMesh3DNode Load(DocumentLoader loader, XmlElement element)
        {
            var descs = new List<AnimationMesh3DNodeDescription>();
            // Element names are compared by reference against the atomized name from the loader. A
            // match therefore needs the element's name string to come from the same name table.
            object aNode = loader.GetAtomizedName("Node");
            foreach (XmlNode nd in element.ChildNodes)
            {
                if (nd.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                XmlElement elm = (XmlElement)nd;
                object name = elm.Name;
                if (Object.ReferenceEquals(name, aNode))
                {
                    AnimationMesh3DNodeDescription desc = AnimationMesh3DNodeDescription.Load(loader, elm);
                    descs.Add(desc);
                }
            }
            // The description order must be the pre-order that Save wrote, because
            // CreateFromDescriptions rebuilds nesting from document order plus depth.
            return CreateFromDescriptions(descs);
        }

        /// <summary>
        /// デバッギーに出力を行います。
        /// </summary>
        /// <param name="documentator">出力。</param>
        public void OutputDebugDocument(DebuggeeDocumentator documentator)
        {
            documentator.AddParagraph("Id", (object)this.Id);
            documentator.AddParagraph("Transform", (object)this.Transform);
            if (this.Materials != null)
            {
                documentator.BeginSection("Materials");
                // Each material gets its own section even when it is null, so section positions
                // line up with material indices.
                foreach (var mtr in this.Materials)
                {
                    documentator.BeginSection("Material");
                    if (mtr != null)
                    {
                        ((IDebuggee)mtr).OutputDocument(documentator);
                    }
                    documentator.EndSection();
                }
                documentator.EndSection();
            }
            if (this.Meshes != null)
            {
                documentator.BeginSection("Meshes");
                foreach (var msh in this.Meshes)
                {
                    documentator.BeginSection("Mesh");
                    documentator.AddParagraph("Mesh", (object)msh);
                    documentator.EndSection();
                }
                documentator.EndSection();
            }
            if (this.Children != null)
            {
                documentator.BeginSection("Children");
                foreach (var chn in this.Children)
                {
                    documentator.BeginSection("Child");
                    // Recursion nests each child's full output inside its own Child section.
                    chn.OutputDebugDocument(documentator);
                    documentator.EndSection();
                }
                documentator.EndSection();
            }
        }

        #endregion

        #region 各種情報の取得

        //現在形のメッシュの全体的な境界を取得する処理
        Rect3D GetAnimationBoundsCore(Base3D.Animations3D animations, string animationId, Matrix4? transform, bool isExact, bool hasAnimation)
        {
            //デフォルトを加える
            Matrix4 trans = this.Transform;
            // The node's local transform is combined with the accumulated parent transform passed
            // down, which for the root is the modifier's element-to-world matrix, if any.
            if (transform != null)
            {
                trans *= (Matrix4)transform;
            }
            //アニメーションの状態があるとき、そちらを基準にする
            if (animations != null)
            {
                var state = animations.GetState(this.Id);
                if (state != null)
                {
                    var tr = state.Transform;
                    if (tr != null)
                    {
                        // The animation state's transform is put before the combined matrix, so it
                        // acts in the node's local space ahead of its own Transform and its
                        // ancestors' transforms.
                        trans = state.Transform.Value * trans;
                        // Motion for this node in the given animationId turns hasAnimation on. The
                        // flag is passed down to every descendant.
                        if (animations.HasMotion(animationId, this.Id))
                        {
                            hasAnimation = true;
                        }
                    }
                }
            }
            // The node's meshes count only when this node or an ancestor is in motion. Otherwise
            // it contributes Rect3D.Empty, so the result covers only the parts that animation
            // moves.
            Rect3D range = (hasAnimation ? ((isExact ? Mesh3D.GetTransformedBounds(this.Meshes, trans) : Mesh3D.GetTransformedRoughBounds(this.Meshes, trans))) : Rect3D.Empty);
            //子
            if (this.Children != null)
            {
                foreach (var itm in this.Children)
                {
                    // Each child receives this node's final matrix as its parent transform, so
                    // child bounds come out in the same space as this node's bounds.
                    Rect3D rnch = itm.GetAnimationBoundsCore(animations, animationId, (Matrix4?)trans, isExact, hasAnimation);
                    range.Unite(rnch);
                }
            }
            return range;
        }

        //現在形のメッシュの全体的な境界を取得する
        internal Rect3D GetAnimationBounds(Base3D.Animations3D animations, string animationId, OperationElementModifier modifier, bool isExact)
        {
            Matrix4? mdf = null;
            if (modifier != null)
            {
                // With no modifier, or with no element-to-world matrix, the root starts from its
                // own Transform alone.
                Matrix4? od = modifier.ElementToWorldMatrix3D;
                if (od != null)
                {
                    mdf = new Matrix4(modifier.ElementToWorldMatrix3D.Value);
                }
            }
            return GetAnimationBoundsCore(animations, animationId, mdf, isExact, false);
        }

        //モーションを含みうるメッシュの全体的な境界を取得する処理
        Rect3D GetWholeBoundsCore(Base3D.Animations3D animations, bool isExact)
        {
            // ownRange begins as this node's mesh bounds in local space. The loop below adds each
            // child's result, and that result is already mapped by the child's transform into this
            // node's space.
            Rect3D ownRange = (isExact ? Mesh3D.GetBounds(this.Meshes) : Mesh3D.GetRoughBounds(this.Meshes));
            //自分の境界を出す
            if (this.Children != null)
            {
                foreach (var itm in this.Children)
                {
                    var chnr = itm.GetWholeBoundsCore(animations, isExact);
                    ownRange.Unite(chnr);
                }
            }
            //モーションの境界を取る
            bool hasMotion = false;
            Rect3D rg = Rect3D.Empty;
            Matrix4 trs = this.Transform;
            if (animations != null && animations.Items != null)
            {
                // Only animations that have motions are sampled. For each one, only the motions
                // that target this node's Id are merged into a state.
                var anims = animations.Items.Where(anm => anm.Motions != null);
                foreach (var anim in anims)
                {
                    var mtns = anim.Motions.Where(mtn => mtn.TargetId == this.Id);
                    const int div = 10;
                    for (int i = 0; i < div; i++)
                    {
                        // The duration is sampled at ten evenly spaced points, including both
                        // ends. For a duration of 9 the sample times are 0, 1, …, 9.
                        double time = anim.Duration * i / (div - 1);
                        Base3D.AnimationState3D state = null;
                        foreach (var mtn in mtns)
                        {
                            var stt = mtn.GetState(time);
                            // All motions for this node at the same time are merged into one
                            // state. Merge begins from null on the first motion.
                            state = Base3D.AnimationState3D.Merge(state, stt);
                        }
                        if (state != null)
                        {
                            Matrix4? tr = state.Transform;
                            if (tr != null)
                            {
                                Matrix4 matrix = state.Transform.Value * trs;
                                // The whole local range, children included, is moved by the
                                // sampled pose and added to the union.
                                var range1 = (isExact ? ownRange.GetTransformedBounds(matrix) : ownRange.GetTransformedRoughBounds(matrix));
                                rg.Unite(range1);
                                hasMotion = true;
                            }
                        }
                    }
                }
            }
            // When no sampled state had a transform, the range is placed with the static Transform
            // alone. Once any motion was found, only the sampled poses make up the result.
            if (!hasMotion)
            {
                rg = (isExact ? ownRange.GetTransformedBounds(trs) : ownRange.GetTransformedRoughBounds(trs));
            }
            return rg;
        }

        /// <summary>
        /// モーションを含みうるメッシュの全体的な境界を取得します。
        /// </summary>
        /// <param name="animations">アニメーションの状態。</param>
        /// <param name="modifier">入れ物の修飾子。</param>
        /// <param name="isExact">厳密かどうか。</param>
        /// <returns>全体的な境界。</returns>
        public Rect3D GetWholeBounds(Base3D.Animations3D animations, OperationElementModifier modifier, bool isExact)
        {
            Rect3D range = this.GetWholeBoundsCore(animations, isExact);
            if (modifier != null)
            {
                Matrix4? en = modifier.ElementToWorldMatrix3D;
                if (en != null)
                {
                    Matrix4 matrix = modifier.ElementToWorldMatrix3D.Value;
                    range = (isExact ? range.GetTransformedBounds(matrix) : range.GetTransformedRoughBounds(matrix));
                }
            }
            return range;
        }

        //現在に固定する処理
        void GetFixedCore(Base3D.Animations3D animations, Matrix4? transform, List<Material> materials, List<Mesh3D> meshes)
        {
            // The current state is looked up by Id. With no animations or no state, the node is
            // treated as visible with no extra transform.
            var state = (animations != null ? animations.GetState(this.Id) : null);
            Matrix4 trans = this.Transform;
            if (transform != null)
            {
                trans *= (Matrix4)transform;
            }
            if (state != null)
            {
                Matrix4? tr = state.Transform;
                if (tr != null)
                {
                    trans = state.Transform.Value * trans;
                }
            }
            // A hidden node drops only its own meshes. The children below are still visited and
            // follow their own visibility.
            if (state == null || state.Visibility)
            {
                if (this.Materials != null && this.Meshes != null)
                {
                    // Materials and meshes are paired by index up to the shorter array. Extra
                    // entries in the longer array are ignored.
                    int count = System.Math.Min(this.Materials.Length, this.Meshes.Length);
                    for (int i = 0; i < count; i++)
                    {
                        var mtr = this.Materials[i];
                        var msh = this.Meshes[i];
                        // Pairs with a null material or an empty mesh are skipped, so the two
                        // output lists always grow together and stay aligned.
                        if (mtr != null && !msh.IsEmpty)
                        {
                            // Both items are cloned before Transform is applied, so that the
                            // tree's own arrays are not the ones being transformed.
                            mtr = mtr.Clone();
                            msh = msh.Clone();
                            msh.Transform(trans);
                            materials.Add(mtr);
                            meshes.Add(msh);
                        }
                    }
                }
            }
            //子
            if (this.Children != null)
            {
                foreach (var itm in this.Children)
                {
                    // Children receive this node's combined matrix, including the animated state,
                    // so their fixed meshes follow the parent's current pose.
                    itm.GetFixedCore(animations, (Matrix4?)trans, materials, meshes);
                }
            }
        }

        /// <summary>
        /// 現在の状態との合成を行ったメッシュを取得します。
        /// </summary>
        /// <param name="animations">現在の状態。</param>
        /// <param name="materials">材質コレクションの結果。</param>
        /// <param name="meshes">メッシュコレクションの結果。</param>
        public void GetFixed(Base3D.Animations3D animations, out Material[] materials, out Mesh3D[] meshes)
        {
            var mtrs = new List<Material>();
            var msh = new List<Mesh3D>();
            // The root starts with no parent transform, so the output is in the tree's own space,
            // with no modifier applied.
            this.GetFixedCore(animations, null, mtrs, msh);
            materials = mtrs.ToArray();
            meshes = msh.ToArray();
        }

        /// <summary>
        /// 現在の状態との合成を行ったメッシュを取得します。
        /// </summary>
        /// <param name="animations">現在の状態。</param>
        /// <returns>その結果。</returns>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("GetFixed(Animations3D,out Material[], out Mesh3D[])")]
        public Mesh3D GetMesh(Base3D.Animations3D animations)
        {
            Material[] mtrs;
            Mesh3D[] msh;
            this.GetFixed(animations, out mtrs, out msh);
            // Gives only the first flattened mesh, or default(Mesh3D) when nothing visible with a
            // material is left.
            if (msh.Length < 1)
            {
                return default(Mesh3D);
            }
            return msh[0];
        }

        #endregion
    }
}
