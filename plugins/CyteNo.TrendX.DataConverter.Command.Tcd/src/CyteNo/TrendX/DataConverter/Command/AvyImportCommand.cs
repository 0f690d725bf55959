namespace CyteNo.TrendX.DataConverter.Command
{
    /// <summary>
    /// Import command for AVY drawings (.avy): read as <see cref="TcdImportCommand"/> reads its drawings.
    /// </summary>
    public class AvyImportCommand : TcdImportCommand
    {
        public AvyImportCommand(IProgressHelper progressHelper) : base(progressHelper)
        {
        }
    }
}
