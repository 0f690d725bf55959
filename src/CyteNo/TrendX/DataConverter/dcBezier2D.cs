/*
 * Single Bezier segment stored relative to its start: the end point is Origin plus Vector, and two
 * control vectors shape the curve between them.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcBezier2D ベジエ曲線データ
    //---------------------------------------------------
    [Serializable]
    public struct dcBezier2D
    {
        public dcVector2 ControlVector0;    //制御ベクトル
        public dcVector2 ControlVector1;    //制御ベクトル
        public dcVector2 Origin;            //始点座標
        public dcVector2 Vector;            //終点座標のオフセット量
    }
}
