using Microsoft.WindowsAPICodePack.DirectX.Direct3D;

namespace CyteNo.TrendX.VisualModel.Devices.Direct3D112D {
	/// <summary>
	/// Represents the name of a Direct3D version.
	/// </summary>
	public struct FeatureLevelItem {
		/// <summary>
		/// The feature level.
		/// </summary>
		private readonly FeatureLevel featureLevel;


		/// <summary>
		/// The name of a Direct3D version.
		/// </summary>
		private readonly string name;


		/// <summary>
		/// Creates the instance.
		/// </summary>
		/// <param name="featureLevel">The feature level.</param>
		/// <param name="name">The name of a Direct3D version.</param>
		internal FeatureLevelItem(FeatureLevel featureLevel, string name) {
			// The name is stored as given and is not checked against the feature level.
			this.featureLevel = featureLevel;
			this.name = name;
		}


		/// <summary>
		/// Retrieves the feature level.
		/// </summary>
		public FeatureLevel Value {
			get {
				return this.featureLevel;
			}
		}


		/// <summary>
		/// Retrieves the name of a Direct3D version
		/// </summary>
		public string Name {
			get {
				return this.name;
			}
		}
	}
}
