/*
 * Dialog that collects a free-text description and one of three compression levels for a backup
 * run. The caller reads Description and Compression once the dialog has closed.
 */
using System;
using System.Windows.Forms;

using Alvovio.Resources;
using Alvovio.VPro.Agent;

namespace Alvovio.VPro.VProConsole
{
    /// <summary>
    /// Asks for the description and compression of a backup run.
    /// </summary>
    public class DlgBackupOptions : DlgBase
    {
        private TextBox m_Description = new TextBox();
        private ComboBox m_Compression = new ComboBox();

        public DlgBackupOptions() : base(360, 120)
        {
            Text = StringTable.GetString("OPTIONSDLG_TITLE");

            Label label = new Label();
            label.Text = StringTable.GetString("OPTIONSDLG_DESCRIPTION");
            label.SetBounds(12, 15, 95, 20);
            m_Description.SetBounds(110, 12, 238, 20);
            Label compressionLabel = new Label();
            compressionLabel.Text = StringTable.GetString("OPTIONSDLG_COMPRESSION");
            compressionLabel.SetBounds(12, 47, 95, 20);
            m_Compression.SetBounds(110, 44, 120, 20);
            // DropDownList allows only the listed items, so once the preset selection is made,
            // SelectedIndex stays within the three entries.
            m_Compression.DropDownStyle = ComboBoxStyle.DropDownList;
            // Items in the order of the Compression values.
            m_Compression.Items.AddRange(new object[] { StringTable.GetString("OPTIONSDLG_NONE"),
                StringTable.GetString("OPTIONSDLG_STANDARD"), StringTable.GetString("OPTIONSDLG_HIGH") });
            // Preselects Standard by using its enum value as the list index.
            m_Compression.SelectedIndex = (int)Compression.Standard;

            Controls.AddRange(new Control[] { label, m_Description, compressionLabel, m_Compression });
            AddOKCancel();
        }

        public string Description
        {
            get { return m_Description.Text; }
        }

        public Compression Compression
        {
            // This reverses the preset: the selected index is cast back to the enum, so reordering
            // either the items or the enum values changes which level is returned.
            get { return (Compression)m_Compression.SelectedIndex; }
        }
    }
}
