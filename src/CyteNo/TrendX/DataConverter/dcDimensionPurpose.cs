namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcDimensionPurpose 寸法線の目的
    //---------------------------------------------------
    public enum dcDimensionPurpose : byte
    {
        /// <summary>
        /// None is 0, so a zero-initialized field reads as invalid. Values are implicit; inserting
        /// a member shifts every later one.
        /// </summary>
        None,               //無効

        Position,           //位置指定
        Direction,          //方向指定

        Line,               //線
        Arc,                //指定円弧
        Angle,              //角度 or 指定角度

        DirectionalLine,    //方向付き線
        DirectionalArc,     //方向付き円弧
        DirectionalAngle,   //方向付き角度

        Radius,             //半径
        Diameter            //直径
    }
}
