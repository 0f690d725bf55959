/*
 * Draws one box in Direct3D9: the stored rectangle is regulated and turned into a transform that
 * scales and then moves a cube onto it, optionally followed by an extra matrix, and the shared
 * resource is set up before it draws the cube with both colors.
 */
using CyteNo.TrendX.Framework;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry3D;
using CyteNo.TrendX.VisualModel.Devices.Direct3D9;

namespace CyteNo.TrendX.VisualModel.Elements.Standard
{
    #region 3D

    #region Direct3D9
    /// <summary> <see cref="AssistantBoundsElementTypeResourceDirect3D9"/> 描画の断片 </summary>
    internal sealed class AssistantBoundsDrawFragment : ElementDrawFragmentDirect3D9
    {
        private readonly AssistantBoundsElementTypeResourceDirect3D9 _aRes;
        private readonly uint _color1, _color2;
        private Matrix4? _matrix;
        private Rect3D _rect3D;

        public AssistantBoundsDrawFragment(AssistantBoundsElementTypeResourceDirect3D9 res, System.Windows.Media.Color color1, System.Windows.Media.Color color2,
            Matrix4? matrix, Rect3D rect3D)
        {
            this._aRes = res;
            // Colors are packed to ARGB once here, so each Draw reuses them.
            this._color1 = ColorType.ToArgb(color1); this._color2 = ColorType.ToArgb(color2);
            this._matrix = matrix; this._rect3D = rect3D;
        }

        public override void Draw(ElementDrawFragmentContextDirect3D9 context)
        {
            var r = _rect3D;
            r.Regulate();
            // Scaling comes before translation, so size is applied about the cube's own origin;
            // _matrix is multiplied on last.
            var matrix = Matrix4.Scaling(r.Size) * Matrix4.Translation(r.Origin);
            if (_matrix.HasValue) matrix *= _matrix.Value;

            _aRes.Setup(context);
            _aRes.DrawCube(Condition, _color1, _color2, matrix);
        }
    }
    #endregion

    #endregion
}
