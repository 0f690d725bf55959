/*
 * Represents an immutable evaluated state for one target, made of a visibility flag and an
 * optional transform, and combines two such states with Merge.
 */
namespace CyteNo.TrendX.VisualModel.Base3D
{
	using CyteNo.TrendX.Math.Geometry;

	public sealed class AnimationState3D
	{
		private bool _visibility;
		private Matrix4? _transform;

		internal AnimationState3D(bool visibility, Matrix4? transform)
		{
			this.Visibility = visibility;
			this.Transform = transform;
		}

		public bool
		Visibility {get {return this._visibility;} private set {this._visibility = value;}}

		public Matrix4?
		Transform {get {return this._transform;} private set {this._transform = value;}}

		public static AnimationState3D
		Merge(AnimationState3D value0, AnimationState3D value1)
		{
			// A null state acts as an identity, so merging into an initial null just returns the
			// other state.
			if (value0 == null) {return value1;}
			if (value1 == null) {return value0;}
			var visibility = false;
			// Visibility is a logical AND: the result is visible only when both inputs are.
			if (value0.Visibility) {visibility = value1.Visibility;}
			var transform0 = value0.Transform;
			var transform1 = value1.Transform;
			var transform = default(Matrix4?);
			// A missing transform takes the other one unchanged; when both are present they are
			// multiplied with value0 on the left.
			if (!transform0.HasValue) {transform = transform1;}
			else if (!transform1.HasValue) {transform = transform0;}
			else {transform = (transform0.Value)*(transform1.Value);}
			return new AnimationState3D(visibility, transform);
		}
	}
}
