/*
 * Adapts a Ribbon to ICommandUIOwner with a horizontal layout. Adding a CommandUI creates one tab
 * that carries its header, is grouped by its command's state label and holds its visible items.
 * Removing and selecting find tabs by matching header text.
 */
using System;
using System.Collections;
using System.Linq;
using CyteNo.TrendX.Controls;
using CyteNo.TrendX.Data;
using CyteNo.TrendX.VisualModel.UI;

namespace CyteNo.TrendX.VisualModel.UI
{
	public sealed class RibbonCommandUIOwner : ICommandUIOwner
	{
		#region Fields.

		private readonly Ribbon _element;
		#endregion

		public RibbonCommandUIOwner(Ribbon control)
		{
			_element = control;
		}

		#region IOwner のメンバ

		bool ICommandUIOwner.Is(Type type)
		{
			Type d = _element.GetType();
			// Matches the exact type or any subclass, so a derived ribbon also answers true for
			// Ribbon.
			return d == type || d.IsSubclassOf(type);
		}


		System.Windows.Controls.Orientation ICommandUIOwner.Orientation
		{
			get { return System.Windows.Controls.Orientation.Horizontal; }
		}

		IEnumerable ICommandUIOwner.Items
		{
			get { return _element.Items; }
		}

		void ICommandUIOwner.Add(CommandUI item)
		{
			var tab = new RibbonTabItem();
			tab.Header = item.Header;
			tab.AccessKey = item.AccessKey;
			tab.ContextGroupName = item.Command.State.Label;
			_element.Items.Add(tab);

			foreach (ICommandUIItem i in item.VisibleItems)
				tab.Items.Add(i);
		}

		void ICommandUIOwner.Remove(CommandUI item)
		{
			// The array copy lets a tab be removed without disturbing the enumeration. Searching
			// in reverse means only the last tab with a matching header is removed, and nothing
			// happens if none matches.
			foreach (RibbonTabItem r in _element.Items.Cast<RibbonTabItem>().Reverse().ToArray())
			{
				if ((string)r.Header != item.Header) continue;
				_element.Items.Remove(r);
				r.Items.Clear();
				break;
			}
		}

		string ICommandUIOwner.ActiveItemHeader
		{
			get { return (string)(_element.SelectedItem as RibbonTabItem)?.Header; }
			set
			{
				// As in Remove, the last tab with that header is chosen, and a value that matches
				// no tab leaves the selection unchanged.
				foreach (var r in _element.Items.Cast<RibbonTabItem>().Reverse().ToArray())
				{
					if ((string)r.Header != value) continue;
					_element.SelectedItem = r;
					break;
				}
			}
		}
		#endregion
	}
}
