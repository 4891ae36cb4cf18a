/*
 * Runs one agent pass. It recovers credentials, opens the ADODB connection through ConexionStellar
 * and publishes it in Program.mCnLocal, then branches on the ModalidadAgente setting. Mode "1"
 * validates the location, warehouse and default VAT settings, loads the default currency and
 * updates pending master data. Mode "2" validates location codes, reserves a run correlative,
 * parses three tax association lists, prepares the remote databases with PrepararBD and
 * synchronizes sales. Mode "T" tests an SFTP upload through Connect_Sftp. Failures are logged and
 * audited through InsertarAuditoria using Program.mCnLocal, and IniciarAgente's finally block
 * closes the ADODB connection.
 */
using ADODB;
using galriNor.Clases;
using Microsoft.VisualBasic;
using System;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {
        /// <summary>
        /// Opens a SQLite connection with the local app database connection string. On failure it
        /// logs, audits through Program.mCnLocal and writes to the console, then still returns the
        /// object. That object is unopened if Open failed, and null if the constructor itself
        /// threw, so callers must check its state.
        /// </summary>
        private static SQLiteConnection ConexionAppDB()
        {
            SQLiteConnection oCn = null;
            try
            {
                oCn = new SQLiteConnection();
                oCn.ConnectionString = Functions.GetAppLocalDBConnectionString();
                oCn.Open();
            }
            catch(Exception ex)
            {
                Program.Logger.EscribirLog(ex, "Estableciendo conexión a Local App DB.");
                DBSync.InsertarAuditoria(Program.LogIDAuditoria, "Error Conexion LocalAppDB", "Estableciendo conexión a Local App DB.",
                    "ConexionAppDB()", "N/A", "N/A", Program.mCnLocal);
                Console.WriteLine(ex);
            }
            return oCn;
        }

        /// <summary>
        /// Metodo Principal
        /// </summary>
        public static void IniciarAgente()
        {
            // Declared outside the try so the finally block can close whatever connection was
            // obtained, including after an early return.
            ADODB.Connection oCn = null;
            SQLiteConnection oCn2 = null;

            try
            {
                /// <summary>
                /// Antes de todo, primero que todo, chequear archivo de credenciales y cuales son validos para la BD y el SFTP
                /// </summary>
                RecuperacionInicialDeCredenciales();

                // Inicio and Fin only time the connection attempt for the console message below.
                DateTime Inicio = DateTime.Now;
                // The database names are copied into Program fields before connecting, because
                // PrepararBD builds its bracketed three-part table names from them.
                Program.Srv_Remote_BD_ADM = Properties.Settings.Default.Stellar_Remote_BD_ADM;
                Program.Srv_Remote_BD_POS = Properties.Settings.Default.Stellar_Remote_BD_POS;
                
                // Stored in Program.mCnLocal right away, so audit calls in the checks below and in
                // the catch block use this connection.
                oCn = ConexionStellar(true);
                Program.mCnLocal = oCn;

                DateTime Fin = DateTime.Now;
                Console.WriteLine(Functions.CustomDurationES(Fin - Inicio, "Tiempo de Conexión Stellar: ", "FULL"));

                if (oCn == null)
                {
                    Program.Logger.EscribirLog("Conexión al Servidor Stellar no disponible / Timeout.");
                    // Environment.Exit ends the process immediately with code 500, and the finally
                    // block below does not run.
                    Environment.Exit(500);
                }

                // State is compared as an Int32 because Equals on the boxed state value only
                // matches a value of the same type.
                if (!oCn.State.Equals(Convert.ToInt32(ObjectStateEnum.adStateOpen)))
                {
                    Program.Logger.EscribirLog("Conexión al Servidor Stellar en estado no abierto.");
                    Environment.Exit(500);
                }



                Inicio = DateTime.Now;

                // ModalidadAgente is compared as a string. A value other than "1", "2" or "T" does
                // nothing beyond connecting and closing.
                if (Properties.Settings.Default.ModalidadAgente.Equals("1"))
                {
                    if (Properties.Settings.Default.Stellar_CodLocalidad.isUndefined())
                    {
                        Program.Logger.EscribirLog("Codigo de Localidad de Stellar no definida. Verifique los parámetros en el archivo Stellar.Config");
                        // Each return here still passes through the finally block, which closes
                        // the connection.
                        return;
                    }
                    
                    if (Properties.Settings.Default.Stellar_CodDeposito.isUndefined())
                    {
                        Program.Logger.EscribirLog("Codigo de Almacen / Depósito de Stellar no definido. Verifique los parámetros en el archivo Stellar.Config");
                        return;
                    }

                    // A value of "*" skips the check. Any other value must pass
                    // Information.IsNumeric, so "16" continues and "abc" stops the run.
                    if (!Properties.Settings.Default.Stellar_IVA_Predeterminado.Equals("*"))
                    {
                        if (!Information.IsNumeric(Properties.Settings.Default.Stellar_IVA_Predeterminado))
                        {
                            Program.Logger.EscribirLog("El porcentaje de IVA predeterminado especificado es inválido. Verifique la configuración del Setup.ini.");
                            return;
                        }
                    }

                    Cargar_Moneda_Predeterminada();

                    /// <summary>
                    /// Chequear y actualizar BD ADM y POS
                    /// </summary>
                    ActualizarDatosMaestrosPendientes();
                }
                else if (Properties.Settings.Default.ModalidadAgente.Equals("2"))
                {
                    if (Properties.Settings.Default.Stellar_CodLocalidad.isUndefined())
                    {
                        Program.Logger.EscribirLog("Codigo de Localidad de Stellar no definida. Verifique los parámetros en el archivo Stellar.Config");
                        return;
                    }

                    if (Properties.Settings.Default.SAP_CodLocalidad.isUndefined())
                    {
                        Program.Logger.EscribirLog("Codigo de Localidad de SAP no definida. Verifique los parámetros en el archivo Stellar.Config");
                        return;
                    }

                    // A run correlative is reserved on the open connection. If none comes back,
                    // the exception thrown below is logged and audited by the outer catch.
                    Program.gCorrelativo = Functions.Correlativo(oCn, "Corrida_Agente_TorroVel_Subida", "");
                    if (!Program.gCorrelativo.isUndefined())
                    {
                        Program.TaxList1 = Functions.ConvertirCadenadeAsociacion(Properties.Settings.Default.TaxList1);
                        Program.TaxList2 = Functions.ConvertirCadenadeAsociacion(Properties.Settings.Default.TaxList2);
                        Program.TaxList3 = Functions.ConvertirCadenadeAsociacion(Properties.Settings.Default.TaxList3);

                        // The run continues when at least one of the three lists parses; only all
                        // three being null stops it.
                        if (Program.TaxList1 == null && Program.TaxList2 == null && Program.TaxList3 == null)
                        {
                            Program.Logger.EscribirLog("Datos de asociaciones de Codigos de Impuestos inválidos o no establecidos");
                            DBSync.InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Datos de asociaciones de Codigos de Impuestos inválidos o no establecidos",
                                    "DBSync.IniciarAgente()", "Ejecucion Agente", Program.gCorrelativo, string.Empty, "Validacion Stellar", Program.mCnLocal);
                            return;
                        }
                        // The batch limit is set before PrepararBD and the sales synchronization
                        // run.
                        nLotesMaxEjecucion = Properties.Settings.Default.nLotesCorrida;
                        /// <summary>
                        /// Chequear y actualizar BD ADM y POS
                        /// </summary>
                        bool RequerimientosOk = PrepararBD(ref oCn);

                        Cargar_Moneda_Predeterminada();

                        SincronizarVentasFOOD();
                    }
                    else
                    {
                        throw new Exception("Falla al obtener correlativo de ejecución de Agente.");
                    }
                }
                else if (Properties.Settings.Default.ModalidadAgente.Equals("T"))
                {
                    // Only the SFTP protocol is tested; for any other protocol nothing happens
                    // before the exit.
                    if(Clases.StringExtensions.EqualsIgnoreCase(Properties.Settings.Default.FTP_Protocol, "SFTP"))
                    {
                        Connect_Sftp();
                    }
                    else
                    {

                    }
                    // Test mode ends the process with exit code 0, whatever Connect_Sftp returned.
                    Environment.Exit(0);
                    Program.mCnAppDB = ConexionAppDB();
                    oCn2 = Program.mCnAppDB;
                }
            }
            catch (Exception ex)
            {
                // Program.gCorrelativo may still be unset here if the failure happened before the
                // correlative was reserved.
                Program.Logger.EscribirLog(ex, "Ejecutando Agente.");
                DBSync.InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Ejecutando Agente.",
                        "DBSync.IniciarAgente()", "Corrida Agente", Program.gCorrelativo, Program.mCnLocal);
            }
            finally
            {
                // IsNull guards the case where ConexionStellar returned nothing. Only an open
                // connection is closed.
                if (!oCn.IsNull() && !oCn.State.Equals(Convert.ToInt32(ObjectStateEnum.adStateClosed)))
                    oCn.Close();
            }
        }

        /// <summary>
        /// Siguiendo el ejemplo dado en: https://sshnet.codeplex.com/discussions/567360
        /// Implementación exitosa para transferencia a FTP/FTPS/SFTP
        /// </summary>
        /// <returns></returns>
         static bool Connect_Sftp()
        {
            // Resultado becomes true only after the test upload completes. Conectado tells the
            // finally block whether Disconnect is needed.
            var Resultado = false;
            var Conectado = false;
            Renci.SshNet.SftpClient SftpCliente = null;

            // The loop repeats only through the continue after new credentials are obtained; every
            // other path reaches the break.
            while (true)
            {
                try
                {
                    /// Required if using connection auth
                    var connInfo = new Renci.SshNet.PasswordConnectionInfo(
                        Properties.Settings.Default.FTP_Host,
                        Convert.ToInt32(Properties.Settings.Default.FTP_Port), Program.mUserFTP, Program.mPassFTP);

                    // A negative setting leaves the library's default timeout. The value is in
                    // milliseconds, so 30000 gives 30 seconds.
                    if (!(Properties.Settings.Default.FTP_ConnectionTimeout < 0))
                        connInfo.Timeout = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(Properties.Settings.Default.FTP_ConnectionTimeout));

                    // The host key handler is attached before Connect, so the fingerprint check
                    // runs during the handshake.
                    SftpCliente = new Renci.SshNet.SftpClient(connInfo);
                    // The server's host key must match the SHA-256 fingerprint kept in [FTP] HostKey.
                    // While that is empty, the first key seen is trusted and kept there.
                    SftpCliente.HostKeyReceived += (sender, e) =>
                    {
                        if (Properties.Settings.Default.FTP_HostKey.isUndefined())
                        {
                            Properties.Settings.Default.FTP_HostKey = e.FingerPrintSHA256;
                            Properties.Settings.Default.PropertyValues["FTP_HostKey"].KeepValue();
                        }
                        e.CanTrust = e.FingerPrintSHA256.Equals(Properties.Settings.Default.FTP_HostKey);
                    };
                    SftpCliente.Connect();
                    Conectado = true;

                    // Program.gPath is concatenated directly, so it must end with a path
                    // separator. A missing file raises an exception in the general catch, and
                    // Resultado stays false.
                    var localFile = Program.gPath + "TestBigFile.Config"; /// Archivo que no se va a subir realmente; solo comprobar que puede subir algo grande
                    using (Stream fs = File.OpenRead(localFile))
                    {
                        // This operation timeout covers the upload. It follows the same rule as
                        // the connection timeout: negative means the library default.
                        if(!(Properties.Settings.Default.FTP_UploadTimeout < 0))
                            SftpCliente.OperationTimeout = new TimeSpan(0, 0, 0, 0, Convert.ToInt32(Properties.Settings.Default.FTP_UploadTimeout));
                            
                            // The remote path is joined with a slash, the SFTP separator. The true
                            // argument overwrites an existing remote file.
                            SftpCliente.UploadFile(fs, Properties.Settings.Default.FTP_UploadContentBaseDir + "/TestBigFile.Config", true,
                            x =>
                            {
                                Console.WriteLine("Bytes Sent / Progress: " + x);
                            });                    
                    }
                    Console.WriteLine("Upload Complete");

                    // The success path disconnects and disposes the client itself, then clears
                    // Conectado and SftpCliente so the finally block does nothing more.
                    Resultado = true;
                    SftpCliente.Disconnect();
                    SftpCliente.Dispose();
                    Conectado = false;
                    SftpCliente = null;
                }
                catch (Renci.SshNet.Common.SshAuthenticationException)
                {
                    // On an authentication failure, a COM object is created by its ProgID and
                    // asked for new credentials.
                    dynamic Resp = Functions.SafeCreateObject("SQLSafeGuard.Service", "");

                    MessageBox.Show("Los datos de acceso para la conexión al Servidor SFTP no estan establecidos o son incorrectos. Se le solicitarán a continuación.");

                    // The returned array is used by position. Items 0 and 1 become the in-memory
                    // user and password read by the next PasswordConnectionInfo. Items 2 and 3 are
                    // written to the saved settings.
                    Resp = Resp.RequestAccess(Program.gCodProducto, Program.gNombreProducto, Program.gPK);
                    if(Resp.Length > 0)
                    {
                        Program.mUserFTP = Resp[0];
                        Program.mPassFTP = Resp[1];
                        Properties.Settings.Default.FTP_User = Resp[2];
                        Properties.Settings.Default.FTP_Pwd = Resp[3];
                        Properties.Settings.Default.Save();
                        // continue runs the finally block first and then repeats the whole attempt
                        // with the new credentials. An empty answer falls through to the log line
                        // and ends the loop.
                        continue;
                    }

                    Program.Logger.EscribirLog("Los datos de acceso para la conexión al servidor SFTP son incorrectos, Conectando a " + Properties.Settings.Default.FTP_Host);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged and not retried, and Resultado stays false.
                    Program.Logger.EscribirLog(ex, "Comprobando conexión SFTP.");
                    Console.WriteLine(ex); 
                }
                finally
                {
                    // Only disconnects when a failure happened after Connect succeeded. A client
                    // left from a failed attempt is released before any retry.
                    if (!SftpCliente.IsNull() && Conectado)
                    {
                        SftpCliente.Disconnect();
                    }
                    if (!SftpCliente.IsNull()) SftpCliente.Dispose();
                }
                break;
            }
            return Resultado;
        }

        /// <summary>
        /// Doubles each closing bracket so a name can sit inside [ ] in T-SQL. For example,
        /// Ventas]X becomes Ventas]]X, and null becomes an empty string.
        /// </summary>
        private static string EscaparIdentificadorSQL(string pNombre)
        {
            return (pNombre ?? string.Empty).Replace("]", "]]");
        }

        /// <summary>
        /// Descripción: Método que chequea los datos requeridos por el agente en el ZALLALOR ADMIN y el ZALLALOR POS
        /// ENTRADA: pCn: Objeto de Conexión
        /// </summary>
        /// <param name="pCn">Obj. Conexion</param>
        /// <returns>bool ok</returns>
        public static bool PrepararBD(ref ADODB.Connection pCn)
        {
            // Each step checks before altering or inserting, so rerunning the whole block after a
            // partial failure does not repeat completed changes.
            var Resultado = true;
            dynamic RecordsAffected;
            var TimeOutRespaldo = 0;
            bool ReintentadoConexion = false;

            // The configured timeout is saved so it can be restored on both the success and
            // failure paths after being set to 0 below.
            TimeOutRespaldo = Properties.Settings.Default.Stellar_CommandTimeout;

            while (true)
            {
                try
                {
                    Resultado = true;
                    // In ADO, a CommandTimeout of 0 means no limit, so the schema changes can run
                    // as long as needed.
                    pCn.CommandTimeout = 0;
                    // Adds cs_Sync_SxS when it is missing. The default of '' is what lets a NOT
                    // NULL column be added to a table that already has rows.
                    if (!Functions.ExisteCampoTabla("cs_Sync_SxS", "MA_PAGOS", ref pCn, Program.Srv_Remote_BD_POS)) 
                    {
                        /// <summary>
                        /// No se especifica por que el primero siempre es el principal. Cuando es << remoto >>, no tiene el 
                        /// campo actualizado
                        /// </summary>
                        pCn.Execute("ALTER TABLE [" + EscaparIdentificadorSQL(Program.Srv_Remote_BD_POS) + "].[DBO].[MA_PAGOS]\n" +
                            "ADD cs_Sync_SxS NVARCHAR(50) NOT NULL CONSTRAINT\n" +
                            "[MA_PAGOS_DEFAULT_cs_Sync_SxS] DEFAULT ('')", out RecordsAffected, -1);
                    }
                    
                    ///------- Inserta tipo de auditoria del agente como default, se inserta solo si no existe
                    pCn.Execute("IF NOT EXISTS(SELECT * FROM [" + EscaparIdentificadorSQL(Program.Srv_Remote_BD_ADM) + "].[DBO].[MA_AUDITORIAS_TIPOS] WHERE ID = " + Program.LogIDAuditoria + ")\n" +
                        "INSERT INTO [" + EscaparIdentificadorSQL(Program.Srv_Remote_BD_ADM) + "].[DBO].[MA_AUDITORIAS_TIPOS] (ID, Descripcion, DescResourceID)\n" +
                        "SELECT " + Program.LogIDAuditoria + " AS ID, 'Log Error / Evento galriNor', 0 AS DescResourceID\n", out RecordsAffected, -1);

                    // The same pattern adds CodigoRetorno and then AccionRealizada to the audit
                    // table. Both are NOT NULL columns with an empty-string default.
                    if (!Functions.ExisteCampoTabla("CodigoRetorno", "MA_AUDITORIAS", ref pCn, Program.Srv_Remote_BD_ADM ?? string.Empty)) 
                    {
                        pCn.Execute("ALTER TABLE [" + EscaparIdentificadorSQL(Program.Srv_Remote_BD_ADM) + "].[DBO].[MA_AUDITORIAS]\n" +
                            "ADD CodigoRetorno NVARCHAR(255) NOT NULL CONSTRAINT \n" +
                            "[MA_AUDITORIAS_DEFAULT_CodigoRetorno] DEFAULT ('')", out RecordsAffected, -1);
                    }

                    if (!Functions.ExisteCampoTabla("AccionRealizada", "MA_AUDITORIAS", ref pCn, Program.Srv_Remote_BD_ADM ?? string.Empty)) 
                    {
                        pCn.Execute("ALTER TABLE [" + EscaparIdentificadorSQL(Program.Srv_Remote_BD_ADM) + "].[DBO].[MA_AUDITORIAS]\n" +
                            "ADD AccionRealizada NVARCHAR(255) NOT NULL CONSTRAINT \n" +
                            "[MA_AUDITORIAS_DEFAULT_AccionRealizada] DEFAULT ('')", out RecordsAffected, -1);
                    }

                    /// <summary>
                    /// Retornar timeout al valor original
                    /// </summary>
                    pCn.CommandTimeout = TimeOutRespaldo;
                    // Reached only when every step succeeded, so the result is true.
                    return Resultado;
                }
                catch (Exception ex)
                {
                    // The timeout is restored before logging, so the connection is left as it was
                    // found even when the preparation fails.
                    pCn.CommandTimeout = TimeOutRespaldo;
                    Resultado = false;
                    Program.Logger.EscribirLog(ex, "PrepararBD:");
                    DBSync.InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Ejecutando validaciones y requerimientos de Base de Datos.",
                            "DBSync.PrepararBD()", "Servidor Stellar", Properties.Settings.Default.Stellar_SQLServerName, ex.HResult.ToString() + "|" + ex.Message, "PrepararBD", Program.mCnLocal);
                    // Allows exactly one retry of the whole preparation. A second failure returns
                    // false without trying again.
                    if (!ReintentadoConexion)
                    {
                        ReintentadoConexion = true;
                        continue;
                    }
                    // Reached on the second failure, returning false.
                    return Resultado;
                }
            }
        }
    }
}
