/*
 * Static helpers for web requests. They read the caller's IP address and user-agent from the
 * current ASP.NET request, parse a user-agent string into a UserAgent, and send HTTP requests
 * through one shared HttpClient, converting the response body to T. The request readers need
 * HttpContext.Current and throw NotSupportedException outside a web request. The Execute and
 * ExecuteAsync overloads that take a method and URL build an HttpRequestMessage and hand it to the
 * overload that takes the message. That overload sends it and returns raw bytes, JSON read through
 * ReadJson, or a value from Convert.ChangeType.
 */
using System;
using System.Runtime.Serialization.Json;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
//--
namespace RaldeZo
{
    public static class HttpHelper
    {
        #region "Private, Embended Method "
        static HttpClient _httpClient;
        /// <summary>
        /// The client is created on first access and then reused by every Execute and ExecuteAsync
        /// call, so headers or settings changed on it apply to all later requests.
        /// </summary>
        public static HttpClient HttpClient
        {
            get
            {
               if(_httpClient == null)
                    _httpClient = new HttpClient();

                return _httpClient;
            }
        }

        public static string GetClientIpAddress(){
            if(HttpContext.Current == null)
                throw  new NotSupportedException("สามารถใช้งานได้กับ Project web เท่านั้น");

            return GetClientIpAddress(HttpContext.Current.Request);
        }

        /// <summary>
        /// HttpContext.Current must be set even though a request is passed in. Whenever
        /// X-Forwarded-For is present it is used instead of the socket address, and it is returned
        /// unchanged, so a header listing several addresses comes back as one comma-separated
        /// string.
        /// </summary>
        public static string GetClientIpAddress(this HttpRequest request)
        {
            if (HttpContext.Current == null)
                throw new NotSupportedException("สามารถใช้งานได้กับ Project web เท่านั้น");
            
            string ipAddress = request.ServerVariables["HTTP_X_FORWARDED_FOR"];
            if (ipAddress == null)
                return request.UserHostAddress;
            else
                return ipAddress;
        }

        /// <summary>
        /// Returns null rather than throwing when the request has no User-Agent header.
        /// </summary>
        public static UserAgent UserAgentInfo(this HttpRequest request)
        {
            if (HttpContext.Current == null)
                throw new NotSupportedException("สามารถใช้งานได้กับ Project web เท่านั้น");

            var ua = request.UserAgent;

            if(ua == null)
                return null;

            return UserAgentInfo(ua);
        }

        /// <summary>
        /// Parsing is positional: the text after the first " (" up to the next ")" is the platform,
        /// and each branch indexes fixed slots, so an unexpected layout throws IndexOutOfRange
        /// instead of returning partial data.
        /// </summary>
        public static UserAgent UserAgentInfo(string userAgentString)
        {
            UserAgent ua = new UserAgent();
            // This is the first space-separated token, such as "Mozilla/5.0".
            ua.MozillaProduct = userAgentString.Split(new char[] { ' ' }, 2)[0];
            // A user-agent without a " (...)" part, such as a command-line client's, has an empty
            // platform.
            string platform = Regex.Match(userAgentString, @" \(([^)]*)\)").Groups[1].Value;

            // This is the text after the KHTML marker and its following space, such as
            // "Chrome/91.0 Safari/537.36". Strings without the marker leave it null, so
            // browserName stays null and only the MSIE branch sets Browser.
            string renderEngine = userAgentString.Contains("(KHTML, like Gecko)")
                        ? userAgentString.Substring(
                                userAgentString.IndexOf("(KHTML, like Gecko)") + "(KHTML, like Gecko)".Length + 1
                            )
                        : null;

            // Only the first token is used, split at '/', so "Chrome/91.0 Safari/537.36" gives
            // ["Chrome", "91.0"].
            string[] browserName = String.IsNullOrEmpty(renderEngine)
                ? null
                : renderEngine.Split(new char[] { ' ' })[0].Split(new char[] { '/' });

            if (platform.StartsWith("iPhone"))
            {
                // The search starts past the leading "iPhone". For "iPhone; CPU iPhone OS 14_0
                // like Mac OS X" it finds the second one, and the split gives ["iPhone", "OS",
                // "14_0", ...], so slot 2 becomes version "14.0".
                string[] platformElements = platform.Substring(platform.IndexOf("iPhone", 6)).Split(new char[] { ' ' });
                ua.PlatformName = "iOS";
                ua.PlatformVersion = platformElements[2].Replace("_", ".");
                ua.Device = "iPhone";
                // A first token of "Version/14.0" is reported as Safari and a leading "Mobile"
                // token as Mail; any other name is used as it stands.
                ua.Browser = browserName[0] == "Mobile" ? "Mail" : browserName[0] == "Version" ? "Safari" : browserName[0];
                ua.BrowserVersion =  browserName[1];
            }
            else if (platform.StartsWith("Linux"))
            {
                string[] platformElements = platform.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);

                // The older layout "Linux; U; Android 2.2; en-us; Nexus One Build/FRF91" has a
                // one-word entry in slot 1, which moves Android to slot 2 and the device, after the
                // language, to slot 4.
                int slot = platformElements[1].Contains(" ") ? 1 : 2;
                // "Linux; Android 10; SM-G975F" takes slot 1, giving platform Android, version 10
                // and device SM-G975F, the first word of slot 2.
                var osElements = platformElements[slot].Split(new char[] { ' ' });
                ua.PlatformName = osElements[0];
                ua.PlatformVersion = osElements[1];
                ua.Device = platformElements[slot * 2].Split(new char[] { ' ' })[0];
            }
            else if (platform.StartsWith("Windows"))
            {
                // Only the part before the first ';' is used, so "Windows NT 10.0; Win64; x64"
                // gives ["Windows", "NT", "10.0"] and version "10.0". Device stays null, and the
                // browser comes from the fallback below.
                string[] platformElements = platform.Split(new char[] { ';' })[0].Split(new char[] { ' ' });
                ua.PlatformName = "Windows";
                ua.PlatformVersion = platformElements[2];
            }
            else if (ua.MozillaProduct == "Mozilla/4.0" && platform.StartsWith("compatible; MSIE 7.0"))
            {
                string[] platformElements = platform.Split(new string[] { "; " }, StringSplitOptions.RemoveEmptyEntries);
                // The browser is taken from the MSIE entry, and Browser joins its first two words.
                string[] otherElements = platformElements[1].Split(new char[] { ' ' });
                browserName = otherElements;
                ua.PlatformName = "Windows";
                // For "compatible; MSIE 7.0; Windows NT 6.0" this yields version "6.0", Browser
                // "MSIE 7.0" and BrowserVersion "7.0".
                ua.PlatformVersion = platformElements[2].Split(new char[] { ' ' })[2];
               ua.Browser = String.Join(" ", otherElements.Take(2).ToArray());
               ua.BrowserVersion = otherElements.Last();
            }

