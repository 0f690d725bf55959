using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 条件付プリセット
    /// </summary>
    [Serializable]
    public sealed class dcPattern2DMaterial : dcMaterial
    {
        /// <summary>
        /// メッシュ作成手法
        /// </summary>
        public dcPatternMaterialMeshType MeshType;

        /// <summary>
        /// メッシュが図面の世界に予め釣り合った拡大率で描画される
        /// </summary>
        public bool IsWorldScale;

        /// <summary>
        /// AVYE互換か否か
        /// </summary>
        public bool IsCompatibleAvye = true;

        /// <summary>
        /// 1本目のペンの太さ
        /// </summary>
        public uint Pen0Thickness;

        /// <summary>
        /// 1本目のペンの点線種別
        /// </summary>
        public uint Pen0DashStyle;

        /// <summary>
        /// 1本目のペンの色
        /// </summary>
        public uint Pen0Color;

        /// <summary>
        /// 2本目のペンの太さ
        /// </summary>
        public uint Pen1Thickness;

        /// <summary>
        /// 2本目のペンの点線種別
        /// </summary>
        public uint Pen1DashStyle;

        /// <summary>
        /// 2本目のペンの色
        /// </summary>
        public uint Pen1Color;

        /// <summary>
        /// 区画パラメータ1
        /// </summary>
        public double Parameter0;

        /// <summary>
        /// 区画パラメータ2
        /// </summary>
        public double Parameter1;

        /// <summary>
        /// 区画パラメータ3
        /// </summary>
        public double Parameter2;

        /// <summary>
        /// 区画パラメータ4
        /// </summary>
        public double Parameter3;

        /// <summary>
        /// 主傾斜方向[rad] 正と負の軸について右手系で考える
        /// </summary>
        public double Direction;

        /// <summary>
        /// 原点の参照系
        /// </summary>
        public dcMaterialUnits OriginUnits = dcMaterialUnits.Relative;

        /// <summary>
        /// 原点
        /// </summary>
        public dcVector2 Origin;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="isWorldScale"></param>
        /// <param name="direction"></param>
        /// <param name="originUnits"></param>
        /// <param name="origin"></param>
        public dcPattern2DMaterial(bool isWorldScale, double direction, dcMaterialUnits originUnits, dcVector2 origin)
            : base(true)
        {
            IsWorldScale = isWorldScale;
            Direction = direction;
            OriginUnits = originUnits;
            Origin = origin;
        }
    }
}
