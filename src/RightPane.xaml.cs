using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Telbeno.Lmo.Gadgets.Helpers;
using Telbeno.Lmo.Logger;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Common;
using Telbeno.Lmo.CommunicationModel;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// The interaction logic for RightPane.xaml. 
    /// There are two constructors, the parameterless one is needed to inherit from a user control. 
    /// The second is used when there is a document available to connect and specify the document 
    /// that the pane is to be attached to. 
    /// This pane is an usercontrol, the base class provides a visual host to a colection of child
    /// controls that make up the GUI.
    /// </summary>
    public partial class RightPane : UserControl
    {
        public IRightPaneNotifier Notifier { get; set; }
        IntPtr _parentHandle = IntPtr.Zero;

        public RightPane(RightPaneNotifier notifier, ApplicationType appType = ApplicationType.Word)
        {
            try
            {
                InitializeComponent();
                Notifier = notifier;
                // The container is handed the same notifier the pane exposes.
                GadgetContainer.Init(Notifier, false, appType);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Leaves Notifier null. PaneManager skips such panes when matching by document id or
        /// handle.
        /// </summary>
        public RightPane()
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
        /// Used to provide a Windows Handle to this control when it is used as a Task Pane or Inspector pane in Outlook
        /// as those both expect to reference a handle (as won't accept a wpf user control. 
        /// 
        /// </summary>
        public IntPtr ParentHandle
        {
            get
            {
                // Create an WindowsForms style hook on top of our wpf window, but make it a child window
                if (_parentHandle == IntPtr.Zero)
                {
                    // The native window is created on the first read and reused afterwards. It
                    // starts with no style and is then turned into a child window, with this
                    // control as its root visual.
                    var wind = new HwndSource(new HwndSourceParameters("AddIn") { WindowStyle = 0 });
                    wind.Handle.ConvertToChildWindow();
                    wind.CompositionTarget.BackgroundColor = Colors.White;
                    wind.SizeToContent = SizeToContent.Manual;
                    wind.RootVisual = this;
                    _parentHandle = wind.Handle;
                }
                return _parentHandle;
            }
        }
    }

}
