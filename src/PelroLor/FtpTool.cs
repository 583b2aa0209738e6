/*
 * Uploads a local file to an FTP server and checks FTP logins through FtpWebRequest, reporting the
 * outcome as a string. UploadToFTP builds the target URL from a directory URL plus the local file
 * name, reads the whole file into memory and writes it in chunks. CheckConnection lists a
 * directory to see whether the credentials are accepted. Both return "Success" or the message of a
 * WebException or UriFormatException, while other exceptions reach the caller.
 */
using System;

using System.IO;

using System.Net;


namespace PelroLor
{
    /// <summary>
    /// FTP工具类
    /// </summary>
    internal class FtpTool
    {
        /// <summary>
        /// 上传文件到服务器
        /// </summary>
        /// <param name="inFTPServerAndPath">ftp://FTPServer地址:端口号/path1/path2/xxx/xxx/xxx </param>
        /// <param name="inFullPathToLocalFile">要添加的本地文件名</param>
        /// <param name="inUsername">Ftp用户名</param>
        /// <param name="inPassword">密码</param>
        public static string UploadToFTP (string inFTPServerAndPath, string inFullPathToLocalFile, string inUsername, string inPassword)
        {
            // 纯粹的文件名（不包括其它的任何信息）
            string inFileNameJustTheFileName = Path.GetFileName(inFullPathToLocalFile);

            try
            {
                // Because the local file name is appended after a slash, inFTPServerAndPath names
                // the target directory; a malformed URI throws UriFormatException here, which
                // becomes the returned message.
                FtpWebRequest ftpclt = (FtpWebRequest)WebRequest.Create(inFTPServerAndPath + "/" + inFileNameJustTheFileName);

                ftpclt.Method = WebRequestMethods.Ftp.UploadFile;

                ftpclt.Credentials = new NetworkCredential(inUsername, inPassword);

                // Passive mode makes the client open the data connection, binary mode sends bytes
                // without line-ending conversion, and KeepAlive false closes the control
                // connection after this request.
                ftpclt.UsePassive = true;

                ftpclt.UseBinary = true;

                ftpclt.KeepAlive = false;

                byte[] filebytes;

                // File errors such as a missing file are not caught below and reach the caller.
                using (FileStream localFileStream = System.IO.File.OpenRead(inFullPathToLocalFile))
                {
                    filebytes = new byte[localFileStream.Length];

                    localFileStream.Read(filebytes, 0, filebytes.Length);
                }

                using (Stream upStream = ftpclt.GetRequestStream())
                {
                    int offset = 0;
                    //readsize越大上传越快，如果过大会导致网络堵塞。
                    int readSize = (filebytes.Length > 2048) ? 2048 : filebytes.Length;
                    // Each pass writes readSize bytes, then shrinks readSize to what remains. For
                    // 5000 bytes the writes are 2048, 2048 and 904, after which offset is 5000 and
                    // the loop ends. An empty file gives readSize 0 and no writes.
                    while (offset < filebytes.Length)
                    {
                        upStream.Write(filebytes, offset, readSize);
                        offset += readSize;
                        readSize = ((filebytes.Length - offset) < readSize) ? (filebytes.Length - offset) : readSize;
                    }
                }

                // The upload is only confirmed when the response arrives, so a server rejection
                // surfaces here as a WebException.
                ftpclt.GetResponse().Close(); // 服务器对上传文件的回应, 出错时在这里抛出

                return "Success";
            }
            catch (System.Net.WebException e)
            {
                // WebException messages get a trailing newline, while UriFormatException messages
                // are returned as they are.
                return string.Format("{0}\n", e.Message);
            }
            catch (UriFormatException e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// 验证FTP登录
        /// </summary>
        /// <param name="inFTPServerAndPath">FTP服务器和路径</param>
        /// <param name="inUsername">用户名</param>
        /// <param name="inPassword">密码</param>
        /// <returns></returns>
        public static string CheckConnection (string inFTPServerAndPath, string inUsername, string inPassword)
        {
            try
            {
                FtpWebRequest ftpclt = (FtpWebRequest)WebRequest.Create(inFTPServerAndPath);

                // Listing the directory forces a login and a real command, so wrong credentials
                // and a missing path both fail at GetResponse with a WebException; the listing
                // itself is never read.
                ftpclt.Method = WebRequestMethods.Ftp.ListDirectory;

                ftpclt.Credentials = new NetworkCredential(inUsername, inPassword);

                ftpclt.UsePassive = true;

                ftpclt.UseBinary = true;

                ftpclt.KeepAlive = false;

                WebResponse response = ftpclt.GetResponse();

                response.Close();

                return "Success";
            }
            catch (WebException e)
            {
                return string.Format("{0}\n", e.Message);
            }
            catch (UriFormatException e)
            {
                return e.Message;
            }
        }
    }
}
