/*
 * Builds a Model preset for converted 2D drawings. Its constructor sets the application
 * information, a large fixed effective area, a white background, root section 0 and the standard
 * 2D element factories. It then attaches a ModelExtension2D, which the Extension2D property
 * retrieves.
 */
using CyteNo.TrendX.VisualModel;
using CyteNo.TrendX.VisualModel.Elements.Standard;
using CyteNo.TrendX.VisualModel.Elements.Standard2D;
using Base2D = CyteNo.TrendX.VisualModel.Base2D;

namespace CyteNo.TrendX.DataConverter.Executioner
{
	sealed class MyModel : Model
	{
		public MyModel()
			: base()
		{
			ApplicationInformation applicationInformation = this.ApplicationInformation;
			applicationInformation.Description = "SAMPLE_APPS";
			applicationInformation.DocumentFormat = "TrendX.NET";
			applicationInformation.DocumentFormatVersion = (uint)( ( 1 << 24 ) );
			applicationInformation.ValidatesDocumentFormatVersion = false;

			// v is 5,000,000 on each axis, so the first Rect3D argument is -2,500,000 on each
			// axis.
			var v = new Math.Geometry.Vector3(1000000, 1000000, 1000000)*5;
			this.EffectiveArea = new Math.Geometry3D.Rect3D( -v/2, v);
			// 1050 をデフォルトでは使用していたが、値をオーサリングツールに合わせて 1000000 とした。
			this.EffectiveAreaZoomRange = 1000000.0;

			this.Background.Color = System.Windows.Media.Color.FromRgb(byte.MaxValue, byte.MaxValue, byte.MaxValue);

			// Section 0 is created here and made the root, and the converters read bounds from
			// SectionMap[0].
			this.SectionMap[0u] = new Section();
			this.RootSectionKey = 0u;
			this.SectionElementFactory = SectionElementFactory.Instance;
			this.GroupElementFactory = GroupElementFactory.Instance;
			this.FigureElementFactory = Figure2DElementFactory.Instance;

			var ex = new Base2D.ModelExtension2D();
			AddExtension( ex );
		}

		public Base2D.ModelExtension2D Extension2D
		{
			get 
			{
				return ( GetExtension<Base2D.ModelExtension2D>() );
			}
		}
	}
}