            // This fills Browser from the renderEngine token for the Linux and Windows branches
            // and for unrecognized platforms. The iPhone and MSIE branches have already set it.
            if (browserName != null && String.IsNullOrEmpty(ua.Browser))
            {
                ua.Browser = browserName[0];
                ua.BrowserVersion = browserName[1];
            }

            return ua;
        }

        /// <summary>
        /// JSON Deserialization
        /// </summary>
        public static T ReadJson<T>(System.IO.Stream jsonStream)
        {
            // A new serializer is made per call, and T must be a type DataContractJsonSerializer
            // can read.
            var serializer = new DataContractJsonSerializer(typeof(T));
            return (T)serializer.ReadObject(jsonStream);
        }

        public async static Task<T> ExecuteAsync<T>(HttpRequestMessage req)
        {
            HttpResponseMessage response;

            try
            {
               // Exceptions from sending, such as network failures, reach the caller unchanged.
               response = await HttpClient.SendAsync(req); 
            }
            catch (Exception) {
                throw;
            }
                        
            #region byte[]
            // byte[] is handled before the status check, so the raw body is returned for error
            // responses too.
            if(typeof(T) == typeof(byte[]))
               return (T)Convert.ChangeType(await response.Content.ReadAsByteArrayAsync() , typeof(T));
            #endregion
           
            // The body is read as text first so the literal JSON "null" can be recognised without
            // deserializing.
            string data = await response.Content.ReadAsStringAsync();
            if(response.IsSuccessStatusCode)
            {
                if(data == "null")
                    return default(T);

                // Classes, arrays, structs and nullable types have TypeCode.Object and go to JSON.
                // String, numbers, bool, char and DateTime go to Convert.ChangeType: for T int a
                // body "42" becomes 42, and for T string the text comes back as it is.
                TypeCode typeCode = Type.GetTypeCode(typeof(T));                
                #region JSON Deserialization
                if(typeCode == TypeCode.Object)
                {
                    // Deserializes from the content stream rather than from the string already
                    // held in data.
                    return  ReadJson<T>(await response.Content.ReadAsStreamAsync());
                }
                #endregion

                return (T)Convert.ChangeType(data, typeCode);                 
            }

            // Any non-success status yields default(T), which is null for reference types and 0
            // for numbers; the body is dropped.
            return default(T);
        }

        public static Task<T> ExecuteAsync<T>(HttpMethod method, string url, HttpContent content = null)
        {
   		    if(url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);

            HttpRequestMessage req =  new HttpRequestMessage(method, url);
            if(content != null)
                req.Content = content;

            return ExecuteAsync<T>(req);
        }

        /// <summary>
        /// Blocking counterpart of ExecuteAsync&lt;T&gt;(HttpRequestMessage) that waits on each
        /// task with Result, so send errors surface as AggregateException. It has no byte[] case,
        /// so T byte[] takes the JSON branch.
        /// </summary>
        public static T Execute<T>(HttpRequestMessage req)
        {
            HttpResponseMessage response;
            string data;

            try
            {
                response = HttpClient.SendAsync(req).Result;
                data = response.Content.ReadAsStringAsync().Result;
                
                if(response.IsSuccessStatusCode)
                {                       
                    if(data == "null")
                        return default(T);

                    TypeCode typeCode = Type.GetTypeCode(typeof(T));                
                    #region JSON Deserialization
                    if(typeCode == TypeCode.Object)
                        return ReadJson<T>(response.Content.ReadAsStreamAsync().Result);
                    #endregion

                    return (T)Convert.ChangeType(data, typeCode);
                }
            }
            catch (Exception) {
                
                throw;
            }

            return default(T);
        }

        /// <summary>
        /// Trims the URL like the asynchronous overload, then blocks until the response is
        /// converted.
        /// </summary>
        public static T Execute<T>(HttpMethod method, string url, HttpContent content = null)
        {
   		    if(url.EndsWith("/"))
                url = url.Substring(0, url.Length - 1);

            HttpRequestMessage req =  new HttpRequestMessage(method, url);
            if(content != null)
                req.Content = content;

            return Execute<T>(req);
        }

        #endregion
    }

    /// <summary>
    /// Holds the parsed parts of a user-agent string. Fields a branch does not match stay null, and
    /// only the iPhone and Linux branches set Device.
    /// </summary>
    public class UserAgent
    {
        public string MozillaProduct { get; set; }
        public string PlatformName { get; set; }
        public string PlatformVersion { get; set; }
        public string Browser { get; set; }
        public string BrowserVersion { get; set; }
        public string Device { get; set; }
    }
}
