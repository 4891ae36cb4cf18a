/*
 * Sends daily sales-and-returns closings for the FOOD origin. It reads POS payments from SQL
 * Server and records a control row per store and day, both in the server table
 * TMP_CONTROL_ENVIO_STELLAR_SAP and in a table of the same name in a local SQLite app database.
 * SincronizarVentasFOOD starts a run: it first copies closings held only in SQLite up to the
 * server, then either walks a configured test date range or loops batches while
 * HayDatosPendientesDeVentasFOOD finds unsent store-days. ConstruirRegistrosDeVentasFOOD handles
 * one store-day per call inside a server transaction. The shared counters nLotesProcesados and
 * nLotesMaxEjecucion cap the batches per run, and a failure raises the counter to the cap so the
 * loop stops, while Program.TmpFechaProcesar carries the test-mode day into the builder.
 */
using System;
using System.Collections;
using galriNor;
using galriNor.Clases;
using galriNor.Properties;
using System.Windows.Forms;
using System.Data.SQLite;
using ADODB;

namespace galriNor.Database_Sync_Classes
{
    internal partial class DBSync
    {
        #region Sincronizaciones de Ventas y Devoluciones
        /// <summary>
        /// Moves FOOD daily-closing rows left in the SQLite app database into the SQL Server
        /// control table, one row per pass, and deletes each local row once the server has it. It
        /// returns false when the SQLite connection cannot be obtained or any step throws, and
        /// SincronizarVentasFOOD then skips the whole run.
        /// </summary>
        private static bool VerificarSincronizacionVentasFOOD_EnRespaldoLocal()
        {
            ADODB.Connection mCnLocal = Program.mCnLocal;
            // Receives the affected-record count from each ADODB Execute; nothing here reads it.
            object lRGA = 0;
            ADODB.Recordset mRsc = null;
            SQLiteConnection mCnLocalSqlite = null;
            try
            {
                // ConexionAppDB yields null when the app database cannot be opened, which the next
                // check turns into a logged false result.
                mCnLocalSqlite = ConexionAppDB();
                if(mCnLocalSqlite == null)
                {
                    Program.Logger.EscribirLog("No hay conexión con la base de datos local de la App está corrupta, o no existe. Por favor verifique el archivo elvaLix_QuadeNo.db.");
                    return false;
                }

                SQLiteCommand rCmd;

                //Asegurando existencia de TMP_CONTROL_ENVIO_STELLAR_SAP en la BD Local
                rCmd = mCnLocalSqlite.CreateCommand();
                // Creating the table when missing keeps the SELECT below from failing on a fresh
                // app database; the columns match the inserts made in
                // ConstruirRegistrosDeVentasFOOD.
                rCmd.CommandText = "CREATE TABLE IF NOT EXISTS TMP_CONTROL_ENVIO_STELLAR_SAP (Origen TEXT, CodLocalidad TEXT, Concepto TEXT, CorrelativoDocumento TEXT, FechaCierre TEXT, CorrelativoCierre TEXT, ProcesadoEn TIMESTAMP DEFAULT CURRENT_TIMESTAMP, XMLEnviado TEXT, XMLDebug TEXT) ";
                rCmd.ExecuteNonQuery();

                //Buscar registros de envios de cierres de días por localidad
                rCmd = mCnLocalSqlite.CreateCommand();
                // LIMIT 1 returns one pending row at a time. The loop body deletes that row and
                // re-runs this query, so the loop ends once no FOOD VEN_DEV_CIERRE_DIARIO rows
                // remain locally.
                rCmd.CommandText = "SELECT * FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Concepto = @Concepto AND Origen = @Origen LIMIT 1 ";
                rCmd.Parameters.Clear();
                rCmd.Parameters.Add(new SQLiteParameter("@Origen", "FOOD"));
                rCmd.Parameters.Add(new SQLiteParameter("@Concepto", "VEN_DEV_CIERRE_DIARIO"));
                SQLiteDataReader mRc = rCmd.ExecuteReader();
                while (mRc.Read())
                {
                    // Looks for a server row with the same origin, concept, store and closing date
                    // at date precision, so a closing already on the server is not inserted twice.
                    mRsc = mCnLocal.Execute("SELECT * FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Origen = 'FOOD' AND Concepto = 'VEN_DEV_CIERRE_DIARIO' AND CodLocalidad = '" + mRc["CodLocalidad"].ToString().FixTSQL() + "' AND FechaCierre = '" + galriNor.Clases.Functions.FechaBD(Convert.ToDateTime(mRc["FechaCierre"]), galriNor.Clases.Functions.FechaBDPrecision.FBD_Fecha, false) + "' ", out lRGA, -1);
                    // EOF means the server has no closing for that store and date yet, so the
                    // local row is copied with its correlativo and the XML it recorded.
                    if (mRsc.EOF)
                    {
                        //Registrar en BD en SQL Server el envio
                        mCnLocal.Execute("INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, CorrelativoDocumento, FechaCierre, CorrelativoCierre, XMLEnviado) SELECT 'FOOD', '" + mRc["CodLocalidad"].ToString().FixTSQL() + "', 'VEN_DEV_CIERRE_DIARIO', '', '" + galriNor.Clases.Functions.FechaBD(Convert.ToDateTime(mRc["FechaCierre"]), galriNor.Clases.Functions.FechaBDPrecision.FBD_Fecha, false) + "', '" + mRc["CorrelativoCierre"].ToString().FixTSQL() + "', '" + mRc["XMLEnviado"].ToString().FixTSQL() + "' ", out lRGA, -1);
                    }

                    //Borrar registro de envio en BD Local de la localidad en particular
                    rCmd = mCnLocalSqlite.CreateCommand();
                    // Besides origin, concept and store, the delete matches CorrelativoCierre, so
                    // only this emitted closing is removed. It runs whether the server row was
                    // just inserted or already existed.
                    rCmd.CommandText = "DELETE FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Concepto = @Concepto AND CodLocalidad = @CodLoc AND Origen = @Origen AND CorrelativoCierre = @Correlativo ";
                    rCmd.Parameters.Clear();
                    // The parameter values are read from the reader here because it is closed just
                    // below and can no longer be read after that.
                    rCmd.Parameters.Add(new SQLiteParameter("@Origen", mRc["Origen"].ToString()));
                    rCmd.Parameters.Add(new SQLiteParameter("@CodLoc", mRc["CodLocalidad"].ToString()));
                    rCmd.Parameters.Add(new SQLiteParameter("@Concepto", mRc["Concepto"].ToString()));
                    rCmd.Parameters.Add(new SQLiteParameter("@Correlativo", mRc["CorrelativoCierre"].ToString()));
                    // The reader is closed before the delete is executed on the same SQLite
                    // connection.
                    mRc.Close();
                    rCmd.ExecuteNonQuery();

                    //Buscar si existen otros
                    rCmd = mCnLocalSqlite.CreateCommand();
                    rCmd.CommandText = "SELECT * FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Concepto = @Concepto AND Origen = @Origen LIMIT 1 ";
                    rCmd.Parameters.Clear();
                    rCmd.Parameters.Add(new SQLiteParameter("@Origen", "FOOD"));
                    rCmd.Parameters.Add(new SQLiteParameter("@Concepto", "VEN_DEV_CIERRE_DIARIO"));
                    // The fresh reader replaces mRc, so the while condition reads the next
                    // remaining row, or ends the loop when the table has no more matches.
                    mRc = rCmd.ExecuteReader();
                }
                // Closed here on success; the catch closes it as well when the connection was
                // opened before the failure.
                mCnLocalSqlite.Close();

                return true;
            }
            catch (Exception Ex)
            {
                Program.Logger.EscribirLog(Ex, "VerificarSincronizacionVentasFOOD_EnRespaldoLocal();");
                // The failure is also written to the audit log through the SQL Server connection,
                // so it is recorded outside the text log.
                InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Verificando Respaldo Local", "VerificarSincronizacionVentasFOOD_EnRespaldoLocal();", "N/A", "N/A", string.Empty, string.Empty, mCnLocal);
                mCnLocalSqlite?.Close();
                return false;
            }
        }

