/*
 * Sends email over SMTP in several variants that share one pattern: build a MailMessage from
 * addresses, subject, body and optional attachments and copy lists, configure an SmtpClient from
 * string settings, send, and turn exceptions raised during the send into a readable result string.
 * SendEmail2, SendEmail3, SendEmail_OLD, SendEmail and SendEmailAsync also report a plain
 * "success" or "fail" through the ref sResult parameter. SendEmail_OLD and SendEmailAsync take
 * colon-separated lists and record each step through WriteLog into a dated file beside the
 * assembly. SendEmail does no SMTP work itself: it hands every value to a separate executable in
 * the application folder, quoting each argument with EscapeArgument, and takes that process's
 * standard output as the result. SendEmailAsync only queues the send and returns, and
 * SmtpClient_OnCompleted receives the completion event.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using TelsaNia.My;


namespace TelsaNia {
    /// <summary>
    /// Instances carry no fields of their own; each send method builds a fresh MailMessage and
    /// SmtpClient per call, so the same instance can be used for repeated sends.
    /// </summary>
    public class clsTelsaNia {
        private static StringBuilder processOutput = null;

        public clsTelsaNia() {
        }

        /// <summary>
        /// Sends one plain-text message synchronously and returns either "Email sent to: …" or
        /// "Sending Email Failed. &lt;type&gt; Error: &lt;message&gt;", so callers must inspect the
        /// text to tell success from failure; nothing is thrown out of the try.
        /// </summary>
        public string SendEmail1(string ToAddress, string FromAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL = true, string FromAddressDisplayName = "Contoso Services", List<string> Attachments = null, List<string> CC = null, List<string> BCC = null) {
            string result;
            // Created before the try so that every catch block can dispose it, which also disposes
            // any attachments already added and releases their file handles.
            MailMessage objMailMsg = new MailMessage();
            try {
                SmtpClient smtp = new SmtpClient();
                // A null or empty list adds nothing; every listed path goes straight to the
                // Attachment constructor, so one missing file throws and the whole send is
                // reported through the final catch without sending anything.
                if (!(Attachments == null)) {
                    if (Attachments.Count > 0) {
                        foreach (string attachmentFilePath in Attachments) {
                            objMailMsg.Attachments.Add(new Attachment(attachmentFilePath));
                        }
                    }
                }

                objMailMsg.From = new MailAddress(FromAddress, FromAddressDisplayName);
                // MailAddressCollection.Add parses the string, so a comma-separated value adds
                // several recipients; a null value throws ArgumentNullException and a malformed
                // one throws FormatException, both ending in the generic Exception catch.
                objMailMsg.To.Add(ToAddress);
                objMailMsg.Subject = Subject;
                objMailMsg.Body = Body;
                if (!(CC == null)) {
                    if (CC.Count > 0) {
                        foreach (string ccMail in CC) {
                            objMailMsg.CC.Add(ccMail);
                        }
                    }
                }
                if (!(BCC == null)) {
                    if (BCC.Count > 0) {
                        foreach (string bccMail in BCC) {
                            objMailMsg.Bcc.Add(bccMail);
                        }
                    }
                }
                smtp.Host = SMTPServer;
                // An empty or null port leaves the SmtpClient default in place; "abc" makes
                // ToInteger throw into the final catch, and "0" or a negative number makes the
                // Port setter throw ArgumentOutOfRangeException, which has its own catch.
                if (!string.IsNullOrEmpty(SMTPPort))
                    smtp.Port = Conversions.ToInteger(SMTPPort);
                smtp.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                smtp.EnableSsl = SMTPEnableSSL;
                // Blocks until the server accepts the message or the client's Timeout elapses; no
                // timeout is set here, so the SmtpClient default of 100000 ms applies.
                smtp.Send(objMailMsg);
                objMailMsg.Dispose();
                result = "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
            } catch (SmtpException ex) {
                ProjectData.SetProjectError(ex);
                SmtpException ex2 = ex;
                objMailMsg.Dispose();
                result = "Sending Email Failed. SmtpException Error: " + ex2.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (ArgumentOutOfRangeException ex) {
                ProjectData.SetProjectError(ex);
                ArgumentOutOfRangeException ex3 = ex;
                objMailMsg.Dispose();
                result = "Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (InvalidOperationException ex) {
                ProjectData.SetProjectError(ex);
                InvalidOperationException ex4 = ex;
                objMailMsg.Dispose();
                result = "Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                objMailMsg.Dispose();
                result = "Sending Email Failed. Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Same flow as SendEmail1 without attachments or copy lists, but FromAddress comes before
        /// ToAddress in the parameter list, and sResult carries "success" or "fail" beside the
        /// descriptive return text.
        /// </summary>
        public string SendEmail2(string FromAddress, string ToAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL, string SMTPTimeOut, string FromAddressDisplayName, ref string sResult) {
            string result;
            MailMessage objMailMsg = new MailMessage();
            try {
                SmtpClient smtp = new SmtpClient();
                objMailMsg.From = new MailAddress(FromAddress, FromAddressDisplayName);
                objMailMsg.To.Add(ToAddress);
                objMailMsg.Subject = Subject;
                objMailMsg.Body = Body;
                smtp.Host = SMTPServer;
                if (!string.IsNullOrEmpty(SMTPPort))
                    smtp.Port = Conversions.ToInteger(SMTPPort);
                smtp.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                smtp.EnableSsl = SMTPEnableSSL;
                // SMTPTimeOut is taken directly as milliseconds: "30000" gives a 30-second
                // timeout; a negative value throws ArgumentOutOfRangeException and a non-numeric
                // or empty one throws from ToInteger, both reported as failures.
                smtp.Timeout = Conversions.ToInteger(SMTPTimeOut);
                smtp.Send(objMailMsg);
                objMailMsg.Dispose();
                // Set only after Send returns without throwing, so "success" means the server
                // accepted the message.
                sResult = "success";
                result = "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
            } catch (SmtpException ex) {
                ProjectData.SetProjectError(ex);
                SmtpException ex2 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. SmtpException Error: " + ex2.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (ArgumentOutOfRangeException ex) {
                ProjectData.SetProjectError(ex);
                ArgumentOutOfRangeException ex3 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (InvalidOperationException ex) {
                ProjectData.SetProjectError(ex);
                InvalidOperationException ex4 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Array-based variant of SendEmail1 with a timeout and the sResult flag; unlike SendEmail1
        /// it skips attachment paths that do not exist and leaves out copy addresses that match the
        /// sender.
        /// </summary>
        public string SendEmail3(string FromAddress, string ToAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL, string SMTPTimeOut, string FromAddressDisplayName, string[] Attachments, string[] CC, string[] BCC, ref string sResult) {
            string result;
            MailMessage objMailMsg = new MailMessage();
            try {
                SmtpClient smtp = new SmtpClient();
                if (!(Attachments == null)) {
                    // Enumerable.Count on an array returns its Length, so an empty array skips the
                    // loop the same way a null one does.
                    if (Enumerable.Count<string>(Attachments) > 0) {
                        string[] arrAttachments = Attachments;
                        for (int i = 0; i < arrAttachments.Length; i = checked(i + 1)) {
                            string attachmentFilePath = arrAttachments[i];
                            // Missing files are dropped without any report, so the message can go
                            // out with fewer attachments than requested.
                            if (File.Exists(attachmentFilePath))
                                objMailMsg.Attachments.Add(new Attachment(attachmentFilePath));
                        }
                    }
                }
                objMailMsg.From = new MailAddress(FromAddress, FromAddressDisplayName);
                objMailMsg.To.Add(ToAddress);
                objMailMsg.Subject = Subject;
                objMailMsg.Body = Body;
                if (!(CC == null)) {
                    if (Enumerable.Count<string>(CC) > 0) {
                        string[] arrCC = CC;
                        for (int i = 0; i < arrCC.Length; i = checked(i + 1)) {
                            string ccMail = arrCC[i];
                            if (!(Operators.CompareString(Strings.LCase(ccMail), Strings.LCase(FromAddress), false) == 0))
                                objMailMsg.CC.Add(ccMail);
                        }
                    }
                }
                // Applies the same rule as CC: an address equal to FromAddress, ignoring case, is
                // not added to BCC.
                if (!(BCC == null)) {
                    if (Enumerable.Count<string>(BCC) > 0) {
                        string[] arrBCC = BCC;
                        for (int i = 0; i < arrBCC.Length; i = checked(i + 1)) {
                            string bccMail = arrBCC[i];
                            if (!(Operators.CompareString(Strings.LCase(bccMail), Strings.LCase(FromAddress), false) == 0))
                                objMailMsg.Bcc.Add(bccMail);
                        }
                    }
                }
                smtp.Host = SMTPServer;
                if (!string.IsNullOrEmpty(SMTPPort))
                    smtp.Port = Conversions.ToInteger(SMTPPort);
                smtp.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                smtp.EnableSsl = SMTPEnableSSL;
                smtp.Timeout = Conversions.ToInteger(SMTPTimeOut);
                smtp.Send(objMailMsg);
                objMailMsg.Dispose();
                sResult = "success";
                result = "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
            } catch (SmtpException ex) {
                ProjectData.SetProjectError(ex);
                SmtpException ex2 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. SmtpException Error: " + ex2.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (ArgumentOutOfRangeException ex) {
                ProjectData.SetProjectError(ex);
                ArgumentOutOfRangeException ex3 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (InvalidOperationException ex) {
                ProjectData.SetProjectError(ex);
                InvalidOperationException ex4 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString();
                ProjectData.ClearProjectError();
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                result = "Sending Email Failed. Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Takes attachments, CC and BCC as colon-separated strings, logs every value it sets,
        /// sends an HTML body synchronously and clamps the timeout; unlike SendEmailAsync it leaves
        /// out copy addresses that match ToAddress rather than FromAddress.
        /// </summary>
        public string SendEmail_OLD(string FromAddress, string ToAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL, string SMTPTimeOut, string FromAddressDisplayName, string sAttachments, string sCC, string sBCC, ref string sResult) {
            MailMessage objMailMsg = new MailMessage();
            // These splits run before the try, so a null sAttachments, sCC or sBCC throws to the
            // caller instead of producing a failure result; an empty string splits into one empty
            // element, which the IsNullOrEmpty checks below skip.
            string[] Attachments = sAttachments.Split(':');
            string[] CCUnique = sCC.ToLower().Split(':');
            string[] BCCSplit = sBCC.ToLower().Split(':');
            // Both lists are lowercased before RemoveDuplicates.Distinct runs, so differently
            // cased copies of one address reach it as equal strings.
            CCUnique = RemoveDuplicates.Distinct(CCUnique);
            BCCSplit = RemoveDuplicates.Distinct(BCCSplit);
            List<string> BCCList = new List<string>();
            foreach (string bcc in BCCSplit) {
                if (CCUnique.Contains(bcc, StringComparer.CurrentCultureIgnoreCase)) {
                } else {
                    BCCList.Add(bcc);
                }
            }
            try {
                SmtpClient smtp = new SmtpClient();
                if (!(Attachments == null)) {
                    if (Enumerable.Count<string>(Attachments) > 0) {
                        string[] arrAttachments = Attachments;
                        for (int i = 0; i < arrAttachments.Length; i = checked(i + 1)) {
                            string attachmentFilePath = arrAttachments[i];
                            // Skips the empty segments that a leading, trailing or doubled colon
                            // produces, for example "a.pdf::b.pdf", and silently ignores paths
                            // that do not exist.
                            if (!string.IsNullOrEmpty(attachmentFilePath)) {
                                if (File.Exists(attachmentFilePath)) {
                                    WriteLog("Attachment FilePath: " + attachmentFilePath);
                                    objMailMsg.Attachments.Add(new Attachment(attachmentFilePath));
                                }
                            }
                        }
                    }
                }
                if (!(CCUnique == null)) {
                    if (Enumerable.Count<string>(CCUnique) > 0) {
                        string[] arrCC = CCUnique;
                        for (int i = 0; i < arrCC.Length; i = checked(i + 1)) {
                            string ccMail = arrCC[i];
                            if (!string.IsNullOrEmpty(ccMail)) {
                                // The To recipient is never repeated in CC; the same test is
                                // applied to BCC below.
                                if (!(Operators.CompareString(Strings.LCase(ccMail), Strings.LCase(ToAddress), false) == 0)) {
                                    WriteLog("CC Address: " + ccMail);
                                    objMailMsg.CC.Add(ccMail);
                                }
                            }
                        }
                    }
                }
                if (!(BCCList == null)) {
                    if (BCCList.Count > 0) {
                        foreach (string bccMail in BCCList) {
                            if (!string.IsNullOrEmpty(bccMail)) {
                                if (!(Operators.CompareString(Strings.LCase(bccMail), Strings.LCase(ToAddress), false) == 0)) {
                                    WriteLog("BCC Address: " + bccMail);
                                    objMailMsg.Bcc.Add(bccMail);
                                }
                            }
                        }
                    }
                }
                WriteLog("From Address: " + FromAddress);
                WriteLog("From Address DisplayName: " + FromAddressDisplayName);
                objMailMsg.From = new MailAddress(FromAddress, FromAddressDisplayName);
                WriteLog("To Address: " + ToAddress);
                objMailMsg.To.Add(ToAddress);
                WriteLog("Subject: " + Subject);
                objMailMsg.Subject = Subject;
                // The body is always sent as HTML, so plain text with line breaks will render as a
                // single paragraph unless it carries markup.
                objMailMsg.IsBodyHtml = true;
                objMailMsg.Body = Body;
                WriteLog("SMTPServer Address: " + SMTPServer);
                smtp.Host = SMTPServer;
                if (!string.IsNullOrEmpty(SMTPPort)) {
                    WriteLog("SMTPPort: " + SMTPPort);
                    smtp.Port = Conversions.ToInteger(SMTPPort);
                }
                smtp.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                WriteLog("SMTPServer EnableSsl: " + SMTPEnableSSL.ToString());
                smtp.EnableSsl = SMTPEnableSSL;
                // SMTPTimeOut is in seconds and must be numeric and between 120 and 1000,
                // otherwise 120 is used: "45" becomes 120 and gives 120000 ms, while "300" stays
                // and gives 300000 ms.
                if (Versioned.IsNumeric(SMTPTimeOut)) {
                    if (Conversions.ToInteger(SMTPTimeOut) < 120 | Conversions.ToInteger(SMTPTimeOut) > 1000)
                        SMTPTimeOut = "120";
                } else {
                    SMTPTimeOut = "120";
                }
                WriteLog("Timeout(in Seconds): " + Conversions.ToInteger(SMTPTimeOut).ToString());
                WriteLog("Timeout(in MilliSeconds): " + (Conversions.ToInteger(SMTPTimeOut) * 1000).ToString());
                smtp.Timeout = Conversions.ToInteger(SMTPTimeOut) * 1000;

                // Synchronous send; the message is disposed just after it returns and in every
                // catch below.
                smtp.Send(objMailMsg);
                objMailMsg.Dispose();
                sResult = "success";
                WriteLog("Result: " + sResult);
                WriteLog("Email sent to: " + ToAddress + ", from: " + FromAddress + "");
                return "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
            } catch (SmtpException ex) {
                ProjectData.SetProjectError(ex);
                SmtpException ex2 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. SmtpException Error: " + ex2.Message.ToString());
                string result = "Sending Email Failed. SmtpException Error: " + ex2.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (ArgumentOutOfRangeException ex) {
                ProjectData.SetProjectError(ex);
                ArgumentOutOfRangeException ex3 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString());
                string result = "Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (InvalidOperationException ex) {
                ProjectData.SetProjectError(ex);
                InvalidOperationException ex4 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString());
                string result = "Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. Exception Error: " + ex5.Message.ToString());
                string result = "Sending Email Failed. Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            }
        }

        /// <summary>
        /// Hands the message to prineLio.exe next to this assembly and blocks until it exits. Any
        /// exception here is caught, logged and returned as a "Failed(1)" message with sResult set
        /// to "fail".
        /// </summary>
        public string SendEmail(string FromAddress, string ToAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL, string SMTPTimeOut, string FromAddressDisplayName, string sAttachments, string sCC, string sBCC, string sAVGFile, ref string sResult) {
            try {
                // The body is passed to the child through a uniquely named temp file, so large or
                // multi-line bodies do not have to fit on the command line.
                string BodyFilePath = Path.GetTempPath() + Guid.NewGuid().ToString() + ".txt";
                MyProject.Computer.FileSystem.WriteAllText(BodyFilePath, Body, false);
                // If the write left no file, an empty path is passed in the fourth argument
                // position.
                if (!File.Exists(BodyFilePath))
                    BodyFilePath = "";

                // Static field, so one builder is shared by all instances and calls, and each call
                // replaces it.
                processOutput = new StringBuilder();

                ProcessStartInfo start = new ProcessStartInfo();
                Process process = new Process();
                // The order of these quoted arguments is the contract with prineLio.exe. There are
                // fifteen values in a fixed position, and the body is passed as a temp file path
                // rather than as text.
                string arg = "\"" + EscapeArgument(FromAddress) + "\" \"" + EscapeArgument(ToAddress) + "\" \"" + EscapeArgument(Subject) + "\" \"" + EscapeArgument(BodyFilePath) + "\" \"" + EscapeArgument(SMTPUserName) + "\" \"" +
                             EscapeArgument(SMTPPassword) + "\" \"" + EscapeArgument(SMTPServer) + "\" \"" + EscapeArgument(SMTPPort) + "\" \"" + Conversions.ToString(SMTPEnableSSL) + "\" \"" + EscapeArgument(SMTPTimeOut) + "\" \"" +
                             EscapeArgument(FromAddressDisplayName) + "\" \"" + EscapeArgument(sAttachments) + "\" \"" + EscapeArgument(sCC) + "\" \"" + EscapeArgument(sBCC) + "\" \"" + EscapeArgument(sAVGFile) + "\"";
                var o = start;
                o.UseShellExecute = false;
                o.Arguments = arg;
                // The executable is looked up in the application base directory, not on PATH; if
                // it is missing, Process.Start throws and the catch below returns the "Failed(1)"
                // text.
                o.FileName = AppDomain.CurrentDomain.BaseDirectory.ToString() + "prineLio.exe";
                o.WindowStyle = ProcessWindowStyle.Hidden;
                o.RedirectStandardError = true;
                o.RedirectStandardOutput = true;
                o.RedirectStandardInput = true;
                o.Verb = "runas";
                o = null;
                process = System.Diagnostics.Process.Start(start);
                process.BeginErrorReadLine();
                // Standard output is read to the end before WaitForExit. Standard error is drained
                // in the background so a full error pipe cannot stall the child.
                string strOutput = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Whatever the child printed becomes sResult after trimming, so an output of
                // "success\r\n" yields "success"; any other text, including empty output, is kept
                // as sResult and produces the failure message.
                sResult = strOutput.Trim();

                string result;
                // An ordinal, case-sensitive match: "Success" would count as a failure.
                if (Operators.CompareString(sResult, "success", false) == 0) {
                    result = "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
                } else {
                    result = "Email sending failed to: " + ToAddress + ", from: " + FromAddress + "";
                }
                return result;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                sResult = "fail";
                WriteLog("Result(1): " + sResult);
                WriteLog("Sending Email Failed(1). Exception Error: " + ex5.Message.ToString());
                string result2 = "Sending Email Failed(1). Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
                return result2;
            }
        }

        /// <summary>
        /// Escapes a value for placement inside double quotes on a Windows command line, following
        /// the rule that backslashes are literal unless they come before a quote; null or empty is
        /// returned unchanged, and concatenation turns null into "", so the child gets an empty
        /// argument.
        /// </summary>
        private static string EscapeArgument(string value) {
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder escaped = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value) {
                // Backslashes are counted rather than emitted, because how many to write depends
                // on whether a quote follows them.
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                // Before a quote each pending backslash is doubled and one more escapes the quote:
                // a\"b becomes a\\\"b, and say "hi" becomes say \"hi\"; before any other character
                // the run is written as it was.
                if (c == '"')
                    escaped.Append('\\', backslashes * 2 + 1);
                else
                    escaped.Append('\\', backslashes);
                escaped.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they cannot escape the closing quote the caller
            // adds: C:\dir\ becomes C:\dir\\, which the child reads back as C:\dir\.
            escaped.Append('\\', backslashes * 2);
            return escaped.ToString();
        }

        /// <summary>
        /// Builds the same message as SendEmail_OLD, but leaves out copy addresses that match
        /// FromAddress, uses a different timeout rule and sends with SendAsync; the returned text
        /// and sResult only mean the send was queued, because delivery errors arrive later in
        /// SmtpClient_OnCompleted.
        /// </summary>
        public string SendEmailAsync(string FromAddress, string ToAddress, string Subject, string Body, string SMTPUserName, string SMTPPassword, string SMTPServer, string SMTPPort, bool SMTPEnableSSL, string SMTPTimeOut, string FromAddressDisplayName, string sAttachments, string sCC, string sBCC, ref string sResult) {
            MailMessage objMailMsg = new MailMessage();
            string[] Attachments = sAttachments.Split(':');
            string[] CCUnique = sCC.ToLower().Split(':');
            string[] BCCSplit = sBCC.ToLower().Split(':');
            CCUnique = RemoveDuplicates.Distinct(CCUnique);
            BCCSplit = RemoveDuplicates.Distinct(BCCSplit);
            List<string> BCCList = new List<string>();
            foreach (string bcc in BCCSplit) {
                if (CCUnique.Contains(bcc, StringComparer.CurrentCultureIgnoreCase)) {
                } else {
                    BCCList.Add(bcc);
                }
            }
            try {
                SmtpClient smtp = new SmtpClient();
                if (!(Attachments == null)) {
                    if (Enumerable.Count<string>(Attachments) > 0) {
                        string[] arrAttachments = Attachments;
                        for (int i = 0; i < arrAttachments.Length; i = checked(i + 1)) {
                            string attachmentFilePath = arrAttachments[i];
                            if (!string.IsNullOrEmpty(attachmentFilePath)) {
                                if (File.Exists(attachmentFilePath)) {
                                    WriteLog("Attachment FilePath: " + attachmentFilePath);
                                    objMailMsg.Attachments.Add(new Attachment(attachmentFilePath));
                                }
                            }
                        }
                    }
                }
                if (!(CCUnique == null)) {
                    if (Enumerable.Count<string>(CCUnique) > 0) {
                        string[] arrCC = CCUnique;
                        for (int i = 0; i < arrCC.Length; i = checked(i + 1)) {
                            string ccMail = arrCC[i];
                            if (!string.IsNullOrEmpty(ccMail)) {
                                if (!(Operators.CompareString(Strings.LCase(ccMail), Strings.LCase(FromAddress), false) == 0)) {
                                    WriteLog("CC Address: " + ccMail);
                                    objMailMsg.CC.Add(ccMail);
                                }
                            }
                        }
                    }
                }
                if (!(BCCList == null)) {
                    if (BCCList.Count > 0) {
                        foreach (string bccMail in BCCList) {
                            if (!string.IsNullOrEmpty(bccMail)) {
                                if (!(Operators.CompareString(Strings.LCase(bccMail), Strings.LCase(FromAddress), false) == 0)) {
                                    WriteLog("BCC Address: " + bccMail);
                                    objMailMsg.Bcc.Add(bccMail);
                                }
                            }
                        }
                    }
                }
                WriteLog("From Address: " + FromAddress);
                WriteLog("From Address DisplayName: " + FromAddressDisplayName);
                objMailMsg.From = new MailAddress(FromAddress, FromAddressDisplayName);
                WriteLog("To Address: " + ToAddress);
                objMailMsg.To.Add(ToAddress);
                WriteLog("Subject: " + Subject);
                objMailMsg.Subject = Subject;
                objMailMsg.IsBodyHtml = true;
                objMailMsg.Body = Body;
                WriteLog("SMTPServer Address: " + SMTPServer);
                smtp.Host = SMTPServer;
                if (!string.IsNullOrEmpty(SMTPPort)) {
                    WriteLog("SMTPPort: " + SMTPPort);
                    smtp.Port = Conversions.ToInteger(SMTPPort);
                }
                smtp.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                smtp.EnableSsl = SMTPEnableSSL;
                // Here the accepted range is 100 to 1000 seconds with 600 as the fallback: "50"
                // becomes 600 and gives 600000 ms, while "100" stays and gives 100000 ms.
                if (Versioned.IsNumeric(SMTPTimeOut)) {
                    if (Conversions.ToInteger(SMTPTimeOut) < 100 | Conversions.ToInteger(SMTPTimeOut) > 1000)
                        SMTPTimeOut = "600";
                } else {
                    SMTPTimeOut = "600";
                }
                WriteLog("Timeout(in MilliSeconds): " + (Conversions.ToInteger(SMTPTimeOut) * 1000).ToString());
                smtp.Timeout = Conversions.ToInteger(SMTPTimeOut) * 1000;

                // The message itself is the user token, so the completion handler gets it back
                // from e.UserState; on success the message is not disposed here, since SendAsync
                // still needs it after this method returns.
                object userToken = objMailMsg;
                smtp.SendCompleted += new SendCompletedEventHandler(SmtpClient_OnCompleted);
                // Returns once the send has started; only errors raised while starting it, such as
                // an operation already in progress on this client, reach the catch blocks below.
                smtp.SendAsync(objMailMsg, RuntimeHelpers.GetObjectValue(userToken));
                // "success" here is set before the server has replied, so a later rejection does
                // not change the value the caller has already received.
                sResult = "success";
                WriteLog("Result: " + sResult);
                WriteLog("Email sent to: " + ToAddress + ", from: " + FromAddress + "");
                return "Email sent to: " + ToAddress + ", from: " + FromAddress + "";
            } catch (SmtpException ex) {
                ProjectData.SetProjectError(ex);
                SmtpException ex2 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. SmtpException Error: " + ex2.Message.ToString());
                string result = "Sending Email Failed. SmtpException Error: " + ex2.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (ArgumentOutOfRangeException ex) {
                ProjectData.SetProjectError(ex);
                ArgumentOutOfRangeException ex3 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString());
                string result = "Sending Email Failed. ArgumentOutOfRangeException Error: " + ex3.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (InvalidOperationException ex) {
                ProjectData.SetProjectError(ex);
                InvalidOperationException ex4 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString());
                string result = "Sending Email Failed. InvalidOperationException Error: " + ex4.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            } catch (Exception ex) {
                ProjectData.SetProjectError(ex);
                Exception ex5 = ex;
                objMailMsg.Dispose();
                sResult = "fail";
                WriteLog("Result: " + sResult);
                WriteLog("Sending Email Failed. Exception Error: " + ex5.Message.ToString());
                string result = "Sending Email Failed. Exception Error: " + ex5.Message.ToString();
                ProjectData.ClearProjectError();
                return result;
            }
        }

        /// <summary>
        /// Appends one line to a file named ENotify_Output plus yyyyMMdd in the application base
        /// directory, so each local calendar day gets a new file; I/O errors are not caught here
        /// and go to the caller.
        /// </summary>
        public void WriteLog(string sText) {
            string sFilePath = AppDomain.CurrentDomain.BaseDirectory.ToString();
            sFilePath = (sFilePath + "ENotify_Output" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            // The newline comes before each entry, so every file starts with an empty line, and
            // the timestamp uses the current culture's default date format.
            string sLogMessage = Environment.NewLine + DateTime.Now.ToString() + ": " + sText;
            System.IO.File.AppendAllText(sFilePath, sLogMessage);
        }

        /// <summary>
        /// Raised on the thread pool or synchronization context when a SendAsync started by
        /// SendEmailAsync finishes, with the MailMessage that was passed as the user token.
        /// </summary>
        private void SmtpClient_OnCompleted(object sender, AsyncCompletedEventArgs e) {
            // The cast holds because SendEmailAsync always passes its MailMessage as the token; a
            // SendAsync call with any other kind of token would make this cast throw.
            MailMessage mail = (MailMessage)e.UserState;
            string subject;
            object userToken = RuntimeHelpers.GetObjectValue(e.UserState);
            subject = mail.Subject;

            if (e.Cancelled) {
            }

            if (e.Error != null)
                return;

        }
    }
}
