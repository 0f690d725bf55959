/*
 * Event data carrying a nullable layer purpose; only code in the same assembly can construct it.
 */
using System;

namespace CyteNo.TrendX.VisualModel.UI
{
    public sealed class LayerPurposeChangedEventArgs : EventArgs
    {
        internal LayerPurposeChangedEventArgs(LayerPurpose? purpose)
        {
            Purpose = purpose;
        }

        public LayerPurpose? Purpose { get; private set; }
    }
}
