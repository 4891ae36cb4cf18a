/*
 * Reads and writes settings in an INI-format file at QuickSettings.FilePath through the Win32
 * private-profile functions, addressing each value by section and key. Get(Section, Key, Property)
 * also stores the section and key as "Section" and "Key" attributes on the SettingsProperty.
 * Get(Property) and Set(SettingsPropertyValue) read those attributes back, so calling either
 * before they exist makes Attributes[...] null and the ToString call on it throws.
 */
using System.Configuration;
using System.Runtime.InteropServices;
using System.Text;
namespace AgentSyncWebExistencia.Clases
{
    internal class IniSettings
    {
        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string Section, string Key, string def, StringBuilder retVal, int size, string filePath);

        public void Set(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, QuickSettings.FilePath);
        }

        public void Set(SettingsPropertyValue Item)
        {
            WritePrivateProfileString(Item.Property.Attributes["Section"].ToString(),
                         Item.Property.Attributes["Key"].ToString(),
                         Item.PropertyValue.ToString(), QuickSettings.FilePath);
        }

        public string Get(string Section, string Key, string CustomDefaultValue)
        {
            // The buffer holds up to 10000 characters and the same size is passed to the API, so a
            // longer stored value comes back cut to fit; a missing key yields CustomDefaultValue.
            var temp = new StringBuilder(10000);
            GetPrivateProfileString(Section, Key, CustomDefaultValue, temp,
                                    10000, QuickSettings.FilePath);
            return temp.ToString();
        }

        public string Get(string Section, string Key, SettingsProperty Property)
        {
            var temp = new StringBuilder(10000);
            // Property.DefaultValue must not be null, since ToString is called on it before the
            // file is read.
            GetPrivateProfileString(Section, Key, Property.DefaultValue.ToString(), temp,
                                    10000, QuickSettings.FilePath);
            // Attributes are added only when absent, so the first section and key recorded for a
            // property stay in place on later calls.
            if (Property.Attributes["Section"] == null) Property.Attributes.Add("Section", Section);
            if (Property.Attributes["Key"] == null) Property.Attributes.Add("Key", Key);

            return temp.ToString();
        }

        public string Get(SettingsProperty Property)
        {
            var temp = new StringBuilder(10000);
            GetPrivateProfileString(Property.Attributes["Section"].ToString(),
                                    Property.Attributes["Key"].ToString(),
                                    Property.DefaultValue.ToString(), temp,
                                    10000, QuickSettings.FilePath);
            return temp.ToString();
        }
    }
}
