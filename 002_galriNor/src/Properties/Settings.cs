/*
 * Holds the configuration as typed properties over the string-keyed store of
 * ApplicationSettingsBase. Each getter reads this[name] and unboxes it to the declared type, and
 * each setter writes back under the same name. A property's default is the text in its
 * DefaultSettingValue, converted to the property type on first read, so "30000" becomes the int
 * 30000 and "False" becomes the bool false. Every property is user-scoped, so all of them can be
 * changed at run time, and callers reach one shared instance through Default.
 */
using System.Configuration;

namespace galriNor.Properties
{
    /// <summary>
    /// The program's settings. Functions.LoadSettings fills them from the INI file beside the exe
    /// (QuickSettings); each key absent there keeps the default below.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that reads and writes through it are
        /// serialized when several threads use the settings. The static initializer creates it
        /// once, on first use of the class.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// All code shares this instance, so a value one caller assigns is what every later reader
        /// in the process sees. Changed user-scoped values reach the per-user config file only when
        /// Save is called; otherwise they last for this process alone.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The string key in the getter and setter has to equal the property name. A different key
        /// throws SettingsPropertyNotFoundException when accessed, so a rename must change the name
        /// and both keys together.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_TrustedConnection
        {
            get { return (bool)this["Stellar_TrustedConnection"]; }
            set { this["Stellar_TrustedConnection"] = value; }
        }

        /// <summary>
        /// Defaults to ".", the SQL Server shorthand for the default instance on the local machine.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue(".")]
        public string Stellar_SQLServerName
        {
            get { return (string)this["Stellar_SQLServerName"]; }
            set { this["Stellar_SQLServerName"] = value; }
        }

