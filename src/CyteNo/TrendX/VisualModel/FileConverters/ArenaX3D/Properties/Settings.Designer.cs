namespace CyteNo.TrendX.VisualModel.FileConverters.ArenaX3D.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance;

        static Settings() {
            defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        }

        public Settings() {
        }

        public static Settings Default => defaultInstance;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string FileDirectory {
            get {
                return ((string)(this[global::Module.DecodeString("", 14)]));
            }
            set {
                this[global::Module.DecodeString("", 19)] = value;
            }
        }
    }
}
