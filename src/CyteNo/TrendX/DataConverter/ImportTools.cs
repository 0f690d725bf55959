/*
 * Defines the disposable source an importer exposes: open it, enumerate the dcElement values it
 * yields, then close it.
 */
using System.Collections.Generic;
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //CADインポートツールインターフェイス
    //---------------------------------------------------
    public interface ImportTools : System.IDisposable
    {
        bool Open();
        bool Close();
        IEnumerable<dcElement> Elements();
    }
}
