/*
 * Base for Direct2D draw fragments: subclasses implement Draw. DrawSafely runs Draw and swallows
 * every exception, so a failing fragment never stops its caller.
 */
using System;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	public abstract class ElementDrawFragmentDirect2D1 : ElementDrawFragment
	{
		public abstract void Draw( ElementDrawFragmentContextDirect2D1 context );

		public virtual Boolean KeepResources()
		{
			return true;
		}
		public virtual void UnkeepResources()
		{
			// nothing to do
		}

		public void DrawSafely( ElementDrawFragmentContextDirect2D1 context )
		{
			try
			{
				this.Draw( context );
			}
			catch
			{
				// nothing to do
			}
		}
	}
}
