/*
 * Lets the user activate the program online with a key, start a trial, or go offline by saving a
 * request file and later loading a licence file. The constructor fills the country and state
 * lists, loads the stored LicenseInfo and copies it into the fields. Each button except loading a
 * licence file first copies the fields back into that same LicenseInfo through ReadLicenseInfo.
 * Every activation result goes through Finish, which closes the dialog on success and otherwise
 * refreshes the status and shows a localized refusal.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// Activates NorreLia: a licence key, a trial, or offline through a request file and a licence
    /// file. Success ends the dialog with DialogResult.Yes, Cancel with DialogResult.No; a refusal
    /// is shown and the dialog stays open.
    /// </summary>
    public partial class FormLicenseKeyDialog : Form
    {
        #region Private Data
        /// <summary>
        /// Shared by every handler: filled from storage by the constructor, overwritten from the
        /// fields before each online or request action, and asked for its status after each
        /// attempt.
        /// </summary>
        private LicenseInfo m_licenseInfo = new LicenseInfo();
        #endregion

        public FormLicenseKeyDialog()
        {
            InitializeComponent();
            comboBoxCountry.Items.AddRange(Tools.CountriesOfTheWorld);
            // The state list holds US states followed by Canadian provinces; only the first tuple
            // element, the name, is shown and later stored as State.
            comboBoxState.Items.AddRange(Tools.USStates.Concat(Tools.CanadianProvinces).Select(s => s.Item1).ToArray());
            GUITools.LocalizeControl(this);

            // Retrieve must come before ShowLicenseInfo, or the fields would show an empty
            // LicenseInfo.
            m_licenseInfo.Retrieve();
            ShowLicenseInfo();
        }

        #region Utility Methods
        private void ShowStatus()
        {
            // The status enum's name doubles as the resource key, so each status value needs a
            // matching string in the resources.
            labelStatusValue.Text = Properties.Resources.ResourceManager.GetString(m_licenseInfo.Status.ToString());
            labelTrialDays.Text = string.Format(Properties.Resources.ResourceManager.GetString("TRIAL_DAYS_REMAINING"), m_licenseInfo.TrialDaysRemaining);
        }

        private void ShowLicenseInfo()
        {
            ShowStatus();
            textBoxKey.Text = m_licenseInfo.Key;
            textBoxBusinessName.Text = m_licenseInfo.BusinessName;
            textBoxGivenName.Text = m_licenseInfo.GivenName;
            textBoxFamilyName.Text = m_licenseInfo.FamilyName;
            textBoxEMail.Text = m_licenseInfo.EMail;
            comboBoxCountry.Text = m_licenseInfo.Country;
            comboBoxState.Text = m_licenseInfo.State;
            checkBoxUpdatesAndOffers.Checked = m_licenseInfo.UpdatesAndOffers;
        }

        /// <summary>
        /// Copies the fields into the LicenseInfo that is sent to the service.
        /// </summary>
        private void ReadLicenseInfo()
        {
            // Only the key is trimmed, so a key of spaces counts as empty in buttonActivate_Click;
            // the other fields are kept as typed.
            m_licenseInfo.Key = textBoxKey.Text.Trim();
            m_licenseInfo.BusinessName = textBoxBusinessName.Text;
            m_licenseInfo.GivenName = textBoxGivenName.Text;
            m_licenseInfo.FamilyName = textBoxFamilyName.Text;
            m_licenseInfo.EMail = textBoxEMail.Text;
            m_licenseInfo.Country = comboBoxCountry.Text;
            m_licenseInfo.State = comboBoxState.Text;
            m_licenseInfo.UpdatesAndOffers = checkBoxUpdatesAndOffers.Checked;
        }

        /// <summary>
        /// Ends the dialog on success; otherwise shows the refusal and the status the service holds,
        /// and keeps what the user entered.
        /// </summary>
        private void Finish(bool success, string failureMessage)
        {
            if (success)
            {
                DialogResult = DialogResult.Yes;
                Close();
                return;
            }
            // Refreshed because a failed attempt may have changed the status; the fields are not
            // touched, so the user can correct them and retry.
            ShowStatus();
            MessageBox.Show(Properties.Resources.ResourceManager.GetString(failureMessage), Properties.Resources.ResourceManager.GetString("NORRELIA"));
        }
        #endregion

        private void buttonActivate_Click(object sender, EventArgs e)
        {
            ReadLicenseInfo();
            if (string.IsNullOrEmpty(m_licenseInfo.Key))
            {
                MessageBox.Show(Properties.Resources.ResourceManager.GetString("KEY_CANNOT_BE_EMPTY"), Properties.Resources.ResourceManager.GetString("NORRELIA"));
                return;
            }
            Finish(m_licenseInfo.ActivateLicense(), "ACTIVATION_FAILED");
        }

        private void buttonStartTrial_Click(object sender, EventArgs e)
        {
            ReadLicenseInfo();
            Finish(m_licenseInfo.ActivateTrialLicense(), "TRIAL_ACTIVATION_FAILED");
        }

        private void buttonSaveRequestFile_Click(object sender, EventArgs e)
        {
            ReadLicenseInfo();
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "License request|*.req|All files|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // An empty key asks for a trial request, otherwise a request for the entered key;
                // an empty array from either means no request was built, and then no file is
                // written.
                byte[] request = string.IsNullOrEmpty(m_licenseInfo.Key) ? LicenseInfo.GetOfflineTrialActivation() : m_licenseInfo.GetOfflineActivation();
                if (request.Length == 0)
                {
                    MessageBox.Show(Properties.Resources.ResourceManager.GetString("OFFLINE_REQUEST_FAILED"), Properties.Resources.ResourceManager.GetString("NORRELIA"));
                    return;
                }
                File.WriteAllBytes(dlg.FileName, request);
            }
        }

        private void buttonLoadLicenseFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "License file|*.lic|All files|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // The typed fields are not read here; the licence file path is all that is passed.
                Finish(m_licenseInfo.ActivateOffline(dlg.FileName), "OFFLINE_ACTIVATION_FAILED");
            }
        }
    }
}
