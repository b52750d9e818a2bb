namespace Telbeno.Lmo.Gadgets
{
    using System;
    using System.Windows.Controls;
    using Telbeno.Lmo.Logger;
    using System.Windows;
    using System.Windows.Media;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Telbeno Image Button
    /// </summary>
    public partial class TelbenoImageButton : Button
    {
        /// <summary>
        /// Dependency Property for Image
        /// </summary>
        public static readonly DependencyProperty ImageProperty =
             DependencyProperty.Register("Image", typeof(ImageSource), typeof(TelbenoImageButton), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnImagePropertyChanged), new CoerceValueCallback(OnCoerceImage)));

        /// <summary>
        /// Dependency Property for Image On Mouse Over
        /// </summary>
        public static readonly DependencyProperty ImageOnMouseOverProperty =
             DependencyProperty.Register("ImageOnMouseOver", typeof(ImageSource), typeof(TelbenoImageButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Dependency Property for Image In DisabledState
        /// </summary>
        public static readonly DependencyProperty ImageInDisabledStateProperty =
             DependencyProperty.Register("ImageInDisabledState", typeof(ImageSource), typeof(TelbenoImageButton), new UIPropertyMetadata(null));

        /// <summary>
        /// Raised when the image button is clicked
        /// </summary>
        public static readonly RoutedEvent ImageButtonClickEvent =
             EventManager.RegisterRoutedEvent("ImageButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TelbenoImageButton));

        public event RoutedEventHandler ImageButtonClick
        {
            add { this.AddHandler(ImageButtonClickEvent, value); }
            remove { this.RemoveHandler(ImageButtonClickEvent, value); }
        }

        /// <summary>
        /// Calling the base method first raises Click and runs any Command before ImageButtonClick
        /// bubbles. Handlers of ImageButtonClick therefore always run after Click handlers, with
        /// this button as the source.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            this.RaiseEvent(new RoutedEventArgs(ImageButtonClickEvent, this));
        }

        /// <summary>
        /// Initializes a new instance of the TelbenoImageButton class
        /// </summary>
        public TelbenoImageButton()
        {
            try
            {
                // If InitializeComponent fails, the failure is logged and the button is still
                // constructed, just without its XAML content.
                this.InitializeComponent();
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Gets or Sets Image Property of the TelbenoImage Button
        /// </summary>
        public ImageSource Image
        {
            get
            {
                return (ImageSource)this.GetValue(ImageProperty);
            }

            set
            {
                this.SetValue(ImageProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets ImageOnMouseOver Property of the TelbenoImage Button
        /// </summary>
        public ImageSource ImageOnMouseOver
        {
            get
            {
                return (ImageSource)this.GetValue(ImageOnMouseOverProperty);
            }

            set
            {
                this.SetValue(ImageOnMouseOverProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets ImageInDisabledState Property of the TelbenoImage Button
        /// </summary>
        public ImageSource ImageInDisabledState
        {
            get
            {
                return (ImageSource)this.GetValue(ImageInDisabledStateProperty);
            }

            set
            {
                this.SetValue(ImageInDisabledStateProperty, value);
            }
        }

        /// <summary>
        /// Runs when image value changes.
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="e">event args</param>
        private static void OnImagePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                d.CoerceValue(ImageOnMouseOverProperty);
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
            }
        }

        /// <summary>
        /// Runs when image value changes.
        /// </summary>
        /// <param name="d">DependencyObject</param>
        /// <param name="baseValue">base object</param>
        /// <returns>Image source</returns>
        private static object OnCoerceImage(DependencyObject d, object baseValue)
        {
            try
            {
                TelbenoImageButton telbenoImageButton = d as TelbenoImageButton;
                if (telbenoImageButton != null)
                {
                    // Coercion runs before the new value is stored, so Image in the checks below
                    // still returns the previous image, compared by reference. For example, with
                    // Image A and no mouse-over image, the mouse-over becomes A. Setting Image to
                    // B then moves it to B as well, while a mouse-over of C stays C. Setting Image
                    // to null clears every state that followed it.
                    ImageSource sourceImage = (ImageSource)baseValue;
                    // the other states follow the image unless they were given images of their own
                    if (telbenoImageButton.ImageOnMouseOver == null || telbenoImageButton.ImageOnMouseOver == telbenoImageButton.Image)
                    {
                        telbenoImageButton.ImageOnMouseOver = sourceImage;
                    }

                    if (telbenoImageButton.ImageInDisabledState == null || telbenoImageButton.ImageInDisabledState == telbenoImageButton.Image)
                    {
                        telbenoImageButton.ImageInDisabledState = sourceImage;
                    }

                    // The image itself is not altered by coercion. Only the two dependent states
                    // may change.
                    return sourceImage;
                }

                return null;
            }
            catch (Exception exp)
            {
                AddInTrace.WriteException(exp);
                return null;
            }
        }
    }
}
