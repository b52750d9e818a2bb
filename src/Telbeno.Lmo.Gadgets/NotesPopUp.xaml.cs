/*
 * Shows a note editor inside a WPF popup. Dependency properties carry the note text, an id, two
 * visibility flags and the label size. Two bubbling routed events let ancestors learn when
 * Hyperlink_AddNoteClick opens the popup and when the pin button closes it. Thumb drag handlers
 * move the popup by shifting its offsets, and resize it together with its text box. The timestamp
 * is set in the constructor and set again when the note element loads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace Telbeno.Lmo.Gadgets
{
    public partial class NotesPopUp : System.Windows.Controls.UserControl
    {
        public static DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
typeof(NotesPopUp), new UIPropertyMetadata(""));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }


        public static DependencyProperty IdProperty = DependencyProperty.Register("Id", typeof(string),
typeof(NotesPopUp), new UIPropertyMetadata(""));

        public string Id
        {
            get { return (string)GetValue(IdProperty); }
            set { SetValue(IdProperty, value); }
        }

        /// <summary>
        /// ImageVisible defaults to true, while TextVisible defaults to false.
        /// </summary>
        public static DependencyProperty ImageVisibleProperty = DependencyProperty.Register("ImageVisible", typeof(bool),
typeof(NotesPopUp), new UIPropertyMetadata(true));


        public bool TextVisible
        {
            get { return (bool)GetValue(TextVisibleProperty); }
            set { SetValue(TextVisibleProperty, value); }
        }

        public static DependencyProperty TextVisibleProperty = DependencyProperty.Register("TextVisible", typeof(bool),
typeof(NotesPopUp), new UIPropertyMetadata(false));


        public bool ImageVisible
        {
            get { return (bool)GetValue(ImageVisibleProperty); }
            set { SetValue(ImageVisibleProperty, value); }
        }

        public static readonly DependencyProperty NoteLabelWidthProperty = DependencyProperty.Register("NoteLabelWidth", typeof(Double),
typeof(NotesPopUp), new UIPropertyMetadata(16.0));

        public Double NoteLabelWidth
        {
            get { return (Double)GetValue(NoteLabelWidthProperty); }
            set { SetValue(NoteLabelWidthProperty, value); }
        }

        public static readonly DependencyProperty NoteLabelHeightProperty = DependencyProperty.Register("NoteLabelHeight", typeof(Double),
typeof(NotesPopUp), new UIPropertyMetadata(16.0));

        public Double NoteLabelHeight
        {
            get { return (Double)GetValue(NoteLabelHeightProperty); }
            set { SetValue(NoteLabelHeightProperty, value); }
        }

        /// <summary>
        /// Both events bubble, so any ancestor element can handle them.
        /// </summary>
        public static readonly RoutedEvent NotesPopUpClickEvent = EventManager.RegisterRoutedEvent("NotesPopUpClick", RoutingStrategy.Bubble,
typeof(RoutedEventHandler), typeof(NotesPopUp));

        public event RoutedEventHandler NotesPopUpOpen
        {
            add { AddHandler(NotesPopUpOpenEvent, value); }
            remove { RemoveHandler(NotesPopUpOpenEvent, value); }
        }

        public static readonly RoutedEvent NotesPopUpOpenEvent = EventManager.RegisterRoutedEvent("NotesPopUpOpen", RoutingStrategy.Bubble,
typeof(RoutedEventHandler), typeof(NotesPopUp));

        public event RoutedEventHandler NotesPopUpClick
        {
            add { AddHandler(NotesPopUpClickEvent, value); }
            remove { RemoveHandler(NotesPopUpClickEvent, value); }
        }

        public nint currentParent = IntPtr.Zero;

        public NotesPopUp()
        {
            InitializeComponent();
            // The path is built by plain concatenation, so TelbenoFolderPath must end with a
            // separator for the image file to resolve.
            string imgPath = Telbeno.Lmo.Common.TelbenoConfiguration.TelbenoConfigurationInstance.TelbenoFolderPath + @"PushPin\drag.jpg";
            btnResizeNotes.Source = new System.Windows.Media.ImageSourceConverter().ConvertFromString(imgPath) as ImageSource;
            // The "g" format is the current culture's short date plus short time.
            txtDateTime.Text = DateTime.Now.ToString("g");
            // Caps the note text at 3950 characters.
            notesPopupText. MaxLength  = 3950;

        }

        private void dragThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The popup's offsets are relative to its placement, so adding each drag change makes
            // the popup follow the thumb.
            notesPopup.HorizontalOffset += e.HorizontalChange;
            notesPopup.VerticalOffset += e.VerticalChange;
        }


        private void Hyperlink_AddNoteClick(object sender, RoutedEventArgs e)
        {
            // The open event is raised before the popup opens, so handlers run first.
            this.RaiseEvent(new RoutedEventArgs(NotesPopUpOpenEvent));
            notesPopup.IsOpen = true;
            notesPopupText.Focus();
        }


        private void btnPinned_ImageButtonClick(object sender, RoutedEventArgs e)
        {
            // The popup is closed before NotesPopUpClick is raised, so handlers see it already
            // shut.
            notesPopup.IsOpen = false;
            this.RaiseEvent(new RoutedEventArgs(NotesPopUpClickEvent));
        }

        private void CustomImageButton_ImageButtonClick(object sender, RoutedEventArgs e)
        {
            notesPopup.IsOpen = true;
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Each dimension changes only while the new size stays above 200. For example, a
            // height of 210 dragged by -15 gives 195, so the height is left as it was. If Height
            // was never set it is NaN, every comparison is false, and nothing resizes. The text
            // box moves by the same change, which keeps its gap to the popup edges.
            double yadjust = notesPopup.Height + e.VerticalChange;
            double xadjust = notesPopup.Width + e.HorizontalChange;
            if (yadjust > 200) // Height can be resized
            {
                notesPopup.Height = yadjust;
                notesPopupText.Height += e.VerticalChange;
            }
            if (xadjust > 200) // Width can be resized
            {
                notesPopup.Width = xadjust;
                notesPopupText.Width += e.HorizontalChange;
            }
        }

        private void txtNote_Loaded(object sender, RoutedEventArgs e)
        {
            // Refreshes the timestamp when the note element loads, so it shows the load time
            // rather than the construction time.
            txtDateTime.Text = DateTime.Now.ToString("g");
        }
        
    }
}
