/*
 * A fixed-size modal dialog collects one folder path, either typed or picked with a folder
 * browser, and exposes it through Folder once the dialog closes. Captions has to be called before
 * the dialog is shown, because the constructor leaves every label and button text empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace STIM
{
    /// <summary>Asks for a terminal data folder; Folder is null when the dialog was cancelled.</summary>
    public class AddFolder : Form
    {
        private readonly Label lblFolder = new Label { Name = "lblFolder", Location = new Point(12, 12), AutoSize = true };
        private readonly TextBox tbFolder = new TextBox { Name = "tbFolder", Location = new Point(12, 36), Width = 380 };
        private readonly Button btnBrowse = new Button { Name = "btnBrowse", Location = new Point(400, 34), Width = 100 };
        /// <summary>
        /// Setting DialogResult on the add and cancel buttons closes the modal dialog with that
        /// result, which Folder then checks.
        /// </summary>
        private readonly Button btnAddFolder = new Button { Name = "btnAddFolder", Location = new Point(292, 72), Width = 100, DialogResult = DialogResult.OK };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Location = new Point(400, 72), Width = 100, DialogResult = DialogResult.Cancel };

        public AddFolder()
        {
            ClientSize = new Size(512, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            AcceptButton = btnAddFolder;
            CancelButton = btnCancel;
            btnBrowse.Click += btnBrowse_Click;
            Controls.AddRange(new Control[] { lblFolder, tbFolder, btnBrowse, btnAddFolder, btnCancel });
        }

        public string Folder
        {
            // Whitespace-only input counts as no folder. Two spaces confirmed with OK give null,
            // exactly like cancelling.
            get { return DialogResult == DialogResult.OK && tbFolder.Text.Trim() != "" ? tbFolder.Text.Trim() : null; }
        }

        public void Captions(string title, string label, string browse, string add, string cancel)
        {
            Text = title;
            lblFolder.Text = label;
            btnBrowse.Text = browse;
            btnAddFolder.Text = add;
            btnCancel.Text = cancel;
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The browser opens at the typed path. If the browser is cancelled, the text box keeps
            // its current value.
            using (var dialog = new FolderBrowserDialog { SelectedPath = tbFolder.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) tbFolder.Text = dialog.SelectedPath;
            }
        }
    }
}
