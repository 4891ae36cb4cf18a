/*
 * Runs the agent in mode "T" against the local SFTP server and reads the uploaded file straight
 * from that server's home folder on this machine. The first test deletes the upload before and
 * after its run so a leftover copy cannot make it pass. A host key that differs from the one kept,
 * and a port where nothing listens, both stop the upload. In both cases the failure is only logged
 * and the exit code stays 0.
 */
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
        /// <summary>
        /// Where the server user's files land on disk; the agent uploads into its upload folder.
        /// </summary>
        private const string ServerHome = "/var/lib/galrinor-sftp/home";

        [Fact]
        public void Mode_T_uploads_the_test_file_into_the_base_folder_keeps_the_host_key_and_exits_0()
        {
            string uploaded = Path.Combine(ServerHome, "upload", "TestBigFile.Config");
            File.Delete(uploaded);
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "T"))
            {
                var (exitCode, output) = agent.Run();

                Assert.Equal(0, exitCode);
                Assert.Contains("Upload Complete", output);
                // The uploaded text must equal the copy's TestBigFile.Config byte for byte as
                // read.
                Assert.Equal(File.ReadAllText(Path.Combine(agent.Folder, "TestBigFile.Config")), File.ReadAllText(uploaded));
                // With no HostKey set beforehand, the first connection stores the server's key in
                // Stellar.Config.
                Assert.Matches(@"HostKey=\S+", File.ReadAllText(Path.Combine(agent.Folder, "Stellar.Config")));
                File.Delete(uploaded);
            }
        }

        [Fact]
        public void Mode_T_refuses_a_server_whose_host_key_is_not_the_one_kept()
        {
            // A kept key that does not match the server's means no upload, though the run still
            // ends with 0.
            using (var agent = new AgentRun().Set("Stellar", "ModalidadAgente", "T").Set("FTP", "HostKey", "huella-de-otro-servidor"))
            {
                var (exitCode, output) = agent.Run();

                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("Upload Complete", output);
                Assert.Contains("Comprobando conexión SFTP.", agent.Log);
            }
        }

        [Fact]
        public void Mode_T_against_a_port_where_nothing_listens_logs_the_failure_and_exits_0()
        {
            // Nothing listens on port 1, so the connection fails at the SFTP check and is logged.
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
