/*
 * Pairs a success message and an error message. GetMessage turns either one into an object
 * carrying the code, the error flag, the text and the data.
 */
namespace NetworkStellarManager.Classes
{
    public class Response
    {
        /// <summary>
        /// Each Response gets its own two messages, with the error flag already set.
        /// </summary>
        public ResponseMessage Success { get; set; } = new ResponseMessage { Error = false };
        public ResponseMessage Error   { get; set; } = new ResponseMessage { Error = true };
    }

    public class ResponseMessage
    {
        private static readonly Dictionary<string, string> Messages = new Dictionary<string, string>
        {
            { "00",  "Operación exitosa." },
            { "01",  "Tipo de credencial inválido." },
            { "02",  "Las credenciales solicitadas no existen." },
            { "500", "Error interno del servicio." }
        };

        public bool   Error { get; set; }
        public object Data  { get; set; }

        /// <summary>
        /// Codes outside the table, such as "404", give an empty message text but still carry the
        /// code, the flag and Data.
        /// </summary>
        public object GetMessage(string code)
        {
            return new
            {
                Code    = code,
                Error   = this.Error,
                Message = Messages.TryGetValue(code, out var text) ? text : string.Empty,
                Data    = this.Data
            };
        }
    }
}
