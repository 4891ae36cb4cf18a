/*
 * Holds shared DBSync helpers that work through the local ADODB connection Program.mCnLocal,
 * Properties.Settings.Default and Program.Logger. MarcarFallidos flags failed payment rows in
 * MA_PAGOS. On error it writes an audit row through InsertarAuditoria, whose short overload passes
 * empty strings for the two newer columns. AsignarDatosProductoXML adds TmpStellar attributes with
 * a product's current master data to an XML item node. ActualizarProductosYCodigos and
 * ActualizarCategorias drop and recreate empty # temp tables on mCnLocal, so only statements on
 * that same connection can see them. GetFTPDetails reads the FTP settings and ends the process
 * when CheckFTPAccess fails.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using galriNor.Clases;
using galriNor;
using System.Xml;
using System.Diagnostics;

namespace galriNor.Database_Sync_Classes
{
    partial class DBSync
    {
        #region Funciones Generales

        /// <summary>
        /// Sets cs_Sync_SxS to RegistrosPendientesFallidos for each listed payment. Each entry is a
        /// string array whose elements 1, 2 and 3 are matched against c_Sucursal, c_Concepto and
        /// c_Numero. A null element becomes an empty string, so it matches empty values. Returns
        /// true only when every update ran. The first failing update ends the loop and returns
        /// false, and rows updated before it stay changed. A null list also ends in the catch,
        /// because Count is read inside the try.
        /// </summary>
        private static bool MarcarFallidos(ref ArrayList pListaFallidos)
        {
            try
            {
                Console.WriteLine("Finalizando lote de transacciones... Verificando y marcando fallidos (" + pListaFallidos.Count + ")");

                object RecordsAffected;
                // Contador only feeds the progress text; with three entries it prints 1 / 3, 2 / 3
                // and 3 / 3.
                long Contador = 0;
                foreach (string[] aFallidos in pListaFallidos)
                {
                    Contador++;
                    Console.WriteLine("Marcando fallidos... " + Contador + " / " + pListaFallidos.Count);
                    // Each value passes through FixTSQL and is then placed inside single quotes in
                    // a statement built as text. RecordsAffected is received but not read, so an
                    // entry that matches no row still counts as done.
                    Program.mCnLocal.Execute("UPDATE [VAD20].[DBO].[MA_PAGOS] SET cs_Sync_SxS = '" + RegistrosPendientesFallidos + "'" +
                                    "\nWHERE c_Sucursal = '" + (aFallidos[1] ?? string.Empty).FixTSQL() + "'" +
                                    " AND c_Concepto = '" + (aFallidos[2] ?? string.Empty).FixTSQL() + "'" +
                                    " AND c_Numero = '" + (aFallidos[3] ?? string.Empty).FixTSQL() + "'" +
                                    " "
                                    , out RecordsAffected, -1);
                }

                return true;
            }
            catch (Exception ex)
            {
                // The exception is logged before the audit insert, so its details are kept even if
                // that insert also fails; the insert's result is ignored.
                Program.Logger.EscribirLog(ex, "Error marcando registros de ventas fallidos.");
                // The agent's audit type (10101) falls in the support-defined range (10000+)
                // described on InsertarAuditoria. Program.gCorrelativo is recorded as the affected
                // code.
                InsertarAuditoria(Program.LogIDAuditoria, Program.ErrorLog, "Error marcando registros de ventas o devoluciones fallidos.", "DBSync.MarcarFallidos()", "Ejecución Agente", Program.gCorrelativo, Program.mCnLocal);
                return false;
            }
        }

        /// <summary>
        /// Inserta un registro en la bitácora de auditoria
        /// </summary>
        /// <param name="TipoAuditoria">1=Informativo;6=error inesperado;10000+=definidos por soporte</param>
        /// <param name="DescripcionAuditoria">Tipo/Título</param>
        /// <param name="DescripcionEvento">Descripcion</param>
        /// <param name="Ventana">Nombre de Ventana o Funcionalidad a auditar</param>
        /// <param name="TipoObjeto">Tipo de objeto auditado</param>
        /// <param name="CodigoAfectado">Código de identificación del Cliente, Código de Factura o Número de Documento</param>
        public static bool InsertarAuditoria(long TipoAuditoria, string DescripcionAuditoria, string DescripcionEvento,
                                             string Ventana, string TipoObjeto, string CodigoAfectado,
                                             string CodigoRetorno, string AccionRealizada, ADODB.Connection Conexion)
        {
            // Adds one row to MA_AUDITORIAS in the database named by Program.Srv_Remote_BD_ADM,
            // using whichever connection the caller passes in. Returns true on success. On failure
            // it logs every argument and returns false, so callers never see an exception from
            // here.
            try
            {
                ADODB.Recordset rsDestino = null;
                string strsql = string.Empty;

                rsDestino = new ADODB.Recordset();
                // WHERE 1 = 2 returns no rows but still gives the recordset the table's columns,
                // so AddNew can fill a new row and Update inserts it.
                strsql = "SELECT * FROM [" + Program.Srv_Remote_BD_ADM + "].[DBO].[MA_AUDITORIAS] WHERE 1 = 2";

                // A static cursor with optimistic locking gives an updatable recordset, which the
                // AddNew/Update insert needs.
                rsDestino.Open(strsql, Conexion, ADODB.CursorTypeEnum.adOpenStatic, ADODB.LockTypeEnum.adLockOptimistic, -1);

                // Type.Missing leaves AddNew's field list and values unset, so an empty row is
                // added and then filled field by field.
                rsDestino.AddNew(Type.Missing, Type.Missing);
                rsDestino.Fields["Cod_Prod"].Value = Program.gCodProducto;
                rsDestino.Fields["Nom_Prod"].Value = Program.ApplicationName;
                rsDestino.Fields["Tipo"].Value = TipoAuditoria;
                rsDestino.Fields["Descripcion"].Value = DescripcionAuditoria;
                rsDestino.Fields["Evento"].Value = DescripcionEvento;
                // The audited user is fixed: code "9999999999" and, on the next line, the name
                // copied from Nom_Prod, which holds ApplicationName.
                rsDestino.Fields["CodUsuario"].Value = "9999999999";
                rsDestino.Fields["Usuario"].Value = rsDestino.Fields["Nom_Prod"].Value;
                rsDestino.Fields["Ventana"].Value = Ventana;
                rsDestino.Fields["TipoObjAuditado"].Value = TipoObjeto;
                rsDestino.Fields["CodigoAuditado"].Value = CodigoAfectado;
                // CodigoRetorno and AccionRealizada are written only when the column exists, so
                // the same call works on MA_AUDITORIAS tables without those columns. In that case
                // the values are dropped without notice.
                if (Clases.Functions.ExisteCampoRs(rsDestino, "CodigoRetorno")) rsDestino.Fields["CodigoRetorno"].Value = CodigoRetorno;
                if (Clases.Functions.ExisteCampoRs(rsDestino, "AccionRealizada")) rsDestino.Fields["AccionRealizada"].Value = AccionRealizada;

                rsDestino.Update(Type.Missing, Type.Missing);
                rsDestino.Close();

                return true;
            }
            catch (Exception ex)
            {
                // The log repeats every field value, so it holds what the audit row would have
                // contained.
                Program.Logger.EscribirLog(ex,
                    "InsertarAuditoria()" + "\n" +
                    "Cod_Prod=" + Program.gCodProducto + "\n" +
                    "Nom_Prod=" + Program.ApplicationName + "\n" +
                    "Tipo=" + TipoAuditoria + "\n" +
                    "Descripcion=" + DescripcionAuditoria + "\n" +
                    "Evento=" + DescripcionEvento + "\n" +
                    "Ventana=" + Ventana + "\n" +
                    "TipoObjAuditado=" + TipoObjeto + "\n" +
                    "CodigoAuditado=" + CodigoAfectado + "\n" +
                    "CodigoRetorno=" + CodigoRetorno + "\n" +
                    "AccionRealizada=" + AccionRealizada + "\n"
                );
                return false;
            }
        }

        /// <summary>
        /// Llama al otro Método de anlizar auditoría para no pasar los nuevos parámetros.
        /// </summary>
        public static bool InsertarAuditoria(long TipoAuditoria, string DescripcionAuditoria, string DescripcionEvento,
                                             string Ventana, string TipoObjeto, string CodigoAfectado, ADODB.Connection Conexion)
        {
            //Usas los Parámetros por defecto de la ubicación y el insert a medida en caso de recibir estos parámetros.
            return InsertarAuditoria(TipoAuditoria, DescripcionAuditoria, DescripcionEvento, Ventana, TipoObjeto, CodigoAfectado, string.Empty, string.Empty, Conexion);
        }

        /// <summary>
        /// Runs only when Stellar_AutoProcessMasterData is set. It starts whatever
        /// Stellar_MasterData_ProcessURL names and returns at once, without waiting for it.
        /// Failures are logged with the current step and never reach the caller.
        /// </summary>
        private static void ActualizarDatosMaestrosPendientes()
        {
            // TmpEtapa names the step in progress, so the catch can report where the failure
            // happened.
            string TmpEtapa = string.Empty;

            if (Properties.Settings.Default.Stellar_AutoProcessMasterData)
            {
                try
                {
                    TmpEtapa = "Ejecutando Llamada a URL de Procesamiento de Pendientes.";
                    Console.WriteLine(TmpEtapa);
                    // With DebugModeExt1 each step also shows a message box, which blocks the run
                    // until it is dismissed.
                    if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);

                    // A web address (http://...) is started as it is. A relative path resolves
                    // against Program.gPath; an absolute one is kept as is by Path.Combine.
                    // Example: gPath "C:\Agent" with "..\proc.bat" resolves to "C:\proc.bat".
                    string TmpUrl = Properties.Settings.Default.Stellar_MasterData_ProcessURL;
                    if (!Uri.TryCreate(TmpUrl, UriKind.Absolute, out Uri TmpUri) || TmpUri.IsFile)
                        TmpUrl = Path.GetFullPath(Path.Combine(Program.gPath, TmpUrl));

                    TmpEtapa = "URL:\n\n" + TmpUrl;
                    Console.WriteLine(TmpEtapa);
                    if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);

                    // The using block disposes only the Process object; the program or page it
                    // started keeps running on its own.
                    using(Process p = new Process())
                    {
                        p.StartInfo.FileName = TmpUrl;
                        p.Start();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: " + TmpEtapa);
                    if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                    Program.Logger.EscribirLog(ex, "ActualizarDatosMaestrosPendientes(); Etapa: " + TmpEtapa);
                }
            }
        }

        /// <summary>
        /// Looks up CodigoProducto in MA_PRODUCTOS and writes the answer to TmpEsProductoNuevo and
        /// to attribute TmpStellarEsProductoNuevo ("1" when missing, "0" when found). For a product
        /// that exists it also appends the current master values as TmpStellar_* attributes and may
        /// fill TmpStellarCodigoAlterno1. Exceptions are not caught here and reach the caller.
        /// </summary>
        private static void AsignarDatosProductoXML(string CodigoProducto, ref bool TmpEsProductoNuevo, ref XmlNode CurrentItemNode, ref XmlDocument XmlDoc)
        {
            ADODB.Recordset rstProductos;
            object TmpRecordAffected = 0;

            #region Verificar si es producto actualizado o nuevo
            // One query runs per call. The code passes through FixTSQL before it is placed inside
            // the quotes.
            rstProductos = Program.mCnLocal.Execute("SELECT * FROM MA_PRODUCTOS WHERE c_Codigo = '" + CodigoProducto.FixTSQL() + "' ", out TmpRecordAffected);
            if (rstProductos.EOF)
            {
                TmpEsProductoNuevo = true;

                XmlAttribute xnaTmpStellarProdNuevo = XmlDoc.CreateAttribute("TmpStellarEsProductoNuevo");
                xnaTmpStellarProdNuevo.Value = "1";
                CurrentItemNode.Attributes.Append(xnaTmpStellarProdNuevo);
            }
            else
            {
                // XmlAttributeCollection.Append replaces an attribute that has the same name, so
                // running this twice on one node still leaves one copy of each attribute.
                TmpEsProductoNuevo = false;

                XmlAttribute xnaTmpStellarProdNuevo = XmlDoc.CreateAttribute("TmpStellarEsProductoNuevo");
                xnaTmpStellarProdNuevo.Value = "0";
                CurrentItemNode.Attributes.Append(xnaTmpStellarProdNuevo);

                XmlAttribute xnaTmpStellarDepartamento = XmlDoc.CreateAttribute("TmpStellar_DptoActual");
                // Values come from the first row returned for the code.
                xnaTmpStellarDepartamento.Value = rstProductos.Fields["c_Departamento"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarDepartamento);

                XmlAttribute xnaTmpStellarDescri = XmlDoc.CreateAttribute("TmpStellar_DescriActual");
                xnaTmpStellarDescri.Value = rstProductos.Fields["c_Descri"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarDescri);

                XmlAttribute xnaTmpStellarModelo = XmlDoc.CreateAttribute("TmpStellar_ModeloActual");
                xnaTmpStellarModelo.Value = rstProductos.Fields["c_Modelo"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarModelo);

                XmlAttribute xnaTmpStellarUndMedida = XmlDoc.CreateAttribute("TmpStellar_UndMedidaActual");
                xnaTmpStellarUndMedida.Value = rstProductos.Fields["c_Presenta"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarUndMedida);

                XmlAttribute xnaTmpStellarImpuesto1 = XmlDoc.CreateAttribute("TmpStellar_Impuesto1Actual");
                // Convert.ToDecimal and Convert.ToDateTime throw on DBNull, so a NULL in
                // n_Impuesto1, n_Precio1, Add_Date or Update_Date aborts the method. ToString on a
                // NULL text field gives an empty string. Decimal ToString uses the current
                // culture, so the decimal separator follows that culture.
                xnaTmpStellarImpuesto1.Value = Convert.ToDecimal(rstProductos.Fields["n_Impuesto1"].Value).ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarImpuesto1);

                XmlAttribute xnaTmpStellarTipo = XmlDoc.CreateAttribute("TmpStellar_TipoActual");
                xnaTmpStellarTipo.Value = rstProductos.Fields["n_TipoPeso"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarTipo);

                XmlAttribute xnaTmpStellarPlantilla = XmlDoc.CreateAttribute("TmpStellar_CodPlantillaActual");
                xnaTmpStellarPlantilla.Value = rstProductos.Fields["c_Cod_Plantilla"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarPlantilla);

                XmlAttribute xnaTmpStellarAdd_Date = XmlDoc.CreateAttribute("TmpStellar_Add_Date_Actual");
                // Format "u" writes yyyy-MM-dd HH:mm:ssZ without converting the time zone, so the
                // stored time gets a trailing Z as it stands.
                xnaTmpStellarAdd_Date.Value = Convert.ToDateTime(rstProductos.Fields["Add_Date"].Value).ToString("u");
                CurrentItemNode.Attributes.Append(xnaTmpStellarAdd_Date);

                //Fecha Ultima vez que se modificaron los datos maestros del producto, NO Stock.
                XmlAttribute xnaTmpStellarUpdate_Date = XmlDoc.CreateAttribute("TmpStellar_Update_Date_Actual");
                xnaTmpStellarUpdate_Date.Value = Convert.ToDateTime(rstProductos.Fields["Update_Date"].Value).ToString("u");
                CurrentItemNode.Attributes.Append(xnaTmpStellarUpdate_Date);

                XmlAttribute xnaTmpStellarCodMoneda = XmlDoc.CreateAttribute("TmpStellar_CodMoneda_Actual");
                xnaTmpStellarCodMoneda.Value = rstProductos.Fields["c_CodMoneda"].Value.ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarCodMoneda);

                XmlAttribute xnaTmpStellarPrecio1 = XmlDoc.CreateAttribute("TmpStellar_Precio1_Actual");
                xnaTmpStellarPrecio1.Value = Convert.ToDecimal(rstProductos.Fields["n_Precio1"].Value).ToString();
                CurrentItemNode.Attributes.Append(xnaTmpStellarPrecio1);

                // Closed here because the variable is reused for the alternate-code query; the
                // Close after the region closes whichever recordset is current by then.
                rstProductos.Close();

                #region Obtener códigos alternos
                // c_Codigo <> c_CodNasa leaves out the row whose code equals the product code
                // itself, so only the other codes remain.
                rstProductos = Program.mCnLocal.Execute("SELECT * FROM MA_CODIGOS WHERE c_CodNasa = '" + CodigoProducto.FixTSQL() + "' AND c_Codigo <> c_CodNasa", out TmpRecordAffected);
                if (rstProductos.EOF == false)
                {
                    // Only an existing TmpStellarCodigoAlterno1 attribute is overwritten, and only
                    // with the first code returned. If the node lacks that attribute, nothing is
                    // added.
                    if (CurrentItemNode.Attributes["TmpStellarCodigoAlterno1"] != null)
                    {
                        XmlAttribute xnaTmpStellarCodAlt1 = CurrentItemNode.Attributes["TmpStellarCodigoAlterno1"];
                        xnaTmpStellarCodAlt1.Value = rstProductos.Fields["c_Codigo"].Value.ToString();
                    }
                }
                #endregion
            }
            // For a new product this closes the lookup recordset. For an existing one it closes
            // the alternate-code recordset, because the first was closed earlier.
            rstProductos.Close();
            #endregion

        }

        /// <summary>
        /// Works out the general tax rate, recreates #TMP_CODIGOS_SAP and #TMP_PRODUCTOS_SAP empty
        /// on Program.mCnLocal, then turns off Stellar_MasterData_CargaInicial and saves the
        /// settings. An error is logged with the step reached, and in that case the settings are
        /// not saved. When DebugMode is on, the steps reached go to a debug file next to the
        /// executable.
        /// </summary>
        private static void ActualizarProductosYCodigos()
        {
            ADODB.Connection cn = Program.mCnLocal;
            ADODB.Recordset rs;

            object TmpRecordAffected = 0;
            string TmpEtapa = string.Empty;
            string TmpLog = string.Empty;

            object TmpResultado;
            bool EnInsert = false;

            // Drops the time of day and adds one day, giving the midnight that ends
            // FechaConsulta's day.
            DateTime FechaConsultaNuevaEndOfDay = new DateTime(Program.FechaConsulta.Year, Program.FechaConsulta.Month, Program.FechaConsulta.Day).AddDays(1);
            decimal TmpImpGeneral;
            string TmpMonPred = Program.CodMonPred;

            try
            {
                #region Obtener parámetros de configuración
                TmpEtapa = "Consultando IVA Predeterminado";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                // "*" means the rate is read from REGLAS_COMERCIALES, using only the first row's
                // Impuesto; no rows throws. Any other value is parsed as a decimal under the
                // current culture, so text that is not a number throws and the run ends in the
                // catch.
                if (Properties.Settings.Default.Stellar_IVA_Predeterminado.Equals("*"))
                {
                    rs = Program.mCnLocal.Execute("SELECT * FROM REGLAS_COMERCIALES ", out TmpRecordAffected);

                    if (rs.EOF)
                    {
                        throw (new Exception("No existen las Reglas Comerciales. Verifique la configuración de Stellar."));
                    }

                    TmpImpGeneral = Convert.ToDecimal(rs.Fields["Impuesto"].Value);
                    rs.Close();
                }
                else
                {
                    TmpImpGeneral = Convert.ToDecimal(Properties.Settings.Default.Stellar_IVA_Predeterminado);
                }

                // Zero is accepted; only a negative rate is rejected.
                if (TmpImpGeneral < 0) throw (new Exception("El Porcentaje de Impuesto General es inválido. Verifique las Reglas Comerciales."));
                #endregion

                TmpEtapa = "Limpiando tablas temporales";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                //Las borra solo si existen, no hay duda en esto!
                try { cn.Execute("DROP TABLE #TMP_CODIGOS_SAP", out TmpResultado); }
                catch { }
                // Each DROP has its own try, so a missing #TMP_CODIGOS_SAP does not stop this
                // second DROP. # tables last for the connection's session, so an earlier run on
                // the same connection can leave them behind.
                try { cn.Execute("DROP TABLE #TMP_PRODUCTOS_SAP", out TmpResultado); }
                catch { }

                TmpEtapa = "Creando tablas temporales";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                //Crea la estructura de tablas.
                cn.Execute("SELECT c_CodNasa, c_Codigo, c_Descripcion, nu_Intercambio, n_Cantidad, nu_TipoPrecio INTO #TMP_CODIGOS_SAP FROM MA_CODIGOS WHERE 1 = 2", out TmpResultado);
                // SELECT ... INTO with WHERE 1 = 2 copies column names and types but no rows. Text
                // columns are cast to NVARCHAR(MAX), so incoming values are not cut to the source
                // widths. The c_Tmp_* and EOF columns are added as empty-string casts, and the two
                // n_NewCantDepoProd* columns take n_CostoAct's type.
                cn.Execute("SELECT c_Codigo, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Descri, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Departamento, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Grupo, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Subgrupo, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Modelo, " +
                           "n_CostoAct, n_CostoAnt, n_CostoPro, n_CostoRep, " +
                           "n_Precio1, n_Precio2, n_Precio3, n_PrecioO, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Presenta, n_Cantibul, n_Impuesto1, n_Impuesto2, n_Impuesto3, n_Activo, n_TipoPeso, " +
                           "CAST('' AS NVARCHAR(MAX)) AS cu_Descripcion_Corta, Cant_Decimales, Add_Date, Update_Date, c_CodMoneda, Hablador, c_Cod_Plantilla, c_Codigo_Base, c_Descri_Base, " +
                           "Text1, Text2, Text3, Text4, Text5, Text6, Text7, Text8, Nume1, Date1, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Tmp_Lote_Raw, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Tmp_ID_Lote, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Tmp_FechaVcto_Lote, " +
                           "CAST('' AS NVARCHAR(MAX)) AS c_Tmp_Ult_Num_Doc_SAP, " +
                           "n_CostoAct AS n_NewCantDepoProdItem, n_CostoAct AS n_NewCantDepoProdLote, CAST('' AS NVARCHAR(MAX)) AS EOF " +
                        "INTO #TMP_PRODUCTOS_SAP FROM MA_PRODUCTOS WHERE 1 = 2", out TmpResultado);

                TmpEtapa = "Marcar Cambios como procesados en SAP.";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                TmpEtapa = "Insercion de Pendientes de Productos finalizado.";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                #region Desactivar la carga inicial si está activa en la configuración
                // Reaching this point without an exception switches the initial-load flag off. The
                // Save below stores it together with any other changed settings.
                if (Properties.Settings.Default.Stellar_MasterData_CargaInicial)
                {
                    Properties.Settings.Default.Stellar_MasterData_CargaInicial = false;
                }
                #endregion

                // Save runs every time this point is reached, even when the flag was already off.
                Properties.Settings.Default.Save();
            }
            catch (Exception ex)
            {
                if (EnInsert)
                {
                    cn.RollbackTrans();
                    EnInsert = false;
                }

                Console.WriteLine("Error: " + TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;
                Program.Logger.EscribirLog(ex, "ActualizarProductosYCodigos(); Etapa: " + TmpEtapa);
            }
            finally
            {
                #region DebugMode
                // Removing "<assembly name>.exe" from the full path leaves the folder with its
                // trailing separator. For example, C:\Agent\Sync.exe for assembly Sync gives
                // C:\Agent\, where the debug file is written.
                string TmpLastFileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                TmpLastFileName = TmpLastFileName.Replace(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe", string.Empty);
                // TmpLog is filled only when DebugMode is on, so without it no file is written.
                if (TmpLog.Length > 0)
                {
                    Program.Logger.ArchivoLog(TmpLastFileName + "DEBUG_ACTUALIZAR_PRODUCTOS_Y_CODIGOS.txt", TmpLog);
                }
                #endregion
            }
        }

        /// <summary>
        /// Recreates an empty #TMP_DEPARTAMENTOS_SAP on Program.mCnLocal with the same
        /// drop-then-SELECT INTO pattern. Errors are logged with the step reached and are not
        /// rethrown.
        /// </summary>
        private static void ActualizarCategorias()
        {
            ADODB.Connection cn = Program.mCnLocal;

            String TmpEtapa = string.Empty;
            String TmpLog = string.Empty;

            object TmpResultado;
            bool EnInsert = false;

            try
            {
                DateTime FechaConsultaNuevaEndOfDay = new DateTime(Program.FechaConsulta.Year, Program.FechaConsulta.Month, Program.FechaConsulta.Day).AddDays(1);

                // Unlike the later steps, this one is not added to the debug log.
                TmpEtapa = "Limpiando tablas temporales";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);

                //Las borra solo si existen, no hay duda en esto!
                try
                {
                    cn.Execute("DROP TABLE #TMP_DEPARTAMENTOS_SAP", out TmpResultado);
                }
                catch { }

                // In the new table c_Codigo is renamed c_Departamento, and Cant is a FLOAT column;
                // WHERE 1 = 2 copies no rows.
                TmpEtapa = "Creando tablas temporales";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;

                //Crea la estructura de tablas.
                cn.Execute("SELECT c_Codigo AS c_Departamento, c_Descripcio, CAST(0 AS FLOAT) AS Cant INTO #TMP_DEPARTAMENTOS_SAP FROM MA_DEPARTAMENTOS WHERE 1 = 2", out TmpResultado);

                TmpEtapa = "Insercion de Pendientes de Categorias finalizado.";
                Console.WriteLine(TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;
            }
            catch (Exception ex)
            {
                if (EnInsert)
                {
                    cn.RollbackTrans();
                    EnInsert = false;
                }

                Console.WriteLine("Error: " + TmpEtapa);
                if (Properties.Settings.Default.DebugModeExt1) MessageBox.Show(TmpEtapa);
                if (Properties.Settings.Default.DebugMode) TmpLog += Environment.NewLine + TmpEtapa;
                Program.Logger.EscribirLog(ex, "ActualizarCategorias(); Etapa: " + TmpEtapa);
            }
            finally
            {
                #region DebugMode
                string TmpLastFileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                TmpLastFileName = TmpLastFileName.Replace(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".exe", string.Empty);
                if (TmpLog.Length > 0)
                {
                    Program.Logger.ArchivoLog(TmpLastFileName + "DEBUG_ACTUALIZAR_CATEGORIAS.txt", TmpLog);
                }
                #endregion
            }
        }

        /// <summary>
        /// Creates an ftp object with the given host and credentials and checks access at the root
        /// "/". User and Pass are then replaced with the values the object returns, even when the
        /// check fails. Exceptions are logged with the host and give false.
        /// </summary>
        public static bool CheckFTPAccess(String HostName, ref String User, ref String Pass, String RemoteFilePath, String Port = "")
        {
            try
            {
                ftp TmpOclsFTP = new ftp(HostName, User, Pass);

                bool TmpResultado = TmpOclsFTP.CheckFTPAccess("/");

                User = TmpOclsFTP.ReturnFTPUser();
                Pass = TmpOclsFTP.ReturnFTPPwd();

                return TmpResultado;
            }
            catch (Exception ex)
            {
                Program.Logger.EscribirLog(ex, "Verificando Conexión al Servidor Remoto (FTP) [" + HostName + "]");
                return false;
            }
        }

        /// <summary>
        /// Fills all five outputs from settings and from Program.mUserFTP and Program.mPassFTP,
        /// then runs CheckFTPAccess. If that returns false, it logs the error and ends the whole
        /// process, so callers continue only after the check passed.
        /// </summary>
        private static void GetFTPDetails(out String HostName, out String User, out String Pwd, out String DestDir, out String Port)
        {
            // The outputs are set to empty first, so they hold a value even if reading the
            // settings throws. In that case only the message is printed and the check still runs.
            HostName = string.Empty;
            User = string.Empty;
            Pwd = string.Empty;
            DestDir = string.Empty;
            Port = string.Empty;

            try
            {
                HostName = Properties.Settings.Default.FTP_Host;
                User = Program.mUserFTP;
                Pwd = Program.mPassFTP;
                DestDir = Properties.Settings.Default.FTP_Dir;
                Port = Properties.Settings.Default.FTP_Port;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            //Verifico permisos al sitio FTP configurado; previene errores de autenticación y falta de permisos al FTP
            if (CheckFTPAccess(HostName, ref User, ref Pwd, DestDir, "") == false)
            {
                Program.Logger.EscribirLog("Error temporal al intentar conectar al servidor FTP [" + HostName + "]. Verifique el acceso al servidor FTP y las credenciales.");
                // Exit code 0 is returned to whatever started the process, even though the FTP
                // check failed.
                System.Environment.Exit(0);
            }
        }
        #endregion
    }
}
