/*
 * Clothoid segment that starts at Origin with direction Angle and runs from path length
 * StartLength to EndLength. Parameter is the coefficient A linking length and angle, and
 * IsPositive says whether the angle increases or decreases.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcClothoid2D　クロソイド曲線データ
    //---------------------------------------------------
    [Serializable]
    public struct dcClothoid2D
    {
        public double Angle;        //始点での角度
        public double EndLength;    //終点での経路長
        public bool IsPositive;     //増分か減少分か
        public dcVector2 Origin;    //始点座標
        public double Parameter;    //経路長と角度の係数。パラメータA。
        public double StartLength;  //始点での経路長
    }
}
