/*
 * Hosts at most one child gadget inside the expGadgetExpander control, with a header that shows a
 * title text and an optional image. The constructor puts the text and image into the header panel,
 * and the Loaded handler styles them and installs the panel as the Expander header. Load reads the
 * gadget's config element, rejects more than one child, applies the Title and Image attributes and
 * attaches the child. The Expanded and Collapsed handlers attach and detach the child as the
 * Expander content. Every method catches its exceptions and only writes them to the trace, so
 * failures never reach the caller.
 */
using Telbeno.Lmo.Common;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Interaction logic for ExpanderGadget.xaml
    /// </summary>
    public partial class ExpanderGadget : BaseGadget
    {
        #region Variable and Properties

        /// <summary>
        /// Backing field for ExpanderPanel, created lazily by the getter on first read.
        /// </summary>
        private DockPanel m_expanderPanel;

        /// <summary>
        /// Property to get the Panel containing the Image and Text of the Expander
        /// </summary>
        public DockPanel ExpanderPanel
        {
            get
            {
                if (this.m_expanderPanel == null)
                    this.m_expanderPanel = new DockPanel();
                return this.m_expanderPanel;
            }
            set
            {
                // A panel assigned here replaces the one built in the constructor, so it holds
                // neither the text nor the image unless the caller adds them, yet InitExpander
                // still makes it the header.
                this.m_expanderPanel = value;
            }
        }

        TextBlock m_expanderText;
        /// <summary>
        /// Property to get the Text of the Expander
        /// </summary>        
        public TextBlock ExpanderText
        {
            get
            {
                if (m_expanderText == null)
                    m_expanderText = new TextBlock();
                return m_expanderText;
            }
            set { m_expanderText = value; }
        }

        Image m_expanderImage;
        /// <summary>
        /// Property to get the Image displayed on the Expander
        /// </summary>
        public Image ExpanderImage
        {
            get
            {
                if (m_expanderImage == null)
                    m_expanderImage = new Image();
                return m_expanderImage;
            }
            set { m_expanderImage = value; }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// Consturctor
        /// </summary>
        /// <param name="parentGadget">parentGadget</param>
        /// <param name="gadgetContainer">gadgetContainer</param>
        /// <param name="gadgetPage">gadgetPage</param>
        public ExpanderGadget(object parentGadget, PageContainer gadgetContainer, PageControl gadgetPage)
            : base(parentGadget, gadgetContainer, gadgetPage)
        {

            try
            {
                InitializeComponent();
                // The text is added before the image, and a DockPanel lays out its children in
                // that order, so the title takes the left edge first.
                ExpanderPanel.Children.Add(ExpanderText);
                ExpanderPanel.Children.Add(ExpanderImage);
                // Styling and the header assignment wait for Loaded. Loaded can fire more than
                // once, and each time InitExpander repeats the same assignments.
                Loaded += ExpanderGadget_Loaded;
            }
            catch (Exception ex)
            {
                // If InitializeComponent fails, the error is only logged and the gadget is still
                // constructed.
                Telbeno.Lmo.Logger.AddInTrace.WriteException(ex);
            }
        }

        private void ExpanderGadget_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                InitExpander();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void InitExpander()
        {
            try
            {
                ExpanderText.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                ExpanderText.VerticalAlignment = VerticalAlignment.Center;
                ExpanderText.FontFamily = new System.Windows.Media.FontFamily("Segoe UI");
                ExpanderText.FontWeight = FontWeights.Bold;
                ExpanderText.FontSize = 16;
                ExpanderText.Margin = new Thickness(0, 0, 5, 0);
                // The foreground is a dynamic resource reference, so the title brush follows
                // changes to that resource key.
                ExpanderText.SetResourceReference(Control.ForegroundProperty, "LmoGadgets:GadgetResourceKeys.BlackBrush");
                DockPanel.SetDock(ExpanderText, Dock.Left);

                ExpanderImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                ExpanderImage.VerticalAlignment = VerticalAlignment.Center;
                ExpanderImage.Margin = new Thickness(4);

                DockPanel.SetDock(ExpanderImage, Dock.Right);

                // The header is the panel instance itself, so later changes to ExpanderText or
                // ExpanderImage, such as those made in SetAttributes, show in the header.
                expGadgetExpander.Header = this.ExpanderPanel;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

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

        #region Methods
        /// <summary>
        /// Virtual method for loading the gadget.
        /// Usually descendants load its data in this method.
        /// </summary>
        /// <param name="gadgetNode">gadgetNode</param>
        /// <param name="parameters">parameters</param>
        public override void Load(System.Xml.Linq.XElement gadgetNode, object parameters)
        {
            try
            {
                base.Load(gadgetNode, parameters);

                // A config with two or more children throws here. The exception is caught below
                // and only logged, so SetAttributes and ShowChildren are skipped and the gadget
                // stays with no title, image or content.
                if (this.ChildGadgets.Count > 1)
                    throw new Exception("Error in Config.xml File. An ExpanderGadget cannot have more than 1 Child Element");
                SetAttributes();

                // The child is attached at load whether or not the Expander is currently expanded.
                ShowChildren();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion
        private void expGadgetExpander_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Re-attaches the child that Collapsed removed.
                this.ShowChildren();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        private void expGadgetExpander_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collapsing detaches the content rather than only hiding it, while the child
                // remains in ChildGadgets.
                this.HideChildren();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            
        }

        #region Private Methods
        private void SetAttributes()
        {
            try
            {
                //Load image attribut if not null                
                if (GadgetElement.Attribute("Image") != null)
                {
                    //Load Image for Image gadget
                    var img = Telbeno.Lmo.Helper.ImagingFunctions.DecodeBase64Image(GadgetElement.Attribute("Image").Value);
                    // The decoded image is used as the header image. When the attribute is absent,
                    // the source is cleared below, so reloading without Image removes an earlier
                    // picture.
                    ExpanderImage.Source = img;                    
                }
                else
                    ExpanderImage.Source = null;

                //Load header text if not null
                if (GadgetElement.Attribute("Title") != null)                
                {
                    // A missing Title gives an empty header text rather than keeping the previous
                    // one.
                    ExpanderText.Text = GadgetElement.Attribute("Title").Value;
                }
                else
                    ExpanderText.Text = "";

                // ContentText mirrors the header title, and is an empty string when there is no
                // Title.
                ContentText = ExpanderText.Text;

            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }


        /// <summary>
        /// This function unbinds the children gadgets from the Expander Control
        /// </summary>
        private void HideChildren()
        {
            try
            {
                // Only the Expander's reference to the child is cleared, and ChildGadgets keeps it
                // so ShowChildren can restore the same instance.
                this.expGadgetExpander.Content = null;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// This function binds the children gadgets with Expander Control
        /// </summary>
        private void ShowChildren()
        {
            try
            {
                // With no children, FirstOrDefault yields null and the content stays empty. If the
                // first child is not a UIElement, the cast throws and the error is only logged.
                this.expGadgetExpander.Content = (UIElement)this.ChildGadgets.FirstOrDefault();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
        #endregion

    }
}
