/*
 * Each test builds a fresh AgentRun copy, changes INI keys or database rows, and runs the built
 * exe as a separate process. It then checks the exit code, standard output, Log.txt and the SQLite
 * files left in the folder. ModalidadAgente picks the job. Unset, the run connects and reads the
 * preferred currency; "2" takes a run number, replays the local backup and looks for pending
 * sales. Most logged problems still end with exit code 0, so each test checks the log text as
 * well.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace galriNor.Tests
{
    /// <summary>
    /// The agent's jobs as its user runs them: the built exe beside its settings file and the
    /// stand-in database, started from Form1 → Functions.LoadSettings → DBSync.IniciarAgente.
    /// </summary>
    public class AgentJobsTests
    {
        [Fact]
        public void Start_in_mode_1_connects_reads_the_currency_and_exits_0()
        {
            using (var agent = new AgentRun())
            {
                // A clean run exits 0, prints the connection time and leaves no Log.txt, so Log is
                // the empty string.
                var (exitCode, output) = agent.Run();
                Assert.Equal(0, exitCode);
                Assert.Contains("Tiempo de Conexión Stellar:", output);
                Assert.Equal(string.Empty, agent.Log);
            }
        }

        [Fact]
        public void Connection_to_a_catalog_that_cannot_be_reached_is_logged_and_exits_500()
        {
            using (var agent = new AgentRun().Set("Stellar", "Remote_BD_ADM", "NOEXISTE"))
            {
                var (exitCode, _) = agent.Run();
                // 500 & 0xFF is 244, the low byte the process status keeps.
                Assert.Equal(500 & 0xFF, exitCode);   // Environment.Exit(500): Linux keeps the low byte
                Assert.Contains("Estableciendo conexión al Servidor Stellar.", agent.Log);
                Assert.Contains("SQL Server does not exist or access denied", agent.Log);
                Assert.Contains("Conexión al Servidor Stellar en estado no abierto.", agent.Log);
            }
        }

        /// <summary>
        /// Each case breaks one thing: an empty store or warehouse code, a VAT percentage that is
        /// not a number, or no preferred currency once every b_Preferencia is cleared. The agent
        /// logs the message and still exits 0, and the connection time is still printed, so the
        /// check comes after connecting.
        /// </summary>
        [Theory]
        [InlineData("CodLocalidad", "", "", "Codigo de Localidad de Stellar no definida.")]
        [InlineData("CodDeposito", "", "", "Codigo de Almacen / Depósito de Stellar no definido.")]
        [InlineData("Porc_IVA_Predeterminado", "dieciseis", "", "El porcentaje de IVA predeterminado especificado es inválido.")]
        [InlineData("Porc_IVA_Predeterminado", "16", "UPDATE MA_MONEDAS SET b_Preferencia = 0", "No existe la Moneda Predeterminada.")]
        public void Mode_1_logs_and_stops_on_a_missing_code_an_invalid_VAT_or_no_preferred_currency(string Key, string Value, string Sql, string Expected)
        {
            using (var agent = new AgentRun().Set("Stellar", Key, Value))
            {
                // An empty Sql leaves the database untouched.
                if (Sql.Length > 0) agent.Database("VAD10.db", Sql);
                var (exitCode, output) = agent.Run();
                Assert.Equal(0, exitCode);
                Assert.Contains(Expected, agent.Log);
                Assert.Contains("Tiempo de Conexión Stellar:", output);
            }
        }

        [Fact]
        public void Mode_1_audits_the_missing_currency_and_the_failed_audit_is_logged()
        {
            using (var agent = new AgentRun())
            {
                // With no preferred currency the agent tries to write an audit row. That audit
                // fails, and the log entry names the description and the window it was given.
                agent.Database("VAD10.db", "UPDATE MA_MONEDAS SET b_Preferencia = 0");
                agent.Run();
                Assert.Contains("InsertarAuditoria()", agent.Log);
                Assert.Contains("Descripcion=No existe moneda predeterminada.", agent.Log);
                Assert.Contains("Ventana=elvaLix_ZenbeRix", agent.Log);
            }
        }

        [Fact]
        public void Mode_1_with_AutoProcessMasterData_starts_the_program_relative_to_the_exe_folder()
        {
            using (var agent = new AgentRun().Set("Stellar", "AutoProcessMasterData", "1").Set("Stellar", "MasterData_ProcessURL", "procesar.sh"))
            {
                // The script writes this marker, so its presence proves the relative name was
                // found and started.
                string marker = Path.Combine(agent.Folder, "procesado.txt");
                File.WriteAllText(Path.Combine(agent.Folder, "procesar.sh"), "#!/bin/sh\necho ok > '" + marker + "'\n");
                // The copied script gets the execute bit so the agent can start it directly.
                System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(agent.Folder, "procesar.sh")).WaitForExit();

                var (exitCode, _) = agent.Run();
                // Waits up to 50 × 100 ms for the marker, in case the script is still running
                // after the agent exits.
                for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);

                Assert.Equal(0, exitCode);
                Assert.True(File.Exists(marker), agent.Log);
            }
        }

        [Fact]
        public void Mode_1_with_AutoProcessMasterData_hands_a_web_address_on_as_it_is()
        {
            using (var agent = new AgentRun().Set("Stellar", "AutoProcessMasterData", "1").Set("Stellar", "MasterData_ProcessURL", "http://localhost/procesar"))
            {
                var (exitCode, output) = agent.Run();

                Assert.Equal(0, exitCode);
                // A web address is printed unchanged between blank lines instead of being resolved
                // against the folder.
                Assert.Contains("URL:\n\nhttp://localhost/procesar\n", output);
            }
        }

        [Fact]
        public void Mode_2_takes_a_run_number_replays_the_backup_and_looks_for_pending_batches()
        {
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "2"))
            {
                var (exitCode, _) = agent.Run();
                Assert.Equal(0, exitCode);
                // A run number for this field is taken and created at 1. PrepararBD is logged, the
                // backup file ends empty, and the search for pending FOOD sales is reached.
                Assert.Equal(1L, agent.Database("VAD10.db", "SELECT nu_Valor FROM MA_CORRELATIVOS WHERE cu_Campo = 'Corrida_Agente_TorroVel_Subida'"));
                Assert.Contains("PrepararBD:", agent.Log);
                Assert.Equal(0L, agent.Database("galriNor.db", "SELECT COUNT(*) FROM TMP_CONTROL_ENVIO_STELLAR_SAP"));
                Assert.Contains("HayDatosPendientesDeVentasFOOD()", agent.Log);
            }
        }

        [Fact]
        public void Mode_2_in_test_mode_builds_each_day_of_the_range()
        {
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "2").Set("Stellar", "Envio_Ventas_ModalidadTest", "1")
                                             .Set("Stellar", "ControlSync_FechaIni", "20240301").Set("Stellar", "ControlSync_FechaFin", "20240303"))
            {
                agent.Run();
                // Counts one log entry per day read for store 01. The range 20240301 to 20240303
                // includes both ends, giving 3 days, the last being 3 March.
                var days = Regex.Matches(agent.Log, @"mEtapa=Leyendo ventas y devoluciones del día\.\nLocalidad 01\nFecha (\S+)");
                Assert.Equal(3, days.Count);
                Assert.Equal(new DateTime(2024, 3, 3), DateTime.Parse(days[2].Groups[1].Value));
            }
        }

        [Fact]
        public void Mode_2_with_all_three_tax_lists_invalid_logs_and_stops()
        {
            // Only TaxList1 is written, with no colon; the test expects the other two lists to be
            // invalid as shipped. The agent logs and stops before PrepararBD, so galriNor.db is
            // never created.
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "2").Set("Stellar", "TaxList1", "sin-separador"))
            {
                var (exitCode, _) = agent.Run();
                Assert.Equal(0, exitCode);
                Assert.Contains("Datos de asociaciones de Codigos de Impuestos inválidos o no establecidos", agent.Log);
                Assert.DoesNotContain("PrepararBD:", agent.Log);
                Assert.False(File.Exists(Path.Combine(agent.Folder, "galriNor.db")));
            }
        }
    }
}
