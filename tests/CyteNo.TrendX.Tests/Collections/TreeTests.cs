using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CyteNo.TrendX.Collections.Tree;
using Xunit;
using Manager = CyteNo.TrendX.Data.UndoManager.UndoManager;

namespace CyteNo.TrendX.Tests.Collections
{
	public class TreeTests
	{
		private sealed class Item : ITreeItem
		{
			public readonly string Name;
			public readonly List<bool> Disposals = new List<bool>();

			public Item(string name) { this.Name = name; }

			public object Clone() { return new Item(this.Name + "'"); }

			public void DisposeResource(bool completely) { this.Disposals.Add(completely); }
		}

		/// <summary>Lists the available items, each after one dash a depth below the top.</summary>
		private static string Show(Tree<Item> tree)
		{
			return string.Join(",", new TreeItemEnumerable<Item>(tree, TreeItemsRange.Descendants)
				.Select(node => new string('-', node.Depth - 1) + node.Item.Name));
		}

		/// <summary>Builds a, -b, --c, -d, e.</summary>
		private static Tree<Item> Build(bool supportsUndo, out TreeItemIterator<Item> a)
		{
			var tree = new Tree<Item>(supportsUndo);
			tree.Add(new Item("a"));
			a = new TreeItemIterator<Item>(tree);
			a.SeekChild();
			var iterator = a.Clone();
			iterator.Insert(new Item("b"), TreeItemRelationship.LastChild);
			iterator.Insert(new Item("c"), TreeItemRelationship.LastChild);
			a.Clone().Insert(new Item("d"), TreeItemRelationship.LastChild);
			tree.Add(new Item("e"));
			return tree;
		}

		[Fact]
		public void BuildAndIterateTheTree()
		{
			var tree = Build(false, out var a);
			Assert.Equal("a,-b,--c,-d,e", Show(tree));
			Assert.Equal(5, tree.ItemsCount);

			var names = new List<string>();
			var iterator = new TreeItemIterator<Item>(tree);
			while (iterator.SeekNext())
				names.Add(iterator.Item.Name);
			while (iterator.SeekPrevious())
				names.Add(iterator.Item.Name);
			Assert.Equal("abcdeedcba", string.Concat(names));

			Assert.Equal(new[] { "b", "d" }, new TreeItemEnumerable<Item>(a, TreeItemsRange.Children).Select(n => n.Item.Name));
			Assert.Equal(new[] { "a", "b", "c", "d" }, new TreeItemEnumerable<Item>(a, TreeItemsRange.CurrentAndDescendants).Select(n => n.Item.Name));
		}

		[Fact]
		public void SeeksStayInsideTheScope()
		{
			var tree = Build(false, out var a);
			a.SetScope();
			var names = new List<string>();
			while (a.SeekNext())
				names.Add(a.Item.Name);
			Assert.Equal(new[] { "b", "c", "d" }, names);
			Assert.Equal("a", a.Item.Name);
			Assert.False(a.SeekNextSibling());

			Assert.True(a.SeekLastChild());
			Assert.Equal("d", a.Item.Name);
			Assert.True(a.SeekPreviousSibling());
			Assert.False(a.SeekPreviousSibling());
			a.ResetScope();
			a.SeekRoot();
			Assert.True(a.SeekLastChild());
			Assert.Equal("e", a.Item.Name);
			Assert.False(a.SeekChild());
		}

		[Fact]
		public void InsertAtEachRelationship()
		{
			var tree = Build(false, out var a);
			a.Clone().Insert(new Item("first"), TreeItemRelationship.FirstChild);
			a.Clone().Insert(new Item("before"), TreeItemRelationship.PreviousSibling);
			a.Clone().Insert(new Item("after"), TreeItemRelationship.NextSibling);
			Assert.Equal("before,a,-first,-b,--c,-d,after,e", Show(tree));

			var root = new TreeItemIterator<Item>(tree);
			Assert.Throws<InvalidOperationException>(() => root.Insert(new Item("x"), TreeItemRelationship.NextSibling));
			Assert.Throws<InvalidOperationException>(() => root.Remove());
		}

		[Fact]
		public void RemoveTakesTheBranchAndDisposesItsItems()
		{
			var tree = Build(false, out var a);
			var b = a.Clone();
			b.SeekChild();
			var c = b.Clone();
			c.SeekChild();
			var removed = c.Item;
			b.Remove();
			Assert.Equal("a", b.Item.Name);
			Assert.Equal("a,-d,e", Show(tree));
			Assert.Equal(3, tree.ItemsCount);
			// Without recording nothing can be restored, so resources go for good.
			Assert.True(removed.Disposals.Last());

			tree.RemoveAll();
			Assert.False(tree.HasItems);
			Assert.Equal("", Show(tree));
		}

		[Fact]
		public void MoveAndCopyAllIntoAnotherTree()
		{
			var source = Build(false, out _);
			var destination = Build(false, out var a);

			source.CopyAll(a, TreeItemRelationship.FirstChild);
			Assert.Equal("a,-a',--b',---c',--d',-e',-b,--c,-d,e", Show(destination));

			source.MoveAll(destination, TreeItemRelationship.LastChild);
			Assert.Equal(0, source.ItemsCount);
			Assert.Equal(15, destination.ItemsCount);
			Assert.EndsWith("e,a,-b,--c,-d,e", Show(destination));
		}

