using System;

namespace CyteNo.TrendX.Graphics.Direct3D9
{
    /// <summary>
    /// The exception thrown when a Direct3D 9 call fails; ErrorCode holds its HRESULT.
    /// </summary>
    [Serializable]
    public class Direct3DException : Exception
    {
        /// <summary>
        /// Direct3D 9 could not be created (D3DERR_NOTAVAILABLE).
        /// </summary>
        public Direct3DException()
            : this(unchecked((int)0x8876086A))
        {
        }

        public Direct3DException(int errorCode)
            : base("Direct3D 9 call failed: 0x" + errorCode.ToString("X8"))
        {
            this.ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }

        /// <summary>
        /// Throws for a failing HRESULT (below zero).
        /// </summary>
        internal static void Check(int result)
        {
            if (result < 0)
            {
                throw new Direct3DException(result);
            }
        }
    }
}
