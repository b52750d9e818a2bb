using System;
using System.Windows;

namespace Telbeno.Lmo.Gadgets.ViewModels
{
    /// <summary>
    /// A pane that opens to show a page: shown when its document gives the page, open when it has room
    /// </summary>
    public class ContentExpanderViewModel : BaseViewModel
    {
        private Visibility m_expanderVisibility = Visibility.Collapsed;
        private bool m_isExpanded;

        /// <summary>
        /// The page the pane shows
        /// </summary>
        public Uri BrowseUrl { get; set; }

        public double ExpanderHeight { get; set; }

        public Visibility ExpanderVisibility
        {
            get { return m_expanderVisibility; }
            set { m_expanderVisibility = value; OnPropertyChanged("ExpanderVisibility"); }
        }

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set { m_isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        /// <summary>
        /// Opens the pane that is shown and has room; a pane is shown when its document gives its page
        /// </summary>
        public void SetExpanderState()
        {
            IsExpanded = ExpanderVisibility == Visibility.Visible && ExpanderHeight > 0;
        }
    }
}