        /// <summary>
        /// Entry point of a FOOD sales run. Local closings are reconciled first, and then test mode
        /// or normal mode runs. Test mode needs both date settings defined and the test flag on;
        /// otherwise batches are processed until nothing is pending or the batch cap is reached.
        /// </summary>
        private static void SincronizarVentasFOOD()
        {
            DateTime vFechaIni, vFechaFin;
            Int32 intHelperPasadas;

            // Reconciling first puts closings recorded only in SQLite onto the server, where the
            // pending query checks for them. Otherwise those store-days would look unsent and be
            // processed again.
            if (!VerificarSincronizacionVentasFOOD_EnRespaldoLocal())
                return;

            //Si recibimos configuración de modalidad de prueba hacemos testeo de envios de parámetros desde cero con datos persistidos o reforzar respaldo local
            if (
                !Clases.StringExtensions.isUndefined(Settings.Default.Stellar_ControlSync_FechaIni)
                && !Clases.StringExtensions.isUndefined(Settings.Default.Stellar_ControlSync_FechaFin)
                && Properties.Settings.Default.Stellar_Envio_Ventas_ModalidadTest
            )
            {
                //Lo primero es verificar que la localidad sea de caracteres númericos 
                if (
                    Clases.StringExtensions.isUndefined(Settings.Default.Stellar_CodLocalidad)
                    || Settings.Default.Stellar_CodLocalidad.Equals("*")
                )
                {
                    // In test mode ConstruirRegistrosDeVentasFOOD takes the store code straight
                    // from Stellar_CodLocalidad, so an undefined value or the all-stores value "*"
                    // cannot be used.
                    Program.Logger.EscribirLog("SincronizarVentasFOOD(): Para la modalidad de prueba de transacciones debe especificar la localidad de Stellar en el Stellar.Config.");
                    return;
                }

                // Both dates are reassigned from the settings below before they are read, and
                // every invalid path returns first.
                vFechaIni = new DateTime();
                vFechaFin = new DateTime();

                //Procesando el rango de fechas
                try
                {
                    // The setting must be exactly 8 characters laid out as YYYYMMDD. Year is
                    // characters 0-3, month 4-5 and day 6-7. Non-numeric parts or an impossible
                    // date throw, are logged below and end the run.
                    if (Settings.Default.Stellar_ControlSync_FechaIni.Length == 8)
                    {
                        vFechaIni = new DateTime(
                            Convert.ToInt32(galriNor.Clases.StringExtensions.Left(Settings.Default.Stellar_ControlSync_FechaIni, 4)),
                            Convert.ToInt32(Settings.Default.Stellar_ControlSync_FechaIni.Substring(4, 2)),
                            Convert.ToInt32(Settings.Default.Stellar_ControlSync_FechaIni.Substring(6, 2))
                        );
                    }
                    else {
                        Program.Logger.EscribirLog("SincronizarVentasFOOD(): La Fecha de Inicio de modalidad de prueba de transacciones es inválida. Debe poseer formato YYYYMMDD");
                        return;
                    }

                    if (Settings.Default.Stellar_ControlSync_FechaFin.Length == 8)
                    {
                        vFechaFin = new DateTime(
                            Convert.ToInt32(galriNor.Clases.StringExtensions.Left(Settings.Default.Stellar_ControlSync_FechaFin, 4)),
                            Convert.ToInt32(Settings.Default.Stellar_ControlSync_FechaFin.Substring(4, 2)),
                            Convert.ToInt32(Settings.Default.Stellar_ControlSync_FechaFin.Substring(6, 2))
                        );
                    }
                    else
                    {
                        Program.Logger.EscribirLog("SincronizarVentasFOOD(): La Fecha de Fin de modalidad de prueba de transacciones es inválida. Debe poseer formato YYYYMMDD");
                        return;
                    }

                    // Equal dates are accepted and process exactly one day.
                    if(vFechaIni > vFechaFin)
                    {
                        Program.Logger.EscribirLog("SincronizarVentasFOOD(): La Fecha de Fin de modalidad de prueba de transacciones debe ser mayor o igual a la Fecha de Inicio. Ambas deben especificarse en formato YYYYMMDD");
                        return;
                    }
                } catch (Exception ex)
                {
                    // Reached when a date part is not numeric or the numbers do not form a valid
                    // calendar date; the run ends without processing any day.
                    Program.Logger.EscribirLog(ex, "SincronizarVentasFOOD()");
                    return;
                }

                // Program.TmpFechaProcesar is the day ConstruirRegistrosDeVentasFOOD reads in test
                // mode, so it must be set before each call.
                Program.TmpFechaProcesar = vFechaIni;
                // Starts at -1 so that the first increment gives offset 0, which is the start date
                // itself.
                intHelperPasadas = -1;

                // Trace for a two-day range D to D+1: pass offsets 0 and 1 process D and D+1.
                // Offset 2 gives D+2, which fails the inner check and then the loop condition, so
                // each day in the range is processed once. No batch cap applies in this mode.
                while(Program.TmpFechaProcesar <= vFechaFin)
                {
                    intHelperPasadas++;
                    Program.TmpFechaProcesar = vFechaIni.AddDays(intHelperPasadas);

                    // Without this check the pass that steps past the end date would process one
                    // extra day before the while condition is tested again.
                    if (Program.TmpFechaProcesar <= vFechaFin)
                        ConstruirRegistrosDeVentasFOOD(false);
                }
            }
            //Modalidad Normal de Procesamiento
            else
            {
                // Normal mode finds the store-days to send on the server instead of taking them
                // from configured dates.
                ProcesarCorridaVentasFOOD();
            }
        }

