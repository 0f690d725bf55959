using System;

/// <summary>
/// 図形データ管理
/// </summary>
namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// 構造定義のためのクラス
    /// </summary>
    [Serializable]
    public sealed class dcHomeArea
    {
        /// <summary>
        /// dcVector3で表現された矩形
        /// </summary>
        public dcRect3D Rect;
    }

    /// <summary>
    /// 構造定義のためのクラス
    /// </summary>
    [Serializable]
    public sealed class dcFigureMap
    {
        /// <summary>
        /// 基準となるズーム率
        /// </summary>
        public double RootScale;
    }

    /// <summary>
    /// dcLayerMap.Value用
    /// レイヤー情報管理
    /// </summary>
    [Serializable]
    public sealed class dcLayerItem
    {
        /// <summary>
        /// レイヤーの色
        /// </summary>
        public uint Color;

        /// <summary>
        /// データ探索空間でのレイヤー探索の可否
        /// </summary>
        public bool IsSearchable;

        /// <summary>
        /// GUI上で領域指定する場合の使用可否
        /// </summary>
        public bool IsSnappable;

        /// <summary>
        /// 該当レイヤーの表示可否
        /// </summary>
        public bool IsVisible;

        /// <summary>
        /// レイヤー名
        /// </summary>
        public string Name;

        /// <summary>
        /// 設定無し時に使用する線の色
        /// </summary>
        public uint RegularPenColor;

        /// <summary>
        /// 設定無し時に使用する線の種別
        /// </summary>
        public uint RegularPenDashStyle;

        /// <summary>
        /// 設定無し時に使用する線の太さ
        /// </summary>
        public uint RegularPenThickness;

        /// <summary>
        /// 表示順
        /// </summary>
        public uint RenderOrder;

        /// <summary>
        /// レイヤーの用途
        /// </summary>
        public dcLayerPurpose Purpose;
    }
}
