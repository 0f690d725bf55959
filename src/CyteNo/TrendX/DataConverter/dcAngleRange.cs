/*
 * Angle span in radians, where the end angle is Origin plus Size; for example, Origin 0 and Size π
 * give a half turn.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcAngleRange 角度範囲データ
    //---------------------------------------------------
    [Serializable]
    public struct dcAngleRange
    {
        public double Origin;   //開始角度値　単位=ラジアン
        public double Size;     //終了角度との差分値　単位=ラジアン
    }
}
