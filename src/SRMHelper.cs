/*
 * Files an exception as a request on a remote service by sending one POST whose fields all travel
 * in the query string, and reports only whether the call completed.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace RaldeZo {
    public class SRMHelper {

        /// <summary>Method สำหรับการ Submit Request ที่เกิด Exception เข้า ITServices ในทิศทาง เว็ปที่เกิด Exception ==> SRM </summary>
        public bool CreateNewRequest(int applicationId, int topicId, Exception ex, string serverAddress, string userCredential, string passwordCredential, string createdBy = null) {
            try {

                CryptographyHelper cryptographyHelper = new CryptographyHelper();
                // Hour-precision stamp in ddMMyyyyHH form, local time; it is sent as dateTime and
                // also mixed into cipherText, so both depend on the hour of the call.
                var date = DateTime.Now.ToString("ddMMyyyyHH");
                string cipherText = cryptographyHelper.GenerateMD5(cryptographyHelper.GenerateMD5(ex.Message + date));
                string urlReq = "";

                // The message and user name are URL-encoded; the numeric ids, the stamp and
                // cipherText are appended as they are.
                string bodyDetail = HttpUtility.UrlEncode(ex.Message);
                createdBy = string.IsNullOrEmpty(createdBy) ? "srmdefaultuser" : createdBy;

                urlReq = urlReq + "username=" + HttpUtility.UrlEncode(createdBy);
                urlReq = urlReq + "&applicationId=" + applicationId.ToString();
                urlReq = urlReq + "&detail=" + bodyDetail;
                urlReq = urlReq + "&cipherText=" + cipherText;
                urlReq = urlReq + "&dateTime=" + date;
                urlReq = urlReq + "&topicId=" + topicId.ToString();

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("http://" + serverAddress + "/api/SRM/PostCreateNewRequest?" + urlReq);
                request.Credentials = new NetworkCredential(userCredential, passwordCredential);
                request.Method = "POST";
                // The body is empty, giving a Content-Length of 0; the request stream is still
                // opened and closed before the response is read.
                string postData = "";
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;
                System.IO.Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                using (WebResponse response = request.GetResponse()) {
                    Console.WriteLine(((HttpWebResponse)response).StatusDescription);
                    dataStream = response.GetResponseStream();
                    System.IO.StreamReader reader = new System.IO.StreamReader(dataStream);
                    Console.WriteLine(reader.ReadToEnd());
                    reader.Close();
                    dataStream.Close();
                    return true;
                }
            }
            catch (Exception) {
                // Any failure returns false, including a null ex, a non-success status that
                // GetResponse raises as a WebException, or a network error.
                return false;
            }
        }
    }
}
