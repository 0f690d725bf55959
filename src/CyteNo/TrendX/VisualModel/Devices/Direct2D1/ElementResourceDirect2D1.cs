/*
 * Obsolete, editor-hidden base for a per-element resource. The constructor calls the subclass's
 * Create, which therefore runs before the subclass constructor body. Dispose calls Destroy
 * whatever the disposing flag.
 */
using System;
using System.ComponentModel;

namespace CyteNo.TrendX.VisualModel.Devices.Direct2D1
{
	[EditorBrowsable( EditorBrowsableState.Never )]
	[Obsolete( "ElementResource", false )]
	public abstract class ElementResourceDirect2D1<T> : ElementResource where T : Element
	{
		protected abstract void Create( ElementDrawContextDirect2D1 context, T element );
		protected abstract void Destroy();

		protected ElementResourceDirect2D1( ElementDrawContextDirect2D1 context, T element )
		{
			this.Create( context, element );
		}

		protected override void Dispose( bool disposing )
		{
			this.Destroy();
		}
	}
}