        /// <summary>
        /// The login defaults to the text SA. It is a separate setting from the trusted-connection
        /// flag, and nothing in this class makes one depend on the other.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("SA")]
        public string Stellar_SQLUser
        {
            get { return (string)this["Stellar_SQLUser"]; }
            set { this["Stellar_SQLUser"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_SQLPass
        {
            get { return (string)this["Stellar_SQLPass"]; }
            set { this["Stellar_SQLPass"] = value; }
        }

        /// <summary>
        /// A whole number defaulting to 30. The setter takes any int, zero and negative values
        /// included, because nothing here checks a range.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30")]
        public int Stellar_CommandTimeout
        {
            get { return (int)this["Stellar_CommandTimeout"]; }
            set { this["Stellar_CommandTimeout"] = value; }
        }

        /// <summary>
        /// Defaults to 15. Together with the 30 above, these are the same figures ADO uses by
        /// default for its connection and command timeouts, in seconds.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("15")]
        public int Stellar_ConnectionTimeout
        {
            get { return (int)this["Stellar_ConnectionTimeout"]; }
            set { this["Stellar_ConnectionTimeout"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MasterLogin
        {
            get { return (string)this["MasterLogin"]; }
            set { this["MasterLogin"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MasterPassword
        {
            get { return (string)this["MasterPassword"]; }
            set { this["MasterPassword"] = value; }
        }

        /// <summary>
        /// A double, so the default text "1" reads back as 1.0. Equality tests against fractional
        /// versions such as 1.1 are floating-point comparisons.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double SLM_ServiceVersion
        {
            get { return (double)this["SLM_ServiceVersion"]; }
            set { this["SLM_ServiceVersion"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SLM_Host
        {
            get { return (string)this["SLM_Host"]; }
            set { this["SLM_Host"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SLM_Local_Host
        {
            get { return (string)this["SLM_Local_Host"]; }
            set { this["SLM_Local_Host"] = value; }
        }

        /// <summary>
        /// The port is kept as text, unlike the numeric timeouts, so nothing here checks that it
        /// holds a number; whoever uses it must parse it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SLM_Local_Port
        {
            get { return (string)this["SLM_Local_Port"]; }
            set { this["SLM_Local_Port"] = value; }
        }

        /// <summary>
        /// Declared long, while the FTP timeouts below have the same 30000 default but are int. The
        /// getter's cast must match the declared type exactly, since unboxing an int as long throws
        /// InvalidCastException.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30000")]
        public long SLM_Timeout
        {
            get { return (long)this["SLM_Timeout"]; }
            set { this["SLM_Timeout"] = value; }
        }

        /// <summary>
        /// The locale is free text; no culture lookup happens when it is read or set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SLM_Locale
        {
            get { return (string)this["SLM_Locale"]; }
            set { this["SLM_Locale"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SLM_AsyncMode
        {
            get { return (bool)this["SLM_AsyncMode"]; }
            set { this["SLM_AsyncMode"] = value; }
        }

        /// <summary>
        /// Starts false. The three association lists that follow are free text, and this class
        /// neither splits nor validates them.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ObtenerListasAsociacionBD
        {
            get { return (bool)this["ObtenerListasAsociacionBD"]; }
            set { this["ObtenerListasAsociacionBD"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ListaAsociacionBancos
        {
            get { return (string)this["ListaAsociacionBancos"]; }
            set { this["ListaAsociacionBancos"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ListaAsociacionFormaPago
        {
            get { return (string)this["ListaAsociacionFormaPago"]; }
            set { this["ListaAsociacionFormaPago"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ListaAsociacionMonedas
        {
            get { return (string)this["ListaAsociacionMonedas"]; }
            set { this["ListaAsociacionMonedas"] = value; }
        }

        /// <summary>
        /// Held as the text "1", not as a number, so comparisons against it are string comparisons,
        /// where "1" and "01" differ.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public string ModalidadAgente
        {
            get { return (string)this["ModalidadAgente"]; }
            set { this["ModalidadAgente"] = value; }
        }

        /// <summary>
        /// This setting and nRegistrosLote below are ints with defaults 1 and 100. No range is
        /// enforced here, so zero or negative values are stored as given.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int nLotesCorrida
        {
            get { return (int)this["nLotesCorrida"]; }
            set { this["nLotesCorrida"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int nRegistrosLote
        {
            get { return (int)this["nRegistrosLote"]; }
            set { this["nRegistrosLote"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ClienteContado
        {
            get { return (string)this["Stellar_ClienteContado"]; }
            set { this["Stellar_ClienteContado"] = value; }
        }

        /// <summary>
        /// There are three separate keys rather than one list, so each tax list is read and set on
        /// its own, and a fourth would need a new property.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TaxList1
        {
            get { return (string)this["TaxList1"]; }
            set { this["TaxList1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TaxList2
        {
            get { return (string)this["TaxList2"]; }
            set { this["TaxList2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string TaxList3
        {
            get { return (string)this["TaxList3"]; }
            set { this["TaxList3"] = value; }
        }

        /// <summary>
        /// Stored as plain text; nothing here checks that it forms a valid URL.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_MasterData_ProcessURL
        {
            get { return (string)this["Stellar_MasterData_ProcessURL"]; }
            set { this["Stellar_MasterData_ProcessURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_MasterData_CargaInicial
        {
            get { return (bool)this["Stellar_MasterData_CargaInicial"]; }
            set { this["Stellar_MasterData_CargaInicial"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_AutoProcessMasterData
        {
            get { return (bool)this["Stellar_AutoProcessMasterData"]; }
            set { this["Stellar_AutoProcessMasterData"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_CodLocalidad
        {
            get { return (string)this["Stellar_CodLocalidad"]; }
            set { this["Stellar_CodLocalidad"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_CodDeposito
        {
            get { return (string)this["Stellar_CodDeposito"]; }
            set { this["Stellar_CodDeposito"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SAP_CodLocalidad
        {
            get { return (string)this["SAP_CodLocalidad"]; }
            set { this["SAP_CodLocalidad"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SAP_CodigoMonedaPredeterminada
        {
            get { return (string)this["SAP_CodigoMonedaPredeterminada"]; }
            set { this["SAP_CodigoMonedaPredeterminada"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ListaProductosCupon
        {
            get { return (string)this["Stellar_ListaProductosCupon"]; }
            set { this["Stellar_ListaProductosCupon"] = value; }
        }

        /// <summary>
        /// This setting and Stellar_ControlSync_FechaFin below are strings, not DateTime, so no
        /// date parsing or culture rules apply here. The reading code decides their format.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ControlSync_FechaIni
        {
            get { return (string)this["Stellar_ControlSync_FechaIni"]; }
            set { this["Stellar_ControlSync_FechaIni"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ControlSync_FechaFin
        {
            get { return (string)this["Stellar_ControlSync_FechaFin"]; }
            set { this["Stellar_ControlSync_FechaFin"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ControlSync_Estatus
        {
            get { return (string)this["Stellar_ControlSync_Estatus"]; }
            set { this["Stellar_ControlSync_Estatus"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ControlSync_Transacciones
        {
            get { return (string)this["Stellar_ControlSync_Transacciones"]; }
            set { this["Stellar_ControlSync_Transacciones"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_ControlSync_TopNTransacciones
        {
            get { return (string)this["Stellar_ControlSync_TopNTransacciones"]; }
            set { this["Stellar_ControlSync_TopNTransacciones"] = value; }
        }

        /// <summary>
        /// Four independent bool switches, all false by default; setting one has no effect on the
        /// others within this class.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DebugMode
        {
            get { return (bool)this["DebugMode"]; }
            set { this["DebugMode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DebugModeExt1
        {
            get { return (bool)this["DebugModeExt1"]; }
            set { this["DebugModeExt1"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DebugModeExt2
        {
            get { return (bool)this["DebugModeExt2"]; }
            set { this["DebugModeExt2"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DebugModeExt3
        {
            get { return (bool)this["DebugModeExt3"]; }
            set { this["DebugModeExt3"] = value; }
        }

        /// <summary>
        /// Defaults to the text VAD10, while its POS counterpart below defaults to VAD20, so the
        /// two differ unless they are set.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("VAD10")]
        public string Stellar_Remote_BD_ADM
        {
            get { return (string)this["Stellar_Remote_BD_ADM"]; }
            set { this["Stellar_Remote_BD_ADM"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("VAD20")]
        public string Stellar_Remote_BD_POS
        {
            get { return (string)this["Stellar_Remote_BD_POS"]; }
            set { this["Stellar_Remote_BD_POS"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_CodigoPlantillaCarExt_LoteFechaVcto
        {
            get { return (string)this["Stellar_CodigoPlantillaCarExt_LoteFechaVcto"]; }
            set { this["Stellar_CodigoPlantillaCarExt_LoteFechaVcto"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_OmitirLotesVencidos
        {
            get { return (bool)this["Stellar_OmitirLotesVencidos"]; }
            set { this["Stellar_OmitirLotesVencidos"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_TiendaManejaIVA
        {
            get { return (bool)this["Stellar_TiendaManejaIVA"]; }
            set { this["Stellar_TiendaManejaIVA"] = value; }
        }

        /// <summary>
        /// Defaults to a single asterisk, not to an empty string.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("*")]
        public string Stellar_IVA_Predeterminado
        {
            get { return (string)this["Stellar_IVA_Predeterminado"]; }
            set { this["Stellar_IVA_Predeterminado"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_CodDpto_General_No_Clasificado
        {
            get { return (string)this["Stellar_CodDpto_General_No_Clasificado"]; }
            set { this["Stellar_CodDpto_General_No_Clasificado"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Stellar_Envio_UltimaFechaProcesada
        {
            get { return (string)this["Stellar_Envio_UltimaFechaProcesada"]; }
            set { this["Stellar_Envio_UltimaFechaProcesada"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Stellar_Envio_Ventas_ModalidadTest
        {
            get { return (bool)this["Stellar_Envio_Ventas_ModalidadTest"]; }
            set { this["Stellar_Envio_Ventas_ModalidadTest"] = value; }
        }

        /// <summary>
        /// The three FTP_Auto flags start false and are set independently of each other.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FTP_Auto
        {
            get { return (bool)this["FTP_Auto"]; }
            set { this["FTP_Auto"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FTP_AutoDB
        {
            get { return (bool)this["FTP_AutoDB"]; }
            set { this["FTP_AutoDB"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FTP_AutoInstance
        {
            get { return (bool)this["FTP_AutoInstance"]; }
            set { this["FTP_AutoInstance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_Host
        {
            get { return (string)this["FTP_Host"]; }
            set { this["FTP_Host"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_User
        {
            get { return (string)this["FTP_User"]; }
            set { this["FTP_User"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_Pwd
        {
            get { return (string)this["FTP_Pwd"]; }
            set { this["FTP_Pwd"] = value; }
        }

        /// <summary>
        /// Kept as text with default 22, the standard SSH port, which matches the SFTP default of
        /// FTP_Protocol below. Changing the protocol leaves this default as it is.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("22")]
        public string FTP_Port
        {
            get { return (string)this["FTP_Port"]; }
            set { this["FTP_Port"] = value; }
        }

        /// <summary>
        /// An int with default 30000, the same figure as SLM_Timeout but a different type; the
        /// upload timeout below has the same default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("30000")]
        public int FTP_ConnectionTimeout
        {
            get { return (int)this["FTP_ConnectionTimeout"]; }
            set { this["FTP_ConnectionTimeout"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("30000")]
        public int FTP_UploadTimeout
        {
            get { return (int)this["FTP_UploadTimeout"]; }
            set { this["FTP_UploadTimeout"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("SFTP")]
        public string FTP_Protocol
        {
            get { return (string)this["FTP_Protocol"]; }
            set { this["FTP_Protocol"] = value; }
        }

        /// <summary>
        /// Folder values are raw strings. Whether they need leading or trailing separators is up to
        /// the code that joins them.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_Dir
        {
            get { return (string)this["FTP_Dir"]; }
            set { this["FTP_Dir"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_UploadContentBaseDir
        {
            get { return (string)this["FTP_UploadContentBaseDir"]; }
            set { this["FTP_UploadContentBaseDir"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_ProcessURL
        {
            get { return (string)this["FTP_ProcessURL"]; }
            set { this["FTP_ProcessURL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string FTP_HostKey
        {
            get { return (string)this["FTP_HostKey"]; }
            set { this["FTP_HostKey"] = value; }
        }

        /// <summary>
        /// Defaults to galriNor, the same text as the program's namespace.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("galriNor")]
        public string ApplicationName
        {
            get { return (string)this["ApplicationName"]; }
            set { this["ApplicationName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ProgramDataDir
        {
            get { return (string)this["ProgramDataDir"]; }
            set { this["ProgramDataDir"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ENCRYPTION_KEY_PLACEHOLDER")]
        public string EncryptionKey
        {
            get { return (string)this["EncryptionKey"]; }
            set { this["EncryptionKey"] = value; }
        }

        /// <summary>
        /// Unlike Stellar_SQLServerName, this server name has no "." default.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LocalDB_SQLServerName
        {
            get { return (string)this["LocalDB_SQLServerName"]; }
            set { this["LocalDB_SQLServerName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LocalDB_SQLDBName
        {
            get { return (string)this["LocalDB_SQLDBName"]; }
            set { this["LocalDB_SQLDBName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RutaArchivo
        {
            get { return (string)this["RutaArchivo"]; }
            set { this["RutaArchivo"] = value; }
        }
    }
}
