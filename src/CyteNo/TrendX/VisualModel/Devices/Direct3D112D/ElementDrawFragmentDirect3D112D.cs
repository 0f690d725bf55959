/*
 * Base class for fragments that render onto the Direct2D/Direct3D context: subclasses implement
 * Draw, and may override KeepResources, which defaults to true, and UnkeepResources, which does
 * nothing by default. DrawSafely wraps Draw for callers.
 */
namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    public abstract class ElementDrawFragmentDirect3D112D : ElementDrawFragment
    {
        public abstract void Draw(ElementDrawFragmentContextDirect3D112D context);

        public virtual bool KeepResources()
        {
            return true;
        }

        public virtual void UnkeepResources()
        {
        }

        public void DrawSafely(ElementDrawFragmentContextDirect3D112D context)
        {
            try
            {
                Draw(context);
            }
            catch
            {
                // Any exception from Draw is swallowed here, so the caller continues with other
                // work; whatever this fragment had not yet drawn is simply missing.
                return;
            }
        }
    }
}
