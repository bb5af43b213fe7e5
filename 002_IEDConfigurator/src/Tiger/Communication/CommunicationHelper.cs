using System;
using System.IO;
using System.Net;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.Communication
{
    /// <summary>
    /// File transfer with the IED over FTP. The IED's address is its IP property
    /// ("host" or "host:port"; port 21 when none is given).
    /// </summary>
    public class CommunicationHelper
    {
        /// <summary>
        /// Reads a file from the IED: the file of the same name in the FTP user's folder.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="localFile">Where to store the file; its name is the name on the IED</param>
        /// <param name="user">FTP user</param>
        /// <param name="password">FTP password</param>
        /// <param name="binary">true for a binary transfer, false for text</param>
        /// <returns>true when the file was read</returns>
        public bool ReadFileFromIED(IPCMNavigatorStructureObject nso, string localFile, string user, string password, bool binary)
        {
            try
            {
                FtpWebRequest request = CreateRequest(nso, Path.GetFileName(localFile), user, password, binary);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                using (Stream input = response.GetResponseStream())
                using (FileStream output = File.Create(localFile))
                {
                    input.CopyTo(output);
                }
                return true;
            }
            catch (Exception e)
            {
                new PCMToolMessage(Dyn_TigerObject.ftpReadFailed + " " + e.Message, Category.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes a file to the IED.
        /// </summary>
        /// <param name="nso">IED node or a node under it</param>
        /// <param name="remoteFile">Path on the IED (a drive letter is dropped, '\' becomes '/')</param>
        /// <param name="localFile">File to send</param>
        /// <param name="user">FTP user</param>
        /// <param name="password">FTP password</param>
        /// <param name="binary">true for a binary transfer, false for text</param>
        /// <returns>true when the file was written</returns>
        public bool WriteFileToIED(IPCMNavigatorStructureObject nso, string remoteFile, string localFile, string user, string password, bool binary)
        {
            try
            {
                FtpWebRequest request = CreateRequest(nso, remoteFile, user, password, binary);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                using (FileStream input = File.OpenRead(localFile))
                using (Stream output = request.GetRequestStream())
                {
                    input.CopyTo(output);
                }
                using (FtpWebResponse response = (FtpWebResponse)request.GetResponse())
                {
                    new PCMToolMessage("Wrote " + localFile + " to " + request.RequestUri + ": " + response.StatusDescription.Trim(), Category.Debug);
                }
                return true;
            }
            catch (Exception e)
            {
                new PCMToolMessage("Writing " + localFile + " to the IED failed. " + e.Message, Category.Error);
                return false;
            }
        }

        private static FtpWebRequest CreateRequest(IPCMNavigatorStructureObject nso, string remoteFile, string user, string password, bool binary)
        {
            IPCMNavigatorStructureObject iedNso = ConPackUtilities.ConPackUtilities.GetParentNso(nso, DataStructureObjectType.IED);
            if (iedNso == null)
                iedNso = nso;
            object ip = iedNso.Dso.HasProperty("IP") ? iedNso.Dso.GetPropertyValue("IP") : null;
            if (ip == null || ip.ToString().Trim() == "")
                throw new InvalidOperationException("The IED " + iedNso.Caption + " has no IP address.");

            string path = remoteFile.Replace('\\', '/');
            if (path.Length > 1 && path[1] == ':')
                path = path.Substring(2);
            path = path.TrimStart('/');

            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + ip.ToString().Trim() + "/" + path));
            request.Credentials = new NetworkCredential(user, password);
            request.UseBinary = binary;
            request.UsePassive = true;
            request.KeepAlive = false;
            return request;
        }
    }
}
