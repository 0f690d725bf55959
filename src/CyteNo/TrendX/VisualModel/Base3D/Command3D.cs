/*
 * Base for 3D commands that exposes the model's 3D extension and the 3D command support, and
 * directs input to the model on each state update.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
	public abstract class Command3D : Command
	{
		protected Command3D(CommandManager manager, CommandState state) : base(manager, state)
		{
		}

		public ModelExtension3D ModelExtension3D
		{
			get { return Model.GetExtension<ModelExtension3D>(); }
		}

		public CommandSupport3D Support3D
		{
			get { return GetSupport<CommandSupport3D>(); }
		}

		protected override void OnUpdateState()
		{
			base.OnUpdateState();
			// Assigned after the base update, so it overrides any input target the base call set.
			State.InputTarget = InputTarget.Model;
		}
	}
}
