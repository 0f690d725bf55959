using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
    /// <summary>
    /// Direct3D11 기반의 2D ViewControl입니다.
    /// </summary>
    public class ViewControlDirect3D112D : ViewControl2D
    {
        /// <summary>
        /// ViewControlDirect3D112D 클래스의 새 인스턴스를 초기화합니다.
        /// </summary>
        public ViewControlDirect3D112D()
            : base(new RenderTarget[] {
                new ControlRenderTargetDirect3D112D() })
        { }

        /// <summary>
        /// 컨트롤 대상을 가져옵니다.
        /// </summary>
        public ControlRenderTargetDirect3D112D RenderTarget
        {
            // Index 0 always holds the ControlRenderTargetDirect3D112D passed to the base
            // constructor; reordering that array breaks this cast.
            get { return (ControlRenderTargetDirect3D112D)RenderTargets[0]; }
        }

        /// <summary>
        /// 같은 형식의 새 인스턴스를 만듭니다.
        /// <para>ViewControlDirect3D112D의 새 인스턴스를 반환합니다.</para>
        /// </summary>
        /// <returns>복제된 개체입니다.</returns>
        protected override ViewControl CreateInstance()
        {
            return new ViewControlDirect3D112D();
        }

        /// <summary>
        /// 다른 메서드 또는 개체에 의해 CloneInternal 메서드가 호출될 때 복제 기능을 지원하도록 재정의됩니다.
        /// <para>RenderTarget.CloneCore 메서드를 호출하여 소스의 속성을 복사합니다.</para>
        /// </summary>
        /// <param name="source">복제할 개체의 원본입니다.</param>
        protected override void CloneCore(ViewControl source)
        {
            // Base state is copied first, then the render target copies its own properties from
            // the source's target.
            base.CloneCore(source);

            // The cast throws if a clone source of another ViewControl type is passed;
            // CreateInstance keeps the pair matched.
            ViewControlDirect3D112D source_ = (ViewControlDirect3D112D)source;

            RenderTarget.CloneCore(source_.RenderTarget);
        }
    }
}
