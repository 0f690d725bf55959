/*
 * Holds two values of possibly different types as an immutable pair with value semantics: Equals
 * compares both components with the default equality comparers of their types, and GetHashCode
 * mixes the same components in the same order, so instances that compare equal also hash equal.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Bond<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 origin;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 target;
    [System.Diagnostics.DebuggerHidden]
    public Bond(T0 origin, T1 target)
    {
        this.origin = origin;
        this.target = target;
    }

    public T0 Origin => origin;
    public T1 Target => target;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // The same Module.DecodeString call supplies the text before, between and after the
        // components; appending a null component adds nothing.
        builder.Append(Module.DecodeString("", 0));
        builder.Append(origin);
        builder.Append(Module.DecodeString("", 0));
        builder.Append(target);
        builder.Append(Module.DecodeString("", 0));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as-cast yields null for a null argument or any other type, including a Bond with
        // different type arguments, so those cases return false.
        Bond<T0, T1> other = obj as Bond<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(origin, other.origin))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(target, other.target);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        var hash = -1747348191;
        // The multiply before each add makes the result depend on component order, and in the
        // default unchecked context any overflow wraps instead of throwing.
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(origin);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(target);

        return hash;
    }
}
