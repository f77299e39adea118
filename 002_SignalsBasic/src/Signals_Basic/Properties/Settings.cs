using System.Configuration;

namespace Signals_Basic.Properties {
    
    internal sealed partial class Settings {
        
        /// <summary>
        /// Mono's settings provider writes an empty value for every setting that still holds
        /// its default, which a Reload or the next start then reads back (an empty Language, a
        /// StartDateTime of 0001-01-01). Marking each loaded value as set makes it write them
        /// all. (It also writes nothing while app.config carries the userSettings section, so
        /// the defaults live only in Settings.Designer.cs.)
        /// </summary>
        public override void Save() {
            foreach (SettingsPropertyValue value in PropertyValues) {
                value.PropertyValue = value.PropertyValue;
            }
            base.Save();
        }
    }
}
