/*
 * Lets a long conversion report a message and a completion percentage, and poll whether the user
 * asked to abort.
 */
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    // 途中経過を表示するヘルパ
    //---------------------------------------------------
    public interface IProgressHelper
    {
        void SetProgress(string message, double completedRatePercent);
        void SetMessage(string message);
        bool CheckAbort();                              // 中止のチェック
    }
}
