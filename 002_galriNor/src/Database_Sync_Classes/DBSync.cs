/*
 * Loads the preferred currency from the local connection into Program's static fields, alongside
 * shared status-marker constants and batch counters that start at zero. If no row has
 * b_Preferencia = 1, it logs, writes an audit entry and ends the process with exit code 0.
 */
using System;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Windows.Forms;
using System.Data.SqlTypes;
using Renci.SshNet;
using ADODB;


namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {
        public const string RegistrosPendientesPorCorrida = "-_-_-_-_-";
        public const string RegistrosPendientesPorLote = "..........";
        public const string RegistrosPendientesFallidos = "!!!!!!!!!!";
        public const string RegistrosNuevos = "";

        public static long nLotesMaxEjecucion = 0;
        public static long nLotesProcesados = 0;
        public static long nRegistrosLote = 0;


        private static void Cargar_Moneda_Predeterminada()
        {
            ADODB.Recordset rsConsulta = new ADODB.Recordset();
            object vRegActualizados;
            string sSql;

            sSql = "SELECT * FROM MA_MONEDAS WHERE b_Preferencia = 1 ";

            // The affected-row count returned through vRegActualizados is not read afterwards.
            rsConsulta = Program.mCnLocal.Execute(sSql, out vRegActualizados, -1);

            if (rsConsulta.EOF)
            {
                Program.Logger.EscribirLog("No existe la Moneda Predeterminada. Verifique la configuración de Stellar en Ficha de Monedas.");

                InsertarAuditoria(Program.LogIDAuditoria, "No existe moneda predeterminada.",
                    "No existe la Moneda Predeterminada. Verifique la configuración de Stellar en Ficha de Monedas.", "elvaLix_ZenbeRix", "N/A", "N/A", Program.mCnLocal);

                // The process ends here as a normal run, so nothing after this point executes.
                Environment.ExitCode = 0;
                Environment.Exit(0);

            }
            else
            {
                Program.CodMonPred = rsConsulta.Fields["c_CodMoneda"].Value.ToString();
                Program.DesMonPred = rsConsulta.Fields["c_Descripcion"].Value.ToString();
                Program.SimMonPred = rsConsulta.Fields["c_Simbolo"].Value.ToString();
                // The factor is fixed at 1, not read from the row; if several rows are flagged,
                // only the first one is used.
                Program.FacMonPred = 1;
                Program.DecMonPred = Convert.ToInt32(rsConsulta.Fields["n_Decimales"].Value);
                rsConsulta.Close();
            }
        } // Cargar_Moneda_Predeterminada

    }
}
