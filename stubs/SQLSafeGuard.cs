// Stand-in for the SQLSafeGuard credential guard (a sign-in component that can't be had here).
// Decode hands the stored value on as it is; RequestAccess answers nothing, as when nobody
// answers its prompt.
using System.Runtime.InteropServices;

namespace SQLSafeGuard
{
    [ProgId("SQLSafeGuard.Service")]
    public class Service
    {
        public string Decode(long CodProducto, string NombreProducto, string PK, string Value)
        {
            return Value;
        }

        public string[] RequestAccess(long CodProducto, string NombreProducto, string PK)
        {
            return new string[0];
        }
    }
}
