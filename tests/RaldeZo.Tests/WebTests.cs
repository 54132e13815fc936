using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Xunit;

namespace RaldeZo.Tests
{
    public class WebTests
    {
        public class Parcel
        {
            public string Code { get; set; }
            public int Grams { get; set; }
        }

        /// <summary>
        /// A server that answers every request with the same status and body.
        /// </summary>
        private static LocalServer Answer(int status, string body)
        {
            return new LocalServer(request => Tuple.Create(status, body));
        }

        [Fact]
        public void WebApiCalls()
        {
            // The first call ends in a slash, yet it must still reach /parcel for the parcel JSON
            // to come back.
            using (var server = new LocalServer(request => Tuple.Create(200, request.Url.AbsolutePath == "/parcel" ? "{\"Code\":\"EB010000019TH\",\"Grams\":120}" : "42")))
            {
                string url = "http://" + server.Address;
                var parcel = HttpHelper.Execute<Parcel>(HttpMethod.Get, url + "/parcel/");
                Assert.Equal("EB010000019TH", parcel.Code);
                Assert.Equal(120, parcel.Grams);
                Assert.Equal(42, HttpHelper.Execute<int>(new HttpRequestMessage(HttpMethod.Post, url + "/count")));
                Assert.Equal("/count", server.LastUrl);
                Assert.Equal("POST", server.LastMethod);
                // ExecuteAsync sends the given method and content and parses the reply as JSON.
                Assert.Equal(120, HttpHelper.ExecuteAsync<Parcel>(HttpMethod.Put, url + "/parcel", new StringContent("{}")).Result.Grams);
                Assert.Equal("42", HttpHelper.ExecuteAsync<string>(new HttpRequestMessage(HttpMethod.Get, url + "/text")).Result);
                // For byte[] the raw body bytes are returned; for string the body comes back as
                // text.
                Assert.Equal(Encoding.UTF8.GetBytes("42"), HttpHelper.ExecuteAsync<byte[]>(HttpMethod.Get, url + "/raw").Result);
                Assert.Equal(7, HttpHelper.ReadJson<Parcel>(new MemoryStream(Encoding.UTF8.GetBytes("{\"Grams\":7}"))).Grams);
                // HttpClient must be a single shared instance.
                Assert.Same(HttpHelper.HttpClient, HttpHelper.HttpClient);
            }
        }

        [Fact]
        public void FailedOrNullRepliesGiveTheDefault()
        {
            // A non-success status gives default(T) for parsed types, but byte[] still returns the
            // body. A JSON null body gives null.
            using (var missing = Answer(404, "{\"Grams\":1}"))
            using (var nothing = Answer(200, "null"))
            {
                Assert.Null(HttpHelper.Execute<Parcel>(HttpMethod.Get, "http://" + missing.Address + "/"));
                Assert.Equal(0, HttpHelper.ExecuteAsync<int>(HttpMethod.Get, "http://" + missing.Address).Result);
                Assert.Equal("{\"Grams\":1}", Encoding.UTF8.GetString(HttpHelper.ExecuteAsync<byte[]>(HttpMethod.Get, "http://" + missing.Address).Result));
                Assert.Null(HttpHelper.Execute<Parcel>(HttpMethod.Get, "http://" + nothing.Address));
                Assert.Null(HttpHelper.ExecuteAsync<string>(HttpMethod.Get, "http://" + nothing.Address).Result);
            }
            // A refused connection surfaces from the synchronous Execute as AggregateException.
            Assert.Throws<AggregateException>(() => HttpHelper.Execute<string>(HttpMethod.Get, "http://127.0.0.1:1/"));
        }

        [Fact]
        public void CallersAddressAndUserAgent()
        {
            // Begin installs HttpContext.Current. The finally clears it so that later tests run
            // without a request.
            try
            {
                var request = TestWorkerRequest.Begin("Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.115 Safari/537.36");
                Assert.Equal("127.0.0.2", HttpHelper.GetClientIpAddress());
                Assert.Equal("127.0.0.2", request.GetClientIpAddress());
                var agent = request.UserAgentInfo();
                Assert.Equal(new[] { "Mozilla/5.0", "Windows", "6.1", "Chrome", "40.0.2214.115", null },
                    new[] { agent.MozillaProduct, agent.PlatformName, agent.PlatformVersion, agent.Browser, agent.BrowserVersion, agent.Device });

                // The address text passed as the third argument comes back whole, list separator
                // included.
                Assert.Equal("127.0.0.3, 127.0.0.4", TestWorkerRequest.Begin(null, null, "127.0.0.3, 127.0.0.4").GetClientIpAddress());
                // A request with no user agent gives null.
                Assert.Null(HttpContext.Current.Request.UserAgentInfo());
            }
            finally
            {
                HttpContext.Current = null;
            }
            // With no current context the parameterless overload throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => HttpHelper.GetClientIpAddress());
        }

