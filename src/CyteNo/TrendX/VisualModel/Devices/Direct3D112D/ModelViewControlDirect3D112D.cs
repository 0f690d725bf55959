using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// Model 및 ViewControlDirect3D112D가 포함된 모델의 View 컨트롤입니다.
	/// </summary>
    public partial class ModelViewControlDirect3D112D : ViewControlDirect3D112D
	{
		/// <summary>
        /// 모델을 가져옵니다.
		/// </summary>
		private readonly Model _dxModel;

		/// <summary>
		/// ModelViewControlDirect3D112D 클래스의 새 인스턴스를 초기화합니다.
		/// </summary>
		public ModelViewControlDirect3D112D()
		{
            // The model gets one root section with key 0, and the single view points at that same
            // key so it draws the root.
            _dxModel = new Model();
            _dxModel.AddExtension(new ModelExtension2D());

            View2D view = new View2D();
            // The view is bound to this control before it is added to the model.
            view.Control = this;

            _dxModel.Views.Add(view);
            _dxModel.SectionMap[0u] = new Section();
            _dxModel.RootSectionKey = 0u;
            view.SectionKey = 0u;

            view.Camera = new Camera2D();
		}

		#region DisposableObject 재정의
		/// <summary>
		/// 이 개체의 관리되지 않는 리소스를 해제합니다.
		/// </summary>
		/// <param name="disposing">false 인 경우에는 관리되는 개체를 해제하지 마십시오.</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				// The model is disposed only on the managed path, and base.Dispose runs even if
				// that throws.
				if (disposing)
					_dxModel.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
		#endregion
	}
}
