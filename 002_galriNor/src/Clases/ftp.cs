/*
 * Holds an FTP host and its credentials. CheckFTPAccess reports success only for three
 * data-transfer status codes, and the two getters return the stored login and password.
 */
using System;
using System.Net;

namespace galriNor.Clases
{
    /// <summary>
    /// FTP access check: lists a folder of the server with the given credentials.
    /// </summary>
    public class ftp
    {
        private readonly string Host;
        private readonly string User;
        private readonly string Pwd;

        public ftp(string Host, string User, string Pwd)
        {
            this.Host = Host;
            this.User = User;
            this.Pwd = Pwd;
        }

        public bool CheckFTPAccess(string Path)
        {
            var request = (FtpWebRequest)WebRequest.Create("ftp://" + Host + Path);
            request.Method = WebRequestMethods.Ftp.ListDirectory;
            request.Credentials = new NetworkCredential(User, Pwd);
            // A refused login or a missing folder surfaces as a WebException from GetResponse
            // rather than as a false result.
            using (var response = (FtpWebResponse)request.GetResponse())
            {
                return response.StatusCode == FtpStatusCode.OpeningData || response.StatusCode == FtpStatusCode.DataAlreadyOpen
                    || response.StatusCode == FtpStatusCode.ClosingData;
            }
        }

        public string ReturnFTPUser()
        {
            return User;
        }

        public string ReturnFTPPwd()
        {
            return Pwd;
        }
    }
}
