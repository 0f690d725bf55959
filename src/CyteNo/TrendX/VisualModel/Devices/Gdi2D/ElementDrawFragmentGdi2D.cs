/*
 * Base for GDI+ draw fragments. KeepResources returning false makes ElementFragmentList refuse the
 * fragment, UnkeepResources releases what it held, and DrawSafely runs Draw with any exception
 * discarded.
 */
using System.Windows;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.Math.Geometry2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
    public abstract class ElementDrawFragmentGdi2D : ElementDrawFragment
    {
        protected ElementDrawFragmentGdi2D()
        {
        }

        #region ■メソッド

        public virtual bool KeepResources()
        {
            return true;
        }

        public virtual void UnkeepResources()
        {
        }

        /// <summary>ElementDrawFragment を例外を無視して描画します。</summary>
        public void DrawSafely(ElementDrawFragmentContextGdi2D context)
        {
            try
            {
                this.Draw(context);
            }
            catch
            {
            }
        }

        public abstract void Draw(ElementDrawFragmentContextGdi2D context);

        #endregion // ■メソッド
	}
}
