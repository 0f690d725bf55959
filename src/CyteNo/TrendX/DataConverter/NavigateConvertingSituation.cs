namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //変換状況を知らせるためのデリゲート
    //---------------------------------------------------
    public delegate bool NavigateConvertingSituation(ConverterParameters info);
}
