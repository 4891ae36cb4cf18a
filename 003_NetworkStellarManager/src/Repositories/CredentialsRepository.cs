/*
 * Serves and replaces the four named credential pairs kept in the settings file: Master,
 * Consultant, QueryUser and Integrator. Reads and writes take different routes. The constructor
 * copies the pairs out of IConfiguration once, and GetCredentials answers from those copies.
 * UpdateCredentials edits the file itself through the AppSettingsManager it is given. A read
 * therefore reflects configuration as it stood when this instance was constructed.
 */
using NetworkStellarManager.Interfaces;
using NetworkStellarManager.Utils.Enums;
using NetworkStellarManager.Classes;
using NetworkStellarManager.Models.DTO;
using System.Threading.Tasks;
using NetworkStellarManager.Models.AdvantageData;
using Microsoft.Extensions.Configuration;

namespace NetworkStellarManager.Repositories
{
    public class CredentialsRepository : ICredentialsRepository
    {
        private readonly IConfiguration                     Configuration;
        /// <summary>
        /// Snapshots taken in the constructor; later changes to configuration do not reach these
        /// fields.
        /// </summary>
        private string                                      MasterLogin;
        private string                                      MasterPassword;
        private string                                      QueryUser1;
        private string                                      QueryPassword1;
        private string                                      ConsultantUser;
        private string                                      ConsultantPassword;
        private string                                      IntegratorUser;
        private string                                      IntegratorPassword;

        
        public CredentialsRepository(IConfiguration configuration)
        {
            Configuration = configuration;
            // Keys use the section:key form, so Master:MasterLogin is MasterLogin inside the
            // Master section of the JSON. An absent key leaves the field null.
            this.MasterLogin = Configuration["Master:MasterLogin"];
            this.MasterPassword = Configuration["Master:MasterPassword"];
            this.QueryUser1 = Configuration["QueryUser:QueryUser1"];
            this.QueryPassword1 = Configuration["QueryUser:QueryPassword1"];
            this.ConsultantUser = Configuration["Consultant:ConsultantUser"];
            this.ConsultantPassword = Configuration["Consultant:ConsultantPassword"];
            this.IntegratorUser = Configuration["Integrator:IntegratorUser"];
            this.IntegratorPassword = Configuration["Integrator:IntegratorPassword"];
        }

        // Implementación del método GetCredentials
        public async Task<(CredentialResponse, object)> GetCredentials(AppSettingsManager manager, string Type)
        {
            // Type is matched case-sensitively against the four section names. Anything else,
            // including null or "", returns InvalidLogin with no payload.
            switch (Type)
            {
                case "Master":
                    // If either value equals "", the break leads to LoginNotExist. For example, a
                    // Master section whose MasterPassword is "" answers LoginNotExist rather than
                    // InvalidLogin.
                    if(this.MasterLogin != "" && this.MasterPassword != "")
                    {
                        CredentialsLogin Logins = new CredentialsLogin()
                        {
                            Login    = this.MasterLogin,
                            Password = this.MasterPassword,
                            Type     = Type
                        };

                        return (CredentialResponse.LoginSuccess, Logins);
                    }
                   break;
               case "Consultant":
                    if(this.ConsultantUser != "" && this.ConsultantPassword != "")
                    {
                        CredentialsLogin Logins = new CredentialsLogin()
                        {
                            Login    = this.ConsultantUser,
                            Password = this.ConsultantPassword,
                            Type     = Type
                        };

                        return (CredentialResponse.LoginSuccess, Logins);
                    }
                    break;
               case "QueryUser":
                    if(this.QueryUser1 != "" && this.QueryPassword1 != "")
                    {
                        CredentialsLogin Logins = new CredentialsLogin()
                        {
                            Login    = this.QueryUser1,
                            Password = this.QueryPassword1,
                            Type     = Type
                        };
                        
                        return (CredentialResponse.LoginSuccess, Logins);
                    }
                    break;
               case "Integrator":
                    if(this.IntegratorUser != "" && this.IntegratorPassword != "")
                    {
                        CredentialsLogin Logins = new CredentialsLogin()
                        {
                            Login    = this.IntegratorUser,
                            Password = this.IntegratorPassword,
                            Type     = Type
                        };

                        return (CredentialResponse.LoginSuccess, Logins);
                    }
                    break;
               default:
                    return (CredentialResponse.InvalidLogin, null);
           }

           // Reached only for a known Type whose pair failed the empty-string test.
           return (CredentialResponse.LoginNotExist, null);
        }

        // Implementación del método UpdateCredentials
        public async Task<bool> UpdateCredentials(AppSettingsManager manager, string Type, CredentialsLogins Logins)
        {
            bool flag                        = false;
            // The current file content, not the constructor snapshot, is the base for the rewrite.
            AppSettingsManager.AppSettings settings = manager.LoadSettings();

            switch(Type)
            {
                case "Master":
                        // The section must exist in the file: a missing one deserializes as null,
                        // and this assignment then throws.
                        settings.Master.MasterLogin     = Logins.User;
                        settings.Master.MasterPassword  = Logins.Password;
                        flag = true;
                break;
                case "Consultant":
                        settings.Consultant.ConsultantUser     = Logins.User;
                        settings.Consultant.ConsultantPassword = Logins.Password;
                        flag = true;
                break;
                case "QueryUser":
                        // The property QueryUser1 holds the file's QueryUser section, which has a
                        // QueryUser1 key of its own.
                        settings.QueryUser1.QueryUser1         = Logins.User;
                        settings.QueryUser1.QueryPassword1     = Logins.Password;
                        flag = true;
                break;
                case "Integrator":
                        settings.Integrator.IntegratorUser     = Logins.User;
                        settings.Integrator.IntegratorPassword = Logins.Password;
                        flag = true;
                break;
                default:
                        flag = false;
                break;
            }
            
            // Runs for every Type. For an unknown Type the settings are written back as read, and
            // false is returned.
            manager.SaveSettings(settings);
            return flag;
        }
    }
}
