/*
 * Opens an ADO connection to the Stellar server's administration database, built from saved
 * settings and the credentials kept in Program. On one particular COM error it tries to obtain new
 * credentials and loops back to reconnect. It first asks the licensing service, once per call,
 * then an external credential helper. Successful credentials are written to Program and to the
 * saved settings, so later calls start with them. Any other failure is logged and ends the loop.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using galriNor.Clases;

namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {
        private static ADODB.Connection ConexionStellar(bool pADO = true)
        {
            ADODB.Connection cn1 = null;
            bool SLMIntentado = false;
            
            // Each pass makes one connection attempt. A `continue` retries with newly obtained
            // credentials, while the final `break` ends the loop after success or any unrecovered
            // error.
            while (true)
            {
                try
                {
                    // A new Connection object is made on each pass, so a retry never reuses one
                    // that failed to open.
                    cn1 = new ADODB.Connection();
                    cn1.ConnectionTimeout = Properties.Settings.Default.Stellar_ConnectionTimeout;
                    cn1.ConnectionString = CadenaConexionADO(Properties.Settings.Default.Stellar_SQLServerName, Properties.Settings.Default.Stellar_Remote_BD_ADM, Program.mStellarDBUser, Program.mStellarDBPass, Properties.Settings.Default.Stellar_TrustedConnection);
                    cn1.Open();
                    // The command timeout is set only after Open succeeds. If Open throws, the
                    // connection keeps its default.
                    cn1.CommandTimeout = Properties.Settings.Default.Stellar_CommandTimeout;
                }
                catch (System.Runtime.InteropServices.COMException comEx)
                {
                    // Only this specific HResult leads to the credential-recovery paths. Every
                    // other COM error goes straight to logging.
                    if (comEx.HResult == -2147217843)
                    {
                        galriNor.Clases.Functions.SQL_Host_Data(galriNor.Properties.Settings.Default.Stellar_SQLServerName);

                        // The licensing service is tried first, once; the credential helper below
                        // is used if it fails, yields no usable login or its login is rejected too.
                        if (!SLMIntentado && Clases.Functions.Inicializar_SLM())
                        {
                            // The flag is set before the login request, so a second pass that hits
                            // the same error skips the licensing service even if this request
                            // fails.
                            SLMIntentado = true;
                            Program.gObjSLM.SLM_Host = Program.SLM_Local_Host;
                            var proc = Program.gObjSLM.GetLogin(Application.ProductName, string.Empty, Properties.Settings.Default.Stellar_CodLocalidad, "Master", string.Empty, string.Empty);
                            if (proc)
                            {
                                dynamic retLogin = Program.gObjSLM.RespObj;
                                FrmAppLink frmMigra = new FrmAppLink();

                                // A code other than "00" clears the stored master credentials. A
                                // "00" whose login or password is undefined leaves them set, falls
                                // through to the credential helper, and saves nothing.
                                if (Program.gObjSLM.Codigo == "00")
                                {
                                    Program.MasterLogin = (string)retLogin.Data.Login;
                                    Program.MasterPassword = (string)retLogin.Data.Password;

                                    if (!Program.MasterLogin.isUndefined() && !Program.MasterPassword.isUndefined())
                                    {
                                        Properties.Settings.Default.MasterLogin = Program.MasterLogin;
                                        Properties.Settings.Default.MasterPassword = Program.MasterPassword;
                                        Properties.Settings.Default.Save();

                                        // The saved settings keep the values returned by the
                                        // service. The values used for the connection are derived
                                        // from them through GetIntStr.
                                        Program.mStellarDBUser = Program.gObjSLM.GetIntStr(Program.MasterLogin, "YOUR_CREDENTIALS_KEY", frmMigra);
                                        Program.mStellarDBPass = Program.gObjSLM.GetIntStr(Program.MasterPassword, "YOUR_CREDENTIALS_KEY", frmMigra);
                                        continue;
                                    }
                                }
                                else
                                {
                                    Program.MasterLogin = string.Empty;
                                    Program.MasterPassword = string.Empty;
                                }
                            }
                        }

                        // The credential helper has no attempt flag. The loop repeats for as long
                        // as it returns a non-empty result that the server rejects.
                        dynamic objSQLSecurity = Functions.SafeCreateObject("SQLSafeGuard.Service", "");
                        if (objSQLSecurity != null)
                        {
                            System.Windows.Forms.MessageBox.Show("Los datos de acceso para la conexión al Servidor de Stellar no estan establecidos o son incorrectos. Se le solicitarán a continuación.");

                            dynamic objAccessValues = objSQLSecurity.RequestAccess(Program.gCodProducto, Program.gNombreProducto, Program.gPK);

                            // A non-empty result is read at indexes zero through three, so at
                            // least four entries are expected.
                            if (objAccessValues.Length > 0)
                            {
                                Program.mStellarDBUser = objAccessValues[0];
                                Program.mStellarDBPass = objAccessValues[1];

                                Properties.Settings.Default.Stellar_SQLUser = objAccessValues[2];
                                Properties.Settings.Default.Stellar_SQLPass = objAccessValues[3];
                                
                                Properties.Settings.Default.Save();
                                continue;
                            }
                            else
                            {
                                Program.Logger.EscribirLog("Los datos de acceso para la conexión al servidor Stellar son incorrectos, Conectando a " + Properties.Settings.Default.Stellar_SQLServerName);
                            }
                        }
                    }

                    // This logs every COM error that did not lead to a retry, including recovery
                    // attempts that produced nothing.
                    Program.Logger.EscribirLog(comEx, "Estableciendo conexión al Servidor Stellar.");
                    Console.WriteLine(comEx);
                }
                catch (Exception ex)
                {
                    Program.Logger.EscribirLog(ex, "Estableciendo conexión al Servidor Stellar.");
                    Console.WriteLine(ex);
                }

                break;
            }

            // When no attempt succeeds, the method returns the last unopened Connection object
            // rather than null.
            return cn1;
        }
    }
}
