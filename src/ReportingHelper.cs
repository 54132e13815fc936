/*
 * Renders a report by requesting a report-server URL and returns the rendered bytes.
 * GetReportBinary builds the address with BuildQueryString, which maps the format through
 * GetFormat and writes each ReportParameter's formatted Value. It then reads the whole response.
 * On a web error it returns null and puts a message in errorMsg.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace RaldeZo {
    /// <summary>
    /// ใน Method ต่างๆ ของ class นี้ จะเรียกใช้รายงานผ่าน URL ทั้งหมด i.e. ไม่ได้ call รายผ่าน Report Server ตรง
    /// </summary>
    public static class ReportingHelper {

        /// <summary>
        /// Returns the body bytes with errorMsg null on success, and null with a message on a
        /// WebException; exceptions of other types propagate to the caller.
        /// </summary>
        public static byte[] GetReportBinary(out string errorMsg, string reportServer, string reportName, ReportFormat format, IEnumerable<ReportParameter> parameters, int timeout = 15000) {
            byte[] bts = null;
            HttpWebResponse res = null;

            var url = BuildQueryString(reportServer, reportName, format, parameters);

            try {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Timeout = timeout;

                //กำหนด Username,Password สำหรับ Report Service
                req.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["reporting:username"] ?? "REPORTING_USERNAME_PLACEHOLDER", ConfigurationManager.AppSettings["reporting:password"] ?? "REPORTING_PASSWORD_PLACEHOLDER");

                res = (HttpWebResponse)req.GetResponse();
                bts = IOHelper.ReadToEnd(res.GetResponseStream());
                errorMsg = null;

            }
            catch (WebException ex) {
                try {
                    if (ex.Response == null) {
                        if (ex.InnerException == null)
                            errorMsg = string.Format("{0} : {1}", ex.GetType(), ex.Message);
                        else
                            errorMsg = string.Format("{0} : {1}", ex.Message, ex.InnerException.Message);
                    }
                    else {
                        // When the server answers with an error page, the message is cut from its
                        // HTML: line breaks and tabs are removed, the first text from <li> to the
                        // next <a is taken, and Substring drops the 4-character <li> and the last
                        // 3 characters. If nothing matches, Substring throws and the fallback
                        // message below is used.
                        var output = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                        ex.Response.Close();
                        output = output.Replace("\r\n", "").Replace("\t", "");
                        Regex reg = new Regex("<li>.*?<a");
                        output = reg.Match(output).Value;
                        errorMsg = output.Substring(4, output.Length - 7);
                    }
                }
                catch (Exception e) {
                    // Reached when reading or parsing the error page fails; the message keeps both
                    // the web error and the parsing error.
                    errorMsg = ex.Message + " :: " + e.Message;
                }
            }
            finally {
                if (res != null) {
                    res.Close();
                }
            }

            return bts;
        }

        private static string BuildQueryString(string reportServer, string reportName, ReportFormat format, IEnumerable<ReportParameter> parameters) {
            StringBuilder queryString = new StringBuilder();

            queryString.AppendFormat("http://{0}/ReportServer?/", reportServer);

            queryString.Append(reportName);
            queryString.Append("&rs:Command=Render");
            queryString.Append("&rc:Toolbar=false");

            foreach (var p in parameters) {
                // Only values are URL-escaped; keys and the report name go in as given. A null
                // parameters sequence throws here.
                queryString.AppendFormat("&{0}={1}", p.Key, Uri.EscapeDataString(p.Value.ToString()));
            }

            queryString.AppendFormat("&rs:Format={0}", GetFormat(format));


            return queryString.ToString();
        }

        private static string GetFormat(ReportFormat format) {
            switch (format) {
                case ReportFormat.Excel2003:
                    return "excel";
                case ReportFormat.Excel2007:
                    return "EXCELOPENXML";
                case ReportFormat.PDF:
                    return "pdf";
                case ReportFormat.CSV:
                    return "csv";
                case ReportFormat.WORD:
                    return "WORDOPENXML";
                case ReportFormat.HTML:
                    return "HTML";
                // Any unlisted format renders as PDF.
                default:
                    return "pdf";
            }
        }
    }

    public class ReportParameter {
        public ReportParameter() {

        }

        public ReportParameter(string key, object value) {
            this.Key = key;
            this.value = value;
        }

        private object value;

        public string Key { get; set; }
        /// <summary>
        /// Values are stored raw and converted on read: a DateTime becomes M/d/yyyy H:mm:ss with
        /// CultureInfoHelper.CultureInfoEN, and anything else goes through Convert.ToString, which
        /// gives an empty string for null.
        /// </summary>
        public object Value {
            get {
                if (value is DateTime) {
                    return ((DateTime)value).ToString("M/d/yyyy H:mm:ss", CultureInfoHelper.CultureInfoEN);
                }

                return Convert.ToString(value);
            }

            set {
                this.value = value;
            }
        }
    }
}
