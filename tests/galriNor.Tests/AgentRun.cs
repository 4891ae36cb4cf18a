using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using AgentSyncWebExistencia.Clases;

namespace galriNor.Tests
{
    /// <summary>
    /// A copy of the built agent in a folder of its own, beside its shipped settings file and a
    /// stand-in database made from stubs/standin_db.sql, run as its user runs it (mono galriNor.exe).
    /// </summary>
    internal sealed class AgentRun : IDisposable
    {
        public static readonly string AgentFolder = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "galriNor.Tests"), "002_galriNor");
        public static readonly string StandInSql = Path.Combine(AgentFolder, "..", "..", "..", "..", "stubs", "standin_db.sql");

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "galriNor-" + Guid.NewGuid().ToString("N"));

        public AgentRun()
        {
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(AgentFolder))
                if (!file.EndsWith(".db") && !file.EndsWith("Log.txt")) File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            Database("VAD10.db", File.ReadAllText(StandInSql));
        }

        public string Log
        {
            get { return File.Exists(Path.Combine(Folder, "Log.txt")) ? File.ReadAllText(Path.Combine(Folder, "Log.txt")) : string.Empty; }
        }

        /// <summary>Writes one key of the settings file beside the exe through the agent's own QuickSettings.</summary>
        public AgentRun Set(string Section, string Key, string Value)
        {
            string saved = QuickSettings.FilePath;
            QuickSettings.FilePath = Path.Combine(Folder, "Stellar.Config");
            QuickSettings.Set(Section, Key, Value);
            QuickSettings.FilePath = saved;
            return this;
        }

        /// <summary>Runs SQL on a SQLite file of this folder (created when missing).</summary>
        public object Database(string File, string Sql)
        {
            using (var db = new SQLiteConnection("Data Source=" + Path.Combine(Folder, File)))
            {
                db.Open();
                return new SQLiteCommand(Sql, db).ExecuteScalar();
            }
        }

        public (int ExitCode, string Output) Run()
        {
            var start = new ProcessStartInfo("mono", "galriNor.exe")
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process agent = Process.Start(start))
            {
                string output = agent.StandardOutput.ReadToEnd();
                if (!agent.WaitForExit(120000)) agent.Kill();
                return (agent.ExitCode, output);
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
