using System;
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Base2D;
using Xunit;

namespace CyteNo.TrendX.Tests.VisualModel
{
	public class CommandManagerTests
	{
		// A command as a program writes one: it commits on the Commit message and inserts nothing
		// until asked; its effect makes no element, so inserting through it is refused.
		sealed class CommitCommand : Command
		{
			public int Updates;

			public CommitCommand(CommandManager manager) : base(manager, new CommandState()) { }

			protected override CommandEffect CreateEffect() { return new NoElementEffect(); }

			protected override void OnUpdateState()
			{
				base.OnUpdateState();
				this.Updates++;
			}

			protected override void OnProcessMessage()
			{
				base.OnProcessMessage();
				if (this.State.MustReturn)
					return;
				this.State.IsFirstAction = false;
				if (this.State.Message == CommandMessage.Commit)
					this.State.Result = CommandResult.Success;
			}
		}

		sealed class NoElementEffect : CommandEffect
		{
			protected override Element CreateElement(object geometry) { return null; }
		}

		static CommandManager CreateManager()
		{
			return new CommandManager(new Model());
		}

		[Fact]
		public void CommandRunsThroughTheManagerUntilItsResultIsSet()
		{
			var model = new Model();
			var view = new View2D();
			model.Views.Add(view);
			view.SectionKey = 3;
			var manager = new CommandManager(model);
			view.CommandManager = manager;
			var changes = 0;
			manager.ActiveCommandChanged += (sender, e) => changes++;

			var command = new CommitCommand(manager);
			manager.Start(command);
			Assert.Same(command, manager.ActiveCommand);
			// The command takes its input from the manager's active view and that view's section.
			Assert.Same(view, command.View);
			Assert.Equal(3u, command.State.InputSection);
			Assert.Equal(1, command.Updates);
			Assert.NotNull(command.Support);

			manager.InvokeMessage(CommandMessage.User0);
			Assert.False(command.State.IsFirstAction);
			Assert.Same(command, manager.ActiveCommand);

			manager.InvokeMessage(CommandMessage.Commit);
			Assert.Equal(CommandResult.Success, command.State.Result);
			Assert.Null(manager.ActiveCommand);
			Assert.Equal(2, changes);

			// The effect belongs to the command and refuses a geometry it cannot make an element of.
			Assert.Same(command, command.Effect.Command);
			Assert.Same(command.State, command.Effect.State);
			Assert.Throws<InvalidOperationException>(() => command.Effect.InsertElement(new object()));
		}

		[Fact]
		public void RestartAndCancelsOnResumeStartTheCommandOverWhileCancelEndsIt()
		{
			var manager = CreateManager();
			var command = new CommitCommand(manager);
			manager.Start(command);
			manager.InvokeMessage(CommandMessage.User0);

			manager.InvokeMessage(CommandMessage.Restart);
			Assert.Same(command, manager.ActiveCommand);
			Assert.True(command.State.IsFirstAction);
			Assert.Equal(CommandResult.None, command.State.Result);
			Assert.Equal(2, command.Updates);

			manager.SetCancelsOnResume();
			manager.InvokeMessage(CommandMessage.User0);
			Assert.Equal(3, command.Updates);
			Assert.Same(command, manager.ActiveCommand);

			manager.InvokeMessage(CommandMessage.Cancel);
			Assert.Equal(CommandResult.Cancel, command.State.Result);
			Assert.Null(manager.ActiveCommand);
		}

		[Fact]
		public void ParametersAreSharedPerManager()
		{
			var manager = CreateManager();
			var parameter = manager.GetParameter<Insert2DCommandParameter>();
			Assert.Same(parameter, manager.GetSupport<CommandSupport>().GetParameter<Insert2DCommandParameter>());
			Assert.Same(manager, parameter.Manager);

			// The UI finds a support by its type too (a base type finds the derived support).
			Assert.Same(manager.GetSupport<CommandSupport>(), manager.GetSupport(typeof(CommandSupportBase)));
			Assert.Same(parameter, manager.GetSupport(typeof(CommandSupport)).GetParameter(typeof(Insert2DCommandParameter)));
			Assert.Null(manager.GetSupport(typeof(string)));
		}
	}
}
