namespace CyteNo.TrendX.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows;

	/// <summary>
	/// The elements that show one source (the contents or the state of a view) and the action
	/// that brings an element up to date with it. Elements are held weakly: a closed window's
	/// controls are not kept alive.
	/// </summary>
	public abstract class UIElementSet
	{
		private readonly Action<DependencyObject> update;
		private readonly List<WeakReference> elements = new List<WeakReference>();

		/// <summary>
		/// Initializes a new instance with the action that updates one element from the source.
		/// </summary>
		protected UIElementSet(Action<DependencyObject> update)
		{
			if (update == null)
			{
				throw new ArgumentNullException("update");
			}
			this.update = update;
		}

		/// <summary>
		/// Updates every element of the set that is still alive.
		/// </summary>
		public void UpdateElements()
		{
			this.elements.RemoveAll(reference => !reference.IsAlive);
			foreach (var reference in this.elements.ToArray())
			{
				var element = (DependencyObject)reference.Target;
				if (element != null)
				{
					this.update(element);
				}
			}
		}

		/// <summary>
		/// Adds <paramref name="element"/> to the set and brings it up to date.
		/// </summary>
		internal void Attach(DependencyObject element)
		{
			if (!this.elements.Exists(reference => reference.Target == element))
			{
				this.elements.Add(new WeakReference(element));
			}
			this.update(element);
		}

		/// <summary>
		/// Removes <paramref name="element"/> from the set.
		/// </summary>
		internal void Detach(DependencyObject element)
		{
			this.elements.RemoveAll(reference => !reference.IsAlive || reference.Target == element);
		}

		/// <summary>
		/// Moves <paramref name="element"/> from the set it was in to the new one.
		/// </summary>
		internal static void Move(DependencyObject element, UIElementSet oldSet, UIElementSet newSet)
		{
			if (oldSet != null && oldSet != newSet)
			{
				oldSet.Detach(element);
			}
			if (newSet != null)
			{
				newSet.Attach(element);
			}
		}
	}
}
