/*
 * Says whether a material scale is an absolute value or a ratio of coordinate differences.
 */
namespace CyteNo.TrendX.DataConverter
{
    //-----------------------------------------------
    // マテリアルの倍率の基準
    //-----------------------------------------------
    public enum dcMaterialUnits : byte
    {
        Absolute,   // 絶対値
        Relative,   // 座標の差の比
    }
}
