/*
 * Lists the kinds of collection file: 2D and 3D materials, symbols and parts.
 */
namespace CyteNo.TrendX.VisualModel.CollectionFiles
{
    public enum CollectionFileType
    {
        Material2D,
        Material3D,
        Symbol,
        Part
    }
}
