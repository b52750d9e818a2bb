namespace Telbeno.Lmo.Gadgets
{
    using Telbeno.Lmo.Logger;
    using System.Windows;

    /// <summary>
    /// Centralized list of gadget resource keys used for theming purpose
    /// </summary>
    public static class GadgetResourceKeys
    {
        #region Properties

        /// <summary>
        /// gets the tab item normal background resource.
        /// </summary>
        /// <value>The tab item normal background.</value>
        public static ComponentResourceKey TabItemNormalBackground
        {
            get
            {
                // A lookup matches only an entry whose key has the same type and the same id
                // string. Keys compare by value, so building a new key on each get still matches.
                // Renaming either side breaks the lookup.
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabItemNormalBackground");
            }
        }

        /// <summary>
        /// gets the tab item selected background resource.
        /// </summary>
        /// <value>The tab item selected background.</value>
        public static ComponentResourceKey TabItemSelectedBackground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabItemSelectedBackground");
            }
        }

        /// <summary>
        /// Gets the tab item mouse hover background resource.
        /// </summary>
        /// <value>The tab item mouse over background.</value>
        public static ComponentResourceKey TabItemMouseOverBackground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabItemMouseOverBackground");
            }
        }

        /// <summary>
        ///  Gets the tab control background resource.
        /// </summary>
        /// <value>The tab control background.</value>
        public static ComponentResourceKey TabControlBackground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabControlBackground");
            }
        }

        /// <summary>
        ///  Gets the tab control border resource.
        /// </summary>
        /// <value>The Tab Border.</value>
        public static ComponentResourceKey TabBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabBorderBrush");
            }
        }

        /// <summary>
        /// Gets the tab gray text resource.
        /// </summary>
        /// <value>The Tab gray text brush.</value>
        public static ComponentResourceKey TabGrayTextBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabGrayTextBrush");
            }
        }

        /// <summary>
        /// Gets the tab item close button selected foreground resource.
        /// </summary>
        /// <value>The Grayed or focused tab close button foreground.</value>
        public static ComponentResourceKey TabItemCloseButtonSelectedForeground
        {
            get
            {
                // The id spells Button as Btn, unlike the property name. The dictionary entry must
                // use this spelling.
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabItemCloseBtnSelectedForeground");
            }
        }

        /// <summary>
        /// Gets the tab item close button mouse hover foreground resource.
        /// </summary>
        /// <value>The tab close button foreground on mouse hover.</value>
        public static ComponentResourceKey TabItemCloseButtonMouseHoverForeground
        {
            get
            {
                // The id uses Btn here as well. It must match the dictionary entry, not the
                // property name.
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "TabItemCloseBtnMouseHoverForeground");
            }
        }

        /// <summary>
        ///  Gets the HeaderBackgroundBrush resource. 
        /// </summary>
        /// <value>The HeaderBackground.</value>
        public static ComponentResourceKey HeaderBackgroundBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "HeaderBackgroundBrush");
            }
        }

        /// <summary>
        ///  Gets the ButtonBackgroundBrush resource.
        /// </summary>
        /// <value>The ButtonBackground.</value>
        public static ComponentResourceKey ButtonBackgroundBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ButtonBackgroundBrush");
            }
        }

        /// <summary>
        /// Gets the ButtonHoverBrush resource.
        /// </summary>
        /// <value>The ButtonHover.</value>
        public static ComponentResourceKey ButtonHoverBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ButtonHoverBrush");
            }
        }

        /// <summary>
        /// Gets the ButtonPressedBrush resource.
        /// </summary>
        /// <value>The ButtonPressedBrush.</value>
        public static ComponentResourceKey ButtonPressedBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ButtonPressedBrush");
            }
        }

        /// <summary>
        /// Gets the expander header border resource.
        /// </summary>
        /// <value>The expander header border.</value>
        public static ComponentResourceKey ExpanderGadgetButtonBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ExpanderGadgetButtonBorderBrush");
            }
        }

        /// <summary>
        ///  Gets the ButtonArrowBrush resource.
        /// </summary>
        /// <value>The ButtonArrow.</value>
        public static ComponentResourceKey ButtonArrowBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ButtonArrowBrush");
            }
        }

        /// <summary>
        /// Gets the Expander Foreground resource.
        /// </summary>
        /// <value>The expander foreground.</value>
        public static ComponentResourceKey ExpanderForegroundBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ExpanderForegroundBrush");
            }
        }

        /// <summary>
        /// Gets the disabled background resource. This indicated the expander is disabled.
        /// </summary>
        /// <value>The Disabled Background.</value>
        public static ComponentResourceKey DisabledBackgroundBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "DisabledBackgroundBrush");
            }
        }

        /// <summary>
        ///Gets the disabled border resource. This indicated the expander is disabled.
        /// </summary>
        /// <value>The Disabled border.</value>
        public static ComponentResourceKey DisabledBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "DisabledBorderBrush");
            }
        }

        /// <summary>
        ///Gets the Expander header foreground resource when the expander disabled 
        /// </summary>
        /// <value>The Expander header foreground when disabled.</value>
        public static ComponentResourceKey ExpanderGadgetDisabledForegroundBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ExpanderGadgetDisabledForegroundBrush");
            }
        }

        /// <summary>
        /// Gets the link inked button mouse hover foreground resource.
        /// </summary>
        /// <value>The link button mouse hover foreground.</value>
        public static ComponentResourceKey LinkButtonMouseHoverForeground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "LinkButtonMouseHoverForeground");
            }
        }

        /// <summary>
        /// Gets the unchecked link inked button foreground resource.
        /// </summary>
        /// <value>The unchekced link button foreground.</value>
        public static ComponentResourceKey UncheckedLinkButtonForeground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "UncheckedLinkButtonForeground");
            }
        }

        /// <summary>
        /// Gets the MyComputerGadgetGridViewHeaderBackground resource.
        /// </summary>
        /// <value>The MyComputerGadget GridView Header Background resource.</value>
        public static ComponentResourceKey MyComputerGadgetGridViewHeaderBackground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "MyComputerGadgetGridViewHeaderBackground");
            }
        }

        /// <summary>
        /// Gets the finder gadget navigation bar background resource.
        /// </summary>
        /// <value>The navigation bar background.</value>
        public static ComponentResourceKey NavigationBarBackground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "NavigationBarBackground");
            }
        }

        /// <summary>
        /// Gets the finder gadget ContentNavigationControl Background resource.
        /// </summary>
        /// <value>The ContentNavigationControl Background.</value>
        public static ComponentResourceKey NavigatorControlGridBackgroundBrush
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "NavigatorControlGridBackgroundBrush");
            }
        }

        /// <summary>
        /// Gets the HyperlinkForeground resource.
        /// </summary>
        /// <value>The decorated link foreground.</value>
        public static ComponentResourceKey HyperlinkForeground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "HyperlinkForeground");
            }
        }

        /// <summary>
        /// Gets the button border resource.
        /// </summary>
        /// <value>The button border.</value>
        public static ComponentResourceKey ButtonBorderBrush
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ButtonBorderBrush");
            }
        }

        /// <summary>
        /// Gets the jurisdiction gadget junisdiction button unchecked foreground resource.
        /// </summary>
        /// <value>The junisdiction button unchecked foreground.</value>
        public static ComponentResourceKey JurisdictionGadgetUncheckedButtonForeground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "JurisdictionGadgetUncheckedButtonForeground");
            }
        }

        /// <summary>
        /// Gets the jurisdiction gadget junisdiction button unchecked background resource.
        /// </summary>
        /// <value>The junisdiction button unchecked background.</value>
        public static ComponentResourceKey JurisdictionGadgetUncheckedButtonBackground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "JurisdictionGadgetUncheckedButtonBackground");
            }
        }

        /// <summary>
        /// Gets the jurisdiction gadget junisdiction button unchecked border resource.
        /// </summary>
        /// <value>The junisdiction button unchecked border.</value>
        public static ComponentResourceKey JurisdictionGadgetUncheckedButtonBorder
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "JurisdictionGadgetUncheckedButtonBorder");
            }
        }

        /// <summary>
        /// Gets the jurisdiction gadget junisdiction mouse over unchecked button background resource.
        /// </summary>
        /// <value>The junisdiction button unchecked background of the button when the button state is mouse over.</value>
        public static ComponentResourceKey JurisdictionGadgetUncheckedButtonMouseOverBackground
        {
            get
            {
                // This is the only key built with a Color type. It matches only an entry keyed
                // with that same type, not a Brush key that has the same id.
                return new ComponentResourceKey(typeof(System.Drawing.Color), "JurisdictionGadgetUncheckedButtonMouseOverBackground");
            }
        }

        /// <summary>
        /// Gets the GadgetNormalBorderBrush resource.
        /// </summary>
        /// <value>The GadgetNormalBorderBrush.</value>
        public static ComponentResourceKey GadgetNormalBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "GadgetNormalBorderBrush");
            }
        }

        /// <summary>
        /// Gets the GadgetNormalBrush resource.
        /// </summary>
        /// <value>The GadgetNormalBrush.</value>
        public static ComponentResourceKey GadgetNormalBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "GadgetNormalBrush");
            }
        }

        /// <summary>
        /// Gets the GlyphBrush resource.
        /// </summary>
        /// <value>The GlyphBrush.</value>
        public static ComponentResourceKey GlyphBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "GlyphBrush");
            }
        }

        /// <summary>
        /// Gets the disabledforeground resource.
        /// </summary>
        /// <value>The disabled Foreground.</value>
        public static ComponentResourceKey DisabledForeground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "DisabledForeground");
            }
        }

        /// <summary>
        /// Gets the SolidBorderBrush resource.
        /// </summary>
        /// <value>The SolidBorderBrush.</value>
        public static ComponentResourceKey SolidBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "SolidBorderBrush");
            }
        }

        /// <summary>
        /// Gets the JurisdictionGadgetBorderBrush resource.
        /// </summary>
        /// <value>The JurisdictionGadgetBorderBrush.</value>
        public static ComponentResourceKey JurisdictionGadgetBorderBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "JurisdictionGadgetBorderBrush");
            }
        }

        /// <summary>
        /// Gets the ExpanderGadgetExpanderTextForeground resource.
        /// </summary>
        /// <value>The ExpanderGadgetExpanderTextForeground.</value>
        public static ComponentResourceKey ExpanderGadgetExpanderTextForeground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ExpanderGadgetExpanderTextForeground");
            }
        }

        /// <summary>
        /// Gets the SeparatorForeground resource.
        /// </summary>
        /// <value>The SeparatorForeground.</value>
        public static ComponentResourceKey SeparatorForeground
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "SeparatorForeground");
            }
        }

        /// <summary>
        /// Gets the BlackBrush resource.
        /// </summary>
        /// <value>The BlackBrush.</value>
        public static ComponentResourceKey BlackBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "BlackBrush");
            }
        }

        /// <summary>
        /// Gets the WhiteBrush resource.
        /// </summary>
        /// <value>The WhiteBrush.</value>
        public static ComponentResourceKey WhiteBrush
        {
            get
            {
                return new ComponentResourceKey(typeof(System.Drawing.Brush), "WhiteBrush");
            }
        }

        /// <summary>
        /// Gets the TextBlockBaseStyle resource.
        /// </summary>
        /// <value>The TextBlockBaseStyle.</value>
        public static ComponentResourceKey TextBlockBaseStyle
        {
            get
            {
                // This key is typed to Style. An entry with the same id under a brush type would
                // not match it.
                return new ComponentResourceKey(typeof(System.Windows.Style), "TextBlockBaseStyle");
            }
        }

        /// <summary>
        /// Gets the TabDelete image resource.
        /// </summary>
        /// <value>The TabDeleteImage.</value>
        public static ComponentResourceKey TabDeleteImage
        {
            get
            {
                // This key and TabDelete_RolloverImage are the only keys typed to BitmapImage.
                return new ComponentResourceKey(typeof(System.Windows.Media.Imaging.BitmapImage), "TabDeleteImage");
            }
        }

        /// <summary>
        /// Gets the TabDelete rollover image resource.
        /// </summary>
        /// <value>The TabDelete_RolloverImage.</value>
        public static ComponentResourceKey TabDelete_RolloverImage
        {
            get
            {
                // The id keeps the underscore that appears in the property name.
                return new ComponentResourceKey(typeof(System.Windows.Media.Imaging.BitmapImage), "TabDelete_RolloverImage");
            }
        }

        /// <summary>
        /// Gets the checked link button foreground resource.
        /// </summary>
        /// <value>The checked link button foreground.</value>
        public static ComponentResourceKey CheckedLinkButtonForeground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "CheckedLinkButtonForeground");
            }
        }

        /// <summary>
        /// Gets the finder gadget navigation bar border resource.
        /// </summary>
        /// <value>The navigation bar border.</value>
        public static ComponentResourceKey NavigationBarBorder
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "NavigationBarBorder");
            }
        }

        /// <summary>
        /// Gets the SeparatorLineBrush resource.
        /// </summary>
        /// <value>The SeparatorLineBrush.</value>
        public static ComponentResourceKey SeparatorLineBrush
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "SeparatorLineBrush");
            }
        }

        /// <summary>
        /// Gets the ShadowBackground resource.
        /// </summary>
        /// <value>The ShadowBackground.</value>
        public static ComponentResourceKey ShadowBackground
        {
            get
            {

                return new ComponentResourceKey(typeof(System.Drawing.Brush), "ShadowBackground");
            }
        }
        #endregion
    }
}
