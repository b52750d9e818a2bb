/*
 * Builds its own template in code: a bordered dock panel with a down-arrow glyph docked right and
 * the content filling the rest. A left press in the right-hand strip opens the ContextMenu below
 * the button instead of clicking. A context-menu request elsewhere on the button is cancelled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telbeno.Lmo.Controls
{
    /// <summary>
    /// A button with an arrow on its right: the button does its action (Click), the arrow opens its ContextMenu to choose another
    /// </summary>
    public class SplitButton : Button
    {
        /// <summary>
        /// Width of the arrow strip, used by both the template and the hit tests. On a 100-wide
        /// button, presses at X 84 or more hit the arrow.
        /// </summary>
        private const double ArrowWidth = 16;

        public SplitButton()
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            var panel = new FrameworkElementFactory(typeof(DockPanel));
            var arrow = new FrameworkElementFactory(typeof(TextBlock));
            arrow.SetValue(TextBlock.TextProperty, "\u25BE");
            arrow.SetValue(FrameworkElement.WidthProperty, ArrowWidth);
            arrow.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            arrow.SetValue(DockPanel.DockProperty, Dock.Right);
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(FrameworkElement.MarginProperty, new TemplateBindingExtension(PaddingProperty));
            content.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            // The arrow is appended first because DockPanel lays out children in order and the
            // last child fills what remains, so the content takes the space left of the arrow.
            panel.AppendChild(arrow);
            panel.AppendChild(content);
            border.AppendChild(panel);
            Template = new ControlTemplate(typeof(SplitButton)) { VisualTree = border };
            Background = SystemColors.ControlBrush;
            BorderBrush = SystemColors.ControlDarkBrush;
            BorderThickness = new Thickness(1);
            Padding = new Thickness(4, 1, 4, 1);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Without a ContextMenu, the whole button clicks normally. Marking the press handled
            // and returning skips the base handler, so no Click is raised.
            if (ContextMenu != null && e.GetPosition(this).X >= ActualWidth - ArrowWidth)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
                e.Handled = true;
                return;
            }
            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // the menu opens from the arrow only
            e.Handled = e.CursorLeft < ActualWidth - ArrowWidth;
            // On a 100-wide button, a right-click at X 50 is handled (50 < 84) and shows nothing,
            // while one at X 90 opens the menu.
            base.OnContextMenuOpening(e);
        }
    }
}