        /// <summary>
        /// Returns true when at least one store-day on or after Program.FechaConsulta has payments
        /// but no POS or FOOD daily-closing control row. Errors are logged and reported as false,
        /// which ends the batch loop in ProcesarCorridaVentasFOOD.
        /// </summary>
        private static bool HayDatosPendientesDeVentasFOOD()
        {
            try
            {
                ADODB.Recordset mRsc;
                object lRGA;
                string sqlText = string.Empty;
                string sqlFiltroCodLoc = string.Empty;
                string sqlGroup = string.Empty;
                
                // The value "*" means all stores, so no store filter is added.
                if (!Properties.Settings.Default.Stellar_CodLocalidad.Equals("*"))
                {
                    sqlFiltroCodLoc = "AND DOCS.c_Sucursal = '" + Properties.Settings.Default.Stellar_CodLocalidad.FixTSQL() + "' ";
                }

                // sqlGroup holds the lower date bound at date precision, not a grouping clause.
                sqlGroup = "AND CAST(DOCS.f_Fecha AS DATE) >= '" + Clases.Functions.FechaBD(Program.FechaConsulta, Clases.Functions.FechaBDPrecision.FBD_Fecha, false) + "' ";

                // The LEFT JOIN with "CorrelativoCierre IS NULL" keeps only store-days that have
                // payments in MA_PAGOS but no 'POS' or 'FOOD' daily-closing control row. The outer
                // query counts those store-day groups, not documents.
                sqlText = "SELECT CAST(DOCS.f_Fecha AS DATE) AS Fecha, DOCS.c_Sucursal AS CodLocalidad, COUNT(*) AS CantOperaciones FROM " + Program.Srv_Remote_BD_POS + ".DBO.MA_PAGOS DOCS LEFT JOIN " + Program.Srv_Remote_BD_ADM + ".DBO.TMP_CONTROL_ENVIO_STELLAR_SAP CTRL ON CAST(DOCS.f_Fecha AS DATE) = CAST(CTRL.FechaCierre AS DATE) AND CTRL.Concepto IN ('VEN_DEV_CIERRE_DIARIO') AND DOCS.c_Sucursal = CTRL.CodLocalidad AND CTRL.Origen IN ('POS', 'FOOD') ";
                sqlText += "WHERE CTRL.CorrelativoCierre IS NULL " + sqlFiltroCodLoc + sqlGroup + "GROUP BY CAST(DOCS.f_Fecha AS DATE), DOCS.c_Sucursal ";
                // The wrapper counts the grouped rows, so the result is the number of unsent
                // store-days. For example, store 01 with two unsent days and store 02 with one
                // unsent day give 3.
                sqlText = "SELECT isNULL(COUNT(*), 0) AS Registros FROM (" + sqlText + ") TB ";

                mRsc = Program.mCnLocal.Execute(sqlText, out lRGA, -1);
                // A null count falls back to 0, which means nothing is pending.
                return Convert.ToInt64(Functions.isDBNull(mRsc.Fields["Registros"].Value, 0))  > 0;
            }
            catch (Exception Ex)
            {
                Program.Logger.EscribirLog(Ex, "HayDatosPendientesDeVentasFOOD()\n");
                return false;
            }
        }
        
