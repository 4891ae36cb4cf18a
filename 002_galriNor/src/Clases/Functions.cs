/*
 * Gathers static helpers for the agent. They build SQL Server and SQLite connection strings and
 * test them, build SqlCommands, convert between bytes and hex, and load application settings. They
 * set up the license-manager COM object and split a SQL server name into parts. They format sizes,
 * colors, durations, XML and dates, send HTTP and SOAP posts, and run ADODB lookups such as table
 * checks and counters. Many methods catch their own exceptions, write them to the console or the
 * program log, and return a neutral value (false, null, 0, an empty string or the input), so
 * callers must check the result. The two SOAP calls catch nothing. Shared state lives in
 * Settings.Default and in Program statics: LoadSettings loads the settings, and Inicializar_SLM
 * and SQL_Host_Data copy from those settings into Program and Program.gObjSLM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using ADODB;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Xml.Linq;
using System.Xml;
using System.Data.SQLite;
using galriNor.Properties;
using galriNor.Database_Sync_Classes;
using System.Xml.XPath;
using Microsoft.VisualBasic;
using System.Reflection;
using System.Drawing;
using AgentSyncWebExistencia.Clases;

namespace galriNor.Clases
{
    class Functions
    {
        /// <summary>
        /// Copied from Settings.Default once, when the class is first used; later changes to the
        /// setting do not reach this field unless it is reassigned.
        /// </summary>
        public static string EncryptionKey = galriNor.Properties.Settings.Default.EncryptionKey;

        /// <summary>
        /// Chooses which date and time parts FechaBD writes; a value outside these five makes
        /// FechaBD return an empty string.
        /// </summary>
        public enum FechaBDPrecision { FBD_Fecha, FBD_FechaYMinuto, FBD_FULL, FBD_HoraYMinuto, FBD_HoraFull };

        /// <summary>
        /// Builds an SQLite connection string for galriNor.db in the folder of the running
        /// assembly. The assembly's file name (its name plus .exe) is cut from its full path, which
        /// leaves the folder with its trailing separator. An assembly at C:\Apps\galriNor.exe gives
        /// C:\Apps\ and then a data source of C:\Apps\galriNor.db. The path is wrapped in double
        /// quotes so that folders with spaces stay one value.
        /// </summary>
        public static String GetAppLocalDBConnectionString()
        {
            string AppStartupPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
            AppStartupPath = AppStartupPath.Replace(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe", String.Empty);

            return "Data Source=\"" + AppStartupPath + "galriNor.db\";Version=3;";
        }

        #region Funciones de Conexión
        #region Cadenas de Conexión Directa
        /// <summary>
        /// Windows-authentication string. The server and database come from Stellar_SQLServerName
        /// and Stellar_Remote_BD_ADM, which LoadSettings loads, so the result reflects whatever
        /// those settings hold at call time.
        /// </summary>
        public static String getAlternateTrustedConnectionString()
        {
            return "Server=" + Settings.Default.Stellar_SQLServerName + ";Database=" + Settings.Default.Stellar_Remote_BD_ADM + ";Trusted_Connection=True;";
        }
        /// <summary>
        /// The -1 default means no Connection Timeout clause, which leaves SqlClient's own default.
        /// Any other value, for example 15, appends Connection Timeout = 15; after the base
        /// string's trailing semicolon. The returned connection is not opened; the caller owns and
        /// disposes it.
        /// </summary>
        public static SqlConnection getAlternateTrustedConnection(int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateTrustedConnectionString() +
                (ConnectionTimeout != -1 ? "Connection Timeout = " + ConnectionTimeout.ToString() + ";" : String.Empty));
        }
        /// <summary>
        /// Same shape as the settings-based overload, but the caller supplies the server, which may
        /// be a host\instance,port text, and the database.
        /// </summary>
        public static String getAlternateTrustedConnectionString(string ServerInstance, string DBName)
        {
            return "Server=" + ServerInstance + ";Database=" + DBName + ";Trusted_Connection=True;";
        }
        public static SqlConnection getAlternateTrustedConnection(string ServerInstance, string DBName, int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateTrustedConnectionString(ServerInstance, DBName) +
                (ConnectionTimeout != -1 ? "Connection Timeout = " + ConnectionTimeout.ToString() + ";" : String.Empty));
        }
        /// <summary>
        /// SQL-authentication variant. User and password are inserted exactly as given, with no
        /// quoting, so a semicolon or equals sign inside either would split the string into extra
        /// keywords.
        /// </summary>
        public static String getAlternateConnectionString(string UserID, string Password)
        {
            return "Server=" + Settings.Default.Stellar_SQLServerName + ";Database=" + Settings.Default.Stellar_Remote_BD_ADM + ";User Id=" + UserID + ";Password=" + Password + ";";
        }
        public static SqlConnection getAlternateConnection(string UserID, string Password, int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateConnectionString(UserID, Password) +
                (ConnectionTimeout != -1 ? "Connection Timeout = " + ConnectionTimeout.ToString() + ";" : String.Empty));
        }
        public static String getAlternateConnectionString(string ServerInstance, string DBName, string UserID, string Password, int ConnectionTimeout = -1)
        {
            return "Server=" + ServerInstance + ";Database=" + DBName + ";User Id=" + UserID + ";Password=" + Password + ";";
        }
        /// <summary>
        /// The string builder is called with -1 and the timeout clause is appended here, so the
        /// clause appears at most once and follows the same sentinel rule as the other overloads.
        /// </summary>
        public static SqlConnection getAlternateConnection(string ServerInstance, string DBName, string UserID, string Password, int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateConnectionString(ServerInstance, DBName, UserID, Password, -1) +
                (ConnectionTimeout != -1 ? "Connection Timeout = " + ConnectionTimeout.ToString() + ";" : String.Empty));
        }
        #endregion
        #region Comprobación de Conexión a BD.
        /// <summary>
        /// Returns true only if the server answers SELECT GETDATE() with a row. The connection is
        /// opened here and always closed in finally, so it must arrive closed: an already open
        /// connection makes Open throw, the catch returns false, and finally still closes it.
        /// Errors are written to the console, never thrown.
        /// </summary>
        public static bool CheckDBConnection(SqlConnection pDBConnection)
        {
            bool rValue = false;

            try
            {
                SqlCommand ConnectionTest = new SqlCommand("SELECT GETDATE() AS ServerTime", pDBConnection);
                pDBConnection.Open();

                SqlDataReader reader = ConnectionTest.ExecuteReader();
                if ((reader.HasRows))
                {
                    reader.Read();
                    rValue = true;
                }
                reader.Close();

                return rValue;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return false;
            }
            finally
            {
                pDBConnection.Close();
            }
        }
        /// <summary>
        /// Runs a statement that returns no rows and discards the affected-row count. Any error is
        /// only written to the console, so the caller cannot tell success from failure. The
        /// connection is opened and closed here, so it must be passed in closed.
        /// </summary>
        public static void QuickSyncDB(SqlConnection pDBConnection, string Query)
        {
            try
            {
                SqlCommand cmd = new SqlCommand(Query, pDBConnection);
                pDBConnection.Open();
                // CommandTimeout is in seconds, so 30000 lets a statement run for about eight
                // hours and twenty minutes before SqlClient stops waiting.
                cmd.CommandTimeout = 30000;
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            finally
            {
                pDBConnection.Close();
            }
        }
        /// <summary>
        /// This is an instance method, unlike the rest of the class, so it needs a Functions
        /// object. It returns the server clock from GETDATE(). If the query fails or returns no
        /// row, it returns the local DateTime.Now taken before the query, and the caller cannot
        /// tell the two apart. The connection is opened and closed here.
        /// </summary>
        public DateTime getServerDatetime(SqlConnection DBConnection)
        {
            DateTime NewDate = DateTime.Now;
            try
            {
                SqlCommand ConnectionTest = new SqlCommand("SELECT GETDATE() AS ServerTime", DBConnection);
                DBConnection.Open();

                SqlDataReader reader = ConnectionTest.ExecuteReader();
                if ((reader.HasRows))
                {
                    reader.Read();
                    NewDate = Convert.ToDateTime(reader["ServerTime"]);
                }
                reader.Close();

                return NewDate;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return NewDate;
            }
            finally
            {
                DBConnection.Close();
            }
        }
        #endregion
        #region Comandos Parametrizados
        /// <summary>
        /// Each overload creates a SqlCommand and adds the given parameters; a null array leaves
        /// the collection empty. A SqlParameter can belong to only one command's collection at a
        /// time, so passing the same array to a second command throws ArgumentException unless the
        /// first command's Parameters are cleared.
        /// </summary>
        public static SqlCommand getParameterizedCommand(SqlParameter[] Params)
        {
            SqlCommand rCmd = new SqlCommand();

            if (Params != null) rCmd.Parameters.AddRange(Params);

            return rCmd;
        }
        public static SqlCommand getParameterizedCommand(string CommandText, SqlParameter[] Params)
        {
            SqlCommand rCmd = new SqlCommand(CommandText);

            if (Params != null) rCmd.Parameters.AddRange(Params);

            return rCmd;
        }
        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection, SqlParameter[] Params)
        {
            SqlCommand rCmd = new SqlCommand(CommandText, Connection);

            if (Params != null) rCmd.Parameters.AddRange(Params);

            return rCmd;
        }
        /// <summary>
        /// Binds the command to both a connection and a transaction; SqlClient requires the
        /// transaction to come from that same connection when the command runs.
        /// </summary>
        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection, SqlTransaction Transaction, SqlParameter[] Params)
        {
            SqlCommand rCmd = new SqlCommand(CommandText, Connection, Transaction);

            if (Params != null) rCmd.Parameters.AddRange(Params);

            return rCmd;
        }
        #endregion
        #endregion
        #region Funciones Comunes
        #region Manejo de Hashes
        /// <summary>
        /// Writes each byte as two uppercase hex digits, so {0x0A, 0xFF} becomes 0AFF and an empty
        /// array gives an empty string; a null array throws when its Length is read.
        /// </summary>
        public static string ByteToHex2(byte[] bin)
        {
            string result = String.Empty;
            for (int i = 0; i < bin.Length; i++)
            {
                result += bin[i].ToString("X2");
            }
            return result;
        }
        /// <summary>
        /// Reverses ByteToHex2 by reading the text two characters at a time as base 16, so 0AFF or
        /// 0aff gives {0x0A, 0xFF}. Null returns null. With an odd length the last character is
        /// dropped, because the length is halved with integer division. Any pair that is not hex
        /// makes Convert.ToByte throw to the caller.
        /// </summary>
        public static byte[] Hex2ToByte(string Text)
        {
            if (Text == null) return null;
            byte[] rValue = new byte[Text.Length / 2];
            for (int i = 0; i < rValue.Length; i++) rValue[i] = Convert.ToByte(Text.Substring(i * 2, 2), 16);
            return rValue;
        }
        #endregion
        #region Configuración de parámetros
        /// <summary>
        /// Función que carga todos los Settings y los guarda en la configuración. Use con cuidado y solo en caso de modificar klos parametros guardados.
        /// </summary>
        public static void LoadSettings()
        {
            // A single try covers the whole load. An exception on any line stops the remaining
            // LoadValue calls and Clean, which leaves those settings unchanged, and it is only
            // written to the console.
            try
            {
                //Verificando que existan los directorios de log
                if (!Directory.Exists(QuickSettings.FolderPath)) Directory.CreateDirectory(QuickSettings.FolderPath);

                //Iterando sobre las configuraciones para inicializar.
                if (Settings.Default.PropertyValues.Count <= 0)
                {
                    // When the settings object has no values yet, a SettingsPropertyValue is
                    // created for every declared property, so each one has a value entry before
                    // the LoadValue calls below.
                    foreach (SettingsProperty sp in Settings.Default.Properties.OfType<SettingsProperty>())
                    {
                        SettingsPropertyValue spv = new SettingsPropertyValue(sp);
                        Settings.Default.PropertyValues.Add(spv);
                    }
                }
                #region Bloque de Carga - Configuraciones modificadas en Tiempo de Ejecución
                // Each line passes LoadValue a section name and a key. The key is usually the
                // setting name without its Stellar_, SAP_ or FTP_ prefix, but not always:
                // Stellar_ClienteContado reads CodigoClienteEventual and
                // Stellar_IVA_Predeterminado reads Porc_IVA_Predeterminado. Check both sides when
                // renaming either.
                Settings.Default.Properties["Stellar_TrustedConnection"].LoadValue("Stellar", "TrustedConnection");
                Settings.Default.Properties["Stellar_SQLServerName"].LoadValue("Stellar", "SQLServerName");
                Settings.Default.Properties["Stellar_SQLUser"].LoadValue("Stellar", "SQLUser");
                Settings.Default.Properties["Stellar_SQLPass"].LoadValue("Stellar", "SQLPass");
                Settings.Default.Properties["Stellar_CommandTimeout"].LoadValue("Stellar", "CommandTimeout");
                Settings.Default.Properties["Stellar_ConnectionTimeout"].LoadValue("Stellar", "ConnectionTimeout");

                Settings.Default.Properties["MasterLogin"].LoadValue("Stellar", "MasterLogin");
                Settings.Default.Properties["MasterPassword"].LoadValue("Stellar", "MasterPassword");
                Settings.Default.Properties["SLM_ServiceVersion"].LoadValue("Stellar", "SLM_ServiceVersion");
                Settings.Default.Properties["SLM_Host"].LoadValue("Stellar", "SLM_Host");
                Settings.Default.Properties["SLM_Local_Host"].LoadValue("Stellar", "SLM_Local_Host");
                Settings.Default.Properties["SLM_Local_Port"].LoadValue("Stellar", "SLM_Local_Port");
                Settings.Default.Properties["SLM_Timeout"].LoadValue("Stellar", "SLM_Timeout");
                Settings.Default.Properties["SLM_Locale"].LoadValue("Stellar", "SLM_Locale");
                Settings.Default.Properties["SLM_AsyncMode"].LoadValue("Stellar", "SLM_AsyncMode");

                Settings.Default.Properties["ObtenerListasAsociacionBD"].LoadValue("Stellar", "ObtenerListasAsociacionBD");

                Settings.Default.Properties["ListaAsociacionBancos"].LoadValue("Stellar", "ListaAsociacionBancos");
                Settings.Default.Properties["ListaAsociacionFormaPago"].LoadValue("Stellar", "ListaAsociacionFormaPago");
                Settings.Default.Properties["ListaAsociacionMonedas"].LoadValue("Stellar", "ListaAsociacionMonedas");

                Settings.Default.Properties["ModalidadAgente"].LoadValue("Stellar", "ModalidadAgente");
                Settings.Default.Properties["nLotesCorrida"].LoadValue("Stellar", "nLotesCorrida");
                Settings.Default.Properties["nRegistrosLote"].LoadValue("Stellar", "nRegistrosLote");
                Settings.Default.Properties["Stellar_ClienteContado"].LoadValue("Stellar", "CodigoClienteEventual");

                Settings.Default.Properties["TaxList1"].LoadValue("Stellar", "TaxList1");
                Settings.Default.Properties["TaxList2"].LoadValue("Stellar", "TaxList2");
                Settings.Default.Properties["TaxList3"].LoadValue("Stellar", "TaxList3");

                Settings.Default.Properties["Stellar_MasterData_ProcessURL"].LoadValue("Stellar", "MasterData_ProcessURL");
                Settings.Default.Properties["Stellar_MasterData_CargaInicial"].LoadValue("Stellar", "MasterData_CargaInicial");
                Settings.Default.Properties["Stellar_AutoProcessMasterData"].LoadValue("Stellar", "AutoProcessMasterData");
                Settings.Default.Properties["Stellar_CodLocalidad"].LoadValue("Stellar", "CodLocalidad");
                Settings.Default.Properties["Stellar_CodDeposito"].LoadValue("Stellar", "CodDeposito");

                // These two SAP_ settings come from the SAP section and the FTP_ settings below
                // come from the FTP section; every other setting here reads from Stellar.
                Settings.Default.Properties["SAP_CodLocalidad"].LoadValue("SAP", "CodLocalidad");
                Settings.Default.Properties["SAP_CodigoMonedaPredeterminada"].LoadValue("SAP", "CodigoMonedaPredeterminada");

                Settings.Default.Properties["Stellar_ListaProductosCupon"].LoadValue("Stellar", "ListaProductosCupon");

                Settings.Default.Properties["Stellar_ControlSync_FechaIni"].LoadValue("Stellar", "ControlSync_FechaIni");
                Settings.Default.Properties["Stellar_ControlSync_FechaFin"].LoadValue("Stellar", "ControlSync_FechaFin");
                Settings.Default.Properties["Stellar_ControlSync_Estatus"].LoadValue("Stellar", "ControlSync_Estatus");
                Settings.Default.Properties["Stellar_ControlSync_Transacciones"].LoadValue("Stellar", "ControlSync_Transacciones");
                Settings.Default.Properties["Stellar_ControlSync_TopNTransacciones"].LoadValue("Stellar", "ControlSync_TopNTransacciones");

                Settings.Default.Properties["DebugMode"].LoadValue("Stellar", "DebugMode");
                Settings.Default.Properties["DebugModeExt1"].LoadValue("Stellar", "DebugModeExt1");
                Settings.Default.Properties["DebugModeExt2"].LoadValue("Stellar", "DebugModeExt2");
                Settings.Default.Properties["DebugModeExt3"].LoadValue("Stellar", "DebugModeExt3");

                Settings.Default.Properties["Stellar_Remote_BD_ADM"].LoadValue("Stellar", "Remote_BD_ADM");
                Settings.Default.Properties["Stellar_Remote_BD_POS"].LoadValue("Stellar", "Remote_BD_POS");
                Settings.Default.Properties["Stellar_CodigoPlantillaCarExt_LoteFechaVcto"].LoadValue("Stellar", "CodigoPlantillaCarExt_LoteFechaVcto");

                Settings.Default.Properties["Stellar_OmitirLotesVencidos"].LoadValue("Stellar", "OmitirLotesVencidos");
                Settings.Default.Properties["Stellar_TiendaManejaIVA"].LoadValue("Stellar", "TiendaManejaIVA");
                Settings.Default.Properties["Stellar_IVA_Predeterminado"].LoadValue("Stellar", "Porc_IVA_Predeterminado");
                Settings.Default.Properties["Stellar_CodDpto_General_No_Clasificado"].LoadValue("Stellar", "CodDpto_General_No_Clasificado");
                Settings.Default.Properties["Stellar_Envio_UltimaFechaProcesada"].LoadValue("Stellar", "Envio_UltimaFechaProcesada");
                Settings.Default.Properties["Stellar_Envio_Ventas_ModalidadTest"].LoadValue("Stellar", "Envio_Ventas_ModalidadTest");

                Settings.Default.Properties["FTP_Auto"].LoadValue("FTP", "Auto");
                Settings.Default.Properties["FTP_AutoDB"].LoadValue("FTP", "AutoDB");
                Settings.Default.Properties["FTP_AutoInstance"].LoadValue("FTP", "AutoInstance");
                Settings.Default.Properties["FTP_Host"].LoadValue("FTP", "Host");
                Settings.Default.Properties["FTP_User"].LoadValue("FTP", "User");
                Settings.Default.Properties["FTP_Pwd"].LoadValue("FTP", "Pwd");
                Settings.Default.Properties["FTP_Port"].LoadValue("FTP", "Port");
                Settings.Default.Properties["FTP_ConnectionTimeout"].LoadValue("FTP", "ConnectionTimeout");
                Settings.Default.Properties["FTP_UploadTimeout"].LoadValue("FTP", "UploadTimeout");
                Settings.Default.Properties["FTP_Protocol"].LoadValue("FTP", "Protocol");
                Settings.Default.Properties["FTP_Dir"].LoadValue("FTP", "Dir");
                Settings.Default.Properties["FTP_UploadContentBaseDir"].LoadValue("FTP", "UploadContentBaseDir");
                Settings.Default.Properties["FTP_ProcessURL"].LoadValue("FTP", "ProcessURL");
                Settings.Default.Properties["FTP_HostKey"].LoadValue("FTP", "HostKey");

                Console.WriteLine("Lectura de Settings Finalizada");
                #endregion
                Settings.Default.Clean();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Verificando número de serial de licencia y carga de Valores de Aplicación.
        /// </summary>
        /// <returns></returns>
        public static Boolean Inicializar_SLM()
        {
            // The COM object is created only while Program.gObjSLM is null and is reused on later
            // calls. SafeCreateObject logs the error and gives null when the class cannot be
            // created.
            if (Program.gObjSLM == null) Program.gObjSLM = SafeCreateObject("InterfazStellarLicenseManager.Cls_SLM", "");

            //Actualizando datos en objeto SLM
            string SerialStellar = Program.gObjSLM.Prop_TCX;

            // The return value depends only on this comparison, which ignores case. If Prop_TCX
            // differs from the expected value, the method returns false and configures nothing
            // below. Otherwise it fills the COM object and the Program statics and returns true.
            if (!SerialStellar.Equals("<SLM_TCX_KEY>", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            else
            {
                SerialStellar = "<SLM_SAK_KEY>";

                Program.gObjSLM.Prop_Who = "513114R_L1CENS3_M4N4GER";
                Program.gObjSLM.Prop_SAK = SerialStellar;

                // These copies take whatever Settings.Default holds at this moment, so the values
                // read by LoadSettings apply only if it ran before this method.
                Program.SLM_AsyncMode = Settings.Default.SLM_AsyncMode;

                //Si se tiene indicada una ruta Alterna en la configuración, se toma esta, por decisión del Cliente
                if (Program.SLM_Local_Host.isUndefined()) Program.SLM_Local_Host = Settings.Default.SLM_Local_Host;

                // Port, timeout, service version and locale are copied to Program on every
                // successful call, unlike the local host above, which is copied only while
                // isUndefined reports it unset.
                Program.SLM_Local_Port = Settings.Default.SLM_Local_Port;
                Program.SLM_Timeout = Settings.Default.SLM_Timeout;
                Program.SLM_ServiceVersion = Settings.Default.SLM_ServiceVersion;
                Program.SLM_Locale = Settings.Default.SLM_Locale;

                Program.gObjSLM.VB6AuxObj = new FrmAppLink();
                Program.gObjSLM.Host = Settings.Default.SLM_Host;
                Program.gObjSLM.SLM_Host = Settings.Default.SLM_Local_Host;
                Program.gObjSLM.Prop_DebugMode = false;
                Program.gObjSLM.Prop_Timeout = Settings.Default.SLM_Timeout;
                Program.gObjSLM.Prop_ServiceVersion = Settings.Default.SLM_ServiceVersion;
                Program.gObjSLM.Prop_Locale = Settings.Default.SLM_Locale;
                Program.gObjSLM.Prop_AsyncMode = Settings.Default.SLM_AsyncMode;

                return true;
            }
        }
        /// <summary>
        /// Splits a SQL Server name of the form host, host,port, host\instance or
        /// host\instance,port into Program.SQLHost, Program.InstanceName and Program.SQLPort.
        /// SRV01\SQLEXPRESS,1433 gives SRV01, SQLEXPRESS and 1433; SRV01,1433 gives SRV01, an empty
        /// instance and 1433. A name with two or more backslashes matches neither branch, so all
        /// three are set to empty strings. A blank name returns before anything changes.
        /// </summary>
        public static void SQL_Host_Data(string Server)
        {
            if (String.IsNullOrEmpty(Server.Trim())) return;

            string HostTMP = String.Empty;
            string InstanceNameTMP = String.Empty;
            string PortTMP = String.Empty;

            //<server_name>\<instance_name>
            string[] SNTMP = Server.Split('\\');

            if (SNTMP.Length == 2)
            {
                HostTMP = SNTMP[0];
                string ServerInstanceTMP = SNTMP[1];

                string[] SITMP = ServerInstanceTMP.Split(',');

                // The port is split off only when exactly one comma follows the instance; with no
                // comma or several, the text before the first comma becomes the instance and the
                // port stays empty.
                if (SITMP.Length == 2)
                {
                    InstanceNameTMP = SITMP[0];
                    PortTMP = SITMP[1];
                }
                else
                {
                    InstanceNameTMP = SITMP[0];
                }
            }
            else if (SNTMP.Length == 1)
            {
                HostTMP = SNTMP[0];

                string[] SHTMP = HostTMP.Split(',');

                // A host without an instance gets the same single-comma rule; otherwise the whole
                // text stays as the host and the port stays empty.
                if (SHTMP.Length == 2)
                {
                    HostTMP = SHTMP[0];
                    PortTMP = SHTMP[1];
                }
            }

            Program.SQLHost = HostTMP;
            Program.InstanceName = InstanceNameTMP;
            Program.SQLPort = PortTMP;

            //Instancia VB6SLM
            if (String.IsNullOrEmpty(Program.SLM_Local_Host.Trim()))
            {
                // When no local license-manager host is set, one is built from the host just
                // parsed. A blank port is first taken from the SLM_Local_Port setting, and if
                // isUndefined still reports it unset, port 8999 is used.
                if (String.IsNullOrEmpty(Program.SLM_Local_Port.Trim()))
                    Program.SLM_Local_Port = Settings.Default.SLM_Local_Port;

                // The address combines the http scheme, Program.SQLHost, the port and the
                // /Credentials path; the instance name and SQL port play no part. So
                // SRV01\SQLEXPRESS,1433 with no local port configured gives host SRV01 on port
                // 8999.
                Program.SLM_Local_Host =
                    "http://" + Program.SQLHost + (Program.SLM_Local_Port.isUndefined() ? ":8999" : ":" + Program.SLM_Local_Port) + "/Credentials";
            }
        }
        #endregion
        #region Obtener Tabs, Sumas y tamaños de rutas
        /// <summary>
        /// Obtener Tabulaciones.
        /// </summary>
        /// <returns></returns>
        public static string Tab()
        {
            return "\t";
        }
        /// <summary>
        /// Obtener Tabulaciones.
        /// </summary>
        /// <returns></returns>
        public static string Tab(int HowMany)
        {
            // Appends Tab() HowMany times, so Tab(3) gives three tab characters and zero or a
            // negative count gives an empty string.
            string rValue = String.Empty;

            for (int i = 1; i <= HowMany; i++)
            {
                rValue += Tab();
            }

            return rValue;
        }
        /// <summary>
        /// Obtener Saltos de Línea.
        /// </summary>
        /// <returns></returns>
        public static string NewLine()
        {
            return Environment.NewLine;
        }
        public static string NewLine(int HowMany)
        {
            // Appends HowMany copies of Environment.NewLine; zero or a negative count gives an
            // empty string.
            string rValue = String.Empty;

            for (int i = 1; i <= HowMany; i++)
            {
                rValue += Environment.NewLine;
            }

            return rValue;
        }

        /// <summary>
        /// Obtiene un valor de Color (FromARGB, Name, HTML), o en caso de error, un valor Vacío
        /// </summary>
        /// <param name="ColorInput">Valor que contiene el valor de color a obtener</param>
        /// <returns>Valor de color formateado, un valor Vacío</returns>
        public static Color getColorOrEmpty(string ColorInput)
        {
            // Reads four comma-separated integers as alpha, red, green, blue, and three as red,
            // green, blue with full alpha. One integer is read as a packed 32-bit ARGB value, text
            // containing # as an HTML color, and any other single word as a color name. Two parts
            // or more than four match no branch and give Color.Empty. So do a parse error, a
            // component outside 0 to 255, and null input, through the catch.
            Color colorTMP = Color.Empty;

            try
            {
                string[] ar = ColorInput.Split(',');

                if (ar.Length == 4)
                {
                    colorTMP = Color.FromArgb(Convert.ToInt32(ar[0]), Convert.ToInt32(ar[1]), Convert.ToInt32(ar[2]), Convert.ToInt32(ar[3]));
                }
                if (ar.Length == 3)
                {
                    colorTMP = Color.FromArgb(Convert.ToInt32(ar[0]), Convert.ToInt32(ar[1]), Convert.ToInt32(ar[2]));
                }
                if (ar.Length == 1)
                {
                    int nretIntvalue;
                    // Integer parsing accepts spaces around the number, so 255, 0, 0 with spaces
                    // is read like 255,0,0.
                    if (Int32.TryParse(ar[0], out nretIntvalue))
                    {
                        colorTMP = Color.FromArgb(nretIntvalue);
                    }
                    else
                    {
                        // Color.FromName does not throw on an unknown name. It returns a named
                        // color whose components are all zero, so a misspelt name gives that color
                        // rather than Color.Empty.
                        if (ar[0].Contains("#"))
                            colorTMP = ColorTranslator.FromHtml(ar[0]);
                        else
                            colorTMP = Color.FromName(ar[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                colorTMP = Color.Empty;
            }

            return colorTMP;
        }
        /// <summary>
        /// Obtiene un valor de Color (FromARGB, Name, HTML), o en caso de error, el colorValueOther
        /// </summary>
        /// <param name="ColorInput">Valor que contiene el valor de color a obtener</param>
        /// <param name="FallBackColor">Color alterno en caso de error</param>
        /// <returns>Valor de color formateado, colorValueOther</returns>
        public static Color getColorOrDefault(string ColorInput, Color FallBackColor)
        {
            // Parses exactly like getColorOrEmpty, but both the starting value and the catch use
            // FallBackColor. Input with two parts or more than four also returns FallBackColor
            // unchanged.
            Color colorTMP = FallBackColor;

            try
            {
                string[] ar = ColorInput.Split(',');

                if (ar.Length == 4)
                {
                    colorTMP = Color.FromArgb(Convert.ToInt32(ar[0]), Convert.ToInt32(ar[1]), Convert.ToInt32(ar[2]), Convert.ToInt32(ar[3]));
                }
                if (ar.Length == 3)
                {
                    colorTMP = Color.FromArgb(Convert.ToInt32(ar[0]), Convert.ToInt32(ar[1]), Convert.ToInt32(ar[2]));
                }
                if (ar.Length == 1)
                {
                    int nretIntvalue;
                    if (Int32.TryParse(ar[0], out nretIntvalue))
                    {
                        colorTMP = Color.FromArgb(nretIntvalue);
                    }
                    else
                    {
                        if (ar[0].Contains("#"))
                            colorTMP = ColorTranslator.FromHtml(ar[0]);
                        else
                            colorTMP = Color.FromName(ar[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                colorTMP = FallBackColor;
            }

            return colorTMP;
        }

        /// <summary>
        /// Obtiene el tamaño de una ruta de carpetas
        /// </summary>
        /// <param name="FolderPath">Path de Carpeta</param>
        /// <returns>Volumen de Archivos</returns>
        public static Int64 GetDirectorySize(string FolderPath)
        {
            try
            {
                // GetFiles walks every subfolder before any size is added. A missing path or one
                // unreadable folder therefore throws, and the method returns 0 for the whole tree,
                // the same as for an empty folder.
                String[] Files = Directory.GetFiles(FolderPath, "*", SearchOption.AllDirectories);

                Int64 Sum = 0;

                foreach(string _fl in Files)
                {
                    FileInfo fi = new FileInfo(_fl);

                    Sum += fi.Length;
                }

                return Sum;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 0;
            }
        }
        /// <summary>
        /// Convierte un valor de Byte a la representación amigable (B|KB|MB|GB). Separado por Pipe (|)
        /// </summary>
        /// <param name="Bytes"></param>
        /// <returns></returns>
        public static String PeopleFriendlyFormattedSize(Int64 Bytes)
        {
            // Moves to the next unit at 1000 but divides by 1024, so a count from 1000 to 1024 of
            // any unit is reported as 1 of the next unit. For example, 999 gives 999|B, 1010 gives
            // 1|KB, 1536 gives 1.5|KB, and 1,048,000 bytes (1023.4 KB) gives 1|MB. Numbers follow
            // the current culture, so the decimal separator may be a comma.
            if (Bytes <= 0) return "0|B";

            //Directo a Bytes
            if (Bytes >= 1 && Bytes < 1000) return Bytes.ToString() + "|B";

            //Se representavia en Bytes, pero se da el redondeo a KB
            if (Bytes >= 1000 && Bytes <= 1024) return "1|KB";

            //Si se puede representar en KB
            Double dblSize = Bytes / 1024d;

            if (dblSize > 1 && dblSize < 1000) return Math.Round(dblSize, 2).ToString() + "|KB";

            //Se representavia en KB, pero se da el redondeo a MB
            if (dblSize >= 1000 && dblSize <= 1024) return "1|MB";

            // Past this point the value is above 1024 KB, so after the division it is above 1 MB
            // and the next test can match.
            dblSize /= 1024; //Llevando a MB

            if (dblSize > 1 && dblSize < 1000) return Math.Round(dblSize, 2).ToString() + "|MB";

            //Se representavia en MB, pero se da el redondeo a GB
            if (dblSize >= 1000 && dblSize <= 1024) return "1|GB";

            dblSize /= 1024; //Llevando a GB

            if (dblSize > 1 && dblSize < 1000) return Math.Round(dblSize, 2).ToString() + "|GB";

            //Se representavia en GB, pero se da el redondeo a TB
            if (dblSize >= 1000 && dblSize <= 1024) return "1|TB";

            dblSize /= 1024; //Llevando a TB

            // Sizes of 1000 TB or more fail every test and fall through to 0|B, the same text
            // returned for zero.
            if (dblSize > 1 && dblSize < 1000) return Math.Round(dblSize, 2).ToString() + "|TB";

            //Si llega hasta aqui, se retorna que entro en ningún rango.
            return "0|B";
        }
        public static String RealFormattedSize(Int64 Bytes)
        {
            // Uses strict binary steps: each unit starts at exactly 1024 of the unit below. So
            // 1023 gives 1023|B, 1024 gives 1|KB, 1536 gives 1.5|KB and 1,048,576 gives 1|MB,
            // rounded to two decimals in the current culture. From 1024 TB up every test fails and
            // 0|B is returned.
            if (Bytes <= 0) return "0|B";

            //Si se puede representar en KB
            Double dblSize = Bytes / 1024d;

            if (dblSize < 1) { return Bytes.ToString() + "|B"; }

            if (dblSize >= 1 && dblSize < 1024) return Math.Round(dblSize, 2).ToString() + "|KB";

            dblSize /= 1024; //Llevando a MB

            if (dblSize >= 1 && dblSize < 1024) return Math.Round(dblSize, 2).ToString() + "|MB";

            dblSize /= 1024; //Llevando a GB

            if (dblSize >= 1 && dblSize < 1024) return Math.Round(dblSize, 2).ToString() + "|GB";

            dblSize /= 1024; //Llevando a TB

            if (dblSize >= 1 && dblSize < 1024) return Math.Round(dblSize, 2).ToString() + "|TB";

            //Si llega hasta aqui, se retorna que entro en ningún rango.
            return "0|B";
        }
        #endregion
        #region Comunicación HTTP/SOAP
        /// <summary>
        /// Ejecuta la llamada a un servicio por POST
        /// </summary>
        /// <param name="URI"></param>
        /// <param name="Parameters"></param>
        /// <returns>Texto de la respuesta, o NULL en caso de error</returns>
        public static string HttpPost(string URI, string Parameters)
        {
            try
            {
                // Posts Parameters as a form-encoded body and returns the trimmed response text.
                // The text is sent exactly as given, so the caller must pass it already
                // URL-encoded as name=value pairs joined by &.
                WebRequest req = WebRequest.Create(URI);
                req.ContentType = "application/x-www-form-urlencoded";
                req.Method = "POST";

                // ASCII encoding turns every non-ASCII character into a question mark, so accented
                // text must be percent-encoded before it reaches this method.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes(Parameters);
                req.ContentLength = bytes.Length;
                Stream os = req.GetRequestStream();
                os.Write(bytes, 0, bytes.Length); //Push it out there
                os.Close();

                // GetResponse throws WebException for error status codes and timeouts. That
                // exception, like any other failure here, ends in the catch, so null stands for
                // every kind of failure.
                using (WebResponse resp = req.GetResponse())
                {
                    if (resp == null) return null;

                    using (System.IO.StreamReader sr = new System.IO.StreamReader(resp.GetResponseStream()))
                        return sr.ReadToEnd().Trim();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        #endregion
        #region Otras Funciones / Códigos Varios
        /// <summary>
        /// Crea una instancia Genrica de una objeto Com+
        /// </summary>
        /// <param name="pClass"></param>
        /// <param name="pServerName"></param>
        /// <returns></returns>
        public static dynamic SafeCreateObject(string pClass, string pServerName = "")
        {
            // Creates an object by its registered class name through late binding. On failure it
            // logs through Program.Logger and returns null, so callers must check for null before
            // using members of the dynamic result.
            try
            {
                // A blank server name uses the local registration.
                return Interaction.CreateObject(pClass, pServerName);
            }
            catch (Exception ex)
            {
                Program.Logger.EscribirLog(ex, "No se pudo instanciar el objeto [" + pClass + "]");
                return null;
            }
        }
        /// <summary>
        /// Convierte una cadena con pipe (|) o el caracter indicado en una lista genérica de cadena.
        /// </summary>
        /// <param name="pCadena"></param>
        /// <param name="pSeparador"></param>
        /// <returns></returns>
        public static List<string> StringToList(string pCadena, char pSeparador = '|')
        {
            try
            {
                List<string> colTemp = new List<string>();
                // Empty pieces are dropped and repeated pieces are kept once, in first-seen order
                // with a case-sensitive comparison: a|b||a|B gives a, b, B. Null input makes Split
                // throw, and the catch returns an empty list.
                string[] TMP = pCadena.Split(new char[] { pSeparador }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string Temp in TMP)
                {
                    if (!colTemp.Contains(Temp))
                    {
                        colTemp.Add(Temp);
                    }
                }

                return colTemp;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new List<string>();
            }
        }
        public static List<string> StringToList(string pCadena)
        {
            return StringToList(pCadena, '|');
        }
        /// <summary>
        /// Convierte texto en un Diccionario de Asociación.
        /// </summary>
        /// <param name="pCadena"></param>
        /// <param name="pSeparador"></param>
        /// <returns></returns>
        public static Dictionary<string, string> ConvertirCadenadeAsociacion(string pCadena, string pSeparador = "|")
        {
            try
            {
                Dictionary<string, string> dicTemp = new Dictionary<string, string>();
                string[] TabTemp = null;
                // Each piece is split at its first colon only, so A:1|URL:x:y gives A with value 1
                // and URL with value x:y. A later duplicate key is ignored, so A:1|A:2 keeps 1.
                string[] TMP = pCadena.Split(new string[] { pSeparador }, StringSplitOptions.None);

                foreach (string Temp in TMP)
                {
                    TabTemp = Temp.Split(new char[] { ':' }, 2);
                    // A piece with no colon, including an empty input or the empty piece after a
                    // trailing separator, leaves TabTemp with one element. TabTemp[1] then throws,
                    // and the whole call returns null rather than the pairs read so far.
                    if (!dicTemp.ContainsKey(TabTemp[0])) dicTemp.Add(TabTemp[0], TabTemp[1]);
                }

                // An empty dictionary is turned into an exception so that the catch returns null;
                // callers get either at least one pair or null.
                if (dicTemp.Count <= 0) throw new Exception("NoData");

                return dicTemp;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return null;
            }
        }
        public static Dictionary<string, string> ConvertirCadenadeAsociacion(string pCadena)
        {
            return ConvertirCadenadeAsociacion(pCadena, "|");
        }
        /// <summary>
        /// Verifica la existencia de una tabla.
        /// </summary>
        /// <param name="pTabla"></param>
        /// <param name="pCn"></param>
        /// <param name="pBD"></param>
        /// <returns></returns>
        public static bool ExisteTabla(String pTabla, ref Connection pCn, String pBD = "")
        {
            Recordset RsCampos = null;
            string sqlStr;
            object RowsAffected;
            bool xResultado = false;
            // When isUndefined reports pBD as set, it becomes a prefix with a dot: MiBD gives
            // MiBD.INFORMATION_SCHEMA.TABLES. Otherwise pBD is used as it stands, so an empty or
            // null name leaves the view unqualified and the connection's current database is
            // searched.
            string xBD = !pBD.isUndefined() ? pBD + "." : pBD;

            try
            {
                // The table name has its quotes doubled to stay inside the literal. pBD is
                // concatenated as-is. If the query fails, the empty catch makes the result false
                // rather than an error.
                sqlStr = "SELECT Table_Name FROM " + xBD + "INFORMATION_SCHEMA.TABLES WHERE Table_Name = '" + (pTabla ?? String.Empty).Replace("'", "''") + "'";
                RsCampos = pCn.Execute(sqlStr, out RowsAffected, -1);
                // An ADODB recordset with no rows has both EOF and BOF set, so the result is true
                // exactly when at least one row came back. No schema filter is applied, so a table
                // with that name in any schema counts.
                xResultado = !RsCampos.EOF || !RsCampos.BOF;
            }
            catch (Exception ex)
            { }

            return xResultado;
        }
        /// <summary>
        /// Verifica la existencia de un campo en una tabla.
        /// </summary>
        /// <param name="pColumna"></param>
        /// <param name="pTabla"></param>
        /// <param name="pCn"></param>
        /// <param name="pBD"></param>
        /// <returns></returns>
        public static bool ExisteCampoTabla(String pColumna, String pTabla, ref Connection pCn, String pBD = "")
        {
            Recordset RsCampos = null;
            string sqlStr;
            object RowsAffected;
            bool xResultado = false;
            string xBD = !pBD.isUndefined() ? pBD + "." : pBD;

            try
            {
                // Table and column must match together. Without a schema filter, a same-named
                // table under another schema that has this column also counts.
                sqlStr = "SELECT Column_Name FROM " + xBD + "INFORMATION_SCHEMA.COLUMNS WHERE Table_Name = '" + (pTabla ?? String.Empty).Replace("'", "''") + "' AND Column_Name = '" + (pColumna ?? String.Empty).Replace("'", "''") + "'";
                RsCampos = pCn.Execute(sqlStr, out RowsAffected, -1);
                xResultado = !RsCampos.EOF || !RsCampos.BOF;
            }
            catch (Exception ex)
            { }

            return xResultado;
        }
        /// <summary>
        /// Verifica la existencia de un campo en un rs.
        /// </summary>
        /// <param name="pRs"></param>
        /// <param name="pCampo"></param>
        /// <returns></returns>
        public static bool ExisteCampoRs(Recordset pRs, String pCampo)
        {
            try
            {
                // Reading Value for a field that is not in the recordset throws, and the catch
                // turns that into false. Any other failed read, such as on a closed recordset,
                // also gives false.
                dynamic rTMP = pRs.Fields[pCampo].Value;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Obtencion del Siguiente Correlativo para un campo espedífico.
        /// </summary>
        /// <param name="pCampo">Campo correspondiente al cual se desea obtiener el correlativo</param>
        /// <param name="pFormatoEspecifico">Formato a utilizar para devolver el correlativo. (En caso de estar vacío utilizar formato predeterminado)</param>
        /// <returns></returns>
        public static string Correlativo(ADODB.Connection pCn, string pCampo, string pFormatoEspecifico = "")
        {
            var rsCorrelativo = new ADODB.Recordset();
            string rValue;
            string sFormato;


            // pFormatoEspecifico, or ten zeros when isUndefined reports it unset, is stored only
            // when a new counter row is created. Existing rows are formatted with the cu_Formato
            // already in the table.
            if (pFormatoEspecifico.isUndefined())
            {
                sFormato = "0000000000";
            }
            else
            {
                sFormato = pFormatoEspecifico;
            }

            try
            {
                var strSql = "SELECT * FROM MA_CORRELATIVOS WHERE (CU_Campo = '" + (pCampo ?? String.Empty).Replace("'", "''") + "')";

                // With pessimistic locking the provider locks the counter row when it is edited,
                // so the increment and the Update below happen under that lock on a server-side
                // cursor.
                rsCorrelativo.CursorLocation = CursorLocationEnum.adUseServer;
                rsCorrelativo.Open(strSql, pCn, CursorTypeEnum.adOpenForwardOnly, LockTypeEnum.adLockPessimistic);

                if (!rsCorrelativo.EOF)
                {
                    // Example: nu_Valor 41 with cu_Formato 0000000000 becomes 42 and is returned
                    // as 0000000042. Strings.Format applies the stored pattern to the new value.
                    rsCorrelativo.Fields["nu_Valor"].Value = Convert.ToInt64(rsCorrelativo.Fields["nu_Valor"].Value) + 1;
                    rValue = Microsoft.VisualBasic.Strings.Format(rsCorrelativo.Fields["nu_Valor"].Value, rsCorrelativo.Fields["cu_Formato"].Value.ToString());
                    rsCorrelativo.Update();
                }
                else
                {
                    // With no row for pCampo yet, one is added starting at 1, so the first number
                    // returned with the default format is 0000000001.
                    rsCorrelativo.AddNew();
                    rsCorrelativo.Fields["cu_Campo"].Value = pCampo;
                    rsCorrelativo.Fields["cu_Formato"].Value = sFormato;
                    rsCorrelativo.Fields["nu_Valor"].Value = 1;
                    rValue = Microsoft.VisualBasic.Strings.Format(rsCorrelativo.Fields["nu_Valor"].Value, rsCorrelativo.Fields["cu_Formato"].Value.ToString());
                    rsCorrelativo.Update();
                }

                rsCorrelativo.Close();
                return rValue;
            }
            catch (Exception ex)
            {
                // After logging and auditing the error, an empty string is returned, which callers
                // must treat as no number.
                Program.Logger.EscribirLog(ex, "Functions.Correlativo()");
                DBSync.InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Error obteniendo correlativo de ejecución de Agente.", "Functions.Correlativo()", String.Empty, String.Empty, Program.mCnLocal);
                return string.Empty;
            }
        }
        /// <summary>
        /// Comprueba si un campo determinado es nulo.
        /// </summary>
        /// <param name="pValue">Campo a ser comprobado.</param>
        /// <returns>Valor true si el campo es nulo y false en caso contrario.</returns>
        public static bool isDBNull(object pValue)
        {
            // A CLR null and DBNull.Value, the form a null database field arrives in, both count.
            if (pValue == null || pValue is DBNull)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Comprueba si un campo determinado es nulo.
        /// </summary>
        /// <param name="pValue">Valor de la variable en cuestión</param>
        /// <param name="pDefaultValueReturned">Valor en caso de estar DBNull</param>
        /// <returns></returns>
        public static object isDBNull(object pValue, object pDefaultValueReturned)
        {
            // The default replaces only null and DBNull.Value; any other value, including 0 or an
            // empty string, is returned as is.
            if (isDBNull(pValue))
                return pDefaultValueReturned;
            else
                return pValue;
        }
        /// <summary>
        /// Permite establecer un formato de presentación Personalizado de un TimeSpan.
        /// </summary>
        /// <param name="Duration"></param>
        /// <param name="Prefix">Prefijo a Utilizar para el mensaje.</param>
        /// <param name="Mode">Admite los valores SIMPLE, PRECISE y FULL. Cualquier valor no soportado toma el modo FULL.</param>
        /// <returns></returns>
        public static string CustomDurationES(TimeSpan Duration, string Prefix = "Tiempo transcurrido: ", String Mode = "FULL")
        {
            // A negative span returns a fixed message without the prefix.
            if (Duration.TotalMilliseconds < 0) return "Duración Negativa (Inválida)";

            string FormatSequence = String.Empty;
            ///SIMPLE:  Presenta las fracciones de tiempo, pero no se ajusta a la precisión del mismo.
            ///PRECISE: Presenta solo el tiempo preciso a 3 digitos de precisión
            ///FULL:    Presenta todo.
            switch (Mode)
            {
                // The match is case-sensitive: only the exact texts SIMPLE and PRECISE are kept,
                // so simple or Precise fall to FULL. ToUpper leaves the two accepted values
                // unchanged.
                case "SIMPLE":
                case "PRECISE":
                    Mode = Mode.ToUpper();
                    break;
                default:
                    Mode = "FULL";
                    break;
            }

            // This part builds a TimeSpan custom format. Each nonzero day, hour, minute and second
            // component adds an escaped space, its number specifier and a backslash-escaped word,
            // singular for 1 and plural otherwise. Spans under one second have none of those
            // components and add fff followed by ms.
            if (Mode.Equals("SIMPLE") || Mode.Equals("FULL"))
            {
                if (Duration.Days > 0)
                {
                    FormatSequence += "\\ d\\ ";

                    if (Duration.Days == 1) FormatSequence += "\\D\\í\\a";
                    else FormatSequence += "\\D\\í\\a\\s";
                }
                if (Duration.Hours > 0)
                {
                    FormatSequence += "\\ h\\ ";

                    if (Duration.Hours == 1) FormatSequence += "\\H\\o\\r\\a";
                    else FormatSequence += "\\H\\o\\r\\a\\s";
                }
                if (Duration.Minutes > 0)
                {
                    FormatSequence += "\\ m\\ ";

                    if (Duration.Minutes == 1) FormatSequence += "\\M\\i\\n\\u\\t\\o";
                    else FormatSequence += "\\M\\i\\n\\u\\t\\o\\s";
                }
                if (Duration.Seconds > 0)
                {
                    FormatSequence += "\\ s\\ ";

                    if (Duration.Seconds == 1) FormatSequence += "\\S\\e\\g\\u\\n\\d\\o";
                    else FormatSequence += "\\S\\e\\g\\u\\n\\d\\o\\s";
                }
                if (Duration.TotalMilliseconds < 1000)
                {
                    FormatSequence += "\\ ";

                    FormatSequence += "fff"; //Diferenca en Milisegundos
                    FormatSequence += "\\ \\m\\s"; //Representación en Milisegundos
                }
            }

            // This part adds a clock reading in brackets. Above 59 seconds it shows mm:ss.fff,
            // with hh: added above 59 minutes and dd: when there are whole days. From just over
            // one second up to 59 seconds it shows only ss.fff. At one second or less it adds
            // nothing.
            if (Mode.Equals("PRECISE") || Mode.Equals("FULL"))
            {
                //Este siempre se agrega debido a que presenta el tiempo preciso.
                if (Duration.TotalSeconds > 59)
                {
                    FormatSequence += "\\ \\(";

                    if (Duration.Days > 0) FormatSequence += "dd\\:";
                    if (Duration.TotalMinutes > 59) FormatSequence += "hh\\:";
                    if (Duration.TotalSeconds > 59) FormatSequence += "mm\\:";

                    FormatSequence += "ss\\.fff";
                    FormatSequence += "\\)";
                }
                else
                {
                    if (Duration.TotalMilliseconds > 1000)
                    {
                        FormatSequence += "\\ \\(";

                        FormatSequence += "ss\\.fff";
                        FormatSequence += "\\)";
                    }
                }
            }

            // Strings.Replace with start 1 and count 1 removes only the first escaped space, so
            // the text never begins with a blank. In FULL mode, 1 h 2 min 3.5 s gives Tiempo
            // transcurrido: 1 Hora 2 Minutos 3 Segundos (01:02:03.500), and 250 ms gives 250 ms.
            // In PRECISE mode under one second the format is empty, so TimeSpan.ToString uses its
            // default constant format.
            return Prefix + Duration.ToString(Microsoft.VisualBasic.Strings.Replace(FormatSequence, "\\ ", String.Empty, 1, 1, CompareMethod.Text));
        }
        /// <summary>
        /// Permite establecer un formato de presentación Personalizado de un TimeSpan.
        /// </summary>
        /// <param name="Duration"></param>
        /// <param name="Prefix">Prefijo a Utilizar para el mensaje.</param>
        /// <param name="Mode">Admite los valores SIMPLE, PRECISE y FULL. Cualquier valor no soportado toma el modo FULL.</param>
        /// <returns></returns>
        public static string CustomDurationEN(TimeSpan Duration, string Prefix = "Time elapsed: ", String Mode = "FULL")
        {
            // Builds the format the same way as CustomDurationES but with English words; in FULL
            // mode, 1 h 2 min 3.5 s gives Time elapsed: 1 Hour 2 Minutes 3 Seconds (01:02:03.500).
            if (Duration.TotalMilliseconds < 0) return "Negative Duration (invalid Params)";

            string FormatSequence = String.Empty;
            ///SIMPLE:  Presenta las fracciones de tiempo, pero no se ajusta a la precisión del mismo.
            ///PRECISE: Presenta solo el tiempo preciso a 3 digitos de precisión
            ///FULL:    Presenta todo.
            switch (Mode)
            {
                case "SIMPLE":
                case "PRECISE":
                    Mode = Mode.ToUpper();
                    break;
                default:
                    Mode = "FULL";
                    break;
            }

            if (Mode.Equals("SIMPLE") || Mode.Equals("FULL"))
            {
                if (Duration.Days > 0)
                {
                    FormatSequence += "\\ d\\ ";

                    if (Duration.Days == 1) FormatSequence += "\\D\\a\\y";
                    else FormatSequence += "\\D\\a\\y\\s";
                }
                if (Duration.Hours > 0)
                {
                    FormatSequence += "\\ h\\ ";

                    if (Duration.Hours == 1) FormatSequence += "\\H\\o\\u\\r";
                    else FormatSequence += "\\H\\o\\u\\r\\s";
                }
                if (Duration.Minutes > 0)
                {
                    FormatSequence += "\\ m\\ ";

                    if (Duration.Minutes == 1) FormatSequence += "\\M\\i\\n\\u\\t\\e";
                    else FormatSequence += "\\M\\i\\n\\u\\t\\e\\s";
                }
                if (Duration.Seconds > 0)
                {
                    FormatSequence += "\\ s\\ ";

                    if (Duration.Seconds == 1) FormatSequence += "\\S\\e\\c\\o\\n\\d";
                    else FormatSequence += "\\S\\e\\c\\o\\n\\d\\s";
                }
                if (Duration.TotalMilliseconds < 1000)
                {
                    FormatSequence += "\\ ";

                    FormatSequence += "fff"; //Diferenca en Milisegundos
                    FormatSequence += "\\ \\m\\s"; //Representación en Milisegundos
                }
            }

            if (Mode.Equals("PRECISE") || Mode.Equals("FULL"))
            {
                //Este siempre se agrega debido a que presenta el tiempo preciso.
                if (Duration.TotalSeconds > 59)
                {
                    FormatSequence += "\\ \\(";

                    if (Duration.Days > 0) FormatSequence += "dd\\:";
                    if (Duration.TotalMinutes > 59) FormatSequence += "hh\\:";
                    if (Duration.TotalSeconds > 59) FormatSequence += "mm\\:";

                    FormatSequence += "ss\\.fff";
                    FormatSequence += "\\)";
                }
                else
                {
                    if (Duration.TotalMilliseconds > 1000)
                    {
                        FormatSequence += "\\ \\(";

                        FormatSequence += "ss\\.fff";
                        FormatSequence += "\\)";
                    }
                }
            }

            return Prefix + Duration.ToString(Microsoft.VisualBasic.Strings.Replace(FormatSequence, "\\ ", String.Empty, 1, 1, CompareMethod.Text));
        }
        /// <summary>
        /// Obtiene el volor de un Campo en específico de el Recordset mediante un SQL.
        /// </summary>
        /// <param name="Campo"></param>
        /// <param name="SQL"></param>
        /// <param name="pCn"></param>
        /// <param name="pDefault"></param>
        /// <returns></returns>
        public static dynamic BuscarValorBD(string Campo, string SQL, ref Connection pCn, string pDefault = "")
        {
            // Opens a static read-only recordset for SQL and returns Campo from its first row
            // only. No row gives pDefault, and so does any error, such as a bad query or a Campo
            // missing from the result.
            try
            {
                dynamic rValue;
                var RsTemp = new Recordset();

                RsTemp.Open(SQL, pCn, CursorTypeEnum.adOpenStatic, LockTypeEnum.adLockReadOnly);
                // A database null arrives as DBNull.Value rather than pDefault, so callers who
                // need a default for nulls can pass the result through isDBNull.
                if (!RsTemp.EOF) rValue = RsTemp.Fields[Campo].Value; else rValue = pDefault;
                RsTemp.Close();

                return rValue;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return pDefault;
            }
        }
        /// <summary>
        /// Respuesta de comunicación de servicio SOAP (No verifica el código de error, pero lo envía de todas formas)
        /// </summary>
        /// <param name="Timeout"></param>
        /// <param name="URLEndPoint"></param>
        /// <param name="SoapEnvelopeRequest"></param>
        /// <returns></returns>
        public static String SoapCallWithRawResponse(String URLEndPoint, String SoapEnvelopeRequest, int Timeout = -1)
        {
            // The request is given Timeout as it is, so the default of -1 reaches HttpWebRequest
            // as its infinite-timeout value.
            string rValue = String.Empty;

            //Ejecución de envio y obtención de respuesta
            HttpWebRequest _request = (HttpWebRequest)WebRequest.Create(URLEndPoint);
            // WebHeaderCollection.Add(string) splits its argument at the colon, so this adds a
            // header named SOAP with the value Action.
            _request.Headers.Add("SOAP:Action");
            _request.ContentType = "text/xml; charset=\"utf-8\"";
            _request.Accept = "text/xml";
            _request.Method = "POST";
            _request.Timeout = Timeout;
            _request.ReadWriteTimeout = Timeout;
            _request.KeepAlive = true;

            XmlDocument _SoapEnvelopeRequest = new XmlDocument();
            // With no XmlResolver, loading resolves no external DTDs or entities. A malformed
            // envelope makes LoadXml throw XmlException before any data is sent.
            _SoapEnvelopeRequest.XmlResolver = null;
            _SoapEnvelopeRequest.LoadXml(SoapEnvelopeRequest);

            using (Stream stream = _request.GetRequestStream())
            {
                _SoapEnvelopeRequest.Save(stream);
            }

            // Nothing here is caught. GetResponse throws WebException for error status codes,
            // including a SOAP fault sent with status 500, and for timeouts, so any string
            // returned comes from a success response.
            using (WebResponse response = _request.GetResponse())
            {
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    rValue = rd.ReadToEnd();
                }
            }

            return rValue;
        }
        /// <summary>
        /// Respuesta de comunicación de servicio SOAP (No verifica el código de error, pero lo envía de todas formas)
        /// </summary>
        /// <param name="URLEndPoint"></param>
        /// <param name="SoapEnvelopeRequest"></param>
        /// <param name="Timeout"></param>
        /// <returns></returns>
        public static XmlDocument SoapCallWithXmlResponse(String URLEndPoint, String SoapEnvelopeRequest, int Timeout = -1)
        {
            // The request is given Timeout as it is, so the default of -1 reaches HttpWebRequest
            // as its infinite-timeout value.
            string xRespuesta = String.Empty;
            // Sends the same request as SoapCallWithRawResponse but parses the reply into an
            // XmlDocument, so the caller receives either a document or an exception.
            XmlDocument rValue = null;

            //Ejecución de envio y obtención de respuesta
            HttpWebRequest _request = (HttpWebRequest)WebRequest.Create(URLEndPoint);
            _request.Headers.Add("SOAP:Action");
            _request.ContentType = "text/xml; charset=\"utf-8\"";
            _request.Accept = "text/xml";
            _request.Method = "POST";
            _request.Timeout = Timeout;
            _request.ReadWriteTimeout = Timeout;
            _request.KeepAlive = true;

            XmlDocument _SoapEnvelopeRequest = new XmlDocument();
            _SoapEnvelopeRequest.XmlResolver = null;
            _SoapEnvelopeRequest.LoadXml(SoapEnvelopeRequest);

            using (Stream stream = _request.GetRequestStream())
            {
                _SoapEnvelopeRequest.Save(stream);
            }

            using (WebResponse response = _request.GetResponse())
            {
                using (StreamReader rd = new StreamReader(response.GetResponseStream()))
                {
                    xRespuesta = rd.ReadToEnd();

                    rValue = new XmlDocument();
                    rValue.XmlResolver = null;
                    // An empty or non-XML response body makes LoadXml throw XmlException out of
                    // this method.
                    rValue.LoadXml(xRespuesta); //Este paso tiene potencial para error
                }
            }

            return rValue;
        }
        /// <summary>
        /// Da formato a un documento XML con la lineacion y otros detalles de visualizacion
        /// </summary>
        /// <param name="XmlStr"></param>
        /// <returns></returns>
        public static String FormatXml(String XmlStr, String DeclarationText = "")
        {
            try
            {
                string FormattedXml;

                // XDocument.ToString indents the tree but drops any XML declaration, which is why
                // DeclarationText can be written back on its own first line.
                XDocument xDocument = XDocument.Parse(XmlStr);

                FormattedXml = xDocument.ToString();

                if (!DeclarationText.isUndefined())
                {
                    FormattedXml = DeclarationText + NewLine() + FormattedXml;
                }

                return FormattedXml;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Text that does not parse is returned unchanged, so the result alone does not
                // show whether formatting happened.
                return XmlStr;
            }
        }
        /// <summary>
        /// Forwards both arguments to FormatXml.
        /// </summary>
        public static String GetFormattedXml(String XmlStr, String DeclarationText = "")
        {
            return FormatXml(XmlStr, DeclarationText);
        }
        #endregion
        #region Método para obtener la fecha del Sistema en el formato propio de la BD.
        /// <summary>
        /// Método para obtener la fecha del Sistema en el formato propio de la BD.
        /// </summary>
        /// <param name="pDate">Fecha del sistema a ser tratada</param>
        /// <param name="pFormatType">Formato de visualización.</param>
        /// <param name="pRecordset">Indica si el valor DateTime regresado será enviado a un RecordSet.</param>
        /// <returns></returns>
        public static string FechaBD(DateTime pDate, FechaBDPrecision pFormatType = FechaBDPrecision.FBD_Fecha, bool pRecordset = false)
        {
            // With pRecordset the date uses dashes, as in yyyy-MM-dd. Otherwise it uses the
            // compact yyyyMMdd form, which SQL Server reads the same way under any language or
            // date-format setting. The two branches also differ for FBD_HoraFull, which keeps
            // milliseconds only in the non-recordset form.
            if (pRecordset == true)
            {
                switch (pFormatType)
                {
                    case FechaBDPrecision.FBD_Fecha:
                        return pDate.ToString("yyyy-MM-dd");
                    case FechaBDPrecision.FBD_FechaYMinuto:
                        // In .NET custom formats the colon is the current culture's time
                        // separator, so a culture with a different separator changes the output;
                        // HH is the 24-hour clock.
                        return pDate.ToString("yyyy-MM-dd HH:mm");
                    case FechaBDPrecision.FBD_FULL:
                        return pDate.ToString("yyyy-MM-dd HH:mm:ss.fff");
                    case FechaBDPrecision.FBD_HoraYMinuto:
                        return pDate.ToString("HH:mm");
                    case FechaBDPrecision.FBD_HoraFull:
                        return pDate.ToString("HH:mm:ss");
                    default:
                        return String.Empty;
                }
            }
            else
            {
                switch (pFormatType)
                {
                    case FechaBDPrecision.FBD_Fecha:
                        return pDate.ToString("yyyyMMdd");
                    case FechaBDPrecision.FBD_FechaYMinuto:
                        return pDate.ToString("yyyyMMdd HH:mm");
                    case FechaBDPrecision.FBD_FULL:
                        return pDate.ToString("yyyyMMdd HH:mm:ss.fff");
                    case FechaBDPrecision.FBD_HoraYMinuto:
                        return pDate.ToString("HH:mm");
                    case FechaBDPrecision.FBD_HoraFull:
                        return pDate.ToString("HH:mm:ss.fff");
                    default:
                        return String.Empty;
                }
            }
        }
        #endregion
        #endregion
    }
}
