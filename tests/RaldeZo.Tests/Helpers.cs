using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Windows.Forms;
using Xunit;

// WinForms, HttpContext.Current and the SMTP port 2525 are shared by the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RaldeZo.Tests
{
    /// <summary>
    /// An HttpListener on 127.0.0.1 that answers every request with the reply the test gives and
    /// keeps what it was sent.
    /// </summary>
    internal sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<HttpListenerRequest, Tuple<int, string>> reply;

        public string Address { get; private set; }
        public string LastUrl { get; private set; }
        public string LastMethod { get; private set; }

        public LocalServer(Func<HttpListenerRequest, Tuple<int, string>> reply)
        {
            this.reply = reply;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "127.0.0.1:" + port;
            listener.Prefixes.Add("http://" + Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                LastUrl = Uri.UnescapeDataString(context.Request.RawUrl);
                LastMethod = context.Request.HttpMethod;
                var answer = reply(context.Request);
                byte[] body = Encoding.UTF8.GetBytes(answer.Item2);
                context.Response.StatusCode = answer.Item1;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    internal static class Modal
    {
        /// <summary>
        /// Runs a modal call on this thread; every 200 ms each form it shows is handed to read,
        /// and closed when read says so.
        /// </summary>
        public static void Run(Action modalCall, Func<Form, bool> read)
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (form != null && read(form))
                        form.Close();
                };
                timer.Start();
                modalCall();
            }
        }

        public static string AllText(Control control)
        {
            return control.Text + "\n" + string.Join("\n", control.Controls.Cast<Control>().Select(AllText));
        }
    }

    /// <summary>
    /// A web request for HttpContext.Current, built on SimpleWorkerRequest.
    /// </summary>
    internal sealed class TestWorkerRequest : SimpleWorkerRequest
    {
        private readonly Dictionary<int, string> known = new Dictionary<int, string>();
        private readonly string forwardedFor;

        public TestWorkerRequest(string userAgent, string referer = null, string forwardedFor = null)
            : base("/", Path.GetTempPath(), "page.aspx", "", new StringWriter())
        {
            known[HeaderUserAgent] = userAgent;
            known[HeaderReferer] = referer;
            this.forwardedFor = forwardedFor;
        }

        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return known.TryGetValue(index, out value) ? value : null;
        }

        public override string GetRemoteAddress()
        {
            return "127.0.0.2";
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            return forwardedFor == null ? new string[0][] : new[] { new[] { "X-Forwarded-For", forwardedFor } };
        }

        /// <summary>
        /// A request of its own; Begin also makes it the current one, which only HttpHelper needs
        /// (with a current request, Mono reads the config as a web site's, which this one isn't).
        /// </summary>
        public static HttpRequest Request(string userAgent, string referer = null, string forwardedFor = null)
        {
            return new HttpContext(new TestWorkerRequest(userAgent, referer, forwardedFor)).Request;
        }

        public static HttpRequest Begin(string userAgent, string referer = null, string forwardedFor = null)
        {
            HttpContext.Current = new HttpContext(new TestWorkerRequest(userAgent, referer, forwardedFor));
            return HttpContext.Current.Request;
        }
    }

    /// <summary>
    /// An SMTP listener on 127.0.0.1 at the port that the test project's App.config gives
    /// SmtpClient (Mono's SmtpClient takes only the network settings from the config, not a
    /// pickup directory). It keeps each mail's recipients, bcc included, and its text.
    /// </summary>
    internal sealed class LocalSmtp : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2525);
        public readonly List<string> Recipients = new List<string>();
        public readonly List<string> Mails = new List<string>();

        static LocalSmtp()
        {
            // Once started, Mono's System.Web hands ConfigurationManager to its web config system,
            // which in a test host (no entry assembly, unlike a desktop app) sees only the
            // machine's config. Give the test's App.config back, as a desktop app has it.
            HttpUtility.HtmlEncode("");
            var client = Activator.CreateInstance(typeof(ConfigurationManager).Assembly.GetType("System.Configuration.ClientConfigurationSystem"), true);
            typeof(ConfigurationManager).GetMethod("ChangeConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { client });
        }

        public LocalSmtp()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                using (client)
                {
                    var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                    writer.WriteLine("220 127.0.0.1");
                    string line;
                    while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
                    {
                        if (line.StartsWith("RCPT TO:"))
                            Recipients.Add(line.Substring(8).Trim('<', '>', ' '));
                        if (line == "DATA")
                        {
                            writer.WriteLine("354 end with .");
                            var mail = new StringBuilder();
                            while ((line = reader.ReadLine()) != ".")
                                mail.AppendLine(line);
                            Mails.Add(mail.ToString());
                        }
                        writer.WriteLine("250 ok");
                    }
                    writer.WriteLine("221 bye");
                }
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
