/*
 * Opens a SqlClient connection to the remote administrative database and builds ADO connection
 * strings for it. A connection uses integrated security or stored credentials, depending on a
 * setting. On a failed login, a COM security object is asked for new credentials, which are saved
 * to settings before the attempt is repeated; other failures are only logged. If the connection is
 * still not open, the process exits, so a returned connection is open.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using galriNor.Clases;

using ADODB;
using Microsoft.VisualBasic;

namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {

        // Metodos Privados

        private static SqlConnection ConexionStellar()
        {
            SqlConnection Conn = null;

        // Jump target for the retry: each time the security object supplies credentials, control
        // comes back here and connects again with the updated values.
        Reintentar:
            try
            {
                // The trusted-connection setting picks integrated security; otherwise the
                // in-memory user and password held on Program are used, which the retry path below
                // overwrites.
                Conn = Properties.Settings.Default.Stellar_TrustedConnection ?
                            Functions.getAlternateTrustedConnection(Properties.Settings.Default.Stellar_SQLServerName,
                                Properties.Settings.Default.Stellar_Remote_BD_ADM, 30)
                                :
                            Functions.getAlternateConnection(Properties.Settings.Default.Stellar_SQLServerName,
                                Properties.Settings.Default.Stellar_Remote_BD_ADM, Program.mStellarDBUser, Program.mStellarDBPass, 30);
                Conn.Open();
            }
            catch (SqlException sqlex)
            {
                // Only this error number and code pair goes to the credential prompt, and the
                // message shown treats it as missing or wrong login data.
                if (sqlex.Number == 18456 && sqlex.ErrorCode == -2146232060)
                {
                    dynamic mSecurity = Functions.SafeCreateObject("SQLSafeGuard.Service", "");
                    if (mSecurity != null)
                    {
                        MessageBox.Show("Los datos de acceso para la conexión al Servidor de Stellar no estan establecidos o son incorrectos. Se le solicitarán a continuación.");
                        dynamic requestSecurity = mSecurity.RequestAccess(Program.gCodProducto, Program.gNombreProducto, Program.gPK);
                        if (requestSecurity.Length > 0)
                        {
                            // Elements 0 and 1 feed the next connection attempt directly; elements
                            // 2 and 3 are stored in settings and persisted by Save.
                            Program.mStellarDBUser = requestSecurity[0];
                            Program.mStellarDBPass = requestSecurity[1];
                            Properties.Settings.Default.Stellar_SQLUser = requestSecurity[2];
                            Properties.Settings.Default.Stellar_SQLPass = requestSecurity[3];

                            Properties.Settings.Default.Save();

                            goto Reintentar;
                        }
                        else
                        {
                            Program.Logger.EscribirLog("Los datos de acceso para la conexión al servidor Stellar son incorrectos, Conectando a " + Properties.Settings.Default.Stellar_SQLServerName);
                        }
                    }
                }
                // Reached when the error is not the tested login case, no security object was
                // created, or it returned an empty reply.
                Program.Logger.EscribirLog(sqlex, "Estableciendo conexión al Servidor Stellar.");
                Console.WriteLine(sqlex);
            }
            catch (Exception ex)
            {
                Program.Logger.EscribirLog(ex, "Estableciendo conexión al Servidor Stellar.");
                Console.WriteLine(ex);
            }

            // Exits with code 0 rather than returning a closed connection.
            if (Conn.State != ConnectionState.Open)
            {
                Program.Logger.EscribirLog("No se pudo establecer conexión al Servidor Stellar.");
                Environment.Exit(0);
            }

            return Conn;
        }

        private static string CadenaConexionADO(string pServidor, string pBD, string pUser = "SA", string pPassword = "", bool pTrustedConnection = false)
        {
            string _cadena = string.Empty;
            // With user "u" and password "p", the non-trusted branch appends "Persist Security
            // Info=True;User ID=u;Password=p;". If either value fails isUndefined, the password is
            // left out and Persist Security Info is False.
            if (pTrustedConnection)
                _cadena = "Provider=SQLOLEDB.1;Initial Catalog=" + pBD + ";Data Source=" + pServidor + ";Integrated Security=SSPI;";
            else
                _cadena = "Provider=SQLOLEDB.1;Initial Catalog=" + pBD + ";Data Source=" + pServidor + ";" + ((pUser.isUndefined() || pPassword.isUndefined()) ? "Persist Security Info=False;User ID=" + pUser + ";" : "Persist Security Info=True;User ID=" + pUser + ";Password=" + pPassword + ";");
            return _cadena;
        }


    }
}
