using System;

namespace CyteNo.TrendX.VisualModel.Elements.Standard2D {
    /// <summary>
    /// 寸法要素を構成する要素を識別する数値型列挙の定義です。
    /// </summary>
    [Flags]
    public enum DimensionComponents2D: ushort {
        /// <summary>
        /// 未定義
        /// </summary>
        None = 0,
        /// <summary>
        /// 始点マーカ要素
        /// </summary>
        Terminal0 = 1 << 0,
        /// <summary>
        /// 終点マーカ要素
        /// </summary>
        Terminal1 = 1 << 1,
        /// <summary>
        /// 始点参照線要素
        /// </summary>
        Reference0 = 1 << 2,
        /// <summary>
        /// 終点参照線要素
        /// </summary>
        Reference1 = 1 << 3,
        /// <summary>
        /// テキスト枠要素
        /// </summary>
        TextFrame = 1 << 8,
        /// <summary>
        /// テキスト要素
        /// </summary>
        Text = 1 << 9,
        /// <summary>
        /// 始点建延線要素
        /// </summary>
        ClippedLine = 1 << 12,
        /// <summary>
        /// 始点・終点マーカ要素
        /// </summary>
        Terminals = Terminal0 | Terminal1,
        /// <summary>
        /// 始点・終点参照線要素
        /// </summary>
        References = Reference0 | Reference1,
        /// <summary>
        /// 標準
        /// </summary>
        Standard = Terminals | References | TextFrame | Text,
    }
}