        /// <summary>
        /// Processes one store-day per pass for as long as unsent store-days exist and the batch
        /// cap allows. With a cap of 3 and 5 pending days, three batches run and the method returns
        /// with two days still pending. A failed batch raises nLotesProcesados to the cap, so the
        /// next check returns.
        /// </summary>
        private static void ProcesarCorridaVentasFOOD()
        {
            while (HayDatosPendientesDeVentasFOOD())
            {
                // The cap is checked here as well as in ProcesarLoteVentasFOOD, because the while
                // condition alone would keep finding the same pending day.
                if(nLotesProcesados < nLotesMaxEjecucion)
                {
                    ProcesarLoteVentasFOOD();
                }else
                    return;
            }
        }

        /// <summary>
        /// Runs one store-day and counts it. The count is raised after the call returns, whatever
        /// the outcome. When the call failed it has already set the counter to the cap, so the
        /// counter ends above it and later checks still stop the run.
        /// </summary>
        private static void ProcesarLoteVentasFOOD()
        {
            if (nLotesProcesados < nLotesMaxEjecucion)
            {
                // The false argument is passed through; the builder reads its reprocessing flag
                // nowhere in its shown body.
                ConstruirRegistrosDeVentasFOOD(false);
                nLotesProcesados++;
            }
        }

        /// <summary>
        /// Moves cs_Sync_SxS of MA_PAGOS rows in VAD20 from the status that precedes pEstatus to
        /// pEstatus. It returns true when at least one row was updated.
        /// </summary>
        private static bool MarcarRegistros(string pEstatus, bool pFallidos = false)
        {
            try
            {
                long nRegsAfectados = 0;
                string sqlFiltroPendientes = string.Empty;
                string sqlFiltroAfectar = string.Empty;
                string sqlFiltroFechaOper = string.Empty;
                string sqlText = string.Empty;

                // Non-fiscal documents are excluded only when the bDocNoFiscal column exists, so
                // the update also works on databases without it.
                if (Functions.ExisteCampoTabla("bDocNoFiscal", "MA_PAGOS", ref Program.mCnLocal, "VAD20"))
                {
                    sqlFiltroFechaOper = " AND bDocNoFiscal = 0";
                }

                string sqlFiltroCodLoc = string.Empty;
                object lRGA;
                if (!Properties.Settings.Default.Stellar_CodLocalidad.Equals("*"))
                {
                    sqlFiltroCodLoc = " AND c_Sucursal = '" + Properties.Settings.Default.Stellar_CodLocalidad.FixTSQL() + "'";
                }

                // The case labels are status constants of DBSync, and pEstatus is both the target
                // value and the selector of which earlier status to take rows from.
                switch (pEstatus)
                {
                    // Target PorCorrida takes rows that are still in the new status.
                    case RegistrosPendientesPorCorrida: //Registros del día completos
                        sqlFiltroPendientes = "'" + RegistrosNuevos + "'";
                        break;

                    // Target PorLote takes either the failed-pending rows, when pFallidos is true,
                    // or a limited batch of rows already marked PorCorrida.
                    case RegistrosPendientesPorLote: //Registros Pendientes y Fallidos por lote
                        if (pFallidos) //Registros Fallidos
                        {
                            sqlFiltroPendientes = "'" + RegistrosPendientesFallidos + "'";
                        } else {
                            sqlFiltroPendientes = "'" + RegistrosPendientesPorCorrida + "'";
                            // For a pending batch, only the nRegistrosLote oldest rows of the
                            // filtered store are changed, ordered by f_Fecha, f_Hora and ID. A
                            // document is identified by c_Sucursal + c_Concepto + c_Numero.
                            sqlFiltroAfectar = "AND (c_Sucursal + c_Concepto + c_Numero) IN (\n" +
                                "SELECT TOP (" + nRegistrosLote.ToString() + ") (c_Sucursal + c_Concepto + c_Numero) FROM [VAD20].[DBO].[MA_PAGOS]\n" +
                                "WHERE cs_Sync_SxS = " + sqlFiltroPendientes + sqlFiltroFechaOper + sqlFiltroCodLoc + " ORDER BY f_Fecha, f_Hora, ID)";
                        }
                        break;

                    // Any other target status takes rows currently marked PorLote, with no row
                    // limit.
                    default: //Llenar Docs con Pendientes por Sucursal
                        sqlFiltroPendientes = "'" + RegistrosPendientesPorLote + "'";
                        break;
                }

                // sqlFiltroAfectar stays empty except for a pending batch, so the other cases
                // update every matching row of the filtered store.
                sqlText = "UPDATE [VAD20].[DBO].[MA_PAGOS] SET cs_Sync_SxS = '" + pEstatus + "'\n" +
                    "WHERE cs_Sync_SxS IN (" + sqlFiltroPendientes + ")" +
                    sqlFiltroAfectar + sqlFiltroFechaOper + sqlFiltroCodLoc;

                // In debug mode the full UPDATE text is logged before it runs.
                if (Program.gDebugMode)
                    Program.Logger.EscribirLog(sqlText);

                // lRGA receives the number of rows the UPDATE changed, which decides the return
                // value below.
                Program.mCnLocal.Execute(sqlText, out lRGA, -1);

                // Returns true only when at least one row changed. Any exception is logged and
                // yields false, the same result as when nothing was marked.
                nRegsAfectados = Convert.ToInt64(lRGA);
                return (nRegsAfectados > 0);

            }
            catch (Exception Ex) {
                Program.Logger.EscribirLog(Ex, "MarcarRegistros()");
                return false;
            }
        }

