namespace CyteNo.TrendX.Framework
{
	using System.Configuration;

	/// <summary>
	/// 各部分の設定 (<see cref="ApplicationSettingsBase"/>) を、プログラムの一つの保存先にまとめ、新しい版で
	/// 前の版の値を引き継ぎます。
	/// </summary>
	public static class SettingsUtility
	{
		private static readonly object SyncRoot = new object();
		private static LocalFileSettingsProvider sharedProvider;

		/// <summary>
		/// 設定の保存先を、プログラムのすべての設定が共有する利用者ごとの構成ファイルにします。
		/// </summary>
		public static void ChangeDefaultSettingProvider(ApplicationSettingsBase settings)
		{
			if (settings == null)
				throw new System.ArgumentNullException("settings");
			LocalFileSettingsProvider provider;
			lock (SyncRoot) {
				if (sharedProvider == null) {
					sharedProvider = new LocalFileSettingsProvider();
					sharedProvider.Initialize("CyteNo.TrendX", null);
				}
				provider = sharedProvider;
			}
			if (settings.Providers[provider.Name] == null)
				settings.Providers.Add(provider);
			foreach (SettingsProperty property in settings.Properties)
				property.Provider = provider;
		}

		/// <summary>
		/// この版の利用者の構成ファイルがまだなければ、前の版の設定の値を引き継ぎます。
		/// </summary>
		public static void SettingUpgrade(ApplicationSettingsBase settings)
		{
			if (settings == null)
				throw new System.ArgumentNullException("settings");
			bool hasFile;
			try {
				hasFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).HasFile;
			} catch (ConfigurationException) {
				return;
			}
			if (!hasFile)
				settings.Upgrade();
		}
	}
}
