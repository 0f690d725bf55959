/*
 * Builds a ready-to-use viewer: the constructor creates a model with the 2D extension, one view
 * bound to this control, section 0 as both root and view section, and a 2D camera. Disposing the
 * control also disposes that model before the base control.
 */
using CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.VisualModel.Devices.Gdi2D
{
	/// <summary>
	/// Modelを内蔵したViewControlです。
	/// </summary>
	public class ModelViewControlGdi2D : ViewControlGdi2D
	{
		readonly Model m;

		public ModelViewControlGdi2D()
		{
			m = new Model();
			m.AddExtension(new ModelExtension2D());

			var v = new View2D() { Control = this };
			m.Views.Add(v);

			var s0 = new Section();
			m.SectionMap[0] = s0;
			m.RootSectionKey = 0;
			v.SectionKey = 0;

			v.Camera = new Camera2D();
		}

		internal static string DecodeString(string text, int key)
		{
			return Module.DecodeString(text, key);
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
					m.Dispose();
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
