/*
 * Builds a dropdown of modules fetched from a web service and, when the user picks one, points the
 * browser gadgets next to it at that module's topic tree. Load sends a GET with three X-LN-*
 * headers taken from the remembered login cookie. It turns each non-empty entry of the JSON reply
 * into a "checkbox" XElement, binds those to cmblpamodules and preselects one from user
 * preferences or from a second request. The selection handler reads the chosen element's value
 * attribute and navigates every browser child of the parent gadget. Most failures are logged
 * through AddInTrace and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Controls;
using System.Xml.Linq;
using Telbeno.Lmo.Common;
using System.IO;
using Telbeno.Lmo.Logger;
using System.Web.Script.Serialization;
using System.Diagnostics.CodeAnalysis;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Diagnostics.Service;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for LPADropdownGadget.xaml
    /// </summary>
    public partial class LPADropdownGadget : BaseGadget
    {
        public IEnumerable<XElement> PracticeAdviceModules
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps the parameters object passed to Load, set right after the base load runs.
        /// </summary>
        public object GadgetParameters
        {
            get;
            set;
        }
        private IGadget urlGadget;
        public IGadget UrlGadget
        {
            get
            { return urlGadget; }
            set
            { urlGadget = value; }
        }

        /// <summary>
        /// A failure in InitializeComponent is logged and swallowed, so construction still
        /// completes.
        /// </summary>
        public LPADropdownGadget(Object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
       {
           try
           {
               InitializeComponent();
           }
           catch (Exception ex)
           {
               AddInTrace.WriteException(ex);
           }
       }

        /// <summary>
        /// Only forwards to the base implementation, logging any exception instead of letting it
        /// reach the caller.
        /// </summary>
        public override void InvokeGadget(object sender, object parameters)
        {
            try
            {
                base.InvokeGadget(sender, parameters);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs two requests one after another on the calling thread, the second only when no
        /// preference is stored. Each inner request has its own catch, so a failed request leaves
        /// an empty string and execution goes on. Anything thrown later, while parsing or binding,
        /// lands in the outer catch.
        /// </summary>
        public override void Load(XElement gadgetNode, object parameters)
        {
            try
            {
                base.Load(gadgetNode, parameters);
                GadgetParameters = parameters;
                // Lowercased base address shared by both requests below.
                string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl").ToLower();

                System.Net.HttpWebRequest obj = (HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(url + "/lpa/ModuleInfo"));
                obj.Method = "GET";
                // The token array is used by position: index 0 fills X-LN-Request, 1 fills
                // X-LN-Application and 2 fills X-LN-Session, here and in the selection handler.
                string[] lpatoken = CommonFunctions.GetLPATokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
                obj.Accept = "application/atom+xml";
                obj.Headers.Add("X-LN-Session", lpatoken[2]);
                obj.Headers.Add("X-LN-Application", lpatoken[1]);
                obj.Headers.Add("X-LN-Request", lpatoken[0]);
                obj.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                obj.ContentLength = 0;
                // Stays empty unless the reply status is exactly 200 OK and the body is read.
                string responseMessage = string.Empty;
                try
                {
                    using (HttpWebResponse objResponse = (HttpWebResponse)obj.GetResponse())
                    {
                        if (objResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            using (StreamReader sr = new StreamReader(objResponse.GetResponseStream()))
                            {
                                if (sr != null)
                                {
                                    responseMessage = sr.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddInTrace.WriteException(ex);
                }
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                // Expects a flat JSON object of string pairs; the key becomes the module id (value
                // attribute) and the value its display text (name attribute and element content).
                var moduledetails = jsonSerializer.Deserialize<Dictionary<string, string>>(responseMessage);

                //for binding the response array to combobox
                XElement virtualModules = new XElement("practiceadvice");
                List<string> listOfModules = new List<string>();
                // Entries with empty display text are dropped, and the entry keyed "LpaHome" is
                // kept out of both the element list and the name list.
                foreach (KeyValuePair<string, string> moduleDetail in moduledetails)
                {
                    if (!string.IsNullOrEmpty(moduleDetail.Value))
                    {
                        XElement virtualModule = new XElement("checkbox",
                             new XAttribute("name", moduleDetail.Value),
                             new XAttribute("value", moduleDetail.Key), moduleDetail.Value);
                        if (virtualModule.Attribute("value").Value != "LpaHome")
                        {
                            virtualModules.Add(virtualModule);
                            // listOfModules is filled in the same step as virtualModules, so
                            // position i in one matches element i in the other; the index lookup
                            // below relies on this.
                            listOfModules.Add(moduleDetail.Value);
                        }
                    }
                }

                // With no usable module, nothing is bound and the combo box keeps its previous
                // contents.
                if (virtualModules.Elements("checkbox").Any())
                {
                    cmblpamodules.ItemsSource = virtualModules.Elements("checkbox");
                    string selectedModule = string.Empty;
                    int index;

                    if (!string.IsNullOrEmpty(Helper.Preferences.Current.PracticeAdviceModules))
                    {
                        // A stored preference may list several ids separated by ';', and only the
                        // first is used: "A;B" yields "A".
                        selectedModule = Helper.Preferences.Current.PracticeAdviceModules.Contains(";") == false ? Helper.Preferences.Current.PracticeAdviceModules : Helper.Preferences.Current.PracticeAdviceModules.Split(';')[0];
                    }
                    else
                    {
                        // following code will call the controller action method & this will prepare the response  of the selected module
                        System.Net.HttpWebRequest objModule = (HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(url + "/lpa/DefaultModuleId"));  
                        // Sends the same headers as the first request; if it fails or returns a
                        // status other than 200 OK, selectedModule stays empty and the fallback
                        // below picks the first module.
                        objModule.Method = "GET";
                        objModule.Accept = "application/atom+xml";
                        objModule.Headers.Add("X-LN-Session", lpatoken[2]);
                        objModule.Headers.Add("X-LN-Application", lpatoken[1]);
                        objModule.Headers.Add("X-LN-Request", lpatoken[0]);
                        objModule.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                        objModule.ContentLength = 0;
                        try
                        {
                            using (HttpWebResponse objResponseModule = (HttpWebResponse)objModule.GetResponse())
                            {
                                if (objResponseModule.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    using (StreamReader sr = new StreamReader(objResponseModule.GetResponseStream()))
                                    {
                                        if (sr != null)
                                        {
                                            selectedModule = sr.ReadToEnd();
                                        }
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AddInTrace.WriteException(ex);
                        }
                    }
                    // Finds the module whose id matches selectedModule and takes its display name.
                    // If none matches, for example an id no longer offered, the first module's
                    // name is used. Because ids come from dictionary keys they are distinct, so
                    // SingleOrDefault cannot find two matches.
                    string selectedModuledisplayName = (virtualModules.Elements("checkbox").SingleOrDefault(x => x.Attribute("value").Value == selectedModule) ?? virtualModules.Elements("checkbox").First()).Attribute("name").Value;

                    cmblpamodules.DataContext = listOfModules;
                    cmblpamodules.Text = selectedModuledisplayName;
                    // Looks the selection up by display name, so if two modules share a display
                    // name the first of them is selected.
                    index = listOfModules.FindIndex(i => i.Equals(selectedModuledisplayName));
                    cmblpamodules.SelectedIndex = index;
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        #region Events
        /// <summary>
        /// Requires a current selection whose value is one of the bound checkbox elements. This
        /// handler has no try block, so any exception here goes to the event dispatcher.
        /// </summary>
        private void cmblpamodules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string ModuleId = (cmblpamodules.SelectedValue as XElement).Attribute("value").Value;
            // The module id is appended to the query string as it is, with no escaping.
            string url = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("LCADomainUrl").ToLower() + "/Lpa/TopicTreeView?moduleid=" + ModuleId;
            string[] lpatoken = CommonFunctions.GetLPATokens(CommonFunctions.GetRememberCookie(CookieHelper.GetUriCookieContainer(new Uri(TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleValue("CookieDomainUrl")))));
            string LR = "X-LN-Request: " + lpatoken[0];
            string LA = "X-LN-Application: " + lpatoken[1];
            string LP = "X-LN-Session: " + lpatoken[2];
            
            string acceptType = "Accept: application/atom+xml";
            // Builds one raw header block of CRLF-separated lines in the order Accept, Session,
            // Application, Request, which is the format Navigate takes for extra headers.
            string header = acceptType + "\r\n" + LP + "\r\n" + LA + "\r\n" + LR;
            byte[] responseBytes = Encoding.ASCII.GetBytes(url);           
            // Records an instrumentation entry tagged with the module's display text before any
            // navigation happens.
            Instrumentation.Current.InstrumentLog(InstrumentationHelper.PrepareInstrumentationData(InstrumentationFunctionality.Menu.ToString(), InstrumentationFunctionality.AssortedMenuClicks.ToString(), OfficeAppType.Word.ToString(),null,null,null,null, "wa_lpaModule:" + cmblpamodules.Text + "|"));
            // Navigation only happens when the parent gadget's name is exactly "lpabrowse1". Every
            // child whose ToString contains "Browser" is cast to BrowserGadget and loads the URL
            // in its own frame.
            if (((BaseGadget)GadgetParent).GadgetName == "lpabrowse1")
            {
                foreach (var item in ((BaseGadget)GadgetParent).ChildGadgets)
                {
                    if (item.ToString().Contains("Browser"))
                    {
                        ((BrowserGadget)item).Browser.Navigate(url, "_self", responseBytes, header);
                    }
                }
            }
        }
        #endregion
    }
}
