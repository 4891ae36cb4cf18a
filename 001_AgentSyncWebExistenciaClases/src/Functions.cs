/*
 * Static helpers for a settings-driven agent. They build SQL Server connection strings and
 * commands from settings or from explicit arguments, convert byte arrays to and from hex text,
 * load settings from named sections, build padding text, parse colors, measure directories and
 * format sizes, and set up a license-manager COM object and HTTP posts. The connection helpers
 * without server arguments read the LocalDB names from Settings.Default, so LoadSettings has to
 * run before them to give those names their stored values. SQL_Host_Data and Inicializar_SLM both
 * write the shared Program.SLM_* fields, and the order they are called in decides which
 * Program.SLM_Local_Host value survives. Helpers that run queries or touch the disk catch their
 * own exceptions and print the message, then return false, 0, null, a fallback or nothing.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using galriNor.Properties;
using galriNor;

namespace AgentSyncWebExistencia.Clases
{
    /// <summary>
    /// Every member is static except getServerDatetime, which needs an instance; that method is
    /// what the public parameterless constructor serves.
    /// </summary>
    internal class Functions
    {
        // Encryption key
        public static string EncryptionKey;

        public Functions()
        {
        }

        static Functions()
        {
            // C# runs a static constructor before the first use of any static member, LoadSettings
            // included. This line therefore reads the key from Settings.Default before
            // LoadSettings has loaded stored values, and nothing in this class reads it again
            // later.
            EncryptionKey = Settings.Default.EncryptionKey;
        }

        #region Métodos o funciones de conexión a base de datos 

        /// <summary>
        /// Builds a Windows-authentication string from the LocalDB settings. For example, server
        /// SRV and database STK give "Server=SRV;Database=STK;Trusted_Connection=True;".
        /// </summary>
        public static string getAlternateTrustedConnectionString()
        {
            return "Server=" + Settings.Default.LocalDB_SQLServerName + ";Database=" +
                   Settings.Default.LocalDB_SQLDBName + ";Trusted_Connection=True;";
        }

        public static SqlConnection getAlternateTrustedConnection(int ConnectionTimeout = -1)
        {
            // A timeout of -1 adds no clause, so SqlClient's default 15-second connect timeout
            // applies. Any other value is appended after the base string's trailing semicolon; 20
            // adds "Connection Timeout = 20;".
            return new SqlConnection(getAlternateTrustedConnectionString() +
                                     (ConnectionTimeout != -1
                                         ? "Connection Timeout = " + ConnectionTimeout + ";"
                                         : ""));
        }

        public static string getAlternateTrustedConnectionString(string ServerInstance, string DBName)
        {
            // Same format as the settings-based overload, but it uses the server instance and
            // database the caller passes.
            return "Server=" + ServerInstance + ";Database=" + DBName + ";Trusted_Connection=True;";
        }

        public static SqlConnection getAlternateTrustedConnection(string ServerInstance, string DBName,
                                                                  int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateTrustedConnectionString(ServerInstance, DBName) +
                                     (ConnectionTimeout != -1
                                         ? "Connection Timeout = " + ConnectionTimeout + ";"
                                         : ""));
        }

        public static string getAlternateConnectionString(string UserID, string Password)
        {
            // SQL Server authentication against the LocalDB names from settings. The user and
            // password are concatenated exactly as given, with no quoting or escaping.
            return "Server=" + Settings.Default.LocalDB_SQLServerName + ";Database=" +
                   Settings.Default.LocalDB_SQLDBName +
                   ";User Id=" + UserID + ";Password=" + Password + ";";
        }

        public static SqlConnection getAlternateConnection(string UserID, string Password, int ConnectionTimeout = -1)
        {
            return new SqlConnection(getAlternateConnectionString(UserID, Password) +
                                     (ConnectionTimeout != -1
                                         ? "Connection Timeout = " + ConnectionTimeout + ";"
                                         : ""));
        }

        public static string getAlternateConnectionString(string ServerInstance, string DBName, string UserID,
                                                          string Password, int ConnectionTimeout = -1)
        {
            // Builds a SQL-authentication string for an explicit server and database, in the same
            // shape as the settings-based version.
            return "Server=" + ServerInstance + ";Database=" + DBName +
                   ";User Id=" + UserID + ";Password=" + Password + ";";
        }

        public static SqlConnection getAlternateConnection(string ServerInstance, string DBName, string UserID,
                                                           string Password, int ConnectionTimeout = -1)
        {
            // Appends the optional timeout clause by the same -1 rule as the other connection
            // builders.
            return new SqlConnection(getAlternateConnectionString(ServerInstance, DBName, UserID, Password) +
                                     (ConnectionTimeout != -1
                                         ? "Connection Timeout = " + ConnectionTimeout + ";"
                                         : ""));
        }

        /// <summary>
        /// Reports whether the server answers a trivial query. The result is true only when the
        /// connection opens and the GETDATE query returns a row; any exception gives false after
        /// its message is printed.
        /// </summary>
        public static bool CheckDBConnection(SqlConnection pDBConnection)
        {
            var resultado = false;
            try
            {
                var cmd =
                    new SqlCommand("SELECT GETDATE() AS ServerTime",
                                   pDBConnection);
                // The method opens the connection itself, so the caller must pass it closed. If it
                // is already open, Open throws, the method returns false, and the finally block
                // still closes the connection.
                pDBConnection.Open();
                var dtrDataReader = cmd.ExecuteReader();
                // A GETDATE select always yields one row when it succeeds, so in practice HasRows
                // is how success is seen.
                if (dtrDataReader.HasRows)
                {
                    dtrDataReader.Read();
                    resultado = true;
                }
                dtrDataReader.Close();
                return resultado;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return false;
            }
            finally
            {
                // Runs on both the success and failure paths, so the connection is always left
                // closed, whatever state it was passed in.
                pDBConnection.Close();
            }
        }

        /// <summary>
        /// Runs a statement the caller supplies, with no parameters and no result. Exceptions are
        /// only printed to the console, so the caller cannot tell whether the statement succeeded.
        /// </summary>
        public static void QuickSyncDB(SqlConnection pDBConnection, string Query)
        {
            try
            {
                var cmd =
                    new SqlCommand(Query, pDBConnection);
                pDBConnection.Open();
                // CommandTimeout is in seconds, which allows very long synchronization statements
                // before ADO.NET cancels them.
                cmd.CommandTimeout = 30000; //500 minutos
                cmd.ExecuteNonQuery();
            }
            catch (Exception exc)
            {
                // A failed statement ends here quietly; the finally block still closes the
                // connection.
                Console.WriteLine(exc.Message);
            }
            finally
            {
                pDBConnection.Close();
            }
        }

        /// <summary>
        /// Returns the database server's clock, read through the same open-query-close pattern as
        /// CheckDBConnection. It is an instance method, so callers need a Functions object.
        /// </summary>
        public DateTime getServerDatetime(SqlConnection DBConnection)
        {
            // The local machine time is the fallback, returned when there is no row or when the
            // query fails. Callers cannot tell the two sources apart.
            var resultado = DateTime.Now;
            try
            {
                var cmd =
                    new SqlCommand("SELECT GETDATE() AS ServerTime",
                                   DBConnection);
                DBConnection.Open();
                var dtrDataReader = cmd.ExecuteReader();
                if (dtrDataReader.HasRows)
                {
                    dtrDataReader.Read();
                    // Convert.ToDateTime unboxes the datetime column; a DBNull value would throw
                    // here and fall through to the fallback.
                    resultado = Convert.ToDateTime(dtrDataReader["ServerTime"]);
                }
                dtrDataReader.Close();
                return resultado;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return resultado;
            }
            finally
            {
                DBConnection.Close();
            }
        }

        public static SqlCommand getParameterizedCommand(SqlParameter[] Params)
        {
            // A null Params array is allowed and simply leaves the command without parameters. A
            // SqlParameter can belong to only one command's collection, so passing the same
            // instances to a second command makes AddRange throw.
            var cmd = new SqlCommand();
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            return cmd;
        }

        /// <summary>
        /// A CommandTimeout of -1 keeps the SqlCommand default of 30 seconds; any other value
        /// replaces it.
        /// </summary>
        public static SqlCommand getParameterizedCommand(SqlParameter[] Params, int CommandTimeout = -1)
        {
            var cmd = new SqlCommand();
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            if (CommandTimeout != -1)
                cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        public static SqlCommand getParameterizedCommand(string CommandText, SqlParameter[] Params)
        {
            // The command has text but no connection, so the caller must set Connection before
            // executing it.
            var cmd = new SqlCommand(CommandText);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            return cmd;
        }

        public static SqlCommand getParameterizedCommand(string CommandText, SqlParameter[] Params,
                                                         int CommandTimeout = -1)
        {
            var cmd = new SqlCommand(CommandText);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            if (CommandTimeout != -1)
                cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        /// <summary>
        /// The command is bound to the given connection but does not open it; opening and closing
        /// stay with the caller.
        /// </summary>
        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection,
                                                         SqlParameter[] Params)
        {
            var cmd =
                new SqlCommand(CommandText,Connection);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            return cmd;
        }

        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection,
                                                         SqlParameter[] Params, int CommandTimeout = -1)
        {
            var cmd =
                new SqlCommand(CommandText,Connection);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            if (CommandTimeout != -1)
                cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection,
                                                         SqlTransaction Transaction, SqlParameter[] Params)
        {
            // The transaction must belong to the same connection. Otherwise SqlClient throws when
            // the command executes, not when it is built.
            var cmd =
                new SqlCommand(CommandText,Connection, Transaction);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            return cmd;
        }

        public static SqlCommand getParameterizedCommand(string CommandText, SqlConnection Connection,
                                                         SqlTransaction Transaction, SqlParameter[] Params,
                                                         int CommandTimeout = -1)
        {
            // Combines connection, transaction, optional parameters and the -1 timeout rule in one
            // call.
            var cmd =
                new SqlCommand(CommandText,Connection, Transaction);
            if (Params != null)
                cmd.Parameters.AddRange(Params);
            if (CommandTimeout != -1)
                cmd.CommandTimeout = CommandTimeout;
            return cmd;
        }

        #endregion

        #region Métodos o funciones de encriptación

        /// <summary>
        /// Turns each byte into two uppercase hex digits; for example, {0x0A, 0xFF} gives "0AFF".
        /// The bin array must not be null, and an empty array gives "".
        /// </summary>
        public static string ByteToHex2(byte[] bin)
        {
            var resultado = "";
            for (var i = 0; i < bin.Length; i++)
            {
                resultado += bin[i].ToString("X2");
            }
            return resultado;
        }

        /// <summary>
        /// Reverses ByteToHex2: "0AFF" gives {10, 255}. Null text returns null. With an odd length
        /// the last character is ignored ("ABC" gives {0xAB}), because the length is halved with
        /// integer division.
        /// </summary>
        public static byte[] Hex2ToByte(string Text)
        {
            if (Text == null)
                return null;
            var resultado = new byte[Text.Length/2];
            for (var i = 0; i < resultado.Length; i++)
            {
                // Convert.ToByte with base 16 accepts upper or lower case. A non-hex pair throws
                // FormatException, and nothing here catches it.
                resultado[i] = Convert.ToByte(Text.Substring(i*2, 2), 16);
            }
            return resultado;
        }

        #endregion

        #region Métodos o funciones para ajustes o opciones

        /// <summary>
        /// Fills Settings.Default from stored values. Each LoadValue call pairs one settings
        /// property with a section name ("LocalDB", "RemoteDB", "Agente" or "FTP") and a key name.
        /// Any exception is printed and the rest of the calls are skipped, so the settings loaded
        /// before the failure stay as they are.
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                // Makes sure the settings folder exists before anything tries to use it, including
                // the RutaArchivo default set further down.
                if (!Directory.Exists(QuickSettings.FolderPath))
                    Directory.CreateDirectory(QuickSettings.FolderPath);
                // When the settings object has not yet loaded any values, an entry is added for
                // every declared property. This way each property has a value slot before the
                // LoadValue calls below.
                if (Settings.Default.PropertyValues.Count <= 0)
                {
                    foreach (SettingsProperty sp in
                        Settings.Default.Properties.OfType<SettingsProperty>())
                    {
                        var spv =
                            new SettingsPropertyValue(sp);
                        Settings.Default.PropertyValues.Add(spv);
                    }
                }

                // The property names used here must match declared settings properties. An unknown
                // name gives null from the indexer, and what that does depends on LoadValue.
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_WindowsAuth"], "LocalDB",
                                        "WindowsAuth");

                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_SQLServerName"], "LocalDB",
                                        "SQLServerName");
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_SQLDBName"], "LocalDB",
                                        "SQLDBName");
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_SQLUser"], "LocalDB",
                                        "SQLUser");
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_SQLPass"], "LocalDB",
                                        "SQLPass");
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_ConnectionTimeout"], "LocalDB",
                                        "ConnectionTimeout");
                StringExtensions.LoadValue(Settings.Default.Properties["LocalDB_CommandTimeout"], "LocalDB",
                                        "CommandTimeout");

                //Others
                StringExtensions.LoadValue(Settings.Default.Properties["MasterLogin"], "LocalDB", "MasterLogin");
                // MasterLogin, MasterPassword and the SLM_* keys are all stored under the
                // "LocalDB" section, not a section of their own.
                StringExtensions.LoadValue(Settings.Default.Properties["MasterPassword"], "LocalDB", "MasterPassword");

                StringExtensions.LoadValue(Settings.Default.Properties["SLM_ServiceVersion"], "LocalDB",
                                        "SLM_ServiceVersion");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_Host"], "LocalDB", "SLM_Host");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_Local_Host"], "LocalDB", "SLM_Local_Host");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_Local_Port"], "LocalDB", "SLM_Local_Port");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_Timeout"], "LocalDB", "SLM_Timeout");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_Locale"], "LocalDB", "SLM_Locale");
                StringExtensions.LoadValue(Settings.Default.Properties["SLM_AsyncMode"], "LocalDB", "SLM_AsyncMode");

                // Remote database settings use the same key names as the local ones but the
                // separate "RemoteDB" section.
                StringExtensions.LoadValue(Settings.Default.Properties["RemoteDB_SQLServerName"], "RemoteDB",
                                        "SQLServerName");
                StringExtensions.LoadValue(Settings.Default.Properties["RemoteDB_SQLDBName"], "RemoteDB", "SQLDBName");
                StringExtensions.LoadValue(Settings.Default.Properties["RemoteDB_SQLUser"], "RemoteDB", "SQLUser");
                StringExtensions.LoadValue(Settings.Default.Properties["RemoteDB_SQLPass"], "RemoteDB", "SQLPass");

                StringExtensions.LoadValue(Settings.Default.Properties["RutaArchivo"], "Agente", "RutaArchivo");
                // An empty file path falls back to the settings folder, so later code always gets
                // a directory.
                if (Settings.Default.RutaArchivo == "")
                    Settings.Default.RutaArchivo = QuickSettings.FolderPath;
                StringExtensions.LoadValue(Settings.Default.Properties["Sucursal"], "Agente", "Sucursal");
                StringExtensions.LoadValue(Settings.Default.Properties["Deposito"], "Agente", "Deposito");
                StringExtensions.LoadValue(Settings.Default.Properties["PorcentajeExistencia"], "Agente",
                                        "PorcentajeExistencia");
                StringExtensions.LoadValue(Settings.Default.Properties["ConsideraStockMinimo"], "Agente",
                                        "ConsideraStockMinimo");
                StringExtensions.LoadValue(Settings.Default.Properties["ConsideraVentasPOS"], "Agente",
                                        "ConsideraVentasPOS");
                StringExtensions.LoadValue(Settings.Default.Properties["SoloEstosDepositos"], "Agente",
                                        "SoloEstosDepositos");
                StringExtensions.LoadValue(Settings.Default.Properties["TodosMenosEstosDepositos"], "Agente",
                                        "TodosMenosEstosDepositos");

                StringExtensions.LoadValue(Settings.Default.Properties["FTP_Auto"], "FTP", "Auto");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_AutoDB"], "FTP", "AutoDB");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_AutoInstance"], "FTP", "AutoInstance");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_Host"], "FTP", "Host");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_User"], "FTP", "User");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_Pwd"], "FTP", "Pwd");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_Port"], "FTP", "Port");
                // FTP_Dir is read from the key "RutaArchivo" in the "FTP" section, which is a
                // different entry from the agent's "Agente"/"RutaArchivo".
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_Dir"], "FTP", "RutaArchivo");
                StringExtensions.LoadValue(Settings.Default.Properties["FTP_ProcessURL"], "FTP", "ProcessURL");
                StringExtensions.LoadValue(Settings.Default.Properties["PrecioPorSucursal_Aplica"], "Agente",
                                        "PrecioPorSucursal_Aplica");
                StringExtensions.LoadValue(Settings.Default.Properties["IncluirSucursalEnArchivo"], "Agente",
                                        "IncluirSucursalEnArchivo");

                //This should be done right after loading settings
                StringExtensions.Clean(Settings.Default);
            }
            catch (Exception exc)
            {
                // Load errors are only printed to the console; callers get no signal and continue
                // with whatever values were set.
                Console.WriteLine(exc.Message);
            }
        }

        #endregion

        #region Métodos o funciones para manejo de texto

        public static string Tab()
        {
            // A single tab character; the counted overload builds on it.
            return "\t";
        }

        public static string Tab(int HowMany)
        {
            var resultado = string.Empty;
            // The loop runs while i <= HowMany, so Tab(3) gives three tabs and zero or a negative
            // count gives an empty string.
            for (var i = 1; !(i > HowMany); i++)
            {
                resultado += Tab();
            }
            return resultado;
        }

        public static string NewLine()
        {
            return Environment.NewLine;
        }

        public static string NewLine(int HowMany)
        {
            var resultado = string.Empty;
            // Same counting as Tab(int), using the platform newline, so NewLine(2) on Windows
            // gives "\r\n\r\n".
            for (var i = 1; !(i > HowMany); i++)
            {
                resultado += Environment.NewLine;
            }
            return resultado;
        }

        #endregion

        #region Otros métodos o funciones

        /// <summary>
        /// Parses a color from text and returns Color.Empty when it cannot. "a,r,g,b" and "r,g,b"
        /// are read as components, a single integer as a packed 32-bit ARGB value, text containing
        /// "#" as an HTML color, and anything else as a color name. Other comma counts, such as
        /// "1,2", match no branch and give Color.Empty.
        /// </summary>
        public static Color getColorOrEmpty(string ColorInput)
        {
            var resultado = Color.Empty;
            string[] strColor;
            int intARGB;
            try
            {
                // A null input makes Split throw, which this catch turns into Color.Empty.
                strColor = ColorInput.Split(',');
            }
            catch (Exception)
            {
                return resultado;
            }
            // Each component must lie between 0 and 255. "128,255,0,0" gives red at half alpha,
            // while "300,0,0,0" makes FromArgb throw and yields Color.Empty.
            if (strColor.Length == 4)
            {
                try
                {
                    resultado = Color.FromArgb(
                                               Convert.ToInt32(strColor[0]),
                                               Convert.ToInt32(strColor[1]),
                                               Convert.ToInt32(strColor[2]),
                                               Convert.ToInt32(strColor[3])
                                              );
                }
                catch (Exception)
                {
                    resultado = Color.Empty;
                    return resultado;
                }
            }
            // Three parts are read as red, green and blue with full alpha; "255,0,0" gives opaque
            // red.
            if (strColor.Length == 3)
            {
                try
                {
                    resultado = Color.FromArgb(
                                               Convert.ToInt32(strColor[0]),
                                               Convert.ToInt32(strColor[1]),
                                               Convert.ToInt32(strColor[2])
                                              );
                }
                catch (Exception)
                {
                    resultado = Color.Empty;
                    return resultado;
                }
            }
            if (strColor.Length == 1)
            {
                // Checked before the "#" test, so a purely numeric text is always taken as a
                // packed ARGB integer rather than a name.
                if (int.TryParse(strColor[0], out intARGB))
                {
                    try
                    {
                        resultado = Color.FromArgb(intARGB);
                    }
                    catch (Exception)
                    {
                        resultado = Color.Empty;
                        return resultado;
                    }
                }
                else
                {
                    // Contains rather than StartsWith: any "#" sends the text to
                    // ColorTranslator.FromHtml, which throws on malformed hex and so falls back to
                    // Color.Empty.
                    if (strColor[0].Contains("#"))
                    {
                        try
                        {
                            resultado = ColorTranslator.FromHtml(strColor[0]);
                        }
                        catch (Exception)
                        {
                            resultado = Color.Empty;
                            return resultado;
                        }
                    }
                    else
                    {
                        try
                        {
                            // Color.FromName does not throw for an unknown name; it returns a
                            // color with that name and all-zero components. An unrecognized name
                            // therefore gives a non-empty but transparent color rather than
                            // Color.Empty.
                            resultado = Color.FromName(strColor[0]);
                        }
                        catch (Exception)
                        {
                            resultado = Color.Empty;
                            return resultado;
                        }
                    }
                }
            }
            return resultado;
        }

        /// <summary>
        /// Same parsing rules as getColorOrEmpty, but FallBackColor is the starting value and is
        /// returned on null input, on a parse failure, or when the comma count matches no branch.
        /// </summary>
        public static Color getColorOrDefault(string ColorInput, Color FallBackColor)
        {
            var resultado = FallBackColor;
            string[] strColor;
            int intARGB;
            try
            {
                strColor = ColorInput.Split(',');
            }
            catch (Exception)
            {
                return resultado;
            }
            if (strColor.Length == 4)
            {
                try
                {
                    resultado = Color.FromArgb(
                                               Convert.ToInt32(strColor[0]),
                                               Convert.ToInt32(strColor[1]),
                                               Convert.ToInt32(strColor[2]),
                                               Convert.ToInt32(strColor[3])
                                              );
                }
                catch (Exception)
                {
                    resultado = FallBackColor;
                    return resultado;
                }
            }
            if (strColor.Length == 3)
            {
                try
                {
                    resultado = Color.FromArgb(
                                               Convert.ToInt32(strColor[0]),
                                               Convert.ToInt32(strColor[1]),
                                               Convert.ToInt32(strColor[2])
                                              );
                }
                catch (Exception)
                {
                    resultado = FallBackColor;
                    return resultado;
                }
            }
            if (strColor.Length == 1)
            {
                if (int.TryParse(strColor[0], out intARGB))
                {
                    try
                    {
                        resultado = Color.FromArgb(intARGB);
                    }
                    catch (Exception)
                    {
                        resultado = FallBackColor;
                        return resultado;
                    }
                }
                else
                {
                    if (strColor[0].Contains("#"))
                    {
                        try
                        {
                            resultado = ColorTranslator.FromHtml(strColor[0]);
                        }
                        catch (Exception)
                        {
                            resultado = FallBackColor;
                            return resultado;
                        }
                    }
                    else
                    {
                        try
                        {
                            resultado = Color.FromName(strColor[0]);
                        }
                        catch (Exception)
                        {
                            resultado = FallBackColor;
                            return resultado;
                        }
                    }
                }
            }
            return resultado;
        }

        /// <summary>
        /// Adds up the lengths of all files under FolderPath, recursing into every subfolder. Any
        /// exception, such as a missing folder or an unreadable subfolder, discards the partial sum
        /// and returns 0.
        /// </summary>
        public static long GetDirectorySize(string FolderPath)
        {
            try
            {
                var aryFiles = Directory.GetFiles(FolderPath, "*", SearchOption.AllDirectories);
                long lngDirSize = 0;
                foreach (var strFile in aryFiles)
                {
                    var finFileInfo = new FileInfo(strFile);
                    lngDirSize += finFileInfo.Length;
                }
                return lngDirSize;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return 0;
            }
        }

        /// <summary>
        /// Formats a size as "value|unit", treating counts from 1000 up to 1024 of a unit as "1" of
        /// the next unit. For example, 500 gives "500|B", 1010 gives "1|KB", 2048 gives "2|KB", and
        /// 1048576 (1024 KB) gives "1|MB". The number is converted with the current culture, so its
        /// decimal separator may be a comma.
        /// </summary>
        public static string PeopleFriendlyFormattedSize(long Bytes)
        {
            // Zero and negative sizes both give "0|B".
            if (!(Bytes > 0)) return "0|B";
            if (Bytes >= 1 && Bytes < 1000)
            {
                return Bytes + "|B";
            }
            // Covers 1000 through 1024 bytes. 1025 goes on to the KB step and gives 1025/1024 =
            // 1.00098, which rounds to "1|KB".
            if (Bytes >= 1000 && !(Bytes > 1024))
            {
                return "1|KB";
            }
            // Every step divides the previous value by 1024 and rounds the result to two decimals;
            // 1536 bytes gives 1.5 and "1.5|KB".
            double dblFileSize = Bytes/1024d;
            if (dblFileSize > 1 && dblFileSize < 1000)
            {
                return Math.Round(dblFileSize, 2) + "|KB";
            }
            // A KB value between 1000 and 1024, such as 1010 KB, is reported as "1|MB" instead of
            // "1010|KB".
            if (dblFileSize >= 1000 && dblFileSize <= 1024)
            {
                return "1|MB";
            }
            dblFileSize /= 1024;
            if (dblFileSize > 1 && dblFileSize < 1000)
            {
                return Math.Round(dblFileSize, 2) + "|MB";
            }
            if (dblFileSize >= 1000 && dblFileSize <= 1024)
            {
                return "1|GB";
            }
            dblFileSize /= 1024;
            if (dblFileSize > 1 && dblFileSize < 1000)
            {
                return Math.Round(dblFileSize, 2) + "|GB";
            }
            if (dblFileSize >= 1000 && dblFileSize <= 1024)
            {
                return "1|TB";
            }
            dblFileSize /= 1024;
            if (dblFileSize > 1 && dblFileSize < 1000)
            {
                return Math.Round(dblFileSize, 2) + "|TB";
            }
            // Sizes of 1024 TB and above pass every range check and end here as "0|B".
            return "0|B";
        }

        /// <summary>
        /// Formats a size with strict 1024 steps and no rounding up at 1000. For example, 1023
        /// gives "1023|B", 1536 gives "1.5|KB" and 1048576 gives "1|MB".
        /// </summary>
        public static string RealFormattedSize(long Bytes)
        {
            if (!(Bytes > 0)) return "0|B";
            double dblFileSize = Bytes/1024d;
            // Anything below 1024 bytes is returned as the raw byte count.
            if (dblFileSize < 1)
            {
                return Bytes + "|B";
            }
            if (dblFileSize >= 1 && dblFileSize < 1024)
            {
                return Math.Round(dblFileSize, 2) + "|KB";
            }

            // A value of exactly 1024 KB fails the "< 1024" test above and moves on to MB, where
            // it becomes 1.
            dblFileSize /= 1024;
            if (dblFileSize >= 1 && dblFileSize < 1024)
            {
                return Math.Round(dblFileSize, 2) + "|MB";
            }
            dblFileSize /= 1024;
            if (dblFileSize >= 1 && dblFileSize < 1024)
            {
                return Math.Round(dblFileSize, 2) + "|GB";
            }
            dblFileSize /= 1024;
            if (dblFileSize >= 1 && dblFileSize < 1024)
            {
                return Math.Round(dblFileSize, 2) + "|TB";
            }
            // Sizes of 1024 TB and above match no range and give "0|B".
            return "0|B";
        }

        #endregion

        #region Métodos o funciones de licencia y red

        /// <summary>
        ///     Esta función inicializa en la aplicación el objeto del administrador de licencias
        /// </summary>
        /// <returns></returns>
        public static bool Inicializar_SLM()
        {
            // The COM object is created once and shared through Program.gObjSLM; later calls reuse
            // it and only set its properties again.
            if (Program.gObjSLM == null)
            {
                // SafeCreateObject returns null when creation fails. This method has no catch, so
                // the property read below would then throw to the caller.
                Program.gObjSLM = SafeCreateObject("InterfazStellarLicenseManager.Cls_SLM");
            }

            // Reads a value from the object and compares it case-insensitively with an expected
            // constant. On a mismatch the method returns false without configuring anything.
            string strTcx = Program.gObjSLM.Prop_TCX;
            if (!strTcx.Equals("<SLM_TCX_PLACEHOLDER>", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            //DLL signature 
            const string strSign = "<SLM_SIGNATURE_PLACEHOLDER>";

            // Identification values are written to the object only after the check above has
            // passed.
            Program.gObjSLM.Prop_Who = "<SLM_CLIENT_ID_PLACEHOLDER>";
            Program.gObjSLM.Prop_SAK = strSign;

            //Setting Props
            Program.SLM_AsyncMode = Settings.Default.SLM_AsyncMode;
            // Program.SLM_Local_Host is replaced by the setting only when isUndefined reports it
            // as unset. A value set earlier, for example by SQL_Host_Data, can therefore remain.
            if (Program.SLM_Local_Host.isUndefined())
            {
                Program.SLM_Local_Host = Settings.Default.SLM_Local_Host;
            }
            // The port, timeout, service version and locale are always copied from settings into
            // the shared Program fields, overwriting earlier values.
            Program.SLM_Local_Port = Settings.Default.SLM_Local_Port;
            Program.SLM_Timeout = Settings.Default.SLM_Timeout;
            Program.SLM_ServiceVersion = Settings.Default.SLM_ServiceVersion;
            Program.SLM_Locale = Settings.Default.SLM_Locale;

            //Setting App Props
            Program.gObjSLM.VB6AuxObj = new FrmAppLink();
            // The object's SLM_Host is taken straight from the settings value, not from the
            // Program.SLM_Local_Host field handled above.
            Program.gObjSLM.Host = Settings.Default.SLM_Host;
            Program.gObjSLM.SLM_Host = Settings.Default.SLM_Local_Host;

            //Debug True=ON|False=Off
            Program.gObjSLM.Prop_DebugMode = false;

            //Timeout
            Program.gObjSLM.Prop_Timeout = Settings.Default.SLM_Timeout;

            //SLM ServiceVersion
            Program.gObjSLM.Prop_ServiceVersion = Settings.Default.SLM_ServiceVersion;
            Program.gObjSLM.Prop_Locale = Settings.Default.SLM_Locale;
            Program.gObjSLM.Prop_AsyncMode = Settings.Default.SLM_AsyncMode;

            // True means the object passed the check and all its properties have been assigned.
            return true;
        }

        /// <summary>
        /// Splits a server text of the form host\instance,port into Program.SQLHost,
        /// Program.InstanceName and Program.SQLPort. Each missing part becomes empty. For example,
        /// "SRV\INST,1433" gives SRV, INST and 1433, and "SRV,1433" gives SRV, an empty instance,
        /// and 1433. Server must not be null, because Trim is called on it.
        /// </summary>
        public static void SQL_Host_Data(string Server)
        {
            // Blank input returns early, so the Program fields and the SLM URL keep their earlier
            // values.
            if (string.IsNullOrEmpty(Server.Trim())) return;
            var auxServer = string.Empty;
            var instance = string.Empty;
            var auxPort = string.Empty;

            //Separamos SQLHost\SQLInstance,PORT
            var parts = Server.Split('\\');
            // With more than one backslash no branch matches, and all three Program fields are set
            // to empty strings.
            if (parts.Length == 2)
            {
                auxServer = parts[0];
                var splitPort = parts[1];
                var splitPort2 = splitPort.Split(',');
                // More than one comma after the instance leaves the port empty and keeps the first
                // piece as the instance.
                if (splitPort2.Length == 2)
                {
                    instance = splitPort2[0];
                    auxPort = splitPort2[1];
                }
                else
                {
                    instance = splitPort2[0];
                }
            }
            else if (parts.Length == 1)
            {
                // Without a backslash there is no instance; a single comma still separates host
                // and port.
                auxServer = parts[0];
                var splitPort2 = auxServer.Split(',');
                if (splitPort2.Length == 2)
                {
                    auxServer = splitPort2[0];
                    auxPort = splitPort2[1];
                }
            }

            // These three fields are overwritten on every call that reaches this point, even with
            // empty values.
            Program.SQLHost = auxServer;
            Program.InstanceName = instance;
            Program.SQLPort = auxPort;

            // The SLM URL is derived only when Program.SLM_Local_Host is blank; that field must
            // not be null, because Trim is called on it.
            if (string.IsNullOrEmpty(Program.SLM_Local_Host.Trim()))
            {
                if (string.IsNullOrEmpty(Program.SLM_Local_Port.Trim()))
                {
                    Program.SLM_Local_Port = Settings.Default.SLM_Local_Port;
                }
                Program.SLM_Local_Host = "http://" + Program.SQLHost +
                                         (Program.SLM_Local_Port.isUndefined() ? ":8999" : ":" + Program.SLM_Local_Port) +
                                         "/Credentials";
            }
        }

        /// <summary>
        /// Sends Parameters as an application/x-www-form-urlencoded POST body and returns the
        /// trimmed response text. Any failure returns null after logging. Parameters must already
        /// be URL-encoded.
        /// </summary>
        public static string HttpPost(string URI, string Parameters)
        {
            try
            {
                var req = System.Net.WebRequest.Create(URI);
                req.ContentType = "application/x-www-form-urlencoded";
                req.Method = "POST";
                // ASCII encoding turns non-ASCII characters into '?', so the body has to be
                // ASCII-only text such as encoded form data.
                var bytes = System.Text.Encoding.ASCII.GetBytes(Parameters);
                req.ContentLength = bytes.Length;
                var os = req.GetRequestStream();
                os.Write(bytes, 0, bytes.Length);
                os.Close();
                // For HTTP requests GetResponse throws a WebException on error status codes, so
                // those also end in the catch and return null.
                using (var resp = req.GetResponse())
                {
                    // The response is null only for a request type that returns no response; in
                    // that case the method returns null instead of reading a body.
                    if (resp == null) return null;
                    using (var sr = new StreamReader(resp.GetResponseStream()))
                        return sr.ReadToEnd().Trim();
                }
            }
            catch (Exception exc)
            {
                // The exception is written to the application log as well as to the console before
                // null is returned.
                Program.Logger.EscribirLog(exc, null);
                Console.WriteLine(exc.Message);
                return null;
            }
        }

        /// <summary>
        ///     Esta función retorna un objeto de la clase indicada
        /// </summary>
        /// <param name="pClass"> Nombre de la clase a instanciar </param>
        /// <param name="pServerName"> Nombre del servidor. Vacío si es local </param>
        public static object SafeCreateObject(string pClass, string pServerName = "")
        {
            try
            {
                // Late-bound COM creation by ProgID through the Visual Basic runtime. An empty
                // server name creates the object on the local machine.
                return Microsoft.VisualBasic.Interaction.CreateObject(pClass, pServerName);
            }
            catch (Exception exc)
            {
                // A failed creation is logged with the class name and gives null, so every caller
                // has to handle a null object.
                Program.Logger.EscribirLog(exc, "No se pudo instanciar el objeto [" + pClass + "]");
                return null;
            }
        }

        #endregion
    }
}
