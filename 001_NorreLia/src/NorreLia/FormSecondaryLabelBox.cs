using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// Lists the library of secondary label images shipped with the client (the folder Library
    /// beside the program) with a preview. Each label is there as 200, 300 and 600 dpi files whose
    /// names differ only in that number; the 200 dpi ones are listed, and the caller swaps the
    /// number for the printer's resolution.
    /// </summary>
    public partial class FormSecondaryLabelBox : Form
    {
        #region Private Data
        private static readonly string LibraryFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Library");
        private string[] m_files = new string[0];
        #endregion

        public FormSecondaryLabelBox()
        {
            InitializeComponent();
            GUITools.LocalizeControl(this);
            if (Directory.Exists(LibraryFolder))
            {
                m_files = Directory.GetFiles(LibraryFolder, "*200*.png").OrderBy(f => f).ToArray();
            }
            foreach (string file in m_files)
            {
                listBoxLabels.Items.Add(Path.GetFileNameWithoutExtension(file));
            }
        }

        #region Public Properties
        /// <summary>
        /// The full path of the chosen label's 200 dpi file, or "" when none is chosen.
        /// </summary>
        public string FileName
        {
            get
            {
                return listBoxLabels.SelectedIndex >= 0 ? m_files[listBoxLabels.SelectedIndex] : "";
            }
        }
        #endregion

        private void listBoxLabels_SelectedIndexChanged(object sender, EventArgs e)
        {
            buttonOk.Enabled = listBoxLabels.SelectedIndex >= 0;
            pictureBoxPreview.Image = buttonOk.Enabled ? Tools.LoadImageFromBytes(File.ReadAllBytes(FileName)) : null;
        }
    }
}
