// Stand-in for the licence component (a licence server client that can't be had here). It always
// refuses: its Prop_TCX never matches what Inicializar_SLM expects, so the agent goes on without it.
using System.Runtime.InteropServices;

namespace InterfazStellarLicenseManager
{
    [ProgId("InterfazStellarLicenseManager.Cls_SLM")]
    public class Cls_SLM
    {
        public string Prop_TCX
        {
            get { return string.Empty; }
        }
    }
}
