/*
 * Holds the process-wide static state used by the rest of the program: connection handles, lookup
 * dictionaries, service settings, default-currency fields and a file logger. Main is the entry
 * point and allows one running copy per install folder. It builds a machine-wide named mutex from
 * the executable's folder and the assembly GUID, and waits up to five seconds to own it. If it
 * cannot, the process exits; if it can, it sets gPK, configures WinForms rendering and runs Form1.
 * The mutex is released when Form1 closes, but only if this process acquired it.
 */
using ADODB;
using galriNor.Clases;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

namespace galriNor
{
    static class Program
    {
        public static string gPK;
        #region "Private Declarations"
        /// <summary>
        /// Indexing [0] requires the assembly to declare a GuidAttribute; without one, type
        /// initialization fails before Main runs.
        /// </summary>
        private static string AssemblyGuid = (Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), true)[0] as GuidAttribute).Value;

        public static long gCodProducto = 859;
        public static string gNombreProducto = "Stellar BUSINESS";

        public static string mStellarDBUser = null;
        public static string mStellarDBPass = null;
        public static string Srv_Remote_BD_ADM = null;
        public static string Srv_Remote_BD_POS = null;

        public static string mUserFTP = null;
        public static string mPassFTP = null;

        public static string SQLHost = null;
        public static string InstanceName = null;
        public static string SQLPort = null;

        public static dynamic gObjSLM = null;

        public static double SLM_ServiceVersion = 0.0;
        public static string SLM_Host = string.Empty;
        public static string SLM_Local_Host = string.Empty;
        public static string SLM_Local_Port = string.Empty;
        public static long SLM_Timeout = 0;
        public static string SLM_Locale = string.Empty;
        public static string SLM_ApiUser = string.Empty;
        public static string SLM_ApiKey = string.Empty;
        public static bool SLM_AsyncMode = false;

        public static string MasterLogin = string.Empty;
        public static string MasterPassword = string.Empty;

        public static Dictionary<string, string> ListaAsociacionMonedas = null;

        public static Dictionary<string, string> ListaAsociacionFormaPago = null;
        public static Dictionary<string, string> ListaAsociacionBancos = null;

        public static Dictionary<string, string> TaxList1 = null;
        public static Dictionary<string, string> TaxList2 = null;
        public static Dictionary<string, string> TaxList3 = null;

        public static Dictionary<string, string> ListaAsociacionTipoPrecio = null;
        public static Dictionary<string, string> ListaProductosCupon = null;
        public static List<string> ListaPlantillasLote = null;

        #endregion

        public const long LogIDAuditoria = 10101;


        public const string ErrorLog = "Error";
        public const string InfoLog = "Information";
        public const string WarningLog = "Warning";


        public static ADODB.Connection mCnLocal = null;

        public static System.Data.SQLite.SQLiteConnection mCnAppDB = null;

        public static string gCorrelativo = null;

        public static DateTime FechaConsulta = new DateTime();

        public static DateTime TmpFechaProcesar = new DateTime();

        public static string TmpCodLocalidad = string.Empty;

        public static string CodMonPred;
        public static string DesMonPred;
        public static string SimMonPred;
        public static decimal FacMonPred;
        public static int DecMonPred;

        public static bool gDebugMode = false;
        /// <summary>
        /// Removes "&lt;AssemblyName&gt;.exe" from the full path, leaving the folder with its
        /// trailing backslash; for example, C:\App\galriNor.exe becomes C:\App\.
        /// </summary>
        public static string gPath = Assembly.GetExecutingAssembly().Location.Replace(Assembly.GetExecutingAssembly().GetName().Name + ".exe", string.Empty);

        public static string ApplicationName
        {
            get
            {
                try
                {
                    // Any exception, such as a missing title attribute making [0] out of range or
                    // a null entry assembly, is caught and yields an empty string.
                    var assembly = Assembly.GetEntryAssembly();
                    string title = ((AssemblyTitleAttribute)assembly.GetCustomAttributes(
                            typeof(AssemblyTitleAttribute), false)[0]).Title;
                    if (string.IsNullOrWhiteSpace(title))
                    {
                        title = assembly.GetName().Name;
                    }
                    return title;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Static initializers run in textual order, so gPath above is already set when this log
        /// path is built.
        /// </summary>
        public static FSLogger Logger = new FSLogger(gPath + "Log.txt");

        [STAThread]
        static void Main()
        {
            // Application Mutex can prevent running multiple instances
            string mutexID = string.Format("Global\\{{{0}}}", gPath.Replace(@"\", "|") + AssemblyGuid);
            // Backslashes in the folder are turned into '|' so the only backslash is the one after
            // the Global prefix; for example, C:\App\ gives Global\{C:|App|<guid>}.
            bool createdNew;

            // create mutex access control
            var mutexRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                              MutexRights.FullControl, AccessControlType.Allow);

            // Granting the world SID full control lets processes under other accounts open the
            // same Global mutex instead of failing with access denied.
            var security = new MutexSecurity();
            security.AddAccessRule(mutexRule);
            
            // initiallyOwned is false, so ownership is taken only by the WaitOne call below.
            using (Mutex mutex = new Mutex(false, mutexID, out createdNew, security))
            {
                var hasAccess = false;
                try
                {
                    try
                    {
                        Console.WriteLine("Checking for another live instance.");
                        // wait up to 5 seconds to aquire the mutex...
                        hasAccess = mutex.WaitOne(TimeSpan.FromMilliseconds(5000), exitContext: false);
                        // A timeout is raised as an exception so the general catch handles it like
                        // any other failure and exits.
                        if (!hasAccess)
                            throw new TimeoutException("Timeout waiting for exclusive access");
                    }
                    catch (AbandonedMutexException)
                    {
                        // An abandoned mutex means a previous owner ended without releasing it;
                        // WaitOne still grants ownership in that case, so startup continues.
                        hasAccess = true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        Console.WriteLine("Found another instance running. Leaving...");
                        // hasAccess is still false on this path, so there is no ownership to
                        // release.
                        Environment.Exit(0); return;
                    }
                    Console.WriteLine("Instance Ready.");


                    gPK = "PRODUCT_KEY_PLACEHOLDER";


                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    // Run blocks until Form1 closes, so the mutex stays held for the whole
                    // session.
                    Application.Run(new Form1());
                }
                finally
                {
                    // ReleaseMutex throws if the calling thread does not own the mutex, hence the
                    // guard on hasAccess.
                    if (hasAccess)
                        mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Returns the one-character string for a character code through the Visual Basic Chr
        /// function; Chr throws ArgumentException for codes outside -32768 to 65535.
        /// </summary>
        private static string Chr(int CharCode)
        {
            return Microsoft.VisualBasic.Strings.Chr(CharCode).ToString();
        }
    }
}
