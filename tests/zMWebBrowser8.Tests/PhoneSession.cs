using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace zMWebBrowser8.Tests
{
    /// <summary>
    /// A phone with its own isolated-storage folder, launched once per Launch as the README's start
    /// command does, and a small HTTP server on 127.0.0.1 that the phone reaches as its proxy, so the
    /// addresses MainPage builds (http://www.NAME, http://m.NAME) come here.
    /// A page says its host and path, how often it was served, and the cookies it got;
    /// /missing answers 404 and /setcookie sets a cookie.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        private readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "zMWebBrowser8.Tests." + Guid.NewGuid().ToString("N"));
        private int served;

        public PhoneSession()
        {
            server.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public string SavedPictures
        {
            get { return Path.Combine(folder, "Saved Pictures"); }
        }

        /// <summary>
        /// A port where nothing answers.
        /// </summary>
        public static int ClosedPort()
        {
            // Port 0 lets the system pick a free port, which Stop then releases.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Launches the app and types the commands: the screen at launch, then the one after each command.
        /// </summary>
        public string[] Launch(params string[] commands)
        {
            // This climbs five levels from tests/zMWebBrowser8.Tests/bin/CONFIG/net10.0/ to the
            // root, reusing CONFIG so Debug and Release stay paired.
            string phone = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "stubs", "Phone", "bin",
                new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", "Phone.dll"));
            var start = new ProcessStartInfo("dotnet", "\"" + phone + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // Launches within one session share this folder.
            start.Environment["XDG_DATA_HOME"] = folder;
            start.Environment["http_proxy"] = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port;
            start.Environment["no_proxy"] = "127.0.0.1";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                // Closing input ends the command list so the phone can exit.
                process.StandardInput.Close();
                // Output is drained before waiting so a full pipe cannot block the phone.
                string screens = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, screens);
                return screens.Split("\n> ");
            }
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    using (TcpClient client = server.AcceptTcpClient())
                    {
                        Answer(client.GetStream());
                    }
                }
            }
            catch (SocketException)
            {
                // The server has stopped.
            }
        }

        private void Answer(NetworkStream stream)
        {
            var reader = new StreamReader(stream, Encoding.ASCII);
            var target = new Uri(new Uri("http://127.0.0.1/"), reader.ReadLine().Split(' ')[1]);
            string host = target.Host, cookies = string.Empty, line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                if (line.StartsWith("Cookie: "))
                {
                    cookies = line.Substring(8);
                }
            }
            // The count is shared by every host and path. The third request of a session shows
            // "served 3" whatever it asked for.
            string body = "<html><body><p>" + host + target.AbsolutePath + " served " + Interlocked.Increment(ref served)
                + " cookies: " + cookies + "</p></body></html>";
            string head = (target.AbsolutePath == "/missing" ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK")
                + (target.AbsolutePath == "/setcookie" ? "\r\nSet-Cookie: visit=1; Path=/" : string.Empty)
                + "\r\nContent-Type: text/html\r\nConnection: close\r\nContent-Length: " + body.Length + "\r\n\r\n";
            byte[] bytes = Encoding.ASCII.GetBytes(head + body);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            server.Stop();
        }
    }
}
