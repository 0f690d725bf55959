using System;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Collections.Extended;
using CyteNo.TrendX.Data.UndoManager;
using Xunit;
using Manager = CyteNo.TrendX.Data.UndoManager.UndoManager;

namespace CyteNo.TrendX.Tests.Collections
{
	public class ExtendedCollectionTests
	{
		public sealed class Item : ObservableObjectCollectionItem<Item>, ISimpleUndoItem
		{
			private string name;

			public string Name
			{
				get { return this.name; }
				set
				{
					this.BeginChange(null);
					this.name = value;
					this.EndChange();
				}
			}

			public void BeginTwice()
			{
				this.BeginChange(null);
				this.BeginChange(null);
			}

			public bool Backup(object id, bool reserved, List<object> data)
			{
				data.Add(this.name);
				return true;
			}

			public bool Restore(object id, bool reserved, object[] data, ref int index)
			{
				this.name = (string)data[index++];
				return true;
			}
		}

		private static Manager Attach(Action<SimpleUndoEngine> setup)
		{
			var manager = new Manager();
			var engine = new SimpleUndoEngine();
			manager.AddEngine(engine);
			setup(engine);
			return manager;
		}

		private static void Edit(Manager manager, Action edit)
		{
			manager.BeginEdit("edit");
			edit();
			manager.EndEdit();
		}

		[Fact]
		public void ListAddReplaceAndRemoveRaiseTheirEvents()
		{
			var list = new ObservableValueList<int>();
			var log = new List<string>();
			list.ItemInserted += (s, e) => log.Add("+" + e.Index + ":" + e.Item);
			list.ItemRemoving += (s, e) => log.Add("-" + e.Index + ":" + e.Item);
			list.Changed += (s, e) => log.Add("changed");

			list.Add(1);
			list[0] = 2;
			list.Remove(2);

			Assert.Equal(new[] { "+0:1", "changed", "-0:1", "changed", "+0:2", "changed", "-0:2", "changed" }, log);
			Assert.Empty(list);
		}

		[Fact]
		public void DictionaryAndMapRaiseTheirEventsAndAllocateKeys()
		{
			var map = new ObservableValueMap<string>();
			var log = new List<string>();
			map.Inserted += (s, e) => log.Add("+" + e.Key + ":" + e.Value);
			map.Removed += (s, e) => log.Add("-" + e.Key + ":" + e.Value);

			Assert.Equal(0u, map.Add("a"));
			Assert.Equal(1u, map.Add("b"));
			map[1] = "c";
			Assert.True(map.Remove(1));
			Assert.False(map.Remove(1));
			Assert.Equal(1u, map.Add("d"));
			Assert.Throws<ArgumentException>(() => map.Add(0, "x"));

			Assert.Equal(new[] { "+0:a", "+1:b", "-1:b", "+1:c", "-1:c", "+1:d" }, log);
		}

		[Fact]
		public void UpdateModeRaisesOneChangedOnlyWhenAsked()
		{
			var list = new ObservableValueList<int>();
			var changes = 0;
			list.Changed += (s, e) => changes++;

			list.BeginUpdate();
			list.Add(1);
			list.Add(2);
			Assert.True(list.IsUpdating);
			list.EndUpdate();
			Assert.Equal(1, changes);

			list.BeginUpdate();
			list.Add(3);
			list.EndUpdate(false);
			Assert.Equal(1, changes);

			list.BeginUpdate();
			list.Add(4);
			list.BeginUpdate();
			list.EndUpdate();
			list.EndUpdate();
			Assert.Equal(2, changes);
			Assert.Throws<InvalidOperationException>(() => list.EndUpdate());
		}

		[Fact]
		public void UndoableValueListAndDictionaryUndoAndRedoTheirContents()
		{
			var list = new UndoableValueList<int>();
			var dictionary = new UndoableValueDictionary<string, int>();
			var manager = Attach(engine =>
			{
				list.SetupUndo(engine, null);
				dictionary.SetupUndo(engine, null);
			});
			Edit(manager, () => { list.Add(1); list.Add(2); dictionary.Add("a", 1); });
			Edit(manager, () => { list[0] = 5; list.RemoveAt(1); dictionary["a"] = 2; dictionary.Add("b", 3); });

			manager.Undo();
			Assert.Equal(new[] { 1, 2 }, list);
			Assert.Equal(new[] { "a:1" }, dictionary.Select(p => p.Key + ":" + p.Value));
			manager.Undo();
			Assert.Empty(list);
			Assert.Empty(dictionary);
			manager.Redo();
			manager.Redo();
			Assert.Equal(new[] { 5 }, list);
			Assert.Equal(new[] { "a:2", "b:3" }, dictionary.OrderBy(p => p.Key).Select(p => p.Key + ":" + p.Value));
		}

		[Fact]
		public void UndoableObjectMapAndListUndoAndRedoItemsAndTheirChanges()
		{
			var map = new UndoableObjectMap<Item>();
			var list = new UndoableObjectList<Item>();
			var manager = Attach(engine =>
			{
				map.SetupUndo(engine, null);
				list.SetupUndo(engine, null);
			});
			var first = new Item { Name = "first" };
			var listed = new Item { Name = "listed" };
			Edit(manager, () => { map.Add(first); list.Add(listed); });
			Edit(manager, () => { first.Name = "renamed"; listed.Name = "changed"; map.Add(new Item { Name = "second" }); });
			Edit(manager, () => { map.Remove(0); list.RemoveAt(0); });
			Assert.Null(first.Collection);

			manager.Undo();
			Assert.Equal("renamed", map[0].Name);
			Assert.Equal("changed", list[0].Name);
			manager.Undo();
			Assert.Equal(new[] { "first" }, map.Values.Select(i => i.Name));
			Assert.Equal("listed", list[0].Name);
			manager.Redo();
			manager.Redo();
			Assert.Equal(new[] { "second" }, map.Values.Select(i => i.Name));
			Assert.Empty(list);
		}

		[Fact]
		public void MisuseIsRefused()
		{
			var list = new UndoableObjectList<Item>();
			var engine = new SimpleUndoEngine();
			list.SetupUndo(engine, null);
			Assert.Throws<InvalidOperationException>(() => list.SetupUndo(new SimpleUndoEngine(), null));
			var item = new Item();
			list.Add(item);
			Assert.Same(list, item.Collection);
			Assert.Throws<InvalidOperationException>(() => item.BeginTwice());
			Assert.Throws<ArgumentOutOfRangeException>(() => list.Insert(5, new Item()));
		}
	}
}
