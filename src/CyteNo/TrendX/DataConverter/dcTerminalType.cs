namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcTerminalType 先端線の種別
    //---------------------------------------------------
    public enum dcTerminalType : byte
    {
        /// <summary>
        /// None is 0 and draws a plain line. Values are implicit, so inserting a member shifts
        /// every later byte value; Integral is 20.
        /// </summary>
        None,               //線

        LeftOpenArrow,      //矢印（外側）
        RightOpenArrow,     //矢印（内側）
        OpenArrow,          //矢印
        LeftFrameArrow,     //矢印<閉じてる>（外側）
        RightFrameArrow,    //矢印<閉じてる>（内側）
        FrameArrow,         //矢印<閉じてる>
        FrameCircle,        //円<閉じてる>
        FrameBox,           //矩形<閉じてる>
        OutlineArrow,       //矢印ロ
        OutlineCircle,      //円ロ
        OutlineBox,         //矩形ロ
        FilledLeftArrow,    //矢印塗りつぶし（外側）
        FilledRightArrow,   //矢印塗りつぶし（内側）
        FilledArrow,        //矢印塗りつぶし
        FilledCircle,       //円塗りつぶし
        FilledBox,          //矩形塗りつぶし

        LeftParallel,       //先の長い別線
        RightParallel,      //先の短い別線
        Slash,              //斜線
        Integral,           //「１」みたいなやつ

        //--- ElriZa の図面の先端線 ---
        ReverseArrow,
        ReverseOpenArrow,
        ReverseFilledArrow,
        Dot,
        DoubleArrow,
        FilledDot,
        BackSlash,
        HalfArrow,
        HalfOpenArrow,
        HalfFilledArrow,
        Cross,
        Triangle,
        FilledTriangle,
    }
}
