/*
 * Reports an exception by writing a row to a SQL table and mailing an HTML report built from a
 * resource template, with an optional WinForms dialog. Create first drops some 404s. It then
 * requires a recipient address and either a web request or an assembly. Next it logs to the
 * database, swallowing any failure, and skips anti-forgery errors. Finally it fills the template
 * from the exception, the machine and the request, sends the mail, and for desktop callers shows
 * the report. GetAdditionalMessage supplies extra detail that is appended when Entity Framework is
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Web;
using System.Diagnostics;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Net;
namespace RaldeZo
{
    public static class ExceptionReporter
    {
        private static readonly FieldInfo STACK_TRACE_STRING_FI = typeof(Exception).GetField(
           "_stackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly Type TRACE_FORMAT_TI = Type.GetType(
           "System.Diagnostics.StackTrace").GetNestedType("TraceFormat", BindingFlags.NonPublic);
        private static readonly MethodInfo TRACE_TO_STRING_MI = typeof(StackTrace).GetMethod(
           "ToString", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { TRACE_FORMAT_TI }, null);

        /// <summary>
        /// Returns true when nothing is reported because the address is empty or neither
        /// httpRequest nor assembly is given. It returns false when the exception is filtered out
        /// or sending throws, and otherwise the mail helper's result. Passing httpRequest selects
        /// the web report; passing only assembly selects the desktop report and its dialog.
        /// </summary>
        public static bool Create(String applicationName, String version, String sendToEmailAddress, Exception exception, bool isOpenDialog = true, HttpRequest httpRequest = null, Assembly assembly = null, String username = null, byte[] ImageCapture = null, bool IsAttachmentsEmail = false)
        {
            // A web 404 is dropped unless server variable 1 contains "Referer:" without
            // "?ReturnUrl", and a missing 'cache' action is always dropped. With no server
            // variables, only the message test applies.
            if (exception is HttpException && httpRequest != null && ((HttpException)exception).GetHttpCode() == 404)
            {
                if ((httpRequest.ServerVariables.Count >= 1 && !httpRequest.ServerVariables[1].Contains("Referer:")) || (exception.Message.Contains("A public action method 'cache' was not found on controller") || (httpRequest.ServerVariables.Count >= 1 && httpRequest.ServerVariables[1].Contains("Referer:") && httpRequest.ServerVariables[1].Contains("?ReturnUrl"))))
                {
                    return false;
                }

            }

            if (!String.IsNullOrEmpty(sendToEmailAddress))
            {
                if (httpRequest != null || assembly != null)
                {
                    String Machine = Environment.MachineName;
                    int serverVariablesCount = 0;
                    int noOfNulls = 0;
                    Boolean isWindowsApplication = false;

                    if (String.IsNullOrEmpty(username))
                    {
                        username = Environment.UserName;
                    }

                    IPHostEntry host;
                    // The host's IPv4 addresses are scanned and the last one found is kept, so
                    // localIP stays empty if there is none. This lookup is outside any try, so a
                    // DNS failure reaches the caller.
                    host = Dns.GetHostEntry(Dns.GetHostName());
                    String localIP = "";
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            localIP = ip.ToString();
                        }
                    }
                    // Any database failure, including a missing "ExceptionReporter" connection
                    // string, is swallowed so the mail is still attempted.
                    try
                    {
                        //insert log to DB, through the app config's connection string "ExceptionReporter"
                        using (SqlConnection connG = new SqlConnection(ConfigurationManager.ConnectionStrings["ExceptionReporter"]?.ConnectionString))
                        {
                            using (SqlCommand cmdDB = connG.CreateCommand())
                            {
                                cmdDB.CommandText = @"INSERT INTO ExceptionReporter (ApplicationName, Version,Exception, SendToEmailAddress, IsOpenDialog, HttpRequest, Assemblys, UserName,Machine,IpAddress,DateCreated) VALUES (@ApplicationName, @Version,@Exception, @SendToEmailAddress, @IsOpenDialog, @HttpRequest, @Assemblys, @UserName,@Machine,@IpAddress,@DateCreated)";
                                cmdDB.Parameters.AddWithValue("@ApplicationName", applicationName);
                                cmdDB.Parameters.AddWithValue("@Version", version);
                                cmdDB.Parameters.AddWithValue("@Exception", exception.ToString());
                                cmdDB.Parameters.AddWithValue("@SendToEmailAddress", sendToEmailAddress);
                                // The flag is stored as the text "1" or "0".
                                cmdDB.Parameters.AddWithValue("@IsOpenDialog", isOpenDialog ? "1" : "0");
                                if (httpRequest != null)
                                {
                                    cmdDB.Parameters.AddWithValue("@HttpRequest", httpRequest.Url.ToString());
                                }
                                else
                                {
                                    cmdDB.Parameters.AddWithValue("@HttpRequest", DBNull.Value);
                                }
                                cmdDB.Parameters.AddWithValue("@Assemblys", assembly != null ? (object)assembly.ToString() : DBNull.Value);
                                cmdDB.Parameters.AddWithValue("@UserName", username);
                                cmdDB.Parameters.AddWithValue("@Machine", Machine);
                                cmdDB.Parameters.AddWithValue("@IpAddress", localIP);
                                cmdDB.Parameters.AddWithValue("@DateCreated", DateTime.Now);
                                connG.Open();
                                cmdDB.ExecuteNonQuery();
                                connG.Close();
                            }
                        }
                    }
                    catch
                    {

                    }

                    // Anti-forgery failures are still logged above but never mailed. The type is
                    // matched by its full name, so this check needs no reference to that type.
                    if (exception.GetBaseException().GetType().ToString() == "System.Web.Mvc.HttpAntiForgeryException")
                    {
                        return false;
                    }


                    String emailFrom = "ExceptionReporter@company.example";
                    String emailSubject = applicationName + " v." + version;
                    String bcc = null;

                    String stringTemplate = Properties.Resources.PRINOVIOExceptionReporter;
                    // The heading shows the innermost exception's type and message, HTML-encoded.
                    stringTemplate = stringTemplate.Replace("{errorMessage}", exception.GetBaseException().GetType() == null ? "" : HttpUtility.HtmlEncode(exception.GetBaseException().GetType().ToString() + " : " + exception.GetBaseException().Message));

                    var assemblies = AppDomain.CurrentDomain.GetAssemblies();

                    var exceptionData = exception.ToString();

                    // The extra detail is added only when a loaded assembly's full name contains
                    // "EntityFramework".
                    if (assemblies.Any(a => a.FullName.Contains("EntityFramework")))
                        exceptionData = exceptionData + Environment.NewLine + GetAdditionalMessage(exception);

                    stringTemplate = stringTemplate.Replace("{errorDetail}", HttpUtility.HtmlEncode(exceptionData));
                    stringTemplate = stringTemplate.Replace("{applicationData}", "Application : " + (assembly != null ? assembly.FullName : ""));
                    stringTemplate = stringTemplate.Replace("{dateCreated}", DateTime.Now.ToString("dd/MM/yyy HH:mm"));



                    stringTemplate = stringTemplate.Replace("{GI_APPLICATION}", applicationName);
                    stringTemplate = stringTemplate.Replace("{GI_VERSION}", version);
                    stringTemplate = stringTemplate.Replace("{GI_MACHINE}", Machine);
                    stringTemplate = stringTemplate.Replace("{GI_IP}", localIP);
                    stringTemplate = stringTemplate.Replace("{GI_USER}", username);
                    stringTemplate = stringTemplate.Replace("{GI_CREATED_DATETIME}", DateTime.Now.ToString("dd/MM/yyy HH:mm"));

                    // Numbered placeholders take server variables by index, HTML-encoded. For
                    // example, 30 variables fill {0} to {29}, and {30} to {48} are then emptied.
                    if (httpRequest != null)
                    {
                        serverVariablesCount = httpRequest.ServerVariables.Count;
                        noOfNulls = 50 - serverVariablesCount;

                        for (int i = 0; i < serverVariablesCount; i++)
                        {
                            stringTemplate = stringTemplate.Replace("{" + i.ToString() + "}", HttpUtility.HtmlEncode(httpRequest.ServerVariables[i]));
                        }

                        if (noOfNulls != 0)
                        {
                            for (int i = serverVariablesCount; i <= 48; i++)
                            {
                                stringTemplate = stringTemplate.Replace("{" + i.ToString() + "}", "");
                            }
                        }

                        stringTemplate = stringTemplate.Replace("{HTTP_X_FORWARDED_FOR}", HttpUtility.HtmlEncode(httpRequest.ServerVariables["HTTP_X_FORWARDED_FOR"]));
                        stringTemplate = stringTemplate.Replace("{HTTP_REFERER}", HttpUtility.HtmlEncode(httpRequest.ServerVariables["HTTP_REFERER"]));
                        stringTemplate = stringTemplate.Replace("{HTTP_USER_AGENT}", HttpUtility.HtmlEncode(httpRequest.UserAgent));

                        // For web reports the {openCommentTag} markers vanish, so those sections
                        // show, while {openWebCommentTag} sections become HTML comments and are
                        // hidden. The desktop branch below does the reverse, and each branch sets
                        // its own Bcc address.
                        stringTemplate = stringTemplate.Replace("{openCommentTag}", "");
                        stringTemplate = stringTemplate.Replace("{closeCommentTag}", "");
                        stringTemplate = stringTemplate.Replace("{openWebCommentTag}", "<!--");
                        stringTemplate = stringTemplate.Replace("{closeWebCommentTag}", "-->");


                        bcc = "ITWebTeam@company.example";
                    }
                    else
                    {
                        stringTemplate = stringTemplate.Replace("{openCommentTag}", "<!--");
                        stringTemplate = stringTemplate.Replace("{closeCommentTag}", "-->");
                        stringTemplate = stringTemplate.Replace("{openWebCommentTag}", "");
                        stringTemplate = stringTemplate.Replace("{closeWebCommentTag}", "");

                        isWindowsApplication = true;
                        bcc = "ITAppTeam@company.example";

                    }
                    Exception emailException = null;
                    List<Byte[]> attachfilesData = new List<byte[]>();
                    List<string> attachfilesName = new List<string>();
                    // The screenshot is attached as "Captured.png" only when data is given and
                    // IsAttachmentsEmail is true.
                    if (ImageCapture != null & IsAttachmentsEmail == true)
                    {
                        attachfilesName.Add("Captured.png");
                        attachfilesData.Add(ImageCapture);
                    }
                    bool sendResult;
                    // An exception from the mail helper becomes a false result and is kept for a
                    // second dialog.
                    try
                    {
                        sendResult = EmailHelper.SendMail(emailFrom, sendToEmailAddress, bcc, null, emailSubject, stringTemplate, attachfilesData, attachfilesName, null, null);
                    }
                    catch (Exception ex)
                    {
                        emailException = ex;
                        sendResult = false;
                    }

                    // Dialogs appear only on the desktop path with isOpenDialog set. The first
                    // shows the reported exception and whether the mail went out; the second shows
                    // the mail exception if sending threw.
                    if (isWindowsApplication && isOpenDialog)
                    {
                        ExceptionReportView dialog = new ExceptionReportView();
                        dialog.ShowExceptionReport(applicationName, username, localIP, exception, sendResult);

                        if (emailException != null)
                        {
                            ExceptionReportView secondDialog = new ExceptionReportView();
                            secondDialog.ShowExceptionReport(applicationName, username, localIP, emailException, sendResult);
                        }
                    }

                    return sendResult;
                }
            }
            return true;
        }

        /// <summary>
        /// Extension method that lists entity validation errors when ex itself is a
        /// DbEntityValidationException: each entity's ToString, followed by a "Property - Message"
        /// line per error. A validation exception wrapped inside another is not found this way.
        /// Otherwise the method lists up to two levels of inner exceptions.
        /// </summary>
        public static string GetAdditionalMessage(this Exception ex)
        {
            StringBuilder result = new StringBuilder();
            Exception innerEx;

            // If reading the validation errors throws, the text written so far is kept and the
            // inner-exception listing is appended after it.
            try
            {
                if (ex is DbEntityValidationException)
                {
                    var validationException = ex as DbEntityValidationException;
                    result.AppendLine("DbEntityValidationException");

                    foreach (var valResult in validationException.EntityValidationErrors)
                    {
                        result.AppendLine(valResult.Entry.Entity.ToString());

                        foreach (var error in valResult.ValidationErrors)
                        {
                            result.AppendLine(String.Format("{0} - {1}", error.PropertyName, error.ErrorMessage));
                        }
                    }
                    return result.ToString();
                }
            }
            catch
            {
            }


            // Inner exceptions are indented by depth. For ex wrapping A, which wraps B, the result
            // is a tab plus A's type and message, then two tabs plus B's. Deeper exceptions are
            // left out, and with no inner exception the result is empty.
            innerEx = ex.InnerException;
            if (innerEx != null)
            {
                result.AppendLine(string.Format("\t{0} : {1}", innerEx.GetType(), innerEx.Message));

                innerEx = innerEx.InnerException;
                if (innerEx != null)
                {
                    result.AppendLine(string.Format("\t\t{0} : {1}", innerEx.GetType(), innerEx.Message));
                }
            }

            return result.ToString();
        }
    }
}
