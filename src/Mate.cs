/*
 * Bundles an owner value with a partner value into one read-only object; Equals and GetHashCode
 * work from the contents, so two separately created instances holding equal owners and partners
 * count as the same key in a Dictionary or HashSet.
 */
using CyteNo.TrendX.Framework;
using System.Collections.Generic;

internal sealed class Mate<T0, T1>
{
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T0 owner;
    [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private readonly T1 partner;
    [System.Diagnostics.DebuggerHidden]
    public Mate(T0 owner, T1 partner)
    {
        this.owner = owner;
        this.partner = partner;
    }

    public T0 Owner => owner;
    public T1 Partner => partner;
    [System.Diagnostics.DebuggerHidden]
    public override string ToString()
    {
        var builder = new System.Text.StringBuilder();
        // Index 7 selects the text that is placed before, between and after the two values.
        builder.Append(Module.DecodeString("", 7));
        builder.Append(owner);
        builder.Append(Module.DecodeString("", 7));
        builder.Append(partner);
        builder.Append(Module.DecodeString("", 7));

        return builder.ToString();
    }

    [System.Diagnostics.DebuggerHidden]
    public override bool Equals(object obj)
    {
        Mate<T0, T1> other = obj as Mate<T0, T1>;
        if (other == null)
        {
            return false;
        }
        else if (!EqualityComparer<T0>.Default.Equals(owner, other.owner))
        {
            return false;
        }

        return EqualityComparer<T1>.Default.Equals(partner, other.partner);
    }

    [System.Diagnostics.DebuggerHidden]
    public override int GetHashCode()
    {
        // The owner hash is folded in before the partner hash, so swapping the two values
        // generally changes the result.
        var hash = 1728276651;
        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(owner);
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(partner);

        return hash;
    }
}
