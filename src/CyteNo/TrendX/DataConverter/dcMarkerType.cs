/*
 * Shapes available for point markers, ranging from a plain dot to crosses, circles, triangles and
 * boxes.
 */
namespace CyteNo.TrendX.DataConverter
{
    //---------------------------------------------------
    //dcMarkerType マーカータイプ
    //---------------------------------------------------
    public enum dcMarkerType : byte
    {
        Dot,
        Plus,       // +
        Cross,      // ×
        Asterisk,   // *
        Circle,
        Triangle,   // △
        Box,        // □
    }
}
