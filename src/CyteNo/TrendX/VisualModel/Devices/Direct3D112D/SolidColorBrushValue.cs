using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.WindowsImagingComponent;

using CyteNo.TrendX.Framework;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    /// <summary>
    /// 빠르게 SolidColorBrush을 얻을 수 있도록 값을 보유합니다.
    /// </summary>
    public sealed class SolidColorBrushValue : ResourceCacherValue
    {
        /// <summary>
        /// SolidColorBrush를 나타냅니다.
        /// </summary>
        SolidColorBrush _dxSolidColorBrush;

        /// <summary>
        /// SolidColorBrush를 가져옵니다.
        /// </summary>
        public SolidColorBrush Value
        {
            get { return _dxSolidColorBrush; }
            private set { _dxSolidColorBrush = value; }
        }

        /// <summary>
        /// SolidColorBrush를 초기화합니다.
        /// </summary>
        /// <param name="value">SolidColorBrush</param>
        internal SolidColorBrushValue(SolidColorBrush value)
		{
            Value = value;
		}

        #region DisposableObject 재정의
        /// <summary>
		/// 이 개체의 관리되지 않는 리소스를 해제합니다.
        /// </summary>
        /// <param name="disposing">false 인 경우에는 관리되는 개체를 해제하지 마십시오.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the managed path releases the brush; a finalizer call with disposing false
            // leaves it untouched, so native release must come from an explicit Dispose.
            if (disposing)
            {
                if (Value != null)
                {
                    Value.Dispose();
                    // Clearing the reference makes a repeated Dispose a no-op instead of disposing
                    // the same brush twice.
                    Value = null;
                }
            }
        }
        #endregion
    }
}
