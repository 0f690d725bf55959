using System.Configuration;
using System.Diagnostics;
using System.CodeDom.Compiler;

namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX2D.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance;

		public static Settings Default
		{
			get
			{
				return defaultInstance;
			}
		}

		[UserScopedSetting]
		[DebuggerNonUserCode]
		[DefaultSettingValue("")]
		public string FileDirectory
		{
			get
			{
				return (string)this["FileDirectory"];
			}
			set
			{
				this["FileDirectory"] = value;
			}
		}

		static Settings()
		{
			defaultInstance = (Settings)Synchronized(new Settings());
		}
	}
}
