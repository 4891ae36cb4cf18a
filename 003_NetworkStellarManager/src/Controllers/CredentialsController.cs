/*
 * Exposes POST actions under /Credentials that hand an encrypted request to ICredentialsService
 * and turn its (flag, body) tuple into an HTTP result. Flag "00" gives 200 and any other flag
 * gives 400, both with the service's already-encrypted body. An exception from the service,
 * including its "001" check for empty request fields, becomes a 500. The body of that 500 is the
 * encrypted error message for "500".
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using NetworkStellarManager.Classes;
using NetworkStellarManager.Interfaces;
using Newtonsoft.Json;

namespace NetworkStellarManager.Controllers
{
    [Route( "[controller]" )]
    [ApiController]
    public class CredentialsController : ControllerBase 
    {
        private ICredentialsService                  	  CredentialsService;
        /// <summary>
        /// Built once per controller instance and used here only to produce the 500 error body.
        /// </summary>
        private Response                                      ResponseData;
        private readonly ILogger<CredentialsController>       _logger;

        public CredentialsController(ICredentialsService CredentialsService,
                                     ILogger<CredentialsController> logger)
        {
            this.CredentialsService = CredentialsService;
            this.ResponseData       = new Response();
            this._logger            = logger;
        }

        [HttpPost]
        [Route("[action]")]
        public async Task<IActionResult> GetLogin(Encrypted data)
        {
            try
            {
                var (flag, parms) = await CredentialsService.GetLogin(data);
                if (flag == "00")
                {
                   return Ok(parms);
                }
                else
                {
                    return BadRequest(parms);
                }
            }
            catch (Exception ex)
            {
                // Only the message goes to the console; the exception is neither logged nor
                // rethrown.
                Console.WriteLine(ex.Message);
                return StatusCode(500, DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("500"), Formatting.Indented), DataEncryption.getKey()));
            }

        }

        [HttpPost]
        [Route("[action]", Name = "SetLogin")]
        public async Task<IActionResult> SetLogin([FromBody] Encrypted data)
        {
            try
            {
                var(flag, parms) = await CredentialsService.SetLogin(data);
                if (flag == "00")
                {
                   return Ok(parms);
                }
                else
                {
                    return BadRequest(parms);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // Unlike the other actions, SetLogin also records the message as a warning through
                // the injected logger.
                _logger.LogWarning(e.Message);
                return StatusCode(500, DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("500"), Formatting.Indented), DataEncryption.getKey()));
            }
        }

        [HttpPost]
        [Route("[action]", Name = "ResetLogin")]
        public async Task<IActionResult> ResetLogin() {
            return Ok();
        }

        [HttpPost]
        [Route("[action]", Name = "Enabled")]
        [Produces("application/json")]
        public async Task<IActionResult> SLM_Enabled([FromBody] Encrypted data)
        {
           try
            {
                // The service checks that the request fields are present and answers with the
                // application's version.
                var (flag, parms) = await CredentialsService.health(data);
                if (flag == "00")
                {
                   return Ok(parms);
                }
                else
                {
                    return BadRequest(parms);
                } 
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return StatusCode(500, DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(ResponseData.Error.GetMessage("500"), Formatting.Indented), DataEncryption.getKey()));
            }
        }
    }
}
