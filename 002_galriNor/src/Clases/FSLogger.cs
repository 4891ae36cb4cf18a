/*
 * Both EscribirLog overloads route to ArchivoLog with the stored path. The exception form adds the
 * exception's type name, message and stack trace on the lines that follow, all in one entry.
 */
using System;
using System.IO;

namespace galriNor.Clases
{
    /// <summary>
    /// Appends dated lines to the log file it names (Log.txt beside the exe for Program.Logger).
    /// </summary>
    public class FSLogger
    {
        private readonly string FilePath;

        public FSLogger(string FilePath)
        {
            this.FilePath = FilePath;
        }

        public void EscribirLog(string Text)
        {
            ArchivoLog(FilePath, Text);
        }

        public void EscribirLog(Exception Ex, string Text)
        {
            ArchivoLog(FilePath, Text + Environment.NewLine + Ex.GetType().FullName + ": " + Ex.Message + Environment.NewLine + Ex.StackTrace);
        }

        public void ArchivoLog(string Path, string Text)
        {
            try
            {
                // The prefix is local time to the millisecond; AppendAllText creates the file if
                // it is absent.
                File.AppendAllText(Path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + Text + Environment.NewLine);
            }
            catch (Exception ex)
            {
                // Failures are only printed to the console, so a log write never throws to its
                // caller.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
