/*
 * Chooses where settings live and forwards each Get and Set to IniSettings or XmlSettings
 * according to DocType, which starts as Ini. The static constructor sets the shared fields
 * ApplicationName, FolderPath, FileName and FilePath before any member runs, and both backends
 * read FilePath and ApplicationName from here. A new backend object is created for each call, so
 * between calls no state is kept except these static fields.
 */
using System;
using System.Configuration;
using System.Reflection;
using Properties = galriNor.Properties;

namespace AgentSyncWebExistencia.Clases
{
    public static class QuickSettings
    {
        public static string ApplicationName;
        public static string FilePath;
        public static string FolderPath;
        public static string FileName;

        private enum Mode
        {
            Ini,
            Xml
        }

        private static Mode DocType = Mode.Ini;
        private static string ProgramDataDir;

        static QuickSettings()
        {
            ApplicationName = Properties.Settings.Default.ApplicationName;
            FileName = "Stellar.Config";
            FolderPath = getDataFolder();
            // FolderPath ends with a backslash from getDataFolder, so plain concatenation gives a
            // full path; for example, C:\Apps\ plus Stellar.Config gives C:\Apps\Stellar.Config.
            FilePath = FolderPath + FileName;
        }

        /// <summary>
        /// Sets ProgramDataDir only while it is null. It then returns the folder of the running
        /// executable by deleting "&lt;assembly name&gt;.exe" from its full path: for
        /// C:\Apps\Foo.exe with assembly name Foo, the result is C:\Apps\. Replace removes every
        /// occurrence of that text, not only the final one.
        /// </summary>
        private static string getDataFolder()
        {
            if (ProgramDataDir == null)
            {
                switch (QuickSettings.DocType)
                {
                    case Mode.Ini:
                        ProgramDataDir = Properties.Settings.Default.ProgramDataDir + ApplicationName + "\\";
                        break;

                    case Mode.Xml:
                        ProgramDataDir = Properties.Settings.Default.ProgramDataDir;
                        break;
                }
            }
            try
            {
                return Assembly.GetExecutingAssembly().Location.Replace(Assembly.GetExecutingAssembly().GetName().Name + ".exe", string.Empty);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return Assembly.GetExecutingAssembly().Location.Replace(Assembly.GetExecutingAssembly().GetName().Name + ".exe", string.Empty);
            }
        }

        /// <summary>
        /// Each call goes straight to the selected backend, which writes to the file immediately.
        /// </summary>
        public static void Set(string Section, string Key, string Value)
        {
            switch (DocType)
            {
                case Mode.Ini:
                    new IniSettings().Set(Section, Key, Value);
                    break;

                case Mode.Xml:
                    new XmlSettings().Set(Section, Key, Value);
                    break;
            }
        }

        public static void Set(SettingsPropertyValue Item)
        {
            switch (DocType)
            {
                case Mode.Ini:
                    new IniSettings().Set(Item);
                    break;

                case Mode.Xml:
                    new XmlSettings().Set(Item);
                    break;
            }
        }

        /// <summary>
        /// Returns null when DocType matches neither backend; otherwise the result is the backend's
        /// string.
        /// </summary>
        public static object Get(string Section, string Key, string CustomDefaultValue)
        {
            switch (DocType)
            {
                case Mode.Ini:
                    return new IniSettings().Get(Section, Key, CustomDefaultValue);

                case Mode.Xml:
                    return new XmlSettings().Get(Section, Key, CustomDefaultValue);

                default:
                    return null;
            }
        }

        /// <summary>
        /// With the XML backend, a failed lookup returns the property's DefaultValue object rather
        /// than a string. Both backends record Section and Key on the property so the one-argument
        /// overloads can find it later.
        /// </summary>
        public static object Get(string Section, string Key, SettingsProperty Property)
        {
            switch (DocType)
            {
                case Mode.Ini:
                    return new IniSettings().Get(Section, Key, Property);

                case Mode.Xml:
                    return new XmlSettings().Get(Section, Key, Property);

                default:
                    return null;
            }
        }

        public static object Get(SettingsProperty Property)
        {
            switch (DocType)
            {
                case Mode.Ini:
                    return new IniSettings().Get(Property);

                case Mode.Xml:
                    return new XmlSettings().Get(Property);

                default:
                    return null;
            }
        }
    }
}
