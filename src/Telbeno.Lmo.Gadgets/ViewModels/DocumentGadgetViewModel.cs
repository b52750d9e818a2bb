/*
 * Holds a document view's address, title, pane addresses and pane heights, all read from one XML
 * section. Setting GadgetDUIXml parses every attribute again and raises a single notification that
 * covers all properties. The Toc, Support and LegalAnalytics visibilities are computed from
 * whether their address parsed, so a pane with a missing or malformed address is collapsed. The
 * separator visibilities are not read from the section; they are set on their own and each
 * notifies only itself.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Xml.Linq;

namespace Telbeno.Lmo.Gadgets.ViewModels
{
    /// <summary>
    /// A document with the panes around it: its table of contents, its supporting materials and its legal analytics,
    /// each shown when the document's section names its page
    /// </summary>
    public class DocumentGadgetViewModel : BaseViewModel
    {
        /// <summary>
        /// Used when a height attribute is missing or not a number.
        /// </summary>
        private const double DefaultPaneHeight = 150;

        private XElement m_gadgetDuiXml;
        private Visibility m_tocSeparatorVisibility = Visibility.Collapsed;
        private Visibility m_supportSeparatorVisibility = Visibility.Collapsed;
        private Visibility m_legalAnalyticsSeparatorVisibility = Visibility.Collapsed;

        /// <summary>
        /// The document's section of the page definitions: Url, Title, TocUrl, SupportUrl, LegalAnalyticsUrl and their heights
        /// </summary>
        public XElement GadgetDUIXml
        {
            get { return m_gadgetDuiXml; }
            set
            {
                // Stored first, because the attribute helpers read m_gadgetDuiXml.
                m_gadgetDuiXml = value;
                DocumentUrl = Attribute("Url");
                Title = Attribute("Title");
                TocUrl = UrlAttribute("TocUrl");
                SupportUrl = UrlAttribute("SupportUrl");
                LegalAnalyticsUrl = UrlAttribute("LegalAnalyticsUrl");
                TocHeight = HeightAttribute("TocHeight");
                SupportHeight = HeightAttribute("SupportHeight");
                LegalAnalyticsHeight = HeightAttribute("LegalAnalyticsHeight");
                // every address, title, height and pane visibility follows the section: the screen reads them all again
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Kept as given, unlike the pane addresses, which are parsed into Uri.
        /// </summary>
        public string DocumentUrl { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Null when the attribute is missing or not an absolute address, which collapses the table
        /// of contents pane.
        /// </summary>
        public Uri TocUrl { get; set; }

        public Uri SupportUrl { get; set; }

        public Uri LegalAnalyticsUrl { get; set; }

        public double TocHeight { get; set; }

        public double SupportHeight { get; set; }

        public double LegalAnalyticsHeight { get; set; }

        /// <summary>
        /// Computed and without a notification of its own: the screen hears of a change only
        /// through the empty-name notification in the GadgetDUIXml setter, so setting TocUrl alone
        /// goes unseen.
        /// </summary>
        public Visibility TocVisibility
        {
            get { return TocUrl == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility SupportVisibility
        {
            get { return SupportUrl == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility LegalAnalyticsVisibility
        {
            get { return LegalAnalyticsUrl == null ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility TocSeparatorVisibility
        {
            get { return m_tocSeparatorVisibility; }
            set { m_tocSeparatorVisibility = value; OnPropertyChanged("TocSeparatorVisibility"); }
        }

        public Visibility SupportSeparatorVisibility
        {
            get { return m_supportSeparatorVisibility; }
            set { m_supportSeparatorVisibility = value; OnPropertyChanged("SupportSeparatorVisibility"); }
        }

        public Visibility LegalAnalyticsSeparatorVisibility
        {
            get { return m_legalAnalyticsSeparatorVisibility; }
            set { m_legalAnalyticsSeparatorVisibility = value; OnPropertyChanged("LegalAnalyticsSeparatorVisibility"); }
        }

        private string Attribute(string name)
        {
            // With no section every attribute reads null, so every pane address is null and every
            // height is 150. A missing attribute also gives null, through the explicit cast.
            return m_gadgetDuiXml == null ? null : (string)m_gadgetDuiXml.Attribute(name);
        }

        private Uri UrlAttribute(string name)
        {
            Uri url;
            // A relative address such as "toc.html" fails the absolute check and gives null.
            return Uri.TryCreate(Attribute(name), UriKind.Absolute, out url) ? url : null;
        }

        private double HeightAttribute(string name)
        {
            double height;
            // The invariant culture reads "200.5" as 200.5 whatever the user's culture. The Float
            // style allows a sign, a decimal point and an exponent but no thousands separator, so
            // "1,500" falls back to 150.
            return double.TryParse(Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out height) ? height : DefaultPaneHeight;
        }
    }
}
