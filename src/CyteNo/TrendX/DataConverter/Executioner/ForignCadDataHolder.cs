/*
 * Base class of DWGConverter; its one method, ExtractedLayerSetting, ignores the parameters it is
 * given and returns true.
 */
using CyteNo.TrendX.DataConverter.Derived.Data;
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.DataConverter.Executioner
{
    /// <summary>
    /// Cadをマネジメントソフトの描画形式に変換する
    /// </summary>
    public class ForignCadDataHolder
    {
        /// <summary>
        /// レイヤ情報を設定から抽出する
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool ExtractedLayerSetting(ConverterParameters col)
        {
            return (true);
        }
    }
}
