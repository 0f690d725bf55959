using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 図形データ管理
/// </summary>
namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// <para>キー値で要素を管理する辞書</para>
    /// </summary>
    /// <typeparam name="T">要素の型</typeparam>
    [Serializable]
    public class dcMap<T> : Dictionary<uint, T> where T : class
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public dcMap()
        {
        }

        /// <summary>
        /// シリアライズ用コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public dcMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// 図面に要素を追加する
        /// </summary>
        /// <param name="item">要素</param>
        /// <returns>付与されたキー値</returns>
        public uint Add(T item)
        {
            var max = Count > 0 ? this.Max(d => d.Key) + 1 : 0;
            Add(max, item);
            return max;
        }

        /// <summary>
        /// 指定されたインデックスに存在する要素を取得する
        /// </summary>
        public T this[uint index]
        {
            get
            {
                T result;
                if (TryGetValue(index, out result))
                    return result;
                return null;
            }
        }
    }

    /// <summary>
    /// dcMap用型
    /// </summary>
    [Serializable]
    public sealed class dcLayerMap : dcMap<dcLayerItem>
    {
        /// <summary>
        /// レイヤーマップ
        /// </summary>
        public dcLayerMap()
            : base()
        {
        }

        /// <summary>
        /// シリアライズ用コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public dcLayerMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// dcMap.Value用
    /// ペンの色のプリセットの設定
    /// </summary>
    [Serializable]
    public sealed class dcPenColorItem
    {
        /// <summary>
        /// 色
        /// </summary>
        public uint Color;
    }

    /// <summary>
    /// dcMap用型
    /// </summary>
    [Serializable]
    public sealed class dcPenColorMap : dcMap<dcPenColorItem>
    {
        /// <summary>
        /// ペンカラーマップ
        /// </summary>
        public dcPenColorMap()
            : base()
        {
        }

        /// <summary>
        /// シリアライズ用コンストラクタ
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public dcPenColorMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
