/*
 * Collects the start and end terminal types and sizes reported by elements into four UniformValue
 * accumulators, exposed through the matching properties. Each Add method records one value and
 * then checks whether all four accumulators are plural; when they are, Aborts is set on the
 * operation.
 */
using CyteNo.TrendX.Data;
using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Base2D
{
    public sealed class GetTerminalTypeElementOperation : ElementOperation
    {
        #region Fields

        /// <summary>
        /// Each accumulator takes values only through its matching Add method below, which then
        /// re-checks the abort condition.
        /// </summary>
        readonly UniformValue<TerminalType> terminalStartType = new UniformValue<TerminalType>();
        readonly UniformValue<double> terminalStartSize = new UniformValue<double>();
        readonly UniformValue<TerminalType> terminalEndType = new UniformValue<TerminalType>();
        readonly UniformValue<double> terminalEndSize = new UniformValue<double>();

        #endregion
        #region Construction and Destruction

        public GetTerminalTypeElementOperation()
            : base(false, false, false, false)
        {
        }

        #endregion
        #region Properties

        public UniformValue<TerminalType> StartTerminalType { get { return terminalStartType; } }
        public UniformValue<double> StartTerminalSize { get { return terminalStartSize; } }
        public UniformValue<TerminalType> EndTerminalType { get { return terminalEndType; } }
        public UniformValue<double> EndTerminalSize { get { return terminalEndSize; } }

        #endregion


        #region Methods

        /// <summary>
        /// Sets Aborts only when all four accumulators are plural at once; if any one is not, the
        /// flag is left as it was, and this method never sets it back to false.
        /// </summary>
        void NotifyChanged()
        {
            if (terminalStartType.IsPlural &&
                terminalStartSize.IsPlural &&
                terminalEndType.IsPlural &&
                terminalEndSize.IsPlural &&
                true)
            {
                Aborts = true;
            }
        }

        /// <summary>
        /// The value is recorded before the check, so the value that makes the last accumulator
        /// plural is the one that sets Aborts.
        /// </summary>
        public void AddStartTerminalType(TerminalType type)
        {
            terminalStartType.Add(type);
            NotifyChanged();
        }

        public void AddStartTerminalSize(double size)
        {
            terminalStartSize.Add(size);
            NotifyChanged();
        }

        public void AddEndTerminalType(TerminalType type)
        {
            terminalEndType.Add(type);
            NotifyChanged();
        }

        public void AddEndTerminalSize(double size)
        {
            terminalEndSize.Add(size);
            NotifyChanged();
        }

        #endregion
    }
}
