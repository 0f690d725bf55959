/*
 * Paper sizes coded by number: the hundreds digit gives the series, 1 for A and 2 for B, and the
 * last digit gives the size, so B3 is 203; Free is 0.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //-----------------------------------------
    //JISで規定された用紙サイズ
    //-----------------------------------------
    [Serializable]
    public enum dcStandardSheetSize
    {
        Free = 0,
        A0 = 100,
        A1 = 101,
        A2 = 102,
        A3 = 103,
        A4 = 104,
        A5 = 105,
        B0 = 200,
        B1 = 201,
        B2 = 202,
        B3 = 203,
        B4 = 204,
        B5 = 205,
    }
}
