namespace Telbeno.Lmo.Gadgets
{
    using System;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows;

    /// <summary>
    /// Bindable Rich Textbox
    /// </summary>
    public class BindableRichTextBox : RichTextBox
    {
        /// <summary>
        /// Dependency property for holding flow document
        /// </summary>
        public static readonly DependencyProperty DocumentProperty =
               DependencyProperty.Register("Document", typeof(FlowDocument), typeof(BindableRichTextBox),
               new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnDocumentChanged)));

        /// <summary>
        /// Holds the last value passed to or read through Text. The getter rewrites it on every
        /// read, so it never outlives the document's current content.
        /// </summary>
        private string text;

        /// <summary>
        /// Gets or sets the text for BindableRichTextBox
        /// </summary>
        public string Text
        {
            get
            {
                // the text box's own document: the bound one is handed to it and may never be set
                this.text = ReturnCompleteText(((RichTextBox)this).Document);
                return this.text;
            }
            set
            {
                // Assigning Text replaces the whole document with a single run of plain text and
                // drops any formatting. A null value clears the document instead of throwing.
                this.text = value;
                FlowDocument document = ((RichTextBox)this).Document;
                new TextRange(document.ContentStart, document.ContentEnd).Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the flow document
        /// </summary>
        public FlowDocument Document
        {
            get
            {
                return (FlowDocument)this.GetValue(DocumentProperty);
            }

            set
            {
                this.SetValue(DocumentProperty, value);
            }
        }

        /// <summary>
        /// Event: Fires on Document Changed
        /// </summary>
        /// <param name="obj">dependency object</param>
        /// <param name="args">event arguments</param>
        public static void OnDocumentChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            RichTextBox richTextBox = (RichTextBox)obj;
            // A null new value leaves the previously shown document in place, so clearing the
            // bound property does not blank the box.
            if (args.NewValue != null)
            {
                richTextBox.Document = (FlowDocument)args.NewValue;
            }
        }

        /// <summary>
        /// Method to set complete text
        /// </summary>
        /// <param name="doc">flow document</param>
        /// <returns>string</returns>
        private static string ReturnCompleteText(FlowDocument doc)
        {
            TextRange textRange = new TextRange(doc.ContentStart, doc.ContentEnd);
            string rtfText = textRange.Text;
            // Only a trailing NewLineCharacter is removed. Because the text ends with it,
            // LastIndexOf finds that final occurrence. For example, "ab" + NL + "cd" + NL gives
            // "ab" + NL + "cd", and a document holding only NL gives an empty string.
            if (rtfText.EndsWith(ConstantResources.NewLineCharacter))
            {
                rtfText = rtfText.Remove(rtfText.LastIndexOf(ConstantResources.NewLineCharacter));
            }

            return rtfText;
        }
    }
}
