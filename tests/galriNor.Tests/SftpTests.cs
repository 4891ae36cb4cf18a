using System;
using System.IO;
using Xunit;

namespace galriNor.Tests
{
    /// <summary>
    /// Mode "T" against the local sshd that .ci/start-sftp starts (127.0.0.1:2222, user galrinor).
    /// </summary>
    public class SftpTests
    {
        private const string ServerHome = "/var/lib/galrinor-sftp/home";

        [Fact]
        public void Mode_T_uploads_the_test_file_to_the_SFTP_server_and_exits_0()
        {
            string baseDir = "prueba-" + Guid.NewGuid().ToString("N");
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "T").Set("FTP", "UploadContentBaseDir", baseDir))
            {
                var (exitCode, output) = agent.Run();
                string uploaded = Path.Combine(ServerHome, baseDir + "\\TestBigFile.Config");

                Assert.Equal(0, exitCode);
                Assert.Contains("Upload Complete", output);
                Assert.Equal(File.ReadAllText(Path.Combine(agent.Folder, "TestBigFile.Config")), File.ReadAllText(uploaded));
                File.Delete(uploaded);
            }
        }

        [Fact]
        public void Mode_T_against_a_port_where_nothing_listens_logs_the_failure_and_exits_0()
        {
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "T").Set("FTP", "Port", "1"))
            {
                var (exitCode, output) = agent.Run();

                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("Upload Complete", output);
                Assert.Contains("Comprobando conexión SFTP.", agent.Log);
            }
        }
    }
}
