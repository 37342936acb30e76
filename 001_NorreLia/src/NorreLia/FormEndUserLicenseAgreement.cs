using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// Shows the End User License Agreement. Agree closes it with DialogResult.Yes and decline
    /// with DialogResult.No.
    /// </summary>
    public partial class FormEndUserLicenseAgreement : Form
    {
        public FormEndUserLicenseAgreement()
        {
            InitializeComponent();
            GUITools.LocalizeControl(this);
            richTextBoxAgreement.Text = Properties.Resources.ResourceManager.GetString("EULA_TEXT");
        }
    }
}
