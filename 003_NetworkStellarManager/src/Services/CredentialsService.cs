/*
 * Carries out the credential operations behind CredentialsController. Each operation first
 * requires non-empty Payload, Request and Ancestor, throwing Exception("001") otherwise. GetLogin
 * and SetLogin then decrypt Payload, deserialize it into a request DTO and pass its Type to
 * CredentialsRepository. They also pass an AppSettingsManager on appsettings.json. Every reply is
 * a (flag, body) pair, where "00" means success and the body is the serialized Response message,
 * encrypted with the same key.
 */
using Microsoft.AspNetCore.Http;
using NetworkStellarManager.Classes;
using NetworkStellarManager.Interfaces;
using NetworkStellarManager.Models.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Diagnostics;
using Microsoft.Extensions.Configuration;
using NetworkStellarManager.Utils.Enums;

namespace NetworkStellarManager.Services
{
    public class CredentialsService : ICredentialsService
    {
        private ICredentialsRepository                  CredentialsRepository;
        private IVAD10Repository                        VAD10Repository;
        private readonly IConfiguration                 Configuration;
        /// <summary>
        /// One Response per service instance. Each method sets its Success fields before
        /// serializing, so the message reflects the latest call on this instance.
        /// </summary>
        private Response                                ResponseData;

        public CredentialsService(ICredentialsRepository CredentialsRepository,
                                  IConfiguration configuration,
                                  IVAD10Repository VAD10Repository)
        {
            this.CredentialsRepository = CredentialsRepository;
            this.Configuration         = configuration;
            this.VAD10Repository       = VAD10Repository;
            this.ResponseData          = new Response();
        }

        public async Task<(string, Object)> GetLogin(Encrypted data)
        {
            // Request and Ancestor are checked for presence only; nothing below reads them.
            if(data.Payload == null || data.Payload == "" || data.Request == null || data.Request == "" || data.Ancestor == null || data.Ancestor == "")
            {
                throw new Exception("001");
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver       = new CamelCasePropertyNamesContractResolver();
            // Decryption or deserialization failures propagate as exceptions, which the controller
            // turns into a 500.
            RequestGetLoginDTO datarequest  = JsonConvert.DeserializeObject<RequestGetLoginDTO>(DataEncryption.DecryptTextADV(data.Payload, DataEncryption.getKey()), settings);
            var Type                        = datarequest.Type;
            // Resolved against the working directory, which Program sets to the application
            // folder.
            string basePath                 = "appsettings.json";
            
            AppSettingsManager manager      = new AppSettingsManager(basePath);
            var (flag, parms)               = await CredentialsRepository.GetCredentials(manager, Type);
            // InvalidLogin (Type is not one of the four sections) maps to "01". LoginNotExist (a
            // known section with an empty value) maps to "02". Both go back to the client as 400
            // bodies.
            if(flag == CredentialResponse.InvalidLogin)
            {
                return ("01", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("01"), Formatting.Indented), DataEncryption.getKey()));    
            }
            else if(flag == CredentialResponse.LoginNotExist)
            {
                return ("02", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("02"), Formatting.Indented), DataEncryption.getKey()));  
            } 

            // Only on success is the CredentialsLogin pair placed into the reply, so the encrypted
            // body carries the stored login and password.
            ResponseData.Success.Data = parms;
            return ( "00", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Success.GetMessage("00"), Formatting.Indented), DataEncryption.getKey()));
        }

        public async Task<(string, Object)> SetLogin(Encrypted data)
        {
            if(data.Payload == null || data.Payload == "" || data.Request == null || data.Request == "" || data.Ancestor == null || data.Ancestor == "")
            {
              throw new Exception("001");
            }
            
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver       = new CamelCasePropertyNamesContractResolver();
            RequestSetLoginDTO datarequest  = JsonConvert.DeserializeObject<RequestSetLoginDTO>(DataEncryption.DecryptTextADV(data.Payload, DataEncryption.getKey()), settings);

            var Type = datarequest.Type;
            // An empty Login or Password is written as given. Later GetLogin reads of that type
            // then fail the empty-string test and answer "02".
            var Logins = new CredentialsLogins()
            {
                User     = datarequest.Login,
                Password = datarequest.Password
            };

            string basePath                 = "appsettings.json";
            AppSettingsManager manager      = new AppSettingsManager(basePath);
            var flag                        = await CredentialsRepository.UpdateCredentials(manager, Type, Logins);
            // The bool itself is the success payload; on false, the Error message for "01" is sent
            // instead.
            ResponseData.Success.Data       = flag;

            if(flag == true)
            {
                return ( "00", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Success.GetMessage("00"), Formatting.Indented), DataEncryption.getKey()));
            }
            else
            {
                return ( "01", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("01"), Formatting.Indented), DataEncryption.getKey()));
            }
        }

        public async Task<(String, Object)> health(Encrypted data)
        {
            if(data.Payload == null || data.Payload == "" || data.Request == null || data.Request == "" || data.Ancestor == null || data.Ancestor == "")
            {
              throw new Exception("001");
            }

            // Read from the assembly file in the working directory; the request payload is never
            // decrypted in this method.
            var         Version           = FileVersionInfo.GetVersionInfo("NetworkStellarManager.dll");
            ResponseData.Success.Error    = false;
            // Worked example: file version 2.5.13 gives Version "2.5.13" and Compilation 2*1000000
            // + 5*1000 + 13 = 2005013. The packed number stays unambiguous only while minor and
            // build are below 1000.
            ResponseData.Success.Data     = new VersionDTO()
            {
                Version     = Version.ProductMajorPart + "." + Version.ProductMinorPart + "." + Version.ProductBuildPart,
                Compilation = Version.ProductMajorPart*1000000 + Version.ProductMinorPart*1000 + Version.ProductBuildPart
            };

            return ("00", DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Success.GetMessage("00"), Formatting.Indented), DataEncryption.getKey()));
        }
    }
}
