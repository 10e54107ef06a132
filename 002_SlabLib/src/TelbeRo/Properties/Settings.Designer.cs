namespace TelbeRo.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    public sealed class Settings : global::System.Configuration.ApplicationSettingsBase {
		private static Settings defaultInstance;

		public static Settings Default {
			get {
				return defaultInstance;
			}
		}

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FENDETO {
            get {
                return ((bool)(this["FENDETO"]));
            }
            set {
                this["FENDETO"] = value;
            }
        }
        
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string ForcedUnits {
            get {
                return ((string)(this["ForcedUnits"]));
            }
            set {
                this["ForcedUnits"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShouldUpdateSettings {
            get {
                return ((bool)(this["ShouldUpdateSettings"]));
            }
            set {
                this["ShouldUpdateSettings"] = value;
            }
        }

		public Settings() {
		}

		private void SettingChangingEventHandler(object sender, global::System.Configuration.SettingChangingEventArgs e) {
		}

		private void SettingsSavingEventHandler(object sender, global::System.ComponentModel.CancelEventArgs e)
		{
   		}
 
		/// <summary>
		/// Adds a user setting beside the generated ones; false when the name is taken.
		/// </summary>
		public bool AddSetting(string name, global::System.Type type, object defaultValue){
			if (this.Properties[name] != null)
				return false;
			var property = new global::System.Configuration.SettingsProperty(name);
			property.PropertyType = type;
			property.DefaultValue = defaultValue;
			property.Provider = this.Properties["ForcedUnits"].Provider;
			property.Attributes.Add(typeof(global::System.Configuration.UserScopedSettingAttribute), new global::System.Configuration.UserScopedSettingAttribute());
			this.Properties.Add(property);
			return true;
		}

		static Settings() {
			defaultInstance = (global::TelbeRo.Properties.Settings)global::System.Configuration.SettingsBase.Synchronized(new global::TelbeRo.Properties.Settings());
		}
    }
}
