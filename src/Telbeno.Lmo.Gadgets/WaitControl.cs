using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Shows "Loading" with a moving ellipsis while a gadget or page loads
    /// </summary>
    public class WaitControl : UserControl
    {
        private readonly TextBlock m_text = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 13 };
        private DispatcherTimer m_timer;
        private int m_dots;

        public WaitControl()
        {
            Content = m_text;
        }

        /// <summary>
        /// Starts showing that the content loads
        /// </summary>
        public void InitializeControl()
        {
            m_dots = 0;
            m_text.Text = "Loading";
            m_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
            m_timer.Tick += OnTick;
            m_timer.Start();
        }

        /// <summary>
        /// Stops, once the content has loaded
        /// </summary>
        public void Cleanup()
        {
            if (m_timer != null)
            {
                m_timer.Stop();
                m_timer.Tick -= OnTick;
                m_timer = null;
            }
        }

        private void OnTick(object sender, EventArgs e)
        {
            m_dots = (m_dots + 1) % 4;
            m_text.Text = "Loading" + new string('.', m_dots);
        }
    }
}
