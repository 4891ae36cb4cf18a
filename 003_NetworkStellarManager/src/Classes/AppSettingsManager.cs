/*
 * Reads and rewrites one JSON settings file as a typed object tree. The path is fixed at
 * construction. LoadSettings parses the whole file into AppSettings, and SaveSettings serializes
 * an AppSettings back over the same path. A caller changes a value by loading, editing the object
 * and saving it. The nested classes mirror the file's section layout.
 */
using System.IO;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using NetworkStellarManager.Models.DTO;

namespace NetworkStellarManager.Classes
{
    public class AppSettingsManager
    {
        private readonly string _filePath;

        public AppSettingsManager(string filePath)
        {
            _filePath = filePath;
        }

        public AppSettings LoadSettings()
        {
            // Checked first so that a missing file raises FileNotFoundException with this message
            // before any read is attempted.
            if (!File.Exists(_filePath))
                throw new FileNotFoundException("El archivo de configuración no existe.");

            var json = File.ReadAllText(_filePath);
            return JsonConvert.DeserializeObject<AppSettings>(json);
        }

        public void SaveSettings(AppSettings settings)
        {
            var json = JsonConvert.SerializeObject(settings, Formatting.Indented);
            // The whole file is overwritten in one call, so whatever settings holds becomes the
            // complete new content.
            File.WriteAllText(_filePath, json);
        }
        public class Kestrel
        {
            public EndPoints EndPoints { get; set; }
        }

        public class EndPoints
        {
            public Http Http { get; set; }
        }

        public class Http
        {
            public string Url { get; set; }
        }

        public class Logging
        {
            public LogLevel LogLevel { get; set; }
        }

        public class LogLevel
        {
            public string Default { get; set; }
            /// <summary>
            /// The JSON key contains a dot, which cannot appear in a C# name, so it is mapped
            /// explicitly.
            /// </summary>
            [JsonProperty("Microsoft.AspNetCore")]
            public string MicrosoftAspNetCore { get; set; }
        }

        public class AppSettings
        {
            public Kestrel                 Kestrel    { get; set; }
            public Logging                 Logging    { get; set; }
            public CredentialsMaster       Master     { get; set; }
            public CredentialsConsultant   Consultant { get; set; }
            /// <summary>
            /// The file's section is named QueryUser, the same key that CredentialsRepository reads
            /// as QueryUser:QueryUser1.
            /// </summary>
            [JsonProperty("QueryUser")]
            public CredentialsQueryUser    QueryUser1 { get; set; }
            public CredentialsIntegrator   Integrator { get; set; }
            // Sections not modelled above (Utils and any other) are kept as read, so saving
            // does not drop them.
            [JsonExtensionData]
            public IDictionary<string, Newtonsoft.Json.Linq.JToken> Others { get; set; }
        }
    }
}
