/*
 * Classifies how lines whose endpoints meet are handled when several lines are merged into one
 * segment.
 */
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //　終点を合わせて複数行を一つの線分にする用途を分類
    //---------------------------------------------------
    public enum ImportItemType : byte
    {
        Ignore,     //無視
        Overload,   //重ね書き
        Append,     //接続
    }
}
