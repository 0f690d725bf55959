/*
 * Text item: the string and its font, plus how it is aligned within a reference rectangle that may
 * be rotated.
 */
using System;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcText2DElementComponent 文字エレメント
    //---------------------------------------------------
    [Serializable]
    public struct dcText2DElementComponent
    {
        public dcFont Font;                 //フォント
        public string Text;                 //文字列
        public dcTextAlignment Alignment;   //揃え
        public dcRotatedRect2D AlignmentRect;//基準矩形
    }
}
