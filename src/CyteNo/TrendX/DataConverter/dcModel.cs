using System;

namespace CyteNo.TrendX.DataConverter
{
    /// <summary>
    /// データコンバータが使用するトップモデル
    /// </summary>
    [SerializableAttribute]
    public class dcModel
    {
        /// <summary>
        /// ホームの有効エリア
        /// </summary>
        public dcRect3D EffectiveArea;
        /// <summary>
        /// ホームエリア
        /// </summary>
        public dcHomeArea HomeArea;
        /// <summary>
        /// 図形マップ
        /// </summary>
        public dcFigureMap FigureMap;
        /// <summary>
        /// レイヤーマップ
        /// </summary>
        public dcLayerMap LayerMap;
        /// <summary>
        /// ペンの色マップ
        /// </summary>
        public dcPenColorMap PenColorMap;
        /// <summary>
        /// ペンの破線パターンマップ
        /// </summary>
        public dcPenDashStyleMap PenDashStyleMap;
        /// <summary>
        /// ペンの太さマップ
        /// </summary>
        public dcPenThicknessMap PenThicknessMap;
        /// <summary>
        /// ユーザーレイヤー1マップ
        /// </summary>
        public dcLayerMap UserLayer0Map;
        /// <summary>
        /// ユーザーレイヤー2マップ
        /// </summary>
        public dcLayerMap UserLayer1Map;
        /// <summary>
        /// レイヤー集合マップ
        /// </summary>
        public dcLayerSetMap LayerSetMap;
        /// <summary>
        /// ルートシート
        /// </summary>
        public dcSheet RootSheet;
    }
}
