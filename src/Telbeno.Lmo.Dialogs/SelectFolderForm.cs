/*
 * Adds a path text box and a Browse button below the message form's text. Browse opens a folder
 * picker that starts at the typed path and writes the chosen folder back into the box, and Path
 * hands the box's text to the caller once the dialog has closed.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Telbeno.Lmo.Dialogs
{
    /// <summary>
    /// Asks for the folder the documents of the pinned items are saved to
    /// </summary>
    public class SelectFolderForm : MessageForm
    {
        private readonly TextBox m_path = new TextBox { Dock = DockStyle.Top };

        public SelectFolderForm()
            : base("Save the documents of the pinned items to:", "Save", "Cancel")
        {
            var browse = new Button { Text = "Browse...", Dock = DockStyle.Top };
            browse.Click += (sender, e) =>
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = m_path.Text })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                    {
                        m_path.Text = dialog.SelectedPath;
                    }
                }
            };
            Controls.Add(browse);
            Controls.Add(m_path);
            // Both controls are docked to the top, so the order of these two calls sets how they
            // stack, and swapping the calls swaps the box and the button.
            m_path.BringToFront();
            browse.BringToFront();
            ClientSize = new Size(380, 170);
        }

        /// <summary>
        /// The box's raw text, which may be empty or name a folder that does not exist, since
        /// nothing here checks it.
        /// </summary>
        public string Path
        {
            get { return m_path.Text; }
        }
    }
}
