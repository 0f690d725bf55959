/*
 * An abstract command that hands all of its 2D-specific work to one Command2DTool, which it builds
 * around itself. Its properties read from and write to that tool. Each lifecycle override runs the
 * base behaviour first and then the tool's matching step. The tool can also be reached through the
 * explicit ICommand2D.Tool member.
 */
using CyteNo.TrendX.VisualModel;

namespace CyteNo.TrendX.VisualModel.Base2D;

public abstract class Command2D : Command, ICommand2D
{
    private readonly Command2DTool _tool;

    protected Command2D(CommandManager manager, CommandState state)
        : base(manager, state)
    {
        // The tool is given this command, and it is built only after the base constructor has run.
        // The field is readonly, so every forwarded member below talks to this same instance.
        _tool = new Command2DTool(this);
    }

    public CommandSupport2D Support2D => _tool.Support2D;

    public View2D View2D => _tool.View2D;

    public ModelExtension2D ModelExtension2D
    {
        get
        {
            return _tool.ModelExtension2D;
        }
    }

    public CommandEffect2D Effect2D
    {
        get
        {
            return _tool.Effect2D;
        }
    }

    public bool SupportsView3DInput
    {
        get
        {
            return _tool.SupportsView3DInput;
        }
    }

    public uint? View3DInputSectionKey
    {
        get
        {
            return _tool.View3DInputSectionKey;
        }
    }

    /// <summary>
    /// The setters on this pair write straight to the tool. The Actually… properties below are
    /// computed by the tool, not by this class.
    /// </summary>
    public bool SupportsFigureDependent
    {
        get
        {
            return _tool.SupportsFigureDependent;
        }
        set
        {
            _tool.SupportsFigureDependent = value;
        }
    }

    public bool SupportsFigureIndependent
    {
        get
        {
            return _tool.SupportsFigureIndependent;
        }
        set
        {
            _tool.SupportsFigureIndependent = value;
        }
    }

    public bool ActuallySupportsFigureDependent
    {
        get
        {
            return _tool.ActuallySupportsFigureDependent;
        }
    }

    public bool ActuallySupportsFigureIndependent
    {
        get
        {
            return _tool.ActuallySupportsFigureIndependent;
        }
    }

    public bool ActuallySupportsFigure
    {
        get
        {
            return _tool.ActuallySupportsFigure;
        }
    }

    protected override void OnUpdateState()
    {
        base.OnUpdateState();
        _tool.UpdateState();
    }

    protected override void OnUpdatePosition()
    {
        base.OnUpdatePosition();
        _tool.UpdatePosition();
    }

    protected override void OnProcessMessage()
    {
        base.OnProcessMessage();
        // Base processing can set State.MustReturn. When it does, the tool does not handle this
        // message.
        if (State.MustReturn)
            return;
        _tool.ProcessMessage();
    }

    /// <summary>
    /// This is an explicit implementation, so the tool can be reached only through an ICommand2D
    /// reference and not from the public surface of the class.
    /// </summary>
    Command2DTool ICommand2D.Tool
    {
        get
        {
            return _tool;
        }
    }
}
