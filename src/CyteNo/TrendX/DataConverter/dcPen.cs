/*
 * Defines serializable pen items for dash patterns and thicknesses and the dcMap-based maps that
 * hold them. A dash item works out its pattern length from its stored array. Each map has a
 * default constructor and a (SerializationInfo, StreamingContext) constructor that passes both
 * arguments straight to dcMap.
 */
using System;
using System.Linq;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// ペンの破線パターン項目のシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcPenDashStyleItem
    {
        /// <summary>
        /// ペンの破線パターンを取得・設定します
        /// </summary>
        public double[] DashStyle
        {
            get { return m_DashStyle; }
            set { m_DashStyle = value; }
        }
        /// <summary>
        /// 指定されたパターンの長さを算出します
        /// </summary>
        /// <param name="dashStyle">パターン</param>
        /// <returns>指定されたパターンの長さ</returns>
        public static double GetDashStyleLength(double[] dashStyle)
        {
            double length = default(double);
            if (null != dashStyle)
            {
                // The length is the sum of every dash and gap entry.
                length = dashStyle.Sum();
                // An odd-length pattern is doubled. For example, {4,2,1} sums to 7 and has an odd
                // length of 3, so it gives 14, while {4,2} gives 6. An empty array sums to 0 and
                // has an even length, so it gives 0, the same as null.
                if (0 != dashStyle.Length % 2)
                {
                    length *= 2;
                }
                return length;
            }
            else
            {
                return (double)0;
            }
        }
        /// <summary>
        /// ペンの破線パターンの長さを取得します
        /// </summary>
        public double DashStyleLength
        {
            // The length is recomputed on every read, so it follows any later change to the array.
            get { return GetDashStyleLength(DashStyle); }
        }
        /// <summary>
        /// ペンの色を取得・設定します   
        /// </summary>
        public uint Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        /// <summary>
        /// ペンの破線パターン
        /// </summary>
        private double[] m_DashStyle;
        /// <summary>
        /// ペンの色
        /// </summary>
        private uint m_Color = (uint)0xff000000;
    }
    /// <summary>
    /// ペンの破線パターンマップのシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcPenDashStyleMap : dcMap<dcPenDashStyleItem>
    {
        public dcPenDashStyleMap() : base()
        {
        }
        /// <summary>
        /// This constructor has the signature that ISerializable-style deserialization uses, and it
        /// leaves all restoring to dcMap, so removing it breaks rebuilding the map from serialized
        /// data.
        /// </summary>
        public dcPenDashStyleMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
    /// <summary>
    /// ペンの太さ項目のシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcPenThicknessItem
    {
        /// <summary>
        /// ペンの色
        /// </summary>
        public uint Color;
        /// <summary>
        /// ペンの太さ
        /// </summary>
        public double Thickness;
    }
    /// <summary>
    /// ペンの太さマップのシリアライズ可能なクラス
    /// </summary>
    [SerializableAttribute]
    public sealed class dcPenThicknessMap : dcMap<dcPenThicknessItem>
    {
        public dcPenThicknessMap() : base()
        { 
        }
        /// <summary>
        /// This is the same serialization constructor as for the dash-style map, and it forwards to
        /// the base class unchanged.
        /// </summary>
        public dcPenThicknessMap(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
