using System.Windows.Forms;

namespace galriNor
{
    /// <summary>
    /// Form handed to the licence component (VB6AuxObj, GetIntStr), which uses it as its link to
    /// this application.
    /// </summary>
    public class FrmAppLink : Form
    {
    }
}
