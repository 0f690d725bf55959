/*
 * Says whether a drawing sheet is laid out in landscape or portrait orientation.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //-----------------------------------------
    //シートサイズの向き
    //-----------------------------------------
    [Serializable]
    public enum dcSheetOrientation
    {
        Landscape,  //横向き
        Portrait,   //縦向き
    }
}
