using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    /// <summary>
    /// 요소 그리기 구획 - Direct3D112D의 리소스 형식을 나타냅니다.
    /// </summary>
    public abstract class ElementDrawFragmentTypeResourceDirect3D112D : ElementDrawFragmentTypeResource
    {
        /// <summary>
        /// 대상 요소 그리기 구획 컨텍스트 - Direct3D112D를 가져옵니다.
        /// </summary>
        protected new ElementDrawFragmentContextDirect3D112D Context
        {
            // Valid only when the assigned context is an ElementDrawFragmentContextDirect3D112D;
            // any other context makes every accessor below throw InvalidCastException.
            get { return (ElementDrawFragmentContextDirect3D112D)base.Context; }
        }

        /// <summary>
        /// 대상 장치 컨텍스트를 가져옵니다.
        /// </summary>
        protected DeviceRenderContext RenderContext
        {
            get { return Context.RenderContext; }
        }

        /// <summary>
        /// 대상 장치 대상 컨텍스트를 가져옵니다.
        /// </summary>
        protected DeviceRenderTargetContext RenderTargetContext
        {
            get { return Context.RenderTargetContext; }
        }

        /// <summary>
        /// 네이티브 방식으로 렌더링 여부를 가져옵니다.
        /// </summary>
        protected bool DrawsNatively
        {
            get { return Context.DrawsNatively; }
        }

        /// <summary>
        /// 대상 기능 수준을 가져옵니다.
        /// </summary>
        protected FeatureLevel FeatureLevel
        {
            // Derived resources can branch on this to pick paths supported by the device's feature
            // level.
            get { return RenderContext.FeatureLevel; }
        }

        /// <summary>
        /// 요소 그리기 구획 형식 리소스 - Direct3D112D 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        protected ElementDrawFragmentTypeResourceDirect3D112D()
        { }
    }
}
