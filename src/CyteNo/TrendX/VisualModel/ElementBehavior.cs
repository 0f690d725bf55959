namespace CyteNo.TrendX.VisualModel
{
	using System;

	/// <summary>
	/// 要素の種類ごとのふるまいを表します。要素のファクトリーが値を組み合わせて持ちます。
	/// </summary>
	[Flags]
	public enum ElementBehavior : long
	{
		None = 0,
		Overall = 0x1,
		Movable = 0x2,
		Apperance = 0x4,
		Editable = 0x8,
		Rotatable = 0x10,
		Drawable = 0x20,
		AssistantDrawable = 0x40,
		ContinuousCreatable = 0x80,
		ByChildIntrinsic = 0x100,
		Text = 0x200,
		Selectable = 0x400,
		Retargetable = 0x800,
		Attributable = 0x1000,
		Cacheable = 0x2000,
		Copy = 0x4000,
		Cut = 0x8000,
		Dimension3D = 0x10000,
		Drag = 0x20000,
		HasAngle = 0x40000,
		HasOutputColor = 0x80000,
		HitTest = 0x100000,
		IgnoringToPickUp = 0x200000,
		IndividualHighlightable = 0x400000,
		IsForMathematicsLayer = 0x800000,
		IsInputSupported = 0x1000000,
		IsNotDisplayable = 0x2000000,
		IsNotSelectable = 0x4000000,
		IsNotSharable = 0x8000000,
		NoUndo = 0x10000000,
		NotAdjustableView = 0x20000000,
		Notified = 0x40000000,
	}
}
