using System.Linq;
using CyteNo.TrendX.Math.Geometry;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.UI;
using Xunit;

namespace CyteNo.TrendX.Tests.UI
{
	/// <summary>
	/// The command UI's own rules: the items that the command support adds go ahead of the UI's own,
	/// the recent commands, and a corrector shows its position to the running command while it corrects.
	/// </summary>
	public class CommandUITests
	{
		sealed class Item : ICommandUIItem
		{
			public bool IsVisible { get { return true; } }
			public void OnCreated(Command command) { }
			public void OnDestroyed() { }
			public void OnOpen() { }
			public void OnClosed() { }
		}

		[Fact]
		public void SupportItemsGoAheadInTheirOrderAndNoneAddNothing()
		{
			var own = new Item();
			var first = new Item();
			var second = new Item();
			var items = new CommandUIItemCollection { own };

			items.InsertRange(0, null);
			items.InsertRange(0, new ICommandUIItem[] { first, second });

			Assert.Equal(new ICommandUIItem[] { first, second, own }, items);
		}

		sealed class Factory : CommandFactory
		{
			protected override Command CreateCommand(CommandManager manager, object parameter) { return null; }
		}

		[Fact]
		public void RecentCommandsAreNewestFirstWithoutRepeatsUpToTheCapacity()
		{
			var line = new Factory();
			var circle = new Factory();
			var list = new RecentCommandList(2);

			list.Add(line, 1);
			list.Add(circle, null);
			list.Add(line, 2);
			list.Add(circle, null);

			Assert.Equal(2, list.Count);
			Assert.Same(circle, list.First().Factory);
			Assert.Null(list.First().Parameter);
			Assert.Same(line, list.Last().Factory);
			Assert.Equal(2, list.Last().Parameter);
		}

		// A command that keeps where the corrector's cursor was each time its input position changed.
		sealed class PositionCommand : Command
		{
			public readonly System.Collections.Generic.List<Vector3?> Positions = new System.Collections.Generic.List<Vector3?>();
			public Corrector Corrector;

			public PositionCommand(CommandManager manager) : base(manager, new CommandState()) { }

			protected override void OnUpdatePosition()
			{
				this.Positions.Add(this.Corrector.CursorPosition);
			}
		}

		// A corrector whose user types the point (3, 4).
		sealed class TypedCorrector : Corrector
		{
			protected override CorrectionResult OnAct()
			{
				this.Position = new Vector3(3, 4, 0);
				this.UpdateCursor();
				this.ClearCursor();
				this.Position = new Vector3(3, 4, 0);
				this.UpdateCursor();
				return CorrectionResult.Ok;
			}
		}

		[Fact]
		public void CorrectorShowsItsPositionToTheCommandWhileItCorrects()
		{
			var manager = new CommandManager(new Model());
			var corrector = new TypedCorrector();
			var command = new PositionCommand(manager) { Corrector = corrector };
			manager.Start(command);

			Assert.Equal(CorrectionResult.Ok, corrector.Act(manager, CorrectionType.Relative));

			Assert.Equal(CorrectionType.Relative, corrector.Type);
			Assert.Same(manager, corrector.CommandManager);
			Assert.Equal(new Vector3?[] { new Vector3(3, 4, 0), null, new Vector3(3, 4, 0) }, command.Positions);
			Assert.Null(corrector.CursorPosition);
		}
	}
}
