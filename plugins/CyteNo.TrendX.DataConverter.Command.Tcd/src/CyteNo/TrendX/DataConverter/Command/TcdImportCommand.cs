using System;
using CyteNo.TrendX.DataConverter.ElriZa.Data;

namespace CyteNo.TrendX.DataConverter.Command
{
    /// <summary>
    /// Import command for ECD, RCD and TCD drawings (.ecd, .rcd, .tcd); parameter parsing and reading are left to the base class, and this
    /// type only adds release of the native conversion data.
    /// </summary>
    public class TcdImportCommand : AvyeCommandBase, IDisposable
    {
        public TcdImportCommand(IProgressHelper progressHelper) : base(progressHelper)
        {
        }

        public sealed override void Dispose()
        {
            DestroyData();
            GC.SuppressFinalize(this);
        }
    }
}
