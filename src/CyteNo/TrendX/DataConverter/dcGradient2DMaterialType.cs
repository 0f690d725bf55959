/*
 * Kind of gradient fill: Linear changes along a direction, and Radial spreads outward from a
 * point.
 */
using System;

namespace CyteNo.TrendX.DataConverter
{
    //-----------------------------------------
    // グラデーションマテリアル（塗りつぶし）の種類
    //-----------------------------------------
    [Serializable]
    public enum dcGradient2DMaterialType
    {
        Linear,         // 線形
        Radial,         // 円視
    }
}
