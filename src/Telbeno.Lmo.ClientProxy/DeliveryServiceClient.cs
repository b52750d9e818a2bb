using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Logger;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Telbeno.Lmo.ClientProxy
{
    /// <summary>
    /// Fetches the documents of a delivery job from the research site's courier and hands them on:
    /// saved (and opened), printed, or attached to a new mail
    /// </summary>
    public class DeliveryServiceClient
    {
        /// <summary>
        /// The file the job's document was saved to, once fetched
        /// </summary>
        public string DeliveredFile { get; private set; }

        /// <param name="jobId">the job the research site created for the delivery</param>
        /// <param name="path">the folder to save to; empty for a mail</param>
        /// <param name="mode">Download, Print or Email</param>
        /// <param name="openInWord">whether a downloaded document is opened</param>
        /// <returns>whether the document was fetched and handed on</returns>
        public bool GetDelivery(string jobId, string path, string mode, bool openInWord)
        {
            DeliveredFile = null;
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers.Add("X-LN-Session", Helper.Preferences.Current.LNSessionId);
                    client.QueryString.Add("jobid", jobId);
                    byte[] document = client.DownloadData(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl")
                        + TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CourierApi"));
                    string disposition = client.ResponseHeaders["Content-Disposition"] ?? string.Empty;
                    int name = disposition.IndexOf("filename=", StringComparison.OrdinalIgnoreCase);
                    string fileName = name < 0 ? jobId + ".htm" : disposition.Substring(name + "filename=".Length).TrimStart();
                    // the name alone: a quoted name ends at its quote, a plain one at the next parameter; no folder of its own
                    fileName = Path.GetFileName(fileName.StartsWith("\"") ? fileName.Substring(1).Split('"')[0] : fileName.Split(';')[0].Trim());
                    string folder = string.IsNullOrEmpty(path) ? Path.GetTempPath() : path;
                    DeliveredFile = Path.Combine(folder, fileName);
                    File.WriteAllBytes(DeliveredFile, document);
                }
                HandOn(mode, openInWord);
                return true;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return false;
            }
        }

        private void HandOn(string mode, bool openInWord)
        {
            if (mode == "Email")
            {
                var mail = (Outlook._MailItem)new Outlook.Application().CreateItem(Outlook.OlItemType.olMailItem);
                mail.Subject = Path.GetFileNameWithoutExtension(DeliveredFile);
                mail.Attachments.Add(DeliveredFile);
                mail.Display(false);
            }
            else if (mode == "Print")
            {
                Process.Start(new ProcessStartInfo(DeliveredFile) { Verb = "print", UseShellExecute = true });
            }
            else if (openInWord)
            {
                Process.Start(DeliveredFile);
            }
        }
    }
}
