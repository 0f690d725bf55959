/*
 * Defines a serializable layer-set item, which holds a name, a visibility flag and a list of layer
 * indices, and the dcMap-based map that stores these items. The index list starts empty, so it can
 * be added to without a null check.
 */
using System;
using System.Collections.Generic;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// レイヤー集合項目のシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcLayerSetItem
    { 
        /// <summary>
        /// レイヤーインデックスのリスト
        /// </summary>
        public List<uint> LayerIndex = new List<uint>();
        /// <summary>
        /// 表示・非表示
        /// </summary>
        public bool IsVisible;
        /// <summary>
        /// レイヤー集合名
        /// </summary>
        public string Name;
    }
    /// <summary>
    /// レイヤー集合マップのシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcLayerSetMap : dcMap<dcLayerSetItem>
    {
        /// <summary>
        /// The default constructor builds an empty map through dcMap.
        /// </summary>
        public dcLayerSetMap() : base()
        {
        }
        /// <summary>
        /// The deserialization constructor hands both arguments to dcMap to rebuild the stored
        /// items.
        /// </summary>
        public dcLayerSetMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