        /// <summary>
        /// Handles one store-day. It picks the day and store (from settings in test mode, from the
        /// server otherwise), blocks on open cash shifts, reads that day's MA_PAGOS rows and builds
        /// a data XML root. In test mode it rolls back and stores a TEST control row; otherwise it
        /// writes the closing rows and commits. Any failure rolls back, is logged and audited, and
        /// stops the run.
        /// </summary>
        private static void ConstruirRegistrosDeVentasFOOD(bool pReprocesarFallidos = false)
        {
            ADODB.Recordset mRs = null;
            string mEtapa = string.Empty;
            string sqlText = string.Empty;
            
            // mInicio marks the start for the elapsed time printed when the document fails.
            DateTime mInicio = DateTime.Now;
            DateTime mNow1;
            // Stays DateTime.MinValue if a failure happens before a day is chosen, and that value
            // then shows in the log and audit text.
            DateTime mFechaOper = DateTime.MinValue;

            object lRGA;
            SQLiteConnection mCnLocalSqlite;

            string CodLocalidadOper = string.Empty; 

            ADODB.Connection mCnLocal = Program.mCnLocal;
            // Tracks whether a server transaction is open, so the catch rolls back only when one
            // exists and never calls RollbackTrans twice.
            Boolean lTransactionCheck = false; //Para control de transacciones abiertas
            Boolean bTestMode = false;

            // The connection is kept in Program.mCnAppDB as well as locally; the finally block
            // closes it on every exit after this check.
            Program.mCnAppDB = ConexionAppDB();
            mCnLocalSqlite = Program.mCnAppDB;
            if (mCnLocalSqlite == null)
            {
                Program.Logger.EscribirLog("No hay conexión con la base de datos local de la App está corrupta, o no existe. Por favor verifique el archivo galriNor.db.");
                // Raising the counter to the cap makes ProcesarCorridaVentasFOOD stop instead of
                // retrying without a local database.
                nLotesProcesados = nLotesMaxEjecucion;
                return;
            }

            try
            {
                ADODB.Recordset rsHelper;
                object lRGArsHelper;
                string sqlFiltroCodLocHelper = string.Empty;
                string sqlFiltroFechaOperHelper = string.Empty;

                //Determinando rango de fecha de operación a procesar en modalidad prueba
                if (
                    Properties.Settings.Default.Stellar_Envio_Ventas_ModalidadTest
                )
                {
                    // Test mode takes the day from the range loop in SincronizarVentasFOOD and the
                    // store from settings, and it skips both the pending-day lookup and the
                    // open-shift check.
                    mFechaOper = Program.TmpFechaProcesar;
                    CodLocalidadOper = Properties.Settings.Default.Stellar_CodLocalidad;
                    bTestMode = true;
                }
                else
                {
                    bTestMode = false;

                    if (!Properties.Settings.Default.Stellar_CodLocalidad.Equals("*"))
                    {
                        sqlFiltroCodLocHelper = "AND DOCS.c_Sucursal = '" + Properties.Settings.Default.Stellar_CodLocalidad.FixTSQL() + "' ";
                    }

                    sqlFiltroFechaOperHelper = "AND CAST(DOCS.f_Fecha AS DATE) >= '" + Functions.FechaBD(Program.FechaConsulta, Functions.FechaBDPrecision.FBD_Fecha, false) + "' ";

                    //Consultando primer operacion no procesada para crear el XML
                    mEtapa = "Verificando la cantidad de operaciones del día y si ya fue sincronizado anteriormente.";
                    // Uses the same unsent store-day join as HayDatosPendientesDeVentasFOOD. TOP 1
                    // with ORDER BY date then store picks the oldest unsent day: with store 02
                    // pending on day 1 and store 01 on day 2, store 02 day 1 goes first.
                    sqlText = "SELECT TOP 1 CAST(DOCS.f_Fecha AS DATE) AS Fecha, DOCS.c_Sucursal AS CodLocalidad, COUNT(*) AS CantOperaciones FROM " + Program.Srv_Remote_BD_POS + ".DBO.MA_PAGOS DOCS LEFT JOIN " + Program.Srv_Remote_BD_ADM + ".DBO.TMP_CONTROL_ENVIO_STELLAR_SAP CTRL ON CAST(DOCS.f_Fecha AS DATE) = CAST(CTRL.FechaCierre AS DATE) AND CTRL.Concepto IN ('VEN_DEV_CIERRE_DIARIO') AND DOCS.c_Sucursal = CTRL.CodLocalidad AND CTRL.Origen IN ('POS', 'FOOD') ";
                    sqlText += "WHERE CTRL.CorrelativoCierre IS NULL " + sqlFiltroCodLocHelper + sqlFiltroFechaOperHelper + "GROUP BY CAST(DOCS.f_Fecha AS DATE), DOCS.c_Sucursal ORDER BY CAST(DOCS.f_Fecha AS DATE), DOCS.c_Sucursal ";

                    rsHelper = mCnLocal.Execute(sqlText, out lRGArsHelper, -1); 
                    if(!rsHelper.EOF)
                    {
                        mFechaOper = Convert.ToDateTime(rsHelper.Fields["Fecha"].Value);
                        CodLocalidadOper = Convert.ToString(rsHelper.Fields["CodLocalidad"].Value);
                    } else {
                        // No unsent store-day remains, so there is nothing to build; the finally
                        // block still closes the SQLite connection.
                        return;
                    }
                    rsHelper.Close();

                    //Verificar que no existan turnos abiertos inferiores a la fecha a menos que sean turnos automáticos
                    mEtapa = "Verificando que no existan turnos abiertos para la fecha o fechas anteriores";
                    // A cash shift with a non-blank code that is not closed ('C') and began on or
                    // before the day being sent, at any hour, blocks the send. That day's sales may
                    // still be incomplete.
                    sqlText = "SELECT * FROM " + Program.Srv_Remote_BD_POS + ".DBO.TR_CAJA WHERE LTRIM(RTRIM(c_Codigo)) <> '' AND c_Estado <> 'C' AND CAST(d_Fecha_Inicio AS DATE) <= '" + Functions.FechaBD(mFechaOper, Functions.FechaBDPrecision.FBD_Fecha, false) + "' ";
                    // Any returned row means an unclosed shift started on or before the chosen
                    // day.
                    rsHelper = mCnLocal.Execute(sqlText, out lRGArsHelper, -1);
                    if(!rsHelper.EOF)
                    {
                        Program.Logger.EscribirLog("No se pueden procesar el envío de Ventas FOOD de la Localidad " + CodLocalidadOper + " y Fecha " + Functions.FechaBD(mFechaOper, Functions.FechaBDPrecision.FBD_Fecha, true) + " debido a que existen turnos de cajas iniciados en la misma fecha o anterior que no estan cerrados.");
                        // Stopping the run matters because the same oldest day would be picked
                        // again on the next batch and be blocked again.
                        nLotesProcesados = nLotesMaxEjecucion;
                        return;
                    }
                    rsHelper.Close();
                }

                //Lectura de Ventas y Devoluciones del Día
                mEtapa = "Leyendo ventas y devoluciones del día.";
                ADODB.Command mCmd = new ADODB.Command();
                mCmd.ActiveConnection = mCnLocal;
                // The two ? placeholders are bound by position, in the order the parameters are
                // appended below: store code first, then date.
                mCmd.CommandText = "SELECT * FROM " + Program.Srv_Remote_BD_POS + ".DBO.MA_PAGOS DOCS WHERE DOCS.c_Sucursal = ? AND CAST(DOCS.f_Fecha AS DATE) = ? ";
                mCmd.Parameters.Append(mCmd.CreateParameter("CodLocalidad", DataTypeEnum.adVarWChar, ParameterDirectionEnum.adParamInput, 50, CodLocalidadOper));
                // Only the date part is passed, to match the CAST of f_Fecha to DATE in the query.
                mCmd.Parameters.Append(mCmd.CreateParameter("Fecha", DataTypeEnum.adDate, ParameterDirectionEnum.adParamInput, 0, mFechaOper.Date));
                // Type.Missing is passed for the parameters argument, so the command runs with the
                // parameters already appended.
                object mParametros = Type.Missing;
                mRs = mCmd.Execute(out lRGA, ref mParametros, -1);

                mEtapa = "Armando Nodo Raiz del XML [data]";
                // storeName uses SAP_CodLocalidad unless it is "*", in which case it uses the
                // store code of the day being processed; day is the processing date in the FechaBD
                // format chosen by its true flag.
                string mxmlData = "<data storeName =\"" + (Properties.Settings.Default.SAP_CodLocalidad.Equals("*") ? CodLocalidadOper : Properties.Settings.Default.SAP_CodLocalidad) + "\" day=\"" + Functions.FechaBD(mFechaOper, Functions.FechaBDPrecision.FBD_Fecha, true) + "\">";

                //Iniciada transaccion para estar conciente de cualquier transacion reservada y poder terminarla en caso de cualquier error
                mCnLocal.BeginTrans();
                // Set right after BeginTrans so any exception from here on reaches a catch that
                // knows to roll back.
                lTransactionCheck = true;

                //Recorriendo recordset de data documentos de sincronizaacion SAP2SAP
                if (!mRs.EOF)
                {
                    while (!mRs.EOF)
                    {
                        mRs.MoveNext();
                    }
                }
                //Plantilla da la integración de DocumentNode y TransactionsNode
                mEtapa = "Consolidando XML con datos del día para su envío.";
                mxmlData += "</data>";

                // The same XML text is stored in the control rows, in XMLDebug for test runs and
                // XMLEnviado otherwise.
                string mxmlResponse = mxmlData;
                bool lSoapReq = false;

                if (bTestMode) //Ejecutando sin enviar
                {
                    mEtapa = "Registrando XML en modo Test-Debug con datos del día para su revision.";
                    // The correlativo for the test closing is requested from the server connection
                    // and stored as CorrelativoCierre in both test rows.
                    string mCorrelativoCierre = Functions.Correlativo(mCnLocal, "SAP_VEN_DEV_CIERRE_DIARIO", "");

                    // Rolling back before the inserts below means those test rows are written
                    // outside the transaction and are kept.
                    mCnLocal.RollbackTrans();  //Sin importar el resultado de la transacción no se toman los cambios
                    lTransactionCheck = false;

                    //Registrar en BD en SQL Server el envio
                    mCnLocal.Execute("INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, CorrelativoDocumento, FechaCierre, CorrelativoCierre, XMLDebug) SELECT 'FOOD', '" + CodLocalidadOper.FixTSQL() + "', 'TEST_VEN_DEV_CIERRE_DIARIO', '', '" + galriNor.Clases.Functions.FechaBD(mFechaOper, galriNor.Clases.Functions.FechaBDPrecision.FBD_Fecha, false) + "', '" + mCorrelativoCierre.FixTSQL() + "', '" + mxmlResponse.FixTSQL() + "' ", out lRGA, -1);

                    //Registrando en control en Cliente
                    SQLiteCommand rCmd = mCnLocalSqlite.CreateCommand();
                    rCmd.CommandText = "CREATE TABLE IF NOT EXISTS TMP_CONTROL_ENVIO_STELLAR_SAP (Origen TEXT, CodLocalidad TEXT, Concepto TEXT, CorrelativoDocumento TEXT, FechaCierre TEXT, CorrelativoCierre TEXT, ProcesadoEn TIMESTAMP DEFAULT CURRENT_TIMESTAMP, XMLEnviado TEXT, XMLDebug TEXT)";
                    rCmd.ExecuteNonQuery();

                    rCmd = mCnLocalSqlite.CreateCommand();
                    // The TEST_VEN_DEV_CIERRE_DIARIO concept is not matched by the pending queries
                    // or by VerificarSincronizacionVentasFOOD_EnRespaldoLocal, which filter on
                    // VEN_DEV_CIERRE_DIARIO. The test day therefore stays pending for a normal
                    // run.
                    rCmd.CommandText = "INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, CorrelativoDocumento, FechaCierre, CorrelativoCierre, ProcesadoEn, XMLDebug) SELECT @Origen, @CodLoc, @Concepto, @NumDoc, @FechaCierre, @CorrelativoCierre, @FechaProceso, @XmlRequest";
                    rCmd.Parameters.Clear();
                    rCmd.Parameters.Add(new SQLiteParameter("@Origen", "FOOD"));
                    rCmd.Parameters.Add(new SQLiteParameter("@CodLoc", CodLocalidadOper));
                    rCmd.Parameters.Add(new SQLiteParameter("@Concepto", "TEST_VEN_DEV_CIERRE_DIARIO"));
                    rCmd.Parameters.Add(new SQLiteParameter("@NumDoc", string.Empty));
                    // A DateTime is bound to the TEXT column FechaCierre;
                    // VerificarSincronizacionVentasFOOD_EnRespaldoLocal reads such values back
                    // with Convert.ToDateTime.
                    rCmd.Parameters.Add(new SQLiteParameter("@FechaCierre", mFechaOper));
                    rCmd.Parameters.Add(new SQLiteParameter("@CorrelativoCierre", mCorrelativoCierre));
                    rCmd.Parameters.Add(new SQLiteParameter("@FechaProceso", DateTime.Now));
                    rCmd.Parameters.Add(new SQLiteParameter("@XmlRequest", mxmlResponse));
                    rCmd.ExecuteNonQuery();

                    lSoapReq = true;
                } else { 

                    // One closing number is used for the SQLite row, the server row and the key of
                    // the local delete, so all three refer to the same closing.
                    string mEmitCorrelativo = Functions.Correlativo(mCnLocal, "SAP_VEN_DEV_CIERRE_DIARIO", "");
                    DateTime dtEmit = DateTime.Now;

                    mEtapa = "Validando Respuesta del Metodo CloseDay";
                    if (lSoapReq)
                    {
                        mEtapa = "Respuesta Exitosa metodo CloseDay. Grabando Registro Local de Envio";

                        //Registrando en control en Cliente
                        SQLiteCommand rCmd = mCnLocalSqlite.CreateCommand();
                        // The local row is written before the server row and removed only after
                        // the commit. If the server insert or commit fails, the local row remains,
                        // and the next run's reconciliation copies it to the server.
                        rCmd.CommandText = "CREATE TABLE IF NOT EXISTS TMP_CONTROL_ENVIO_STELLAR_SAP (Origen TEXT, CodLocalidad TEXT, Concepto TEXT, CorrelativoDocumento TEXT, FechaCierre TEXT, CorrelativoCierre TEXT, ProcesadoEn TIMESTAMP DEFAULT CURRENT_TIMESTAMP, XMLEnviado TEXT, XMLDebug TEXT)";
                        rCmd.ExecuteNonQuery();

                        rCmd = mCnLocalSqlite.CreateCommand();
                        rCmd.CommandText = "INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, CorrelativoDocumento, FechaCierre, CorrelativoCierre, ProcesadoEn, XMLEnviado) SELECT @Origen, @CodLoc, @Concepto, @NumDoc, @FechaCierre, @CorrelativoCierre, @FechaProceso, @XmlRequest";
                        rCmd.Parameters.Clear();
                        rCmd.Parameters.Add(new SQLiteParameter("@Origen", "FOOD"));
                        rCmd.Parameters.Add(new SQLiteParameter("@CodLoc", CodLocalidadOper));
                        rCmd.Parameters.Add(new SQLiteParameter("@Concepto", "VEN_DEV_CIERRE_DIARIO"));
                        rCmd.Parameters.Add(new SQLiteParameter("@NumDoc", string.Empty));
                        rCmd.Parameters.Add(new SQLiteParameter("@FechaCierre", mFechaOper));
                        rCmd.Parameters.Add(new SQLiteParameter("@CorrelativoCierre", mEmitCorrelativo));
                        rCmd.Parameters.Add(new SQLiteParameter("@FechaProceso", dtEmit));
                        rCmd.Parameters.Add(new SQLiteParameter("@XmlRequest", mxmlResponse));
                        rCmd.ExecuteNonQuery();

                        mEtapa = "Respuesta Exitosa metodo CloseDay. Grabando Registro de Envio en el Servidor";
                        //Registrar en BD en SQL Server
                        mCnLocal.Execute("INSERT INTO TMP_CONTROL_ENVIO_STELLAR_SAP (Origen, CodLocalidad, Concepto, CorrelativoDocumento, FechaCierre, CorrelativoCierre, XMLEnviado) SELECT 'FOOD', '" + CodLocalidadOper.FixTSQL() + "', 'VEN_DEV_CIERRE_DIARIO', '', '" + galriNor.Clases.Functions.FechaBD(mFechaOper, galriNor.Clases.Functions.FechaBDPrecision.FBD_Fecha, false) + "', '" + mEmitCorrelativo.FixTSQL() + "', '" + mxmlResponse.FixTSQL() + "' ", out lRGA, -1);
                        // The success audit is written through Program.mCnLocal, the same
                        // connection as mCnLocal, while the transaction is still open.
                        InsertarAuditoria(Program.LogIDAuditoria, Program.InfoLog, "Envío exitoso de procesamiento de Transacciones POS de ventas y devoluciones.\tLocalidad " + CodLocalidadOper + "\tFecha " + mFechaOper.ToString() + "\tRespuestaWS:\n" + mxmlResponse.FixTSQL(), "DBSync.ConstruirRegistrosDeVentas()", "TransaccionesPOS", mFechaOper.ToString("yyyy-MM-dd"), Program.mCnLocal);

                        // After the commit the server control row exists, so this store-day no
                        // longer appears as pending in later queries.
                        mCnLocal.CommitTrans();
                        lTransactionCheck = false;

                        mEtapa = "Respuesta Exitosa metodo CloseDay. Borrando registro temporal de envio";
                        rCmd = mCnLocalSqlite.CreateCommand();
                        // Matching on the emitted correlativo removes only the local row of this
                        // closing and leaves any other local rows for reconciliation.
                        rCmd.CommandText = "DELETE FROM TMP_CONTROL_ENVIO_STELLAR_SAP WHERE Concepto = @Concepto AND CodLocalidad = @CodLoc AND Origen = @Origen AND CorrelativoCierre = @Correlativo ";
                        rCmd.Parameters.Clear();
                        rCmd.Parameters.Add(new SQLiteParameter("@Concepto", "VEN_DEV_CIERRE_DIARIO"));
                        rCmd.Parameters.Add(new SQLiteParameter("@CodLoc", CodLocalidadOper));
                        rCmd.Parameters.Add(new SQLiteParameter("@Origen", "FOOD"));
                        rCmd.Parameters.Add(new SQLiteParameter("@Correlativo", mEmitCorrelativo));
                        rCmd.ExecuteNonQuery();
                        mCnLocalSqlite.Close();
                    } else {
                        // The exception goes to the catch below, which rolls back the open
                        // transaction and stops the run.
                        throw new Exception("Fallo al enviar cierre de día [" + CodLocalidadOper + "][" + mFechaOper.ToString("yyyy-MM-dd") + "].");
                    }
                }

            } catch (Exception Ex) {
                // The flag is false when the failure came after a commit or test rollback, or
                // before BeginTrans, and in those cases no rollback is attempted.
                if (lTransactionCheck)
                {
                    mCnLocal.RollbackTrans();
                    lTransactionCheck = false;
                }
                Program.Logger.EscribirLog(Ex, "ConstruirRegistrosDeVentasFOOD();\n\nmEtapa=" + mEtapa + "\nLocalidad " + CodLocalidadOper + "\nFecha " + mFechaOper.ToString());
                // The audit entry carries the stage text, store, date and the exception's HResult
                // and message, so the failing step can be found without the text log.
                InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Error durante el procesamiento de Transacciones FOOD de ventas y devoluciones.\tLocalidad " + CodLocalidadOper + "\tFecha " + mFechaOper.ToString() + "\t" + mEtapa, "DBSync.ConstruirRegistrosDeVentas()", "TransaccionesFOOD", mFechaOper.ToString("yyyy-MM-dd"), "[" + Ex.HResult.ToString() + "][" + Ex.Message + "]", "Procesando_Excepcion", Program.mCnLocal);

                if (Program.gDebugMode)
                {
                    // MessageBox.Show is modal, so in debug mode the run waits until the message
                    // is dismissed.
                    MessageBox.Show(Ex.Message + "\nmEtapa=" + mEtapa + "\nLocalidad=" + CodLocalidadOper + "\nFecha=" + mFechaOper.ToString() + "\n");
                }

                mNow1 = DateTime.Now;
                // Prints the time elapsed since the method started, using the Spanish duration
                // format of CustomDurationES.
                Console.WriteLine(Clases.Functions.CustomDurationES(mNow1 - mInicio, "Documento Fallido. Tiempo total de transacción: ", "FULL"));
                // Setting the counter to the cap ends ProcesarCorridaVentasFOOD after this failure
                // instead of retrying the same day.
                nLotesProcesados = nLotesMaxEjecucion;
            } finally {
                // Each call opens its own local app connection, released on every path.
                mCnLocalSqlite.Close();
            }
        }

        /// <summary>
        /// Appends one four-element string array to pFallidos in the order transaction id, store,
        /// concept, number; code reading the list must use the same positions.
        /// </summary>
        private static void ControlarErrorRegistroVentas(ArrayList pFallidos, string pTransID, string pLocalidad, string pConcepto, string pNumero)
        {
            pFallidos.Add(new string[] { pTransID, pLocalidad, pConcepto, pNumero });
        }

        #endregion
    }
}
