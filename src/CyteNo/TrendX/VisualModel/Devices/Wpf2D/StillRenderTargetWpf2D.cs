/*
 * Renders one still WPF 2D frame by drawing a background, an element block, or both into a
 * DrawingContext, with the background always drawn first. Render chooses what to draw from the
 * update parameter. The background goes through an EnvironmentRenderer2D that is created on first
 * use and then kept. Elements are drawn by a view-created drawer whose Draw is called repeatedly;
 * after each call, the entries in Fragments are drawn into a ViewFragmentContextWpf2D and then
 * cleared.
 */
using CyteNo.TrendX.VisualModel.Base2D;
using System.Windows.Media;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
	public abstract class StillRenderTargetWpf2D : DumbRenderTargetWpf2D
	{
		public View2D View
		{
			get
			{
				return base.View;
			}
		}

		private EnvironmentRenderer2D environmentRenderer;

		protected StillRenderTargetWpf2D( double deviceResolution)
			: base( deviceResolution)
		{ }

		private void RenderBackground( DrawingContext context)
		{
			if( environmentRenderer == null)
				environmentRenderer = new EnvironmentRenderer2D( this);
			environmentRenderer.RenderBackground( context);
		}

		
		private void RenderElementBlock( DrawingContext context, ElementBlock elementBlock)
		{
			// Elements are skipped only when selection outlines are on and the edit-tool underlay
			// is hidden; either condition alone still renders.
			if( (View.Behavior & ViewBehavior.ShowSelectionOutline) != 0 && View.EnabledEditTools.UnderlayIsVisible == false)
				return;
			ViewFragmentContextWpf2D fragmentContext = new ViewFragmentContextWpf2D( this.View);
			using( fragmentContext)
			{
				var provider = new ContextProvider();
				fragmentContext.Render( RenderContext, context);
				// Every block the drawer asks about gets this one asynchronous context through the
				// provider below.
				provider.DrawContext = GetElementDrawContext( ElementDrawMethod.Asynchronous, Model.ElementBlocks.Main);
				var wpf2DElementsDrawer2D = View.CreateElementsDrawer();
				wpf2DElementsDrawer2D.InstallmentCount = 1000;
				wpf2DElementsDrawer2D.GetContext = provider.GetDrawContext;
				wpf2DElementsDrawer2D.Blocks = new ElementBlock[] {elementBlock};
				ElementsDrawerResult result;
				// Clearing Fragments after each pass keeps a fragment from being drawn twice; the
				// loop ends once Draw returns anything other than ContinueDrawing.
				do
				{
					result = wpf2DElementsDrawer2D.Draw();
					foreach( ElementDrawFragmentWpf2D item in Fragments)
					{
						item.DrawSafely( fragmentContext);
					}
					Fragments.Clear();
				}
				while( result == ElementsDrawerResult.ContinueDrawing);
				fragmentContext.EndRender();
			}
		}

		protected void Render( DrawingContext context, UpdateRenderParameter parameter, ElementBlock elementBlock)
		{
			bool _DrawBackground;
			bool _DrawElementBlock;
			// A null parameter means a full redraw.
			if( parameter == null)
			{
				_DrawElementBlock = (_DrawBackground = true);
				RenderBackground( context);
				RenderElementBlock( context, elementBlock);
				return;
			}
			_DrawElementBlock = (_DrawBackground = false);
			// All ends the scan at once; otherwise flags accumulate, so contents {Background,
			// Element} draw both and {Element} draws only the block.
			foreach( UpdateRenderContent updateRenderContent in parameter.Contents)
			{
				if( updateRenderContent == UpdateRenderContent.All)
				{
					_DrawElementBlock = (_DrawBackground = true);
					break;
				}
				if( updateRenderContent == UpdateRenderContent.Background)
				{
					_DrawBackground = true;
				}
				if( updateRenderContent == UpdateRenderContent.Element)
				{
					_DrawElementBlock = true;
				}
			}
			// The background goes first so that elements drawn afterwards appear on top of it.
			if( _DrawBackground)
			{
				RenderBackground( context);
			}
			if( _DrawElementBlock)
			{
				RenderElementBlock( context, elementBlock);
			}
		}

		protected override ElementDrawContext GetElementDrawContextCore( ElementDrawMethod method, ElementBlock referentialBlock)
		{
			// Synchronous yields null; any value other than the two handled cases throws.
			switch( method)
			{
			case ElementDrawMethod.Synchronous:
				return null;
			case ElementDrawMethod.Asynchronous:
				if( dumbDrawContext == null)
					dumbDrawContext = new DumbDrawContextWpf2D( this);
				return dumbDrawContext;
			}
			throw new System.ArgumentException();
		}
		
		private DumbDrawContextWpf2D dumbDrawContext;
		
		/// <summary>
		/// Hands the same draw context back for any block passed in.
		/// </summary>
		private sealed class ContextProvider
		{
			public ElementDrawContext DrawContext;
			
			public ElementDrawContext GetDrawContext( ElementBlock block)
			{
				return this.DrawContext;
			}
		}
	}
}
