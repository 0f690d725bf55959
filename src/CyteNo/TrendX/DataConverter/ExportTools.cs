/*
 * Defines the disposable sink an exporter exposes: open it, add each converted element, then close
 * it.
 */
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //CADエクスポートツールインターフェイス
    //---------------------------------------------------
    public interface ExportTools : System.IDisposable
    {
        bool Open();
        bool Close();
        void AddElement(dcElement elm); //エレメント追加
    }
}
