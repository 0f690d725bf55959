/*
 * Flags for drawing restrictions; All combines NoDraw, NullBrush and SolidPen into 7.
 */
using System;

namespace CyteNo.TrendX.VisualModel.Devices.Wpf2D
{
    [Flags]
    public enum DrawRestrictionWpf2D
    {
        None = 0,
        NoDraw = 1,
        NullBrush = 2,
        SolidPen = 4,
        All = NullBrush | SolidPen | NoDraw,
    }
}
