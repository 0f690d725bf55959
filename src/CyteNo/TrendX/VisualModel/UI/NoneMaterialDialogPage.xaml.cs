using System;
using System.Windows;
using System.Windows.Controls;
using CyteNo.TrendX.VisualModel.Elements.Materials;

namespace CyteNo.TrendX.VisualModel.UI
{
	/// <summary>
	/// A material dialog page which allows specifying no material
	/// </summary>
	public sealed partial class NoneMaterialDialogPage
		: MaterialDialogPage
	{
		#region Construction

		/// <summary>
		/// Instantiates a new NoneMaterialDialogPage
		/// </summary>
		public NoneMaterialDialogPage()
		{
			this.InitializeComponent();
		}

		#endregion // Construction

		#region Properties

		/// <see cref="MaterialDialogPage.MaterialType" />
		protected internal override Type MaterialType
		{
			get { return null; }
		}

		/// <see cref="MaterialDialogPage.Material" />
		protected internal override Material Material
		{
			get { return null; }
			set {}
		}

		#endregion // Properties

		#region Methods

		/// <see cref="MaterialDialogPage.Update(GetMaterialElementOperation, bool)" />
		protected internal override void Update(GetMaterialElementOperation operation, bool updatesAll) { }

		/// <see cref="MaterialDialogPage.CreateSetElementOperationContent()" />
		protected internal override SetMaterialElementOperationContent CreateSetElementOperationContent()
		{
			return null;
		}

		#endregion // Methods
	}
}
