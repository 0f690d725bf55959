/*
 * Adapts a SideRibbon to ICommandUIOwner with a vertical layout. A CommandUI's visible items are
 * added directly to the ribbon rather than grouped under a tab, and removal takes those same items
 * out again. There is no active item, so the header reads null and setting it is ignored.
 */
using System;
using System.Collections;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class SideRibbonCommandUIOwner : ICommandUIOwner
	{
		#region Fields.

		private readonly SideRibbon _element;
		#endregion

		public SideRibbonCommandUIOwner(SideRibbon control)
		{
			_element = control;
		}

		#region IOwner のメンバ

		bool ICommandUIOwner.Is(Type type)
		{
			Type d = _element.GetType();
			return d == type || d.IsSubclassOf(type);
		}

		System.Windows.Controls.Orientation ICommandUIOwner.Orientation
		{
			get { return System.Windows.Controls.Orientation.Vertical; }
		}

		IEnumerable ICommandUIOwner.Items
		{
			get { return _element.Items; }
		}

		void ICommandUIOwner.Add(CommandUI item)
		{
			foreach (ICommandUIItem i in item.VisibleItems)
			{
				// Each visible item must be a UIElement or this cast throws. RibbonBar and
				// SideRibbonBar items are marked as top headers before being added.
				var b = (System.Windows.UIElement)i;
				var x = b as RibbonBar;
				if (x != null)
				{
					x.IsTopHeader = true;
				}
				else
				{
					var y = b as SideRibbonBar;
					if (y != null)
					{
						y.IsTopHeader = true;
					}
				}
				_element.Items.Add(b);
			}
		}

		void ICommandUIOwner.Remove(CommandUI item)
		{
			foreach (var i in item.VisibleItems)
			{
				if (_element.Items.Contains(i) == false) continue;

				_element.Items.Remove(i);
			}
		}

		string ICommandUIOwner.ActiveItemHeader
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		#endregion
	}
}
