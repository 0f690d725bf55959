using System.Collections.Generic;

namespace CyteNo.TrendX.DataConverter {
    /// <summary>
    /// レイヤーのグループ情報
    /// </summary>
    public class ConverterLayerGroupInfo {
        /// <summary>
        /// グループ名
        /// </summary>
        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        string _name;

        /// <summary>
        /// レイヤーグループインデックス
        /// </summary>
        public List<int> LayerIndex = new List<int>();

        /// <summary>
        /// レイヤーアラインメント
        /// </summary>
        public Dictionary<uint, ushort> LayerAlign = new Dictionary<uint, ushort>();

        /// <summary>
        /// プリセットのレイヤー名
        /// </summary>
        public string[] PredefinedLayerNames = new string[16];
    }
}
