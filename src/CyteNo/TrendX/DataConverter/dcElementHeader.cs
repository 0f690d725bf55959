/*
 * Layer numbers carried by an element: the main Layer plus two user layers, which match the Layer
 * and UserLayer bits of dcElementUniform.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcElementHeader　ハンドルに含まれる要素
    //---------------------------------------------------
    [Serializable]
    public struct dcElementHeader
    {
        //--- エレメントパラメータ ---
        public uint Layer;          //レイヤー番号
        public uint UserLayer0;
        public uint UserLayer1;
        //--- ---
    }
}
