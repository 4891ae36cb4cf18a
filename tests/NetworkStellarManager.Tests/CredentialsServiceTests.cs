/*
 * Drives the credentials service end to end through WebApplicationFactory: each test posts an
 * Encrypted envelope whose Payload is the JSON of an object encrypted with DataEncryption's key,
 * then decrypts the reply and checks the HTTP status, the "Code" field and any Data. xUnit builds
 * a new instance per test, so each test takes its own copy of appsettings.json in the constructor
 * and Dispose writes it back. That keeps one SetLogin from changing the accounts the other tests
 * see. The factory is a class fixture, so all tests share one running host.
 */
using System.Net;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using NetworkStellarManager.Classes;
using NetworkStellarManager.Controllers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NetworkStellarManager.Tests
{
    /// <summary>
    /// Calls the service through its own pipeline (Program.Main, controllers, services and the
    /// appsettings.json beside the assembly), encrypting each payload as the agent does.
    /// </summary>
    public class CredentialsServiceTests : IClassFixture<WebApplicationFactory<CredentialsController>>, IDisposable
    {
        /// <summary>
        /// Made per test instance from the shared factory; every request goes through the in-memory
        /// server, not a network port.
        /// </summary>
        private readonly HttpClient client;
        private readonly string settingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
        private readonly string settingsBackup;

        public CredentialsServiceTests(WebApplicationFactory<CredentialsController> factory)
        {
            // Read before CreateClient so the backup is the file as it was before this test could
            // rewrite it.
            settingsBackup = File.ReadAllText(settingsPath);
            client = factory.CreateClient();
        }

        public void Dispose()
        {
            File.WriteAllText(settingsPath, settingsBackup);
        }

        /// <summary>
        /// A null payload sends an empty Payload rather than encrypting "null". Request defaults to
        /// "Initialize" and can be passed as "" to test a missing request. The reply body is a JSON
        /// string, so its quotes are trimmed before decrypting with the same key. JObject.Parse
        /// throws if the decrypted text is not a JSON object, which fails the test.
        /// </summary>
        private async Task<(HttpStatusCode, JObject)> Post(string action, object payload, string request = "Initialize")
        {
            var body = new Encrypted
            {
                Request  = request,
                Ancestor = "Standard",
                Payload  = payload == null ? "" : DataEncryption.EncryptTextADV(JsonConvert.SerializeObject(payload), DataEncryption.getKey())
            };
            var answer = await client.PostAsync("/Credentials/" + action, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            string text = (await answer.Content.ReadAsStringAsync()).Trim('"');
            return (answer.StatusCode, JObject.Parse(DataEncryption.DecryptTextADV(text, DataEncryption.getKey())));
        }

        [Fact]
        public async Task SetLogin_then_GetLogin_returns_the_new_pair_of_that_type()
        {
            // Besides answering "00", SetLogin must leave the file's other sections in place:
            // Utils and the Microsoft.AspNetCore log level are checked after the rewrite.
            var (setStatus, setAnswer) = await Post("SetLogin", new { Type = "QueryUser", Login = "consulta", Password = "clave-1" });
            Assert.Equal(HttpStatusCode.OK, setStatus);
            Assert.Equal("00", (string)setAnswer["Code"]);
            JObject saved = JObject.Parse(File.ReadAllText(settingsPath));
            Assert.NotNull(saved["Utils"]);
            Assert.Equal("Warning", (string)saved["Logging"]["LogLevel"]["Microsoft.AspNetCore"]);

            JObject answer = null;
            // Up to 50 tries 200 ms apart, about 10 s. The loop stops at the first 200 OK; if none
            // arrives, answer holds the last reply and the Code assertion fails.
            for (int i = 0; i < 50; i++)   // the configuration reloads a moment after the file changes
            {
                var (status, got) = await Post("GetLogin", new { Type = "QueryUser" });
                answer = got;
                if (status == HttpStatusCode.OK) break;
                await Task.Delay(200);
            }
            Assert.Equal("00", (string)answer["Code"]);
            Assert.Equal("consulta", (string)answer["Data"]["Login"]);
            Assert.Equal("clave-1", (string)answer["Data"]["Password"]);
            Assert.Equal("QueryUser", (string)answer["Data"]["Type"]);
        }

        [Fact]
        public async Task GetLogin_answers_01_for_an_unknown_type_and_02_for_an_empty_account()
        {
            // "01" with 400 means the type name is not recognised. "02" with 400 means the type is
            // known but the shipped settings hold no pair for it, as the test expects of
            // Consultant.
            var (unknownStatus, unknown) = await Post("GetLogin", new { Type = "Nadie" });
            Assert.Equal(HttpStatusCode.BadRequest, unknownStatus);
            Assert.Equal("01", (string)unknown["Code"]);

            var (emptyStatus, empty) = await Post("GetLogin", new { Type = "Consultant" });
            Assert.Equal(HttpStatusCode.BadRequest, emptyStatus);
            Assert.Equal("02", (string)empty["Code"]);
        }

        [Fact]
        public async Task SetLogin_answers_01_for_an_unknown_type()
        {
            var (status, answer) = await Post("SetLogin", new { Type = "Nadie", Login = "x", Password = "y" });
            Assert.Equal(HttpStatusCode.BadRequest, status);
            Assert.Equal("01", (string)answer["Code"]);
        }

        [Theory]
        [InlineData("GetLogin")]
        [InlineData("SetLogin")]
        [InlineData("SLM_Enabled")]
        public async Task An_empty_payload_or_request_answers_500(string action)
        {
            // A null payload must give 500 with Code "500". The second call keeps a valid payload
            // but empties Request, and only its status is checked.
            var (status, answer) = await Post(action, null);
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal("500", (string)answer["Code"]);

            var (noRequestStatus, _) = await Post(action, new { Type = "Master" }, request: "");
            Assert.Equal(HttpStatusCode.InternalServerError, noRequestStatus);
        }

        [Fact]
        public async Task SLM_Enabled_answers_the_version_of_the_service_assembly()
        {
            // Version and Compilation are the values this test expects for the service assembly;
            // the payload's AppName is only sent, never compared.
            var (status, answer) = await Post("SLM_Enabled", new { AppName = "agente" });
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("00", (string)answer["Code"]);
            Assert.Equal("1.0.0", (string)answer["Data"]["Version"]);
            Assert.Equal(1000000L, (long)answer["Data"]["Compilation"]);
        }

        [Fact]
        public async Task ResetLogin_answers_200()
        {
            // Posted with no body and read without decrypting, since only the status code is
            // checked.
            var answer = await client.PostAsync("/Credentials/ResetLogin", null);
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        }

        [Fact]
        public async Task Swagger_UI_is_served_in_Development()
        {
            // WebApplicationFactory hosts in the Development environment by default, which is
            // where the Swagger UI is expected to be served.
            var answer = await client.GetAsync("/swagger/index.html");
            Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        }
    }
}
