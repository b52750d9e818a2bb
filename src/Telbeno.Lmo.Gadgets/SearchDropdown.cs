/*
 * A Button that carries a drop-down ContextMenu holding its Items. The menu is created on first
 * use and placed to the button's right. The template's PART_DropDown button toggles the menu. The
 * IsContextMenuOpen property and the menu's actual state update each other both ways. Keyboard
 * focus on the drop-down part shows its tooltip below it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace Telbeno.Lmo.Gadgets
{
    /// <summary>
    /// ContentProperty makes child elements written in XAML go into Items.
    /// </summary>
    [TemplatePart (Name = "PART_DropDown", Type = typeof (Button))]
    [DefaultProperty ("Items")]
    [ContentProperty ("Items")]
    public class SearchDropdown : Button
    {
        /// <summary>
        /// Default false. Changes pass through OnIsContextMenuOpenChanged, which opens or closes
        /// the menu.
        /// </summary>
        public static readonly DependencyProperty IsContextMenuOpenProperty;

        #region Fields
        private ToolTip _toolTip;
        #endregion

        #region Constructors
        static SearchDropdown()
        {
            // Points the default style key at this type so its own theme style is used.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata (typeof (SearchDropdown),
                                                                       new FrameworkPropertyMetadata (typeof (SearchDropdown)));

            IsContextMenuOpenProperty = DependencyProperty.Register ("IsContextMenuOpen", typeof (bool), typeof (SearchDropdown),
                                                                     new FrameworkPropertyMetadata (false, OnIsContextMenuOpenChanged));
        }
        #endregion

        #region Overridden Methods

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Found as a ButtonBase. If the template lacks the part, no handlers are attached and
            // clicks cannot open the menu.
            ButtonBase partDropDown = Template.FindName("PART_DropDown", this) as ButtonBase;
            if (partDropDown != null)
            {
                // The automation name and tooltip set here replace any the template gave the part.
                partDropDown.SetValue(AutomationProperties.NameProperty, "Search category dropdown");
                partDropDown.SetValue(ToolTipProperty, "Choose specific source to search");
                partDropDown.GotKeyboardFocus += DropDownGotKeyboardFocus;
                partDropDown.LostKeyboardFocus += DropDownLostKeyboardFocus;
                partDropDown.Click += Dropdown_Click;
            }
       }

        /// <summary>
        /// Closes the tooltip opened on focus and drops the reference to it.
        /// </summary>
        void DropDownLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _toolTip.IsOpen = false;
            _toolTip = null;
        }

        void DropDownGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var parentControl = sender as Control;

            // An existing ToolTip object is reused. Any other tooltip value is wrapped as the
            // content of a new ToolTip that closes on its own.
            if (parentControl.ToolTip is ToolTip)
            {
                _toolTip = (ToolTip)parentControl.ToolTip;
            }
            else
            {
                _toolTip = new ToolTip { Content = parentControl.ToolTip };
                _toolTip.StaysOpen = false;
            }

            
            _toolTip.PlacementTarget = (UIElement)sender;
            // A zero-size rectangle at (0, Height) anchors the tooltip at the part's bottom-left
            // corner.
            _toolTip.PlacementRectangle = new System.Windows.Rect(0, parentControl.Height, 0, 0);
            // Opens only if focus is still inside the part when this runs.
            _toolTip.IsOpen = parentControl.IsKeyboardFocusWithin;
        }

        protected override void OnClick()
        {
            base.OnClick();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reading Items creates the menu if needed, so items can be added before the template is
        /// applied.
        /// </summary>
        public ItemCollection Items
        {
            get
            {
                EnsureContextMenuIsValid ();
                return ContextMenu.Items;
            }
        }

        public bool IsContextMenuOpen
        {
            get { return (bool) GetValue (IsContextMenuOpenProperty); }
            set { SetValue (IsContextMenuOpenProperty, value); }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// An empty menu is left alone. The menu is changed only when its state differs from the
        /// new value. When the menu's Opened event sets the property to true, the callback finds it
        /// already open and does nothing, so no loop arises.
        /// </summary>
        private static void OnIsContextMenuOpenChanged (DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SearchDropdown searchDropdown = (SearchDropdown)dependencyObject;
            searchDropdown.EnsureContextMenuIsValid ();

            if (!searchDropdown.ContextMenu.HasItems)
                return;

            bool contextMenuOpen = (bool)e.NewValue;

            if (contextMenuOpen && !searchDropdown.ContextMenu.IsOpen)
            {
                searchDropdown.ContextMenu.IsOpen = true;
            }
            else if (!contextMenuOpen && searchDropdown.ContextMenu.IsOpen)
            {
                searchDropdown.ContextMenu.IsOpen = false;
            }
        }
        #endregion

        #region Helpers
        /// <summary>
        /// The Opened and Closed handlers write back to IsContextMenuOpen. This keeps the property
        /// correct however the menu opens or closes.
        /// </summary>
        private void EnsureContextMenuIsValid ()
        {
            if (ContextMenu == null)
            {
                ContextMenu = new ContextMenu ();
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Right;
                ContextMenu.Opened += delegate { IsContextMenuOpen = true; };
                ContextMenu.Closed += delegate { IsContextMenuOpen = false; };
            }
        }

        private void OnDropdown ()
        {
            EnsureContextMenuIsValid ();

            if (!ContextMenu.HasItems)
                return;

            // Toggles from the property's value, e.g. false opens the menu and true closes it.
            ContextMenu.IsOpen = !IsContextMenuOpen;
        }

        private void Dropdown_Click (object sender, RoutedEventArgs e)
        {
            OnDropdown ();
            // Marking the click handled stops it bubbling to Click handlers on this SearchDropdown
            // or its ancestors.
            e.Handled = true;
        }
        #endregion
    }
}
