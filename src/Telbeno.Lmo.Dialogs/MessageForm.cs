/*
 * Builds a fixed-size, centered dialog with the brand caption, a label filling the body and a row
 * of buttons at the bottom. Derived forms pass the message and button texts and can change Message
 * later.
 */
using System.Drawing;
using System.Windows.Forms;
using Telbeno.Lmo.Common;

namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// A small dialog of the add-in: a message, and an OK button and a Cancel button when they are named
    /// </summary>
    public class MessageForm : Form
    {
        private readonly Label m_message = new Label { Dock = DockStyle.Fill, Padding = new Padding(10), TextAlign = ContentAlignment.MiddleLeft };

        protected MessageForm(string message, string okText, string cancelText)
        {
            Text = TelbenoConfiguration.TelbenoConfigurationInstance.GetSingleBrandValue("MessageBoxCaption");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 130);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 40 };
            // A null text leaves that button out. With both buttons, Cancel is added first and,
            // since the row flows right to left, sits rightmost. Esc triggers Cancel and Enter
            // triggers OK.
            if (cancelText != null)
            {
                var cancel = new Button { Text = cancelText, DialogResult = DialogResult.Cancel };
                buttons.Controls.Add(cancel);
                CancelButton = cancel;
            }
            if (okText != null)
            {
                var ok = new Button { Text = okText, DialogResult = DialogResult.OK };
                buttons.Controls.Add(ok);
                AcceptButton = ok;
            }
            // The label is added before the bottom panel because WinForms docks the last-added
            // control first. The panel therefore claims the bottom strip and the filling label
            // takes the rest.
            Controls.Add(m_message);
            Controls.Add(buttons);
            Message = message;
        }

        public string Message
        {
            get { return m_message.Text; }
            set { m_message.Text = value; }
        }
    }
}
