/*
 * Role of a layer: normal drawing, assistant guide lines, or correction marks kept on their own
 * layer.
 */
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //レイヤー用途
    //---------------------------------------------------
    public enum dcLayerPurpose : int
    {
        Normal = 0x00,      //通常
        Assistant = 0x01,   //補助用補助線を表示したいときのレイヤー
        Correction = 0x02   //修正線などを表示したいときのレイヤー
    }
}
