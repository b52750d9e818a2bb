using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.Windows.Threading;
using Telbeno.Lmo.Helper;
using Telbeno.Lmo.Logger;
using Rect = System.Windows.Rect;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    ///  AdvancedWindowsFormsHost
    /// </summary>
    public class AdvancedWindowsFormsHost : WindowsFormsHost
    {
        #region Private fields

        /// <summary>
        /// This field is used to monitor disposing state of object
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// This field is a list to monitor the resizing of control's scroll viewer
        /// </summary>
        private List<ScrollViewer> m_scrollViewerList;

        /// <summary>
        /// This field is used to indicate the region of the hosted control
        /// </summary>
        private RegionPosition m_region = new RegionPosition(-1, -1, -1, -1);

        #endregion Private fields

        /// <summary>
        /// The default constructor
        /// </summary>
        public AdvancedWindowsFormsHost()
        {
        }

        /// <summary>
        /// Monitor the scroll change event of ScrollViewer. We are doing this because ScrollViewer will not clipping its child control if overlapped.
        /// So we need handle the ScrollChanged event to reset the region of host control to make it still inside the scroll viewer.
        /// </summary>
        /// <param name="scrollViewer">The scroll viewer to check</param>
        /// <param name="enableMonitor">enableMonitor</param>
        public void MonitorScrollChangedEvent(ScrollViewer scrollViewer, bool enableMonitor)
        {
            try
            {
                if (enableMonitor)
                {
                    if (scrollViewer == null)
                    {
                        throw new ArgumentNullException("scrollViewer", "The scrollViewer doesn't exist or has not be initialized");
                    }

                    if (null == m_scrollViewerList)
                    {
                        m_scrollViewerList = new List<ScrollViewer>(3);
                    }

                    // Enabling the same viewer twice attaches the handler twice and lists the
                    // viewer twice. Each disable removes only one of each.
                    scrollViewer.ScrollChanged += ScrollHandler;
                    m_scrollViewerList.Add(scrollViewer);
                }
                else
                {
                    if (scrollViewer == null)
                    {
                        throw new ArgumentNullException("scrollViewer", "The scrollViewer doesn't exist or has not be initialized");
                    }

                    scrollViewer.ScrollChanged -= ScrollHandler;
                    // Disabling before any enable still detaches the handler, then fails on the
                    // null list; that failure is logged.
                    m_scrollViewerList.Remove(scrollViewer);
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// Dispose the resource.
        /// </summary>
        /// <param name="disposing">Whether is disposing</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (!this.m_disposed)
                    {
                        if (m_scrollViewerList != null)
                        {
                            // Detaching the handlers keeps the viewers from holding this host
                            // alive through their events.
                            m_scrollViewerList.ForEach(s => s.ScrollChanged -= ScrollHandler);
                            m_scrollViewerList.Clear();
                            m_scrollViewerList = null;
                            m_region = null;
                        }
                    }

                    this.m_disposed = true;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Will be invoked when ScrollViewer.ScrollChanged event is fired.
        /// </summary>
        /// <param name="sender">The ScrollViewer</param>
        /// <param name="ea">No needed</param>
        private void ScrollHandler(object sender, ScrollChangedEventArgs ea)
        {
            try
            {
                // Get the presentation source
                var source = PresentationSource.FromVisual(this);

                // Make sure we plugged into the visual tree
                if (source == null)
                {
                    return;
                }

                // Get the visual from the composition target
                Visual rootVisual = source.RootVisual;

                // Make sure we are not in designer
                if (rootVisual == null)
                {
                    return;
                }

                var viewer = (ScrollViewer)sender;

                // Make sure the current scrollviewer is the ancestor (or sibling) of current control.
                if (!viewer.IsDescendantOf(rootVisual))
                {
                    // Events from a viewer in another visual tree are ignored.
                    return;
                }

                // Get bounding rectangle for visible part in ScrollViewer based on the root visual
                Rect viewBound = viewer.TransformToAncestor(rootVisual).TransformBounds(new Rect(0, 0, viewer.ViewportWidth, viewer.ViewportHeight));

                // Get bounding rectangle for host in layout based on the root visual
                Rect bound = this.TransformToAncestor(rootVisual).TransformBounds(new Rect(Padding.Left, Padding.Top, this.RenderSize.Width, this.RenderSize.Height));

                // Compute intersection between viewer's visible part and the reference element
                Rect visiblePartInViewer = Rect.Intersect(viewBound, bound);
                int left = 0;
                int top = 0;
                int right = 0;
                int bottom = 0;
                // With no overlap, all four values stay 0, giving an empty region that hides the
                // hosted window.
                if (visiblePartInViewer != Rect.Empty)
                {
                    // Offsets of the visible part from the host's top-left, in device-independent
                    // units. Example: host at (100,50) sized 200x100 and viewport spanning y
                    // 80..120 give left 0, top 30, right 200, bottom 70.
                    left = (int)(visiblePartInViewer.TopLeft.X - bound.TopLeft.X);
                    top = (int)(visiblePartInViewer.TopLeft.Y - bound.TopLeft.Y);
                    right = (int)(visiblePartInViewer.BottomRight.X - bound.TopLeft.X);
                    bottom = (int)(visiblePartInViewer.BottomRight.Y - bound.TopLeft.Y);
                }

                double dpiPercentage = GetDPIPercentage(source);
                // Only right and bottom are enlarged, by the DPI excess. Example: at 144 DPI the
                // percentage is 0.5, so right 200 becomes 300 while left and top stay unscaled.
                right = right + (int)(Convert.ToDouble(right) * dpiPercentage);
                bottom = bottom + (int)(Convert.ToDouble(bottom) * dpiPercentage);

                m_region.LeftTopX = left;
                m_region.LeftTopY = top;
                m_region.RightBottomX = right;
                m_region.RightBottomY = bottom;
                // Coordinates are relative to the hosted window. After a successful SetWindowRgn
                // the system owns the region handle, so it must not be used or deleted here.
                IntPtr handleRegion = NativeMethods.CreateRectRgn(m_region.LeftTopX, m_region.LeftTopY, m_region.RightBottomX, m_region.RightBottomY);
                if (NativeMethods.SetWindowRgn(this.Handle, handleRegion, true) == 0)
                {
                    AddInTrace.WriteError("Set Window Region failed");
                }
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }

        /// <summary>
        /// GetDPIPercentage
        /// </summary>
        /// <param name="source">PresentationSource</param>
        /// <returns> Returns double</returns>
        private static double GetDPIPercentage(PresentationSource source)
        {
            double dpi = 0.0, dpiPercentage = 0.0;
            try
            {
                // M11 is the horizontal device scale. Example: 1.5 gives 144 DPI.
                dpi = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                if (dpi > 96.0)
                {
                    dpiPercentage = (dpi - 96.0) / 96.0;
                }
                else
                {
                    // no scaling at the standard DPI or below: the region is not enlarged
                    dpiPercentage = 0;
                }

                return dpiPercentage;
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return dpiPercentage;
            }
        }
    }
}