		[Fact]
		public void UndoAndRedoTreeEdits()
		{
			var tree = Build(true, out var a);
			var manager = new Manager();
			manager.AddEngine(tree.UndoEngine);
			var other = new Tree<Item>(true);
			manager.AddEngine(other.UndoEngine);

			tree.BeginEdit("insert");
			a.Clone().Insert(new Item("x"), TreeItemRelationship.FirstChild);
			tree.EndEdit();
			tree.BeginEdit("remove");
			var b = a.Clone();
			b.SeekLastChild();
			b.Remove();
			Assert.Equal(5, tree.ItemsCount);
			tree.EndEdit();
			tree.BeginEdit("move");
			tree.MoveAll(other, TreeItemRelationship.LastChild);
			tree.EndEdit();
			Assert.Equal("", Show(tree));
			Assert.Equal("a',-x',-b',--c',e'", Show(other));

			manager.Undo();
			Assert.Equal("a,-x,-b,--c,e", Show(tree));
			Assert.Equal("", Show(other));
			manager.Undo();
			manager.Undo();
			Assert.Equal("a,-b,--c,-d,e", Show(tree));
			Assert.Equal(5, tree.ItemsCount);
			manager.Redo();
			manager.Redo();
			Assert.Equal("a,-x,-b,--c,e", Show(tree));
			Assert.Equal(5, tree.ItemsCount);
		}

		[Fact]
		public void CopyingATreeWhoseItemsAreAllRemovedUnderRecordCopiesNothing()
		{
			var tree = Build(true, out _);
			var manager = new Manager();
			manager.AddEngine(tree.UndoEngine);
			tree.BeginEdit("remove all");
			tree.RemoveAll();
			tree.EndEdit();

			var other = new Tree<Item>(false);
			tree.CopyAll(other, TreeItemRelationship.LastChild);
			Assert.Equal("", Show(other));
			Assert.Equal(0, other.ItemsCount);
		}

		[Fact]
		public void ANewManagerStartsWithAnEmptyHistory()
		{
			var tree = Build(true, out var a);
			new Manager().AddEngine(tree.UndoEngine);
			tree.BeginEdit("old");
			a.Clone().Insert(new Item("old"), TreeItemRelationship.LastChild);
			tree.EndEdit();

			var manager = new Manager();
			manager.AddEngine(tree.UndoEngine);
			tree.BeginEdit("new");
			tree.Add(new Item("new"));
			tree.EndEdit();
			manager.Undo();
			Assert.Equal("a,-b,--c,-d,-old,e", Show(tree));
		}

		[Fact]
		public void DiscardAndANewEditAfterUndoDropTheirRecords()
		{
			var tree = Build(true, out var a);
			var manager = new Manager();
			manager.AddEngine(tree.UndoEngine);

			tree.BeginEdit("discarded");
			a.Remove();
			tree.DiscardEdit();
			tree.EndEdit();
			Assert.Equal("a,-b,--c,-d,e", Show(tree));
			Assert.False(manager.CanUndo);

			tree.BeginEdit("undone");
			a.Clone().Insert(new Item("x"), TreeItemRelationship.LastChild);
			tree.EndEdit();
			manager.Undo();
			tree.BeginEdit("new");
			tree.Add(new Item("y"));
			tree.EndEdit();
			Assert.False(manager.CanRedo);

			// The undone insertion can never come back, so its node is gone from the list.
			var nodes = 0;
			for (var iterator = new TreeItemIterator<Item>(tree); iterator.SeekNext();)
				nodes++;
			Assert.Equal(6, nodes);
			manager.Undo();
			Assert.Equal("a,-b,--c,-d,e", Show(tree));
		}

		[Fact]
		public void WatcherReportsChangesUntilRemoved()
		{
			var tree = Build(false, out var a);
			// Changed is raised through the WPF dispatcher, which Mono lacks; the flag is the report.
			var watcher = new TreeWatcher();
			tree.AddWatcher(watcher);

			a.Clone().Insert(new Item("x"), TreeItemRelationship.FirstChild);
			Assert.True(watcher.IsChanged);

			watcher.IsChanged = false;
			tree.RemoveWatcher(watcher);
			tree.Add(new Item("z"));
			Assert.False(watcher.IsChanged);
		}

		[Fact]
		public void PartitionersHandOutEveryAvailableItemOnce()
		{
			var tree = Build(true, out var a);
			var partitions = TreeItemsPartitioner.Create(tree, TreeItemsRange.Descendants).GetPartitions(3);
			var names = new List<string>();
			foreach (var partition in partitions)
				while (partition.MoveNext())
					names.Add(partition.Current.Name);
			Assert.Equal(new[] { "a", "b", "c", "d", "e" }, names.OrderBy(n => n));

			var nodes = new ConcurrentBag<int>();
			System.Threading.Tasks.Parallel.ForEach(TreeItemNodesPartitioner.Create(a, TreeItemsRange.Children), node => nodes.Add(node.Depth));
			Assert.Equal(new[] { 2, 2 }, nodes);
			Assert.Throws<ArgumentNullException>(() => TreeItemsPartitioner.Create((Tree<Item>)null, TreeItemsRange.Children));
		}
	}
}
