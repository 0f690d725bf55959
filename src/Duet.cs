/*
 * Stores a min and a max value of independent types; the constructor keeps them as given without
 * comparing them, and equality and hashing treat the two as an ordered pair compared component by
 * component.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Duet<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 min;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 max;
    /// <summary>
    /// Values are kept as passed, so Duet(5, 1) is a valid instance with Min 5 and Max 1.
    /// </summary>
    [System.Diagnostics.DebuggerHidden]
    public Duet(T0 min, T1 max)
    {
        this.min = min;
        this.max = max;
    }

    public T0 Min => min;
    public T1 Max => max;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        builder.Append(Module.DecodeString("", 13));
        builder.Append(min);
        builder.Append(Module.DecodeString("", 13));
        builder.Append(max);
        builder.Append(Module.DecodeString("", 13));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Duet<T0, T1> other = obj as Duet<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(min, other.min))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(max, other.max);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // Each step multiplies the running hash by -1521134295 and adds one component's hash in
        // wrapping int arithmetic; a null component contributes 0 through the default comparer.
        var hash = 2043185431;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(min);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(max);

        return hash;
    }
}
