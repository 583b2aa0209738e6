/*
 * Runs a local FTP server with pyftpdlib for each test and checks FtpTool.CheckConnection against
 * it. The constructor finds a free port, writes a Python script that serves a new temporary folder
 * to one account, starts python3 on it, and waits until the port accepts connections. Dispose
 * stops the server and removes the script and the folder.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.IO;
using PelroLor;
using Xunit;

namespace PelroLor.Tests
{
    /// <summary>
    /// The "Test FTP" check against a real FTP server (python3-pyftpdlib) started on this machine.
    /// </summary>
    public class FtpToolTests : IDisposable
    {
        readonly Process server;
        readonly int port;
        readonly string root;
        readonly string scriptFile;

        public FtpToolTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The folder path is placed in a raw Python string, so backslashes in the path are not
            // read as escapes.
            string script = "from pyftpdlib.authorizers import DummyAuthorizer\n" +
                            "from pyftpdlib.handlers import FTPHandler\n" +
                            "from pyftpdlib.servers import FTPServer\n" +
                            "a = DummyAuthorizer()\n" +
                            "a.add_user('scanner', 'secret', r'" + root + "', perm='elradfmw')\n" +
                            "FTPHandler.authorizer = a\n" +
                            "FTPServer(('127.0.0.1', " + port + "), FTPHandler).serve_forever()\n";
            scriptFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".py");
            File.WriteAllText(scriptFile, script);
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3", scriptFile) { UseShellExecute = false });

            // This makes up to 100 tries 100 ms apart, about 10 seconds in all. If the server
            // never answers, the constructor returns anyway and the connection check fails.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            server.Kill();
            File.Delete(scriptFile);
            Directory.Delete(root, true);
        }

        [Fact]
        public void CheckConnection_succeeds_with_the_account_and_fails_with_a_wrong_password()
        {
            string url = "ftp://127.0.0.1:" + port + "/";

            Assert.Equal("Success", FtpTool.CheckConnection(url, "scanner", "secret"));

            string error = FtpTool.CheckConnection(url, "scanner", "wrong");
            Assert.NotEqual("Success", error);
            // A failure comes back as message text ending in a line break, not as an exception.
            Assert.EndsWith("\n", error);
        }
    }
}
