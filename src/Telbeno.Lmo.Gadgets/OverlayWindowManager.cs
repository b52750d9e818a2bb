/*
 * Covers the document window with a translucent, topmost WPF window that accepts drops while a
 * quote is being dragged. StartOverlaying sizes this window from the screen rectangle of the
 * add-in's document window. A drop inserts the first stored clipboard quote and its citation
 * through the add-in API and then closes the overlay, and StopOverlaying can close it at any time.
 * At most one overlay exists at once.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telbeno.Lmo.CommunicationModel;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// While a quote is dragged from a research page, lays a window over the document for it to be dropped on;
    /// the add-in puts the dropped quote and its citation into the document
    /// </summary>
    public class OverlayWindowManager
    {
        private readonly ILmoAPI m_lmoApi;
        private Window m_overlay;

        public OverlayWindowManager(ILmoAPI lmoApi)
        {
            m_lmoApi = lmoApi;
        }

        public void StartOverlaying()
        {
            try
            {
                NativeMethods.RECT bounds;
                // Returns without an overlay when one is already shown, when there is no API, or
                // when the window's rectangle cannot be read.
                if (m_overlay != null || m_lmoApi == null || !NativeMethods.GetWindowRect(m_lmoApi.DocumentWindowHandle, out bounds))
                {
                    return;
                }
                // The size comes from the rectangle's edges: left 100, top 50, right 900, bottom
                // 650 gives an 800 by 600 window at (100, 50).
                m_overlay = new Window
                {
                    WindowStyle = WindowStyle.None,
                    AllowsTransparency = true,
                    ShowInTaskbar = false,
                    Topmost = true,
                    AllowDrop = true,
                    Background = new SolidColorBrush(Color.FromArgb(40, 0, 90, 160)),
                    Left = bounds.Left,
                    Top = bounds.Top,
                    Width = bounds.Right - bounds.Left,
                    Height = bounds.Bottom - bounds.Top,
                    Content = new TextBlock { Text = "Drop here to insert the quote with its citation", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, FontSize = 16 }
                };
                m_overlay.Drop += OnDrop;
                m_overlay.Show();
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        public void StopOverlaying()
        {
            if (m_overlay != null)
            {
                // Removing the handler and clearing the field lets the next StartOverlaying call
                // create a fresh overlay.
                m_overlay.Drop -= OnDrop;
                m_overlay.Close();
                m_overlay = null;
            }
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            try
            {
                // Only the first stored quote is inserted. The drop's own data is not read, and
                // the stored list is not cleared here.
                LmoClipboardObject dropped = LmoClipboardManager.LmoClipboardObjects.FirstOrDefault();
                if (dropped != null)
                {
                    m_lmoApi.InsertQuoteWithCite(dropped.CitrusQuote, dropped.CitrusCite);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
            finally
            {
                // The overlay closes whether the insert succeeded, failed, or found nothing to
                // insert.
                StopOverlaying();
            }
        }
    }
}
