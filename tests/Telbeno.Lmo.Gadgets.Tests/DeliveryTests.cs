using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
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

            Outlook.MailItem mail = Outlook.ApplicationClass.Displayed.Last();
            Assert.Equal("Citations of the brief", mail.Subject);
            Assert.Contains("LMOLA-Logo.png", mail.HTMLBody);
            Assert.Contains("Donoghue v Stevenson, [1932] AC 562", mail.HTMLBody);
        }

        // The courier job that the research page asks for (BrowserControlScripting.GetJobId), then its delivery
        [Fact]
        public void ADocumentOfACourierJobIsFetchedAndMailed()
        {
            Assert.True(PreferencesDialogHelper.Current.ExecuteValidateAndOpenForms(false));
            int before = Outlook.ApplicationClass.Displayed.Count;
            string jobId;
            using (var client = new WebClient())
            {
                client.Headers.Add("X-LN-Session", CommonFunctions.GetTokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri("http://127.0.0.1:18080/"))))[2]);
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                jobId = client.UploadString("http://127.0.0.1:18080/lca/courier", "mode=Email&docs=doc-3");
            }

            new DeliveryServiceClient().GetDelivery(jobId, string.Empty, "Email", false);

            Outlook.MailItem mail = Outlook.ApplicationClass.Displayed.Skip(before).Single();
            Outlook.Attachment attachment = mail.Attachments.Cast<Outlook.Attachment>().Single();
            string saved = Path.Combine(Path.GetTempPath(), "delivered-" + attachment.FileName);
            attachment.SaveAsFile(saved);
            Assert.Contains("Hadley v Baxendale, (1854) 9 Exch 341", File.ReadAllText(saved));
        }
    }
}
