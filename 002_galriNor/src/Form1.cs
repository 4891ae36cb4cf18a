using System;
using System.Windows.Forms;
using galriNor.Clases;
using galriNor.Database_Sync_Classes;

namespace galriNor
{
    /// <summary>
    /// Main window: on load it reads the settings, runs the agent once and closes, so the process
    /// ends when the run ends.
    /// </summary>
    public class Form1 : Form
    {
        public Form1()
        {
            Text = Program.ApplicationName;
            ShowInTaskbar = false;
            Load += Form1_Load;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            Functions.LoadSettings();
            DBSync.IniciarAgente();
            Close();
        }
    }
}
