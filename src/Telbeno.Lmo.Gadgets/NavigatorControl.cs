/*
 * Shows a range line such as "11 - 20 of 42" between a previous and a next button. The buttons
 * only raise events: the owner does the paging and sets the three numbers, and each setter redraws
 * the text and the buttons' enabled state.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Pages through a list: "1 - 10 of 42" between a previous and a next button
    /// </summary>
    public class NavigatorControl : UserControl
    {
        private readonly TextBlock m_range = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(6, 0, 6, 0) };
        private readonly Button m_previous = new Button { Content = "\u25C0", Width = 22, ToolTip = "Previous" };
        private readonly Button m_next = new Button { Content = "\u25B6", Width = 22, ToolTip = "Next" };
        private int m_start;
        private int m_end;
        private int m_total;

        public NavigatorControl()
        {
            m_previous.Click += (s, e) =>
            {
                if (PreviousButtonClicked != null)
                {
                    PreviousButtonClicked(this, e);
                }
            };
            m_next.Click += (s, e) =>
            {
                if (NextButtonClicked != null)
                {
                    NextButtonClicked(this, e);
                }
            };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(m_previous);
            panel.Children.Add(m_range);
            panel.Children.Add(m_next);
            Content = panel;
            // Draws "0 - 0 of 0" with both buttons disabled until the owner sets the numbers.
            Show();
        }

        public event RoutedEventHandler PreviousButtonClicked;

        public event RoutedEventHandler NextButtonClicked;

        public int NavigatorStart
        {
            get { return m_start; }
            set { m_start = value; Show(); }
        }

        public int NavigatorEnd
        {
            get { return m_end; }
            set { m_end = value; Show(); }
        }

        public int NavigatorTotal
        {
            get { return m_total; }
            set { m_total = value; Show(); }
        }

        /// <summary>
        /// Each setter calls this, so setting the three numbers one at a time redraws after each,
        /// and the last redraw reflects all three.
        /// </summary>
        private void Show()
        {
            m_range.Text = string.Format(CultureInfo.CurrentCulture, "{0} - {1} of {2}", m_start, m_end, m_total);
            // Start is taken as one-based. With 1 - 10 of 42, previous is disabled (1 is not above
            // 1) and next is enabled (10 < 42); at 41 - 42 of 42, next is disabled as well.
            m_previous.IsEnabled = m_start > 1;
            m_next.IsEnabled = m_end < m_total;
        }
    }
}
