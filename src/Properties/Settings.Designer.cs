namespace LorsaRa.Products.WPF.Properties {
    using System.Configuration;
    using LorsaRa.Common.Text;
    using LorsaRa.UI.WPF;
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    public sealed class Settings : ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public Settings() {
            LorsaRa.UI.WPF.Helper.RegisterPersistence(this);
            LorsaRa.Common.Text.Helper.Register(new SettingsVariableValueProvider(this));
        }

        public override object this[string propertyName]
        {
            get
            {
                return LorsaRa.Common.Text.Helper.ReplaceVariables(base[propertyName]);
            }
            set
            {
                base[propertyName] = value;
            }
        }
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }
    }
}
