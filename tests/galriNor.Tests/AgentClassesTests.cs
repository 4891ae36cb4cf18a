/*
 * Calls the agent's own classes inside the test process. Settings.Default and the static fields of
 * Program are shared by every test here, so each test sets the values it reads, and the INI test
 * restores what it changed. Private static methods of DBSync are reached by reflection through
 * RunPrivate. Tests that need data build an AgentRun folder and open an ADODB connection on it;
 * rows written through that connection are then read back from the folder's SQLite files.
 */
using System;
using System.IO;
using System.Reflection;
using QuickSettings = AgentSyncWebExistencia.Clases.QuickSettings;
using galriNor.Clases;
using galriNor.Database_Sync_Classes;
using galriNor.Properties;
using Xunit;

namespace galriNor.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the agent's classes in this process, on the stand-ins.
    /// </summary>
    public class AgentClassesTests
    {
        /// <summary>
        /// Reflection wraps any exception the agent throws in TargetInvocationException. The inner
        /// one is rethrown so the test reports the agent's own error. A wrong method name makes
        /// GetMethod return null and fails with NullReferenceException.
        /// </summary>
        private static void RunPrivate(string Method)
        {
            try
            {
                typeof(DBSync).GetMethod(Method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Data Source is the AgentRun folder and Initial Catalog is VAD10. The later queries on
        /// VAD10.db in that folder show the writes land there.
        /// </summary>
        private static ADODB.Connection Open(AgentRun agent)
        {
            var cn = new ADODB.Connection { ConnectionString = "Provider=SQLOLEDB.1;Initial Catalog=VAD10;Data Source=" + agent.Folder + ";" };
            cn.Open();
            return cn;
        }

        [Fact]
        public void LoadSettings_reads_the_INI_with_1_and_0_as_booleans_keeps_defaults_and_KeepValue_writes_back()
        {
            using (var agent = new AgentRun().Set("Stellar", "TrustedConnection", "1").Set("Stellar", "DebugMode", "0")
                                             .Set("Stellar", "CommandTimeout", "45").Set("SAP", "CodLocalidad", "S01"))
            {
                // FilePath is static and shared, so it is pointed at the copy here and put back in
                // finally for the other tests.
                string saved = QuickSettings.FilePath;
                QuickSettings.FilePath = Path.Combine(agent.Folder, "Stellar.Config");
                try
                {
                    // Drops the Remote_BD_POS line so LoadSettings must keep its default "VAD20"
                    // for that key. The file uses "\n" line endings.
                    File.WriteAllText(QuickSettings.FilePath, File.ReadAllText(QuickSettings.FilePath).Replace("Remote_BD_POS=VAD20\n", ""));
                    Functions.LoadSettings();

                    // "1" reads as true and "0" as false, and "45" becomes the int 45. The same
                    // key, CodLocalidad, keeps "01" under Stellar while SAP gets "S01", so
                    // sections are read apart.
                    Assert.True(Settings.Default.Stellar_TrustedConnection);
                    Assert.False(Settings.Default.DebugMode);
                    Assert.Equal(45, Settings.Default.Stellar_CommandTimeout);
                    Assert.Equal("01", Settings.Default.Stellar_CodLocalidad);
                    Assert.Equal("S01", Settings.Default.SAP_CodLocalidad);
                    Assert.Equal("VAD20", Settings.Default.Stellar_Remote_BD_POS);

                    Settings.Default.ModalidadAgente = "T";
                    // KeepValue writes the changed property back into the INI at FilePath as a
                    // "key=value\n" line.
                    Settings.Default.PropertyValues["ModalidadAgente"].KeepValue();
                    Assert.Contains("ModalidadAgente=T\n", File.ReadAllText(QuickSettings.FilePath));
                }
                finally
                {
                    QuickSettings.FilePath = saved;
                    // Settings.Default outlives this test, so the true read from the INI is undone
                    // for the others.
                    Settings.Default.Stellar_TrustedConnection = false;
                }
            }
        }

        [Fact]
        public void Credentials_keep_SA_ask_the_licence_for_star_and_make_undefined_FTP_values_star()
        {
            Settings.Default.Stellar_SQLServerName = "servidor\\INSTANCIA,1433";
            Settings.Default.Stellar_SQLUser = "SA";
            Settings.Default.Stellar_SQLPass = "";
            Settings.Default.MasterLogin = "*";
            Settings.Default.MasterPassword = "*";
            Settings.Default.FTP_User = "";
            Settings.Default.FTP_Pwd = "clave";
            Program.SLM_Local_Host = string.Empty;

            RunPrivate("RecuperacionInicialDeCredenciales");

            Assert.Equal("SA", Program.mStellarDBUser);
            Assert.Equal("", Program.mStellarDBPass);
            Assert.Equal("servidor", Program.SQLHost);
            Assert.Equal("INSTANCIA", Program.InstanceName);
            Assert.Equal("http://servidor:8999/Credentials", Program.SLM_Local_Host);
            Assert.Equal("*", Program.MasterLogin);
            Assert.Equal("*", Program.mUserFTP);
            Assert.Equal("clave", Program.mPassFTP);
        }

        [Fact]
        public void Credentials_other_than_SA_are_decoded_by_the_guard_and_a_refused_licence_keeps_the_pair()
        {
            // For a user other than SA, the pair goes through SQLSafeGuard.Service.Decode. That
            // method returns the value it is given, so "secreto" arrives unchanged.
            Settings.Default.Stellar_SQLUser = "usuario";
            Settings.Default.Stellar_SQLPass = "secreto";
            Settings.Default.MasterLogin = "maestro";
            Settings.Default.MasterPassword = "clave-maestra";
            // With gObjSLM null the method creates the licence object itself. Cls_SLM's Prop_TCX
            // is always empty, so the licence refuses and the configured pair is kept.
            Program.gObjSLM = null;

            RunPrivate("RecuperacionInicialDeCredenciales");

            Assert.Equal("usuario", Program.mStellarDBUser);
            Assert.Equal("secreto", Program.mStellarDBPass);
            Assert.Equal("maestro", Program.MasterLogin);
            Assert.Equal("InterfazStellarLicenseManager.Cls_SLM", ((object)Program.gObjSLM).GetType().FullName);
        }

        [Fact]
        public void Correlativo_creates_the_row_at_1_in_its_format_and_then_increments_it()
        {
            using (var agent = new AgentRun())
            {
                ADODB.Connection cn = Open(agent);
                // A missing row is created at 1. With an empty format it is written with ten
                // digits. The second call on the same field asks for "000" but still gets ten
                // digits, because the format stored at creation wins. A new field created with
                // "000" gives "001".
                Assert.Equal("0000000001", Functions.Correlativo(cn, "Corrida_Prueba", ""));
                Assert.Equal("0000000002", Functions.Correlativo(cn, "Corrida_Prueba", "000"));
                Assert.Equal("001", Functions.Correlativo(cn, "Otra_Corrida", "000"));
                cn.Close();
                Assert.Equal("0000000000", agent.Database("VAD10.db", "SELECT cu_Formato FROM MA_CORRELATIVOS WHERE cu_Campo = 'Corrida_Prueba'"));
            }
        }

        [Fact]
        public void Tax_association_lists_parse_key_colon_value_pairs_and_invalid_ones_are_null()
        {
            // Each entry splits at its first colon only, so "R:2:a" maps R to "2:a". The repeated
            // G keeps its first value "1", leaving two keys. An empty string gives null, and a
            // single entry without a colon makes the whole result null.
            var list = Functions.ConvertirCadenadeAsociacion("G:1|R:2:a|G:9");
            Assert.Equal("1", list["G"]);
            Assert.Equal("2:a", list["R"]);
            Assert.Equal(2, list.Count);
            Assert.Null(Functions.ConvertirCadenadeAsociacion(""));
            Assert.Null(Functions.ConvertirCadenadeAsociacion("G:1|sin-separador"));
        }

        [Fact]
        public void ExisteTabla_answers_from_the_catalog_of_tables()
        {
            using (var agent = new AgentRun())
            {
                ADODB.Connection cn = Open(agent);
                object rows;
                // Attaches an in-memory database named INFORMATION_SCHEMA and fills its TABLES
                // with the names in sqlite_master. ExisteTabla's catalog lookup then sees exactly
                // the tables of VAD10.db.
                cn.Execute("ATTACH DATABASE ':memory:' AS INFORMATION_SCHEMA", out rows);
                cn.Execute("CREATE TABLE INFORMATION_SCHEMA.TABLES AS SELECT name AS Table_Name FROM main.sqlite_master WHERE type = 'table'", out rows);

                Assert.True(Functions.ExisteTabla("MA_MONEDAS", ref cn));
                Assert.False(Functions.ExisteTabla("NO_EXISTE", ref cn));
                cn.Close();
            }
        }

        [Fact]
        public void A_null_database_field_takes_the_default_value()
        {
            // DBNull gives the default. Any other value comes back as it is, so 5L stays a long.
            Assert.Equal(0, Functions.isDBNull(DBNull.Value, 0));
            Assert.Equal(5L, Functions.isDBNull(5L, 0));
        }

        [Fact]
        public void The_local_backup_is_replayed_into_the_server_table_once_per_store_day_and_removed()
        {
            using (var agent = new AgentRun())
            {
                // The backup is read from galriNor.db beside the test assembly. It is deleted
                // first so only the three rows below are present.
                string backup = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "galriNor.db");
                File.Delete(backup);
                // Store 01 has two rows for 2024-03-05, with closings 0000000007 and 0000000008,
                // and store 02 has one row for 2024-03-06. After the replay the server holds two
                // FOOD rows, one per store and day. Store 01 keeps 0000000007, its date is stored
                // as '20240305', and the backup is left empty.
                agent.Database(backup, "CREATE TABLE TMP_CONTROL_ENVIO_STELLAR_SAP (Origen TEXT, CodLocalidad TEXT, Concepto TEXT, CorrelativoDocumento TEXT, FechaCierre TEXT, CorrelativoCierre TEXT, ProcesadoEn TIMESTAMP, XMLEnviado TEXT, XMLDebug TEXT); " +
                    "INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, FechaCierre, CorrelativoCierre, XMLEnviado) VALUES " +
                    "('FOOD', '01', 'VEN_DEV_CIERRE_DIARIO', '2024-03-05 00:00:00', '0000000007', '<data/>'), " +
                    "('FOOD', '01', 'VEN_DEV_CIERRE_DIARIO', '2024-03-05 00:00:00', '0000000008', '<data/>'), " +
                    "('FOOD', '02', 'VEN_DEV_CIERRE_DIARIO', '2024-03-06 00:00:00', '0000000009', '<data/>')");
                // The method writes through the shared Program.mCnLocal, so the test's connection
                // is placed there and closed afterwards.
                Program.mCnLocal = Open(agent);

                RunPrivate("VerificarSincronizacionVentasFOOD_EnRespaldoLocal");
                Program.mCnLocal.Close();

                Assert.Equal(2L, agent.Database("VAD10.db", "SELECT COUNT(*) FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Origen = 'FOOD'"));
                Assert.Equal("0000000007", agent.Database("VAD10.db", "SELECT CorrelativoCierre FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE CodLocalidad = '01' AND FechaCierre = '20240305'"));
                Assert.Equal(0L, agent.Database(backup, "SELECT COUNT(*) FROM TMP_CONTROL_ENVIO_STELLAR_SAP"));
            }
        }

        [Fact]
        public void A_failed_audit_returns_false_and_is_written_to_the_log()
        {
            using (var agent = new AgentRun())
            {
                // Deleted first so the assertions see only this call's log text.
                string log = Path.Combine(Program.gPath, "Log.txt");
                File.Delete(log);
                ADODB.Connection cn = Open(agent);
                // Points the audit at the VAD10 catalog of this folder. The test expects the
                // insert to fail there, giving false plus a log entry naming InsertarAuditoria()
                // and the event.
                Program.Srv_Remote_BD_ADM = "VAD10";

                Assert.False(DBSync.InsertarAuditoria(10101, "Error", "Evento de prueba", "Ventana", "Objeto", "Codigo", cn));
                cn.Close();
                Assert.Contains("InsertarAuditoria()", File.ReadAllText(log));
                Assert.Contains("Evento=Evento de prueba", File.ReadAllText(log));
            }
        }
    }
}
