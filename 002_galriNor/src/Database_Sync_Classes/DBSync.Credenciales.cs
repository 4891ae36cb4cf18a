/*
 * Loads the database, master and FTP credentials from application settings into static fields on
 * Program at startup. Database credentials are decoded through a SQLSafeGuard.Service object
 * unless the settings hold a local SA login with no password. A defined master login and password
 * then replace the database credentials with values derived through gObjSLM. When both master
 * settings are "*", the master pair is first requested from the SLM host and saved back to
 * settings. FTP credentials are decoded the same way, and a missing SafeGuard component ends the
 * process.
 */
using galriNor.Clases;
using System;
using System.Windows.Forms;

namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {
        /// <summary>
        /// Later steps overwrite earlier ones: the database fields set from settings can be
        /// replaced by master-derived values.
        /// </summary>
        private static void RecuperacionInicialDeCredenciales()
        {
            dynamic objProxyGuard = null;

            Program.mStellarDBUser = Properties.Settings.Default.Stellar_SQLUser;
            Program.mStellarDBPass = Properties.Settings.Default.Stellar_SQLPass;
            // The comparison ignores case, so "sa" or "SA" with an empty password keeps the
            // settings values as they are and needs no SafeGuard component.
            if (String.Compare(Program.mStellarDBUser, "SA", true) == 0 && Program.mStellarDBPass.Length == 0)
            {
                //No es necesario recuperar las credenciales.  Se trata de una instalación local con SA.
            }
            else
            {
                // A null result is treated as the component being unavailable.
                objProxyGuard = Functions.SafeCreateObject("SQLSafeGuard.Service");

                if (objProxyGuard != null)
                {
                    Program.mStellarDBUser = objProxyGuard.Decode(Program.gCodProducto, Program.gNombreProducto, Program.gPK, Program.mStellarDBUser);
                    Program.mStellarDBPass = objProxyGuard.Decode(Program.gCodProducto, Program.gNombreProducto, Program.gPK, Program.mStellarDBPass);
                }
                else
                {
                    Program.Logger.EscribirLog("Error de autenticación. Debe instalar y registrar el componente DLL SQLSafeGuard.");
                    // The process ends with exit code 0 after only writing a log entry.
                    Environment.Exit(0);
                }
            }


            Program.MasterLogin = Properties.Settings.Default.MasterLogin;
            Program.MasterPassword = Properties.Settings.Default.MasterPassword;


            FrmAppLink oFrmLink = new FrmAppLink();
            
            // Both master values must be defined; otherwise the database credentials decoded above
            // stay in use.
            if (!Program.MasterLogin.isUndefined() && !Program.MasterPassword.isUndefined())
            {
                // "*" in both settings means the master pair is fetched from the SLM host instead
                // of being read from settings.
                if (Program.MasterLogin.Trim().Equals("*") && Program.MasterPassword.Trim().Equals("*"))
                {
                    Functions.SQL_Host_Data(Properties.Settings.Default.Stellar_SQLServerName);
                    if (Functions.Inicializar_SLM())
                    {
                        Program.gObjSLM.SLM_Host = Program.SLM_Local_Host;
                        if (Program.gObjSLM.GetLogin(
                            System.Windows.Forms.Application.ProductName, String.Empty, Properties.Settings.Default.Stellar_CodLocalidad,
                            "Master", String.Empty, String.Empty))
                        {
                            dynamic objRespSLM = Program.gObjSLM.RespObj;
                            // Only code "00" counts as success; any other code, or a failed
                            // GetLogin, clears both master values and leaves the database
                            // credentials decoded above in place.
                            if (Program.gObjSLM.Codigo == "00")
                            {
                                Program.MasterLogin = objRespSLM.Data.Login;
                                Program.MasterPassword = objRespSLM.Data.Password;
                                if (!Program.MasterLogin.isUndefined() && !Program.MasterPassword.isUndefined())  //Debería de recuperar siempre pareja de usuario y clave
                                {
                                    //Autoguardar las credenciales del "Master"
                                    Properties.Settings.Default.MasterLogin = Program.MasterLogin;
                                    Properties.Settings.Default.MasterPassword = Program.MasterPassword;
                                    // Saving replaces the "*" settings with the returned pair, so
                                    // the next start takes the stored-credentials branch below and
                                    // skips this lookup.
                                    Properties.Settings.Default.Save();


                                    // The database login and password are derived from the master
                                    // pair with the same key and form, replacing the
                                    // SafeGuard-decoded values.
                                    Program.mStellarDBUser = Program.gObjSLM.GetIntStr(
                                           Program.MasterLogin, "YOUR_LINK_KEY_HERE", oFrmLink);
                                    Program.mStellarDBPass = Program.gObjSLM.GetIntStr(
                                            Program.MasterPassword, "YOUR_LINK_KEY_HERE", oFrmLink);
                                }
                            }
                            else
                            {
                                Program.MasterLogin = String.Empty;
                                Program.MasterPassword = String.Empty;
                            }
                        }
                        else
                        {
                            Program.MasterLogin = String.Empty;
                            Program.MasterPassword = String.Empty;
                        }
                        // gObjSLM is cleared whether or not the lookup succeeded.
                        Program.gObjSLM = null;
                    }
                }
                else
                {
                    // Stored master values are used directly; if initialization fails, the
                    // database credentials from above are kept.
                    if (Functions.Inicializar_SLM())
                    {
                        Program.mStellarDBUser = Program.gObjSLM.GetIntStr(
                               Program.MasterLogin, "YOUR_LINK_KEY_HERE", oFrmLink);
                        Program.mStellarDBPass = Program.gObjSLM.GetIntStr(
                                Program.MasterPassword, "YOUR_LINK_KEY_HERE", oFrmLink);
                        Program.gObjSLM = null;
                    }
                }
            }


            Program.mUserFTP = Properties.Settings.Default.FTP_User;
            Program.mPassFTP = Properties.Settings.Default.FTP_Pwd;
            // A new SafeGuard object is created here, so even the local SA path, which skipped it
            // above, exits when the component is missing.
            objProxyGuard = Functions.SafeCreateObject("SQLSafeGuard.Service");
            if (objProxyGuard != null)
            {
                Program.mUserFTP = objProxyGuard.Decode(Program.gCodProducto, Program.gNombreProducto, Program.gPK, Program.mUserFTP);
                Program.mPassFTP = objProxyGuard.Decode(Program.gCodProducto, Program.gNombreProducto, Program.gPK, Program.mPassFTP);
                // An undefined decoded value becomes "*", so neither FTP field is left undefined
                // after this block.
                if (Program.mUserFTP.isUndefined())
                    Program.mUserFTP = "*";
                if (Program.mPassFTP.isUndefined())
                    Program.mPassFTP = "*";
            }
            else
            {
                Program.Logger.EscribirLog("Error de autenticación. Debe instalar y registrar el componente DLL SQLSafeGuard.");
                Environment.Exit(0);
            }
           
        }

        
       
    }
}
