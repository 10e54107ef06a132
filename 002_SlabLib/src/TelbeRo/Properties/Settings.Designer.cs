namespace TelbeRo.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
		private static Settings defaultInstance;

		public static Settings Default {
			get {
				return null;
			}
		}

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FENDETO {
            get {
                return true;
            }
            set {
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ForcedUnits {
            get {
                return null;
            }
            set {
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShouldUpdateSettings {
            get {
                return true;
            }
            set {
            }
        }

		public Settings() {
		}

		private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
		}

		private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
   		}
 
		public bool AddSetting(string name, global::System.Type type, object defaultValue){
			return true;
		}

		static Settings() {
			defaultInstance = (global::TelbeRo.Properties.Settings)global::System.Configuration.SettingsBase.Synchronized(new global::TelbeRo.Properties.Settings());
		}
    }
}