        /// <summary>
        /// The fields are platform, platform version, device, browser and browser version. A
        /// non-Mozilla agent leaves all of them empty, and a desktop Mac agent gets no platform.
        /// Underscores in an iOS version become dots. A mobile agent with no browser token reads as
        /// Mail, with the build as its version.
        /// </summary>
        [Theory]
        [InlineData("Mozilla/5.0 (iPhone; CPU iPhone OS 7_0 like Mac OS X) AppleWebKit/537.51.1 (KHTML, like Gecko) Version/7.0 Mobile/11A465 Safari/9537.53", "iOS|7.0|iPhone|Safari|7.0")]
        [InlineData("Mozilla/5.0 (iPhone; CPU iPhone OS 8_1 like Mac OS X) AppleWebKit/600.1.4 (KHTML, like Gecko) Mobile/12B411", "iOS|8.1|iPhone|Mail|12B411")]
        [InlineData("Mozilla/5.0 (Linux; Android 4.4.2; Nexus 5 Build/KOT49H) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/32.0.1700.99 Mobile Safari/537.36", "Android|4.4.2|Nexus|Chrome|32.0.1700.99")]
        [InlineData("Mozilla/5.0 (Linux; U; Android 2.2; en-us; Nexus One Build/FRF91) AppleWebKit/533.1 (KHTML, like Gecko) Version/4.0 Mobile Safari/533.1", "Android|2.2|Nexus|Version|4.0")]
        [InlineData("curl/7.68.0", "||||")]
        [InlineData("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.1; .NET CLR 1.1.4322; .NET CLR 2.0.50727)", "Windows|5.1||MSIE 7.0|7.0")]
        [InlineData("Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 6.0)", "Windows|6.0||MSIE 7.0|7.0")]
        [InlineData("Mozilla/5.0 (Macintosh; Intel Mac OS X 10_9_2) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/33.0.1750.152 Safari/537.36", "|||Chrome|33.0.1750.152")]
        public void UserAgentBranches(string userAgent, string expected)
        {
            var agent = HttpHelper.UserAgentInfo(userAgent);
            Assert.Equal(expected, string.Join("|", agent.PlatformName, agent.PlatformVersion, agent.Device, agent.Browser, agent.BrowserVersion));
        }

        /// <summary>
        /// The URL is the report path after /ReportServer?/, then the render command and the
        /// toolbar switch, then each parameter as name=value using the value's text, and the format
        /// last. PDF gives pdf; Excel2007 gives EXCELOPENXML.
        /// </summary>
        [Fact]
        public void ReportsByUrl()
        {
            using (var server = Answer(200, "%PDF-1.4 report"))
            {
                string error;
                var parameters = new[] { new ReportParameter("date", new DateTime(2024, 3, 5, 13, 5, 0)), new ReportParameter("branch", 7) };
                byte[] report = ReportingHelper.GetReportBinary(out error, server.Address, "Sales/Daily", ReportFormat.PDF, parameters);
                Assert.Null(error);
                Assert.Equal("%PDF-1.4 report", Encoding.UTF8.GetString(report));
                Assert.Equal("/ReportServer?/Sales/Daily&rs:Command=Render&rc:Toolbar=false&date=3/5/2024 13:05:00&branch=7&rs:Format=pdf", server.LastUrl);

                ReportingHelper.GetReportBinary(out error, server.Address, "Sales/Daily", ReportFormat.Excel2007, new ReportParameter[0]);
                Assert.EndsWith("&rs:Format=EXCELOPENXML", server.LastUrl);
            }
        }

        /// <summary>
        /// On a server error the result is null, and error holds the first list item's text without
        /// its link. With no list, error holds " :: "; a connection failure gives " : ".
        /// </summary>
        [Fact]
        public void ReportServerErrorsComeBackAsText()
        {
            string error;
            using (var server = Answer(500, "<html><body>\r\n\t<ul><li>The item '/Sales/Nothing' cannot be found. (rsItemNotFound) <a href=\"/help\">Online Help</a></li></ul></body></html>"))
                Assert.Null(ReportingHelper.GetReportBinary(out error, server.Address, "Sales/Nothing", ReportFormat.CSV, new ReportParameter[0]));
            Assert.Equal("The item '/Sales/Nothing' cannot be found. (rsItemNotFound)", error);

            using (var server = Answer(500, "no list here"))
                ReportingHelper.GetReportBinary(out error, server.Address, "Sales/Nothing", ReportFormat.CSV, new ReportParameter[0]);
            Assert.Contains(" :: ", error);

            Assert.Null(ReportingHelper.GetReportBinary(out error, "127.0.0.1:1", "Sales/Daily", ReportFormat.PDF, new ReportParameter[0]));
            Assert.Contains(" : ", error);
        }

        /// <summary>
        /// The user name in the URL is fixed no matter what is passed. cipherText is MD5 of MD5 of
        /// the detail followed by the date down to the hour.
        /// </summary>
        [Fact]
        public void RequestToTheSrmService()
        {
            using (var server = Answer(200, "created"))
            {
                Assert.True(new SRMHelper().CreateNewRequest(3, 9, new Exception("ระบบล่ม"), server.Address, "user", "password"));
                string date = DateTime.Now.ToString("ddMMyyyyHH");
                Func<string, string> md5 = text => BitConverter.ToString(MD5.Create().ComputeHash(Encoding.Default.GetBytes(text))).Replace("-", "");
                Assert.Equal("POST", server.LastMethod);
                Assert.Equal("/api/SRM/PostCreateNewRequest?username=srmdefaultuser&applicationId=3&detail=ระบบล่ม&cipherText=" + md5(md5("ระบบล่ม" + date)) + "&dateTime=" + date + "&topicId=9", server.LastUrl);
            }
            // An unreachable host gives false rather than throwing.
            Assert.False(new SRMHelper().CreateNewRequest(3, 9, new Exception("x"), "127.0.0.1:1", "user", "password", "somchai"));
        }
    }
}
