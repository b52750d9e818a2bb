/*
 * Lays out tab items side by side at one shared width and scrolls them horizontally for a
 * ScrollViewer through IScrollInfo. GetChildSize, called from measure and from arrange when no
 * usable width was stored, picks a width using the 80 and 150 pixel limit fields and decides how
 * many tabs fit. It also keeps the first visible index in range. ArrangeOverride places each tab
 * at width times its index, updates extent and viewport, and shifts the whole panel left through a
 * TranslateTransform so the first visible tab starts at the left edge. LineLeft, LineRight and
 * MakeVisible move the first visible index, while SetHorizontalOffset clamps and applies an offset
 * directly.
 */
using Telbeno.Lmo.Logger;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;


namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// Children are cast to TelbenoTabItem in measure and arrange; any other child type makes the
    /// cast throw, which the catch blocks log.
    /// </summary>
    public class TelbenoTabPanel : Panel, IScrollInfo
    {
        #region Constructor
        public TelbenoTabPanel()
        {
            try
            {
                // The transform built in the field initializer becomes the render transform, so
                // setting its X later moves every tab at once without re-arranging.
                RenderTransform = m_TranslateTransform;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }
        #endregion

        #region Private Variables
        /// <summary>
        /// Limits used by GetChildSize: an even split wider than the maximum is cut back to it, and
        /// the minimum is the fallback width and sets how many tabs fit.
        /// </summary>
        private double m_TabItemMinWidth = 80;
        private double m_TabItemMaxWidth = 150;
        /// <summary>
        /// Width chosen by the last measure or arrange; LineLeft and LineRight scroll by this
        /// amount.
        /// </summary>
        private double m_TabItemDesiredWidth;
        private ScrollViewer m_ScrollOwner;
        private bool m_CanHorizontallyScroll;
        private bool m_CanVerticallyScroll;
        /// <summary>
        /// Extent is tab width times tab count, and the viewport is the last arranged size. Only
        /// Offset.X is ever changed, so VerticalOffset stays 0.
        /// </summary>
        private Size m_Extent = new Size(0, 0);
        private Size m_Viewport = new Size(0, 0);
        private Point m_Offset = new Point(0, 0);
        /// <summary>
        /// Index of the left-most shown tab and how many tabs fit; arrange derives the offset from
        /// this index, so it drives the scroll position.
        /// </summary>
        private int m_FirstVisibleIndex;
        private int m_MaxVisibleItems;
        private TranslateTransform m_TranslateTransform = new TranslateTransform();
        #endregion

        #region Private Properties
        /// <summary>
        /// Negative values become 0; otherwise the setter calls itself with one less until the last
        /// visible index fits within the children. With 5 tabs and 3 visible, setting 4 gives last
        /// 6, then 3 gives 5, and 2 gives 4, which fits.
        /// </summary>
        private int FirstVisibleIndex
        {
            get
            {
                return m_FirstVisibleIndex;
            }
            set
            {
                if (value < 0)
                {
                    m_FirstVisibleIndex = 0;
                }
                else
                {
                    m_FirstVisibleIndex = value;

                    if (LastVisibleIndex > InternalChildren.Count - 1)
                    {
                        FirstVisibleIndex--;
                    }
                }
            }
        }

        /// <summary>
        /// First index plus the visible count minus one, never below 0; while the visible count is
        /// 0 this is one before the first index, floored at 0.
        /// </summary>
        private int LastVisibleIndex
        {
            get
            {
                int lastVisibleIndex = m_FirstVisibleIndex + m_MaxVisibleItems - 1;

                if (lastVisibleIndex < 0)
                {
                    return 0;
                }

                return lastVisibleIndex;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Takes all the space offered and measures each tab at the computed width, also setting
        /// that width as the tab's MinWidth so tabs cannot shrink below it.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            try
            {
                if (InternalChildren.Count == 0)
                {
                    return availableSize;
                }

                Size childSize = GetChildSize(availableSize);

                m_TabItemDesiredWidth = childSize.Width;

                AddInTrace.WriteInfo
                (
                    string.Format
                    (
                        CultureInfo.CurrentCulture,
                        "TelbenoTabPanel::MeasureOverride: AvailableWidth={0}, TabItemWidth={1}",
                        availableSize.Width,
                        m_TabItemDesiredWidth
                    ),
                    TraceLevel.Verbose
                );

                foreach (TelbenoTabItem child in InternalChildren)
                {
                    child.MinWidth = childSize.Width;
                    child.Measure(childSize);
                }

                return availableSize;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return availableSize;
            }
        }

        /// <summary>
        /// Reuses the width from measure, recomputing it only when that width is infinite or 0. It
        /// then updates the scroll info, lays the tabs out and sets the offset from
        /// FirstVisibleIndex.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            try
            {
                if (InternalChildren.Count == 0)
                {
                    return finalSize;
                }

                Size childSize = new Size(m_TabItemDesiredWidth, finalSize.Height);

                if ((double.IsInfinity(childSize.Width)) || (childSize.Width == 0))
                {
                    childSize = GetChildSize(finalSize);
                }

                m_TabItemDesiredWidth = childSize.Width;

                AddInTrace.WriteInfo
                (
                    string.Format
                    (
                        CultureInfo.CurrentCulture,
                        "TelbenoTabPanel::ArrangeOverride: AvailableWidth={0}, TabItemWidth={1}",
                        finalSize.Width,
                        m_TabItemDesiredWidth
                    ),
                    TraceLevel.Verbose
                );

                bool invalidateMeasure = false;
                bool invalidateScrollInfo = false;

                // The extent covers every tab, including those scrolled out of view, e.g. 12 tabs
                // at 100 pixels give a width of 1200.
                Size newExtent = new Size((childSize.Width * InternalChildren.Count), finalSize.Height);

                if (newExtent != m_Extent)
                {
                    m_Extent = newExtent;
                    invalidateScrollInfo = true;

                    AddInTrace.WriteInfo("TelbenoTabPanel::ArrangeOverride: extent changed.", TraceLevel.Verbose);
                }

                if (finalSize != m_Viewport)
                {
                    m_Viewport = finalSize;
                    invalidateScrollInfo = true;

                    AddInTrace.WriteInfo("TelbenoTabPanel::ArrangeOverride: viewport changed.", TraceLevel.Verbose);
                }

                // When all tabs fit again after a resize, a left-over offset is cleared and a new
                // measure is requested so GetChildSize can recompute the width and the visible
                // range.
                if ((m_Offset.X > 0) &&
                    (m_Viewport.Width >= m_Extent.Width))
                {
                    m_Offset.X = 0;
                    m_TranslateTransform.X = 0;
                    invalidateScrollInfo = true;
                    invalidateMeasure = true;

                    AddInTrace.WriteInfo("TelbenoTabPanel::ArrangeOverride: tab panel size changed (including scroll buttons).", TraceLevel.Verbose);
                }

                // Tells the owning ScrollViewer to read extent, viewport and offset again; without
                // an owner only the trace is written.
                if (invalidateScrollInfo)
                {
                    if (m_ScrollOwner != null)
                    {
                        m_ScrollOwner.InvalidateScrollInfo();
                    }

                    AddInTrace.WriteInfo("TelbenoTabPanel::ArrangeOverride: Scroll info invalidated.", TraceLevel.Verbose);
                }

                if (invalidateMeasure)
                {
                    InvalidateMeasure();

                    AddInTrace.WriteInfo("TelbenoTabPanel::ArrangeOverride: InvalidateMeasure invoked.", TraceLevel.Verbose);
                }

                AddInTrace.WriteInfo
                (
                    string.Format
                    (
                        CultureInfo.CurrentCulture,
                        "TelbenoTabPanel::ArrangeOverride: FirstVisibleIndex={0}, LastVisibleIndex={1}, MaxVisibleItems={2}",
                        FirstVisibleIndex,
                        LastVisibleIndex,
                        m_MaxVisibleItems
                    ),
                    TraceLevel.Verbose
                );

                int index = 0;
                double newOffset = 0;

                // Tabs are placed edge to edge at width times index, and the position of the first
                // visible tab is remembered on the way.
                foreach (TelbenoTabItem child in InternalChildren)
                {
                    child.Arrange(new Rect((childSize.Width * index), 0, childSize.Width, childSize.Height));

                    if (FirstVisibleIndex == index)
                    {
                        newOffset = childSize.Width * index;
                    }

                    index = index + 1;
                }

                // Any offset set by SetHorizontalOffset is replaced here: with 100-pixel tabs and
                // FirstVisibleIndex 3 the offset becomes 300 and the panel is drawn 300 pixels to
                // the left.
                if (InternalChildren.Count > 0)
                {
                    m_Offset.X = newOffset;
                    m_TranslateTransform.X = -m_Offset.X;
                }

                AddInTrace.WriteInfo
                (
                    string.Format
                    (
                        CultureInfo.CurrentCulture,
                        "TelbenoTabPanel::ArrangeOverride: FirstVisibleIndex={0}, LastVisibleIndex={1}, MaxVisibleItems={2}, NewOffset={3}",
                        FirstVisibleIndex,
                        LastVisibleIndex,
                        m_MaxVisibleItems,
                        newOffset
                    ),
                    TraceLevel.Verbose
                );

                return finalSize;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return finalSize;
            }
        }

        /// <summary>
        /// Splits the width evenly and caps it at the maximum, so an infinite width becomes 150 and
        /// a zero width falls back to 80. E.g. 600 pixels for 3 tabs gives 200, capped to 150, and
        /// all tabs show from index 0.
        /// </summary>
        private Size GetChildSize(Size availableSize)
        {
            if (InternalChildren.Count == 0)
            {
                return System.Windows.Size.Empty;
            }

            Size childSize = new Size(0, 0);

            try
            {
                childSize = new Size((availableSize.Width / InternalChildren.Count), availableSize.Height);
                childSize.Width = (childSize.Width > m_TabItemMaxWidth) ? m_TabItemMaxWidth : childSize.Width;

                if ((double.IsInfinity(childSize.Width)) || (childSize.Width == 0))
                {
                    childSize.Width = m_TabItemMinWidth;
                }

                // There are too many tabs for the minimum width, so as many as fit at 80 pixels
                // share the width. E.g. 500 pixels for 10 tabs gives 50, so 6 tabs are shown at
                // about 83.3 pixels each.
                if (childSize.Width < m_TabItemMinWidth)
                {
                    double maxVisibleItems = Math.Truncate(availableSize.Width / m_TabItemMinWidth);
                    // When the width is under 80, maxVisibleItems is 0 and this double division
                    // gives infinity rather than throwing; the check after the try block turns
                    // that into 80.
                    childSize.Width = (availableSize.Width / maxVisibleItems);

                    if ((childSize.Width > m_TabItemMaxWidth) || (maxVisibleItems == 0))
                    {
                        double tabItemMaxWidth = (availableSize.Width / (maxVisibleItems + 1));

                        if (tabItemMaxWidth >= m_TabItemMinWidth)
                        {
                            childSize.Width = tabItemMaxWidth;
                            maxVisibleItems = maxVisibleItems + 1;

                            AddInTrace.WriteInfo
                            (
                                string.Format
                                (
                                    CultureInfo.CurrentCulture,
                                    "TelbenoTabPanel::GetChildSize: FirstVisibleIndex={0}, LastVisibleIndex={1}, MaxVisibleItems={2}",
                                    FirstVisibleIndex,
                                    LastVisibleIndex,
                                    m_MaxVisibleItems
                                ),
                                TraceLevel.Verbose
                            );
                        }
                    }

                    // Compared with the last index for the old visible count, so when more tabs
                    // now fit the first index moves left to keep the same last tab. First 4 with
                    // an old count of 5 gives last 8, and a new count of 6 moves first to 3.
                    if (FirstVisibleIndex + maxVisibleItems - 1 > LastVisibleIndex)
                    {
                        FirstVisibleIndex = LastVisibleIndex - (int)maxVisibleItems + 1;

                        AddInTrace.WriteInfo("TelbenoTabPanel::GetChildSize: FirstVisibleIndex updated to " + m_FirstVisibleIndex, TraceLevel.Verbose);
                    }

                    // A count of 0 is not stored, so the previous visible count stays in effect.
                    if (maxVisibleItems != 0)
                    {
                        m_MaxVisibleItems = (int)maxVisibleItems;
                    }

                    // Assigning the value to itself runs the setter again, so the first index is
                    // clamped against the new visible count.
                    FirstVisibleIndex = m_FirstVisibleIndex;
                }
                else
                {
                    // All tabs fit, so the view returns to the first tab.
                    FirstVisibleIndex = 0;
                    m_MaxVisibleItems = InternalChildren.Count;
                }
            }
            catch (DivideByZeroException)
            {
                childSize = System.Windows.Size.Empty;
            }

            if ((double.IsInfinity(childSize.Width)) || (childSize.Width == 0))
            {
                childSize.Width = m_TabItemMinWidth;
            }

            return childSize;
        }
        #endregion

        #region IScrollInfo Members

        /// <summary>
        /// Stored for the ScrollViewer; the layout code here does not read it.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get
            {
                return m_CanHorizontallyScroll;
            }
            set
            {
                m_CanHorizontallyScroll = value;
            }
        }

        public bool CanVerticallyScroll
        {
            get
            {
                return m_CanVerticallyScroll;
            }
            set
            {
                m_CanVerticallyScroll = value;
            }
        }

        public double ExtentHeight
        {
            get { return m_Extent.Height; }
        }

        public double ExtentWidth
        {
            get { return m_Extent.Width; }
        }

        public double HorizontalOffset
        {
            get { return m_Offset.X; }
        }

        public void LineDown()
        {
            //Left blank intentionally
        }

        /// <summary>
        /// Moves one tab left: the first index drops by one but not below 0, and the offset drops
        /// by one tab width, clamped by SetHorizontalOffset.
        /// </summary>
        public void LineLeft()
        {
            try
            {
                FirstVisibleIndex = FirstVisibleIndex - 1;

                AddInTrace.WriteInfo("TelbenoTabPanel::LineLeft: FirstVisibleIndex changed to " + FirstVisibleIndex, TraceLevel.Verbose);

                double newOffset = HorizontalOffset - m_TabItemDesiredWidth;
                SetHorizontalOffset(newOffset);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        /// <summary>
        /// Moves one tab right; the index setter stops this once the last tab is visible, and
        /// SetHorizontalOffset stops the offset at extent minus viewport.
        /// </summary>
        public void LineRight()
        {
            try
            {
                FirstVisibleIndex = FirstVisibleIndex + 1;

                AddInTrace.WriteInfo("TelbenoTabPanel::LineRight: FirstVisibleIndex changed to " + FirstVisibleIndex, TraceLevel.Verbose);

                double newOffset = HorizontalOffset + m_TabItemDesiredWidth;
                SetHorizontalOffset(newOffset);
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        public void LineUp()
        {
            //Left blank intentionally
        }

        /// <summary>
        /// Scrolls so the given tab falls within the visible range and requests a new arrange,
        /// which turns the new first index into the offset. The rectangle is returned unchanged. A
        /// visual that is not a child gives Rect.Empty, and a child that is not a TelbenoTabItem is
        /// returned without scrolling.
        /// </summary>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            try
            {
                for (int index = 0; index < InternalChildren.Count; index++)
                {
                    if (InternalChildren[index] == visual)
                    {
                        if (InternalChildren[index] is TelbenoTabItem)
                        {
                            AddInTrace.WriteInfo("TelbenoTabPanel::MakeVisible: Making tab item visible.", TraceLevel.Verbose);

                            if (index < FirstVisibleIndex)
                            {
                                FirstVisibleIndex = index;
                            }
                            else if (index > LastVisibleIndex)
                            {
                                // Steps right one tab at a time; e.g. with 8 tabs, 4 visible from
                                // index 0, index 6 moves the first index to 3 so that the last is
                                // 6.
                                while (index > LastVisibleIndex)
                                {
                                    FirstVisibleIndex = FirstVisibleIndex + 1;
                                }
                            }

                            InvalidateArrange();
                        }

                        return rectangle;
                    }
                }

                return System.Windows.Rect.Empty;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
                return rectangle;
            }
        }

        public void MouseWheelDown()
        {
            //Left blank intentionally
        }

        public void MouseWheelLeft()
        {
            //Left blank intentionally
        }

        public void MouseWheelRight()
        {
            //Left blank intentionally
        }

        public void MouseWheelUp()
        {
            //Left blank intentionally
        }

        public void PageDown()
        {
            //Left blank intentionally
        }

        public void PageLeft()
        {
            //Left blank intentionally
        }

        public void PageRight()
        {
            //Left blank intentionally
        }

        public void PageUp()
        {
            //Left blank intentionally
        }

        /// <summary>
        /// Set by the ScrollViewer hosting the panel; while it is null, scroll changes are not
        /// reported.
        /// </summary>
        public ScrollViewer ScrollOwner
        {
            get
            {
                return m_ScrollOwner;
            }
            set
            {
                m_ScrollOwner = value;
            }
        }

        /// <summary>
        /// Clamps the offset to the range 0 through extent minus viewport, and to 0 when everything
        /// fits. With an extent of 1000 and a viewport of 400, a request of 700 becomes 600.
        /// </summary>
        public void SetHorizontalOffset(double offset)
        {
            try
            {
                AddInTrace.WriteInfo("TelbenoTabPanel::SetHorizontalOffset: Input offset=" + offset, TraceLevel.Verbose);

                if ((offset < 0) || (m_Viewport.Width >= m_Extent.Width))
                {
                    offset = 0;
                }
                else if ((offset + m_Viewport.Width) >= m_Extent.Width)
                {
                    offset = m_Extent.Width - m_Viewport.Width;
                }

                AddInTrace.WriteInfo("TelbenoTabPanel::SetHorizontalOffset: Calculated offset=" + offset, TraceLevel.Verbose);

                m_Offset.X = offset;

                if (m_ScrollOwner != null)
                {
                    m_ScrollOwner.InvalidateScrollInfo();

                    AddInTrace.WriteInfo("TelbenoTabPanel::SetHorizontalOffset: Scroll info invalidated", TraceLevel.Verbose);
                }

                // A negative X shifts the panel's content left by the offset.
                m_TranslateTransform.X = -offset;
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        public void SetVerticalOffset(double offset)
        {
            try
            {
                //Left blank intentionally
            }
            catch (Exception exc)
            {
                AddInTrace.WriteException(exc);
            }
        }

        /// <summary>
        /// Always 0, as Offset.Y is never assigned.
        /// </summary>
        public double VerticalOffset
        {
            get { return m_Offset.Y; }
        }

        public double ViewportHeight
        {
            get { return m_Viewport.Height; }
        }

        public double ViewportWidth
        {
            get { return m_Viewport.Width; }
        }
        #endregion IScrollInfo Members
    }
}
