namespace CyteNo.TrendX.VisualModel.Base2D.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.SettingsBase.Synchronized(new Settings())));
        public Settings() {
             CyteNo.TrendX.Framework.SettingsUtility.ChangeDefaultSettingProvider(this);
             CyteNo.TrendX.Framework.SettingsUtility.SettingUpgrade(this);
        }
        private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
        }
        private void SettingsSaving(object sender, global::System.ComponentModel.CancelEventArgs e) {
        }
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public global::System.Collections.Specialized.StringCollection FontNameDictionary {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["FontNameDictionary"]));
            }
            set {
                this["FontNameDictionary"] = value;
            }
        }

        static Settings() {
        }
    }
}
