/*
 * A modal text viewer built in code, with a subtitle label, a read-only rich text box and one
 * close button.
 */
using System.Drawing;
using System.Windows.Forms;

namespace STIM
{
    /// <summary>Shows a product's build information ("What's new"), an RTF or plain text.</summary>
    public class frmBuildInfo : Form
    {
        public frmBuildInfo(string title, string subtitle, string content, string closeText)
        {
            Text = title;
            ClientSize = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            var lblSubtitle = new Label { Name = "lblSubtitle", Text = subtitle, Location = new Point(12, 12), AutoSize = true };
            var rtbContent = new RichTextBox { Name = "rtbContent", ReadOnly = true, Location = new Point(12, 40), Size = new Size(536, 330) };
            // Content that starts with the RTF header is loaded as RTF. Anything else, including
            // null, is loaded as plain text.
            if (content != null && content.StartsWith("{\\rtf")) rtbContent.Rtf = content;
            else rtbContent.Text = content;
            var btnClose = new Button { Name = "btnClose", Text = closeText, Location = new Point(448, 380), Width = 100, DialogResult = DialogResult.OK };
            // One button serves both Enter and Escape, and either one closes the dialog with OK.
            AcceptButton = CancelButton = btnClose;
            Controls.AddRange(new Control[] { lblSubtitle, rtbContent, btnClose });
        }
    }
}
