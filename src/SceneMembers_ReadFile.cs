/*
 * Declares flag and state enums: two named bits in OptionFlags alias others, AccessMode.Read |
 * Write gives 3, and Stage counts from 0 to 2.
 */
using CyteNo.TrendX.Framework;
using System;
using System.Windows.Media.Media3D;

[Flags]
internal enum OptionFlags : ushort
{
    None = 0,
    Alpha = 1 << 1,
    Beta = 1 << 2,
    Gamma = 1 << 3,

    Delta = 1 << 8,
    Epsilon = 1 << 9,

    Readable = Delta,
    NotReadable = Epsilon
}

[Flags]
internal enum AccessMode : byte
{
    None = 0,
    Read = 1 << 0,
    Write = 1 << 1
}

[Flags]
internal enum ToggleState : byte
{
    Inactive,
    Active
}

internal enum Stage : byte
{
    Start,
    Middle,
    End
}
