using System;
using System.Collections.Generic;
using CyteNo.TrendX.Data.UndoManager;
using Xunit;

namespace CyteNo.TrendX.Tests.UndoManager
{
	public class UndoManagerTests
	{
		private sealed class Counter : ISimpleUndoItem
		{
			private readonly SimpleUndoEngine engine;
			public int Value;

			public Counter(SimpleUndoEngine engine) { this.engine = engine; }

			public void Set(int value)
			{
				this.engine.RecordItem(this, null);
				this.Value = value;
			}

			public bool Backup(object id, bool reserved, List<object> data)
			{
				data.Add(this.Value);
				return true;
			}

			public bool Restore(object id, bool reserved, object[] data, ref int index)
			{
				this.Value = (int)data[index++];
				return true;
			}
		}

		private static Counter Create(out Data.UndoManager.UndoManager manager)
		{
			manager = new Data.UndoManager.UndoManager();
			var engine = new SimpleUndoEngine();
			manager.AddEngine(engine);
			return new Counter(engine);
		}

		[Fact]
		public void UndoAndRedoReplayRecordedEdits()
		{
			var counter = Create(out var manager);
			var offsets = new List<int>();
			var engine = new SimpleUndoEngine();
			manager.AddEngine(engine);
			engine.Undone += (sender, e) => offsets.Add(e.Offset);

			manager.BeginEdit("first");
			counter.Set(1);
			manager.EndEdit();
			manager.BeginEdit("second");
			counter.Set(2);
			// Within one edit the first captured state wins.
			counter.Set(3);
			manager.EndEdit();

			manager.Undo();
			Assert.Equal(1, counter.Value);
			manager.Undo();
			Assert.Equal(0, counter.Value);
			Assert.False(manager.CanUndo);
			manager.Redo();
			manager.Redo();
			Assert.Equal(3, counter.Value);
			Assert.False(manager.CanRedo);
			Assert.Equal(new[] { -1, -1, 1, 1 }, offsets);
		}

		[Fact]
		public void NestedEditsMakeOneStepAndUnrecordingEditsNone()
		{
			var counter = Create(out var manager);
			manager.BeginEdit("outer");
			counter.Set(1);
			manager.BeginEdit("inner");
			counter.Set(2);
			manager.BeginUnrecordingEdit();
			Assert.False(manager.IsRecording);
			manager.EndEdit();
			Assert.True(manager.IsRecording);
			manager.EndEdit();
			manager.EndEdit();

			manager.BeginUnrecordingEdit();
			counter.Set(5);
			manager.EndEdit();

			manager.Undo();
			Assert.Equal(0, counter.Value);
			Assert.False(manager.CanUndo);
		}

		[Fact]
		public void DiscardEditRevertsWithoutHistoryAndANewEditDropsRedo()
		{
			var counter = Create(out var manager);
			manager.BeginEdit("kept");
			counter.Set(1);
			manager.EndEdit();

			manager.BeginEdit("discarded");
			counter.Set(2);
			manager.DiscardEdit();
			manager.DiscardEdit();
			Assert.False(manager.IsRecording);
			manager.EndEdit();
			Assert.Equal(1, counter.Value);

			manager.Undo();
			Assert.True(manager.CanRedo);
			manager.BeginEdit("new");
			counter.Set(7);
			manager.EndEdit();
			Assert.False(manager.CanRedo);
			manager.Undo();
			Assert.Equal(0, counter.Value);
		}

		[Fact]
		public void MisplacedCallsAreRefused()
		{
			Create(out var manager);
			Assert.Throws<InvalidOperationException>(() => manager.EndEdit());
			Assert.Throws<InvalidOperationException>(() => manager.Undo());
			Assert.Throws<InvalidOperationException>(() => manager.Redo());
			manager.BeginEdit("open");
			manager.EndEdit();
			manager.BeginEdit("open");
			Assert.False(manager.CanUndo);
		}
	}
}
