using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CyteNo.TrendX.Controls;
using Xunit;

namespace CyteNo.TrendX.Tests.Controls
{
	public class ControlsTests
	{
		private sealed class Item
		{
			public int Number { get; set; }
		}

		[Fact]
		public void NestToFlatListShowsTheColourGroupsAsOneList()
		{
			// as the standard colour combo box fills it: a header, a group's list, a header, an entry
			var list = new NestToFlatList();
			list.Source.Add("Normal");
			list.Source.Add(new ArrayList { 1, new ArrayList { 2, 3 } });
			list.Source.Add("Custom");
			list.Source.Add(4);
			Assert.Equal(new object[] { "Normal", 1, 2, 3, "Custom", 4 }, list.Cast<object>().ToArray());
			list.Source.Add(new ArrayList());
			Assert.Equal(6, list.Cast<object>().Count());
		}

		[Fact]
		public void PropertyUtilityNamesTheMemberReadEvenThroughABox()
		{
			Assert.Equal("Number", PropertyUtility.NameOf((Item o) => o.Number));
			Assert.Equal("Number", PropertyUtility.NameOf((Item o) => (object)o.Number));
		}

		[Fact]
		public void ControlsFollowTheContentsTheyAreJoinedTo()
		{
			var updated = new List<DependencyObject>();
			var first = new UIContents(updated.Add);
			var second = new UIContents(element => { });
			var button = new DependencyObject();
			var comboBox = new DependencyObject();

			UIContentsManager.SetUIContents(button, first);
			UIContentsManager.SetUIContents(comboBox, first);
			Assert.Equal(new[] { button, comboBox }, updated);

			updated.Clear();
			UIContentsManager.UpdateElementsFromContents(first);
			Assert.Equal(new[] { button, comboBox }, updated);

			// a control moved to other contents is no longer updated from the first ones
			UIContentsManager.SetUIContents(button, second);
			updated.Clear();
			UIContentsManager.UpdateElementsFromContents(first);
			Assert.Equal(new[] { comboBox }, updated);
		}

		[Fact]
		public void ControlsFollowTheStateTheyAreJoinedTo()
		{
			int updates = 0;
			var state = new UIState(element => updates++);
			var element1 = new DependencyObject();
			// joined again when it is loaded again: brought up to date, but held once
			UIStateManager.SetUIState(element1, state);
			UIStateManager.SetUIState(element1, state);
			Assert.Equal(2, updates);
			state.UpdateElements();
			Assert.Equal(3, updates);
		}
	}
}
