/*
 * Emails an exception report built from an HTML template resource and, for desktop callers, also
 * shows a report window. A 404 filter may return false early. With no recipient, or with neither
 * an HTTP request nor an assembly, nothing is sent and true is returned. Otherwise placeholders
 * are filled from machine data, the exception and, for web calls, the server variables. The
 * message is then sent with SmtpClient, and the result of sending becomes the return value.
 */
using System;
using System.Net.Mail;
using System.Reflection;
using System.Web;
using RaldeZo.Properties;

namespace RaldeZo {
    public class SendmailHelper {

        public bool SendEMailExceptionReporter(string applicationName, string version, string sendToEmailAddress, string sendFromEmailAddress, Exception exception, HttpRequest httpRequest = null, Assembly assembly = null, string username = null) {

            if (exception is HttpException) {
                // Only 404s that come with a request are filtered; the checks read the second
                // server variable, ServerVariables[1], and the missing 'cache' action error is
                // dropped as well.
                if (httpRequest != null && ((HttpException)exception).GetHttpCode() == 404) {
                    //Referer: ไม่พบหน้าที่เรียกจากเว็บเรา (นอกระบบ)
                    if ((httpRequest.ServerVariables.Count >= 1 && !httpRequest.ServerVariables[1].Contains("Referer:")) || (exception.Message.Contains("A public action method 'cache' was not found on controller")) || (httpRequest.ServerVariables.Count >= 1 && httpRequest.ServerVariables[1].Contains("Referer:") && httpRequest.ServerVariables[1].Contains("?ReturnUrl"))) {
                        //ไม่ Sent mail ไม่แสดงหน้ารีพอร์ท
                        return false;
                    }
                }
            }

            if (!string.IsNullOrEmpty(sendToEmailAddress)) {

                if (httpRequest != null || assembly != null) {


                    var machineName = Environment.MachineName;
                    var serverVariablesCount = 0;
                    var noOfNulls = 0;
                    bool isWindowsApplication = false;

                    // A null or empty username falls back to the process account name.
                    if (string.IsNullOrEmpty(username)) username = Environment.UserName;

                    var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                    string localIP = "";
                    // Keeps the last IPv4 address of the host; it stays empty if there is none.
                    foreach (var ipAddress in host.AddressList) {
                        if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) {
                            localIP = ipAddress.ToString();
                        }
                    }


                    var sysDatetime = DateTime.Now;

                    MailMessage mailMessage = new MailMessage();

                    MailAddress fromAddress = new MailAddress(sendFromEmailAddress);

                    mailMessage.To.Add(sendToEmailAddress);
                    mailMessage.IsBodyHtml = true;

                    mailMessage.Subject = applicationName + " v." + version;

                    // Each Replace swaps every occurrence of a placeholder in the template;
                    // placeholders the template lacks are simply ignored.
                    String emailContent = Resources.PRINOVIOExceptionReporter;

                    emailContent = emailContent.Replace("{errorMessage}", exception.GetBaseException().GetType() + " : " + exception.GetBaseException().Message);
                    emailContent = emailContent.Replace("{errorDetail}", exception.ToString());
                    emailContent = emailContent.Replace("{applicationData}", "Application : " + (assembly != null ? assembly.FullName : ""));
                    // dateCreated and GI_CREATED_DATETIME come from separate DateTime.Now reads.
                    emailContent = emailContent.Replace("{dateCreated}", DateTime.Now.ToString("dd/MM/yyy HH:mm"));

                    emailContent = emailContent.Replace("{GI_APPLICATION}", applicationName);

                    emailContent = emailContent.Replace("{GI_VERSION}", version);

                    emailContent = emailContent.Replace("{GI_MACHINE}", machineName);

                    emailContent = emailContent.Replace("{GI_IP}", localIP);

                    emailContent = emailContent.Replace("{GI_USER}", username);

                    emailContent = emailContent.Replace("{GI_CREATED_DATETIME}", sysDatetime.ToString("dd/MM/yyy HH:mm"));


                    // Server variables fill numbered placeholders by position. Example: 45
                    // variables fill {0} to {44}, and {45} to {48} are blanked. With 49 or more
                    // variables no blanking happens, and any unfilled numbered placeholder above
                    // 48 stays in the text.
                    if (httpRequest != null) {
                        serverVariablesCount = httpRequest.ServerVariables.Count;
                        noOfNulls = 50 - serverVariablesCount;

                        for (int i = 0; i < serverVariablesCount; i++) {
                            emailContent = emailContent.Replace("{" + i.ToString() + "}", httpRequest.ServerVariables[i]);
                        }

                        if (noOfNulls != 0) {
                            for (int i = serverVariablesCount; i <= 48; i++) {
                                emailContent = emailContent.Replace("{" + i.ToString() + "}", "");
                            }
                        }
                        emailContent = emailContent.Replace("{HTTP_X_FORWARDED_FOR}", httpRequest.ServerVariables["HTTP_X_FORWARDED_FOR"]);
                        emailContent = emailContent.Replace("{HTTP_REFERER}", httpRequest.ServerVariables["HTTP_REFERER"]);
                        emailContent = emailContent.Replace("{HTTP_USER_AGENT}", httpRequest.UserAgent);
                        // Web calls keep the text between the plain comment tags and hide the part
                        // between the web comment tags inside an HTML comment; the else branch
                        // does the reverse and marks the call as a desktop one.
                        emailContent = emailContent.Replace("{openCommentTag}", "");
                        emailContent = emailContent.Replace("{closeCommentTag}", "");
                        emailContent = emailContent.Replace("{openWebCommentTag}", "<!--");
                        emailContent = emailContent.Replace("{closeWebCommentTag}", "-->");

                    }
                    else {
                        emailContent = emailContent.Replace("{openCommentTag}", "<!--");
                        emailContent = emailContent.Replace("{closeCommentTag}", "-->");
                        emailContent = emailContent.Replace("{openWebCommentTag}", "");
                        emailContent = emailContent.Replace("{closeWebCommentTag}", "");
                        isWindowsApplication = true;
                    }

                    mailMessage.Body = emailContent;
                    mailMessage.From = fromAddress;
                    // The parameterless SmtpClient takes its host and port from the application
                    // configuration.
                    var smtpClient = new SmtpClient();
                    var exceptionReportView = new ExceptionReportView();

                    try {


                        // The report window opens only for desktop calls and is told whether
                        // sending worked; any send error is swallowed and turned into false.
                        smtpClient.Send(mailMessage);

                        if (isWindowsApplication) exceptionReportView.ShowExceptionReport(applicationName, username, localIP, exception, true);


                        return true;

                    }
                    catch {
                        if (isWindowsApplication) exceptionReportView.ShowExceptionReport(applicationName, username, localIP, exception, false);

                        return false;
                    }
                    finally {
                        mailMessage.Dispose();
                        smtpClient.Dispose();
                    }
                }
            }
            return true;
        }


    }
}
