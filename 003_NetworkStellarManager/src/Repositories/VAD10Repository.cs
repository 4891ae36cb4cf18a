/*
 * Runs credential statements against the ESTRUC_SIS row whose Ser_sof matches the configured
 * license. Server and database names are read from the Utils section at construction. Each call
 * builds its connection string from the Master login and password in the given CredentialsDTO, so
 * the statement runs under those credentials. The bool returned is whatever
 * DatabaseInterface.SqlIUD returns.
 */
using NetworkStellarManager.Interfaces;
using NetworkStellarManager.Classes;
using NetworkStellarManager.Models.DTO;
using System.Threading.Tasks;
using NetworkStellarManager.Models.AdvantageData;
using Microsoft.Extensions.Configuration;

namespace NetworkStellarManager.Repositories
{
    public class VAD10Repository : IVAD10Repository
    {
        private readonly IConfiguration  Configuration;
        private string                   Instance;
        private string                   DBName;

        public VAD10Repository(IConfiguration configuration)
        {
            this.Configuration  =  configuration;
            this.Instance       =  Configuration["Utils:Instance"];
            this.DBName         =  Configuration["Utils:DBName"];
        }
   
        public async Task<bool> GetCredentials(CredentialsDTO Credentials)
        {
            // Single quotes in the license are doubled before it is placed inside the quoted
            // literal below.
            string license     = EscapeSql(Configuration["Utils:License"]);

            string Query_Equipo = $@"SELECT *   
                         FROM ESTRUC_SIS
                         WHERE Ser_sof ='{license}' ";  

            // The Master pair serves as the database login, not as query data.
            string LoginSQL     = Credentials.MasterLogin;
            string PasswordSQL  = Credentials.MasterPassword;

            var result          = DatabaseInterface.SqlIUD(Query_Equipo, "Data Source = " + Instance + "; Initial Catalog = " + DBName + "; User ID = " + LoginSQL + "; Password = " + PasswordSQL + ";Connection Timeout=36000;MultipleActiveResultSets=True");
            return result;
        }

        public async Task<bool> UpdateCredentials(CredentialsDTO Credentials)
        {
            string license     = EscapeSql(Configuration["Utils:License"]);

            // Only the Master, QueryUser and Integrator columns are set; the Consultant pair and
            // the timestamp in the DTO are not written.
            string Query_Equipo = $@"UPDATE ESTRUC_SIS 
                          SET
                            MasterLogin = '{EscapeSql(Credentials.MasterLogin)}',   
                            MasterPassword = '{EscapeSql(Credentials.MasterPassword)}',   
                            QueryUser1 = '{EscapeSql(Credentials.QueryUser1)}',   
                            QueryPassword1 = '{EscapeSql(Credentials.QueryPassword1)}',   
                            IntegratorUser = '{EscapeSql(Credentials.IntegratorUser)}',   
                            IntegratorPassword = '{EscapeSql(Credentials.IntegratorPassword)}'   
                        
                         WHERE Ser_sof ='{license}' ";  

            string LoginSQL     = Credentials.MasterLogin;
            string PasswordSQL  = Credentials.MasterPassword;

            var result          = DatabaseInterface.SqlIUD(Query_Equipo, "Data Source = " + Instance + "; Initial Catalog = " + DBName + "; User ID = " + LoginSQL + "; Password = " + PasswordSQL + ";Connection Timeout=36000;MultipleActiveResultSets=True");
            return result;
        }

        /// <summary>
        /// Doubles each single quote so the value stays one SQL string literal, e.g. ab'c becomes
        /// ab''c. A null value passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }
    }
}
