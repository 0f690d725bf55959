/*
 * A single shared factory for animation mesh elements: it sets the behavior flags once, creates
 * default elements, and supplies a mesh command UI and the shared material general UI.
 */
using CyteNo.TrendX.VisualModel.UI;
using CyteNo.TrendX.VisualModel.UI3D;

namespace CyteNo.TrendX.VisualModel.Elements.Standard3D
{
	public class AnimationMesh3DElementFactory : ElementFactory
	{
		#region Constructors

		protected AnimationMesh3DElementFactory()
		{
			this.Behavior =
				ElementBehavior.Selectable |
				ElementBehavior.IndividualHighlightable |
				ElementBehavior.Retargetable;
		}

		#endregion Constructors

		#region Instance

		/// <summary>
		/// Built at type initialization; AnimationMesh3DElement's parameterless constructor gets it
		/// through Instance.
		/// </summary>
		private static AnimationMesh3DElementFactory instance = new AnimationMesh3DElementFactory();

		public static AnimationMesh3DElementFactory Instance
		{
			get { return instance; }
		}

		#endregion Instance

		#region ElementFactory

		/// <summary>
		/// 対応する Element 型の 既定の新しいインスタンスを作成して返します。
		/// </summary>
		/// <returns>作成されたインスタンス。</returns>
		public override Element CreateElement()
		{
			return new AnimationMesh3DElement();
		}

		/// <summary>
		/// 編集に使用する IndividualCommandUI の配列を作成して返します。
		/// </summary>
		/// <returns>IndividualCommandUI 配列。</returns>
		public override CommandUI[] CreateIndividualUIs()
		{
			// Each call returns a new one-entry array with a fresh Mesh3DCommandUI.
			var result = new Mesh3DCommandUI[] {
				 new Mesh3DCommandUI(), 
			};
			return result;
		}

		/// <summary>
		/// 共通 UI を取得します。
		/// </summary>
		/// <returns>作成された GeneralElementUI の配列</returns>
		public override GeneralElementUI[] GetGeneralUIs()
		{
			// Each call returns a new array that holds the shared Standard3DGeneralUIs.Material
			// entry.
			return new[] {
				 Standard3DGeneralUIs.Material, 
			};
		}
		#endregion ElementFactory
	}
}
