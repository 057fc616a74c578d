using System;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Asks for the description and compression of a backup run.
    /// </summary>
    public class DlgBackupOptions : Form
    {
        private TextBox m_Description = new TextBox();
        private ComboBox m_Compression = new ComboBox();

        public DlgBackupOptions()
        {
            Text = StringTable.GetString("OPTIONSDLG_TITLE");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(360, 120);

            Label label = new Label();
            label.Text = StringTable.GetString("OPTIONSDLG_DESCRIPTION");
            label.SetBounds(12, 15, 95, 20);
            m_Description.SetBounds(110, 12, 238, 20);
            Label compressionLabel = new Label();
            compressionLabel.Text = StringTable.GetString("OPTIONSDLG_COMPRESSION");
            compressionLabel.SetBounds(12, 47, 95, 20);
            m_Compression.SetBounds(110, 44, 120, 20);
            m_Compression.DropDownStyle = ComboBoxStyle.DropDownList;
            // Items in the order of the Compression values.
            m_Compression.Items.AddRange(new object[] { StringTable.GetString("OPTIONSDLG_NONE"),
                StringTable.GetString("OPTIONSDLG_STANDARD"), StringTable.GetString("OPTIONSDLG_HIGH") });
            m_Compression.SelectedIndex = (int)Compression.Standard;

            Button ok = new Button();
            ok.Text = StringTable.GetString("BTN_OK");
            ok.SetBounds(184, 84, 80, 24);
            ok.DialogResult = DialogResult.OK;
            Button cancel = new Button();
            cancel.Text = StringTable.GetString("BTN_CANCEL");
            cancel.SetBounds(268, 84, 80, 24);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { label, m_Description, compressionLabel, m_Compression, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Description
        {
            get { return m_Description.Text; }
        }

        public Compression Compression
        {
            get { return (Compression)m_Compression.SelectedIndex; }
        }
    }
}
