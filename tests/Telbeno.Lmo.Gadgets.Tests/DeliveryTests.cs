/*
 * Checks two ways the gadgets put mail in front of the user, reading what ends up in
 * Outlook.ApplicationClass.Displayed. The first test builds an HTML report between the report
 * helper's header and footer and mails it as a citations list. The second replays the delivery
 * window's HTTP steps for a courier job, then has DeliveryServiceClient fetch the job and mail its
 * document. Both tests pick their mail by its position in Displayed, so each expects that list
 * only to grow while it runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Telbeno.Lmo.ClientProxy;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Preferences;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Telbeno.Lmo.Gadgets.Tests
{
    [Collection("StandIn")]
    public class DeliveryTests
    {
        [Fact]
        public void TheCitationsListIsMailedWithTheReportsHeaderAndFooter()
        {
            var report = new StringBuilder();
            DeliveryReportHelper.AddHeader(report, true);
            report.Append("<p>Donoghue v Stevenson, [1932] AC 562</p>");
            DeliveryReportHelper.AddFooter(report, true);
            DeliveryReportHelper.ReportGCDEmailList(report, "Citations of the brief");

            // The mail just built is expected to be the last item in Displayed.
            Outlook.MailItem mail = Outlook.ApplicationClass.Displayed.Last();
            Assert.Equal("Citations of the brief", mail.Subject);
            // The logo file name in the body shows the header's markup was included.
            Assert.Contains("LMOLA-Logo.png", mail.HTMLBody);
            Assert.Contains("Donoghue v Stevenson, [1932] AC 562", mail.HTMLBody);
        }

        // The delivery window (a browser) opens a report's delivery address for an e-mail; the site's page hands the job to the
        // pane's bridge, which asks the courier for the job (BrowserControlScripting.GetJobId), then its delivery
        [Fact]
        public void ADocumentOfACourierJobIsFetchedAndMailed()
        {
            // Signs in without showing the dialog; the session token used below is read from the
            // remember cookie for the local service's address.
            Assert.True(PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false));
            // Only mails displayed after this count are the delivery's, and Skip(before).Single()
            // fails unless exactly one appears.
            int before = Outlook.ApplicationClass.Displayed.Count;
            string jobId;
            string mode;
            using (var client = new WebClient())
            {
                client.Headers.Add("X-LN-Session", CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri("http://127.0.0.1:18080/"))))[2]);
                client.Headers.Add(HttpRequestHeader.Accept, "text/html, */*");
                // The page embeds a call GetJobIdfromLCA('address', 'json'): group 1 is where the
                // job is posted, group 2 is the escaped JSON whose flat string pairs become form
                // fields.
                Match call = Regex.Match(client.DownloadString("http://127.0.0.1:18080/lca/courier/shepards;docs=doc-3&mode=Email"), @"GetJobIdfromLCA\('([^']*)', '([^']*)'\)");
                // the bridge posts each value of the page's JSON as a field
                var job = Regex.Matches(Regex.Unescape(call.Groups[2].Value), "\"(\\w+)\":\"([^\"]*)\"").Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
                // The job's mode is kept for the GetDelivery call.
                mode = job["mode"];
                // Accept is dropped and a form content type added because the body is url-encoded
                // fields, each value escaped with EscapeDataString; the response text is the job
                // id.
                client.Headers.Remove(HttpRequestHeader.Accept);
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                jobId = client.UploadString(call.Groups[1].Value, string.Join("&", job.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))));
            }

            new DeliveryServiceClient().GetDelivery(jobId, string.Empty, mode, false);

            Outlook.MailItem mail = Outlook.ApplicationClass.Displayed.Skip(before).Single();
            Outlook.Attachment attachment = mail.Attachments.Cast<Outlook.Attachment>().Single();
            // The attachment is saved to the temp folder so its text can be read back and checked
            // for the cited case.
            string saved = Path.Combine(Path.GetTempPath(), "delivered-" + attachment.FileName);
            attachment.SaveAsFile(saved);
            Assert.Contains("Hadley v Baxendale, (1854) 9 Exch 341", File.ReadAllText(saved));
        }
    }
}
