namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D
{
	/// <summary>
	/// デバイスの資源を持つ描画クラスを表します。
	/// </summary>
	internal interface GeometryDrawerBase
	{
		/// <summary>描画クラスが作成した資源を解放します。次の描画で作り直されます。</summary>
		void DisposeResources();
	}
}
