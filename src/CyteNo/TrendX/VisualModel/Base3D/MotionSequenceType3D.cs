namespace CyteNo.TrendX.VisualModel.Base3D
{
	/// <summary>
	/// モーションシーケンスが変化させる値の種類を表します。
	/// </summary>
	public enum MotionSequenceType3D
	{
		/// <summary>なし。</summary>
		None,
		/// <summary>表示状態。</summary>
		Visibility,
		/// <summary>拡大縮小の中心。</summary>
		ScalingCenter,
		/// <summary>拡大縮小の向き。</summary>
		ScalingRotation,
		/// <summary>拡大縮小。</summary>
		Scaling,
		/// <summary>回転の中心。</summary>
		RotationCenter,
		/// <summary>回転軸。</summary>
		RotationAxis,
		/// <summary>軸回転。</summary>
		AxisRotation,
		/// <summary>四元数による回転。</summary>
		QuaternionRotation,
		/// <summary>平行移動。</summary>
		Translation,
		/// <summary>スプラインに沿った位置。</summary>
		PositionSpline,
		/// <summary>スプラインに沿った向き。</summary>
		DirectionSpline,
	}
}
