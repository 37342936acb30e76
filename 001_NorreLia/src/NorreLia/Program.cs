/*
 * Starts the desktop application only after EULA consent, a license check and a service
 * availability check. It loads the configuration and license data and writes a banner with the
 * version and license details to the log. It then runs the three checks in order, and any of them
 * can clear start_ok. The main form opens only if start_ok is still true at the end.
 */
using System;
using System.Windows.Forms;

namespace NorreLia
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            System.Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            Configuration configuration = Configuration.Instance;
            // First load of the configuration, before anything is logged; its result is not used
            // here.
            configuration.Retrieve();

            LicenseInfo licenseInfo = new LicenseInfo();
            licenseInfo.Retrieve();

            // NoEULA is the only status that brings up the agreement dialog. Only TrialLicense and
            // Licensed count as permitted, so any other status leads to the license key dialog.
            bool needToAgreeEULA = (licenseInfo.Status == LicenseInfo.LicenseStatus.NoEULA);
            bool permitted = (licenseInfo.Status == LicenseInfo.LicenseStatus.TrialLicense) ||
                                (licenseInfo.Status == LicenseInfo.LicenseStatus.Licensed);

            bool start_ok = true;

            Mivolix.Logging.LogFile.WriteToLogFile(" ", "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("========================================================================", "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("                        " + Properties.Resources.ResourceManager.GetString("NORRELIA"), "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("Version: " + version, "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("Started: " + System.DateTime.Now.ToString(), "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("License: " + licenseInfo.Status.ToString(), "Info");
            if (licenseInfo.Key != null)
            {
                // Masks all but the last four characters: a 10-character key is logged as six
                // asterisks followed by its last four. Math.Min keeps Substring in range when the
                // key is shorter than four characters.
                int visible = Math.Min(4, licenseInfo.Key.Length);
                Mivolix.Logging.LogFile.WriteToLogFile("License Key: " + new string('*', licenseInfo.Key.Length - visible) + licenseInfo.Key.Substring(licenseInfo.Key.Length - visible), "Info");
            }
            if (licenseInfo.BusinessName != null)
            {
                Mivolix.Logging.LogFile.WriteToLogFile("License Business: " + licenseInfo.BusinessName, "Info");
            }
            // Either name part is enough to log the line; a null part is concatenated as empty
            // text.
            if ((licenseInfo.GivenName != null) || (licenseInfo.FamilyName != null))
            {
                Mivolix.Logging.LogFile.WriteToLogFile("License Name: " + licenseInfo.GivenName + " " + licenseInfo.FamilyName, "Info");
            }
            if ((licenseInfo.Country != null) || (licenseInfo.State != null))
            {
                Mivolix.Logging.LogFile.WriteToLogFile("License Location: " + licenseInfo.Country + " " + licenseInfo.State, "Info");
            }
            if (licenseInfo.EMail != null)
            {
                Mivolix.Logging.LogFile.WriteToLogFile("License email: " + licenseInfo.EMail, "Info");
            }
            Mivolix.Logging.LogFile.WriteToLogFile("========================================================================", "Info");
            Mivolix.Logging.LogFile.WriteToLogFile("Checking EULA consent: " + Tools.ToLocalizedYesNoString(!needToAgreeEULA), "Info");
            if (needToAgreeEULA)
            {
                FormEndUserLicenseAgreement formEndUserLicenseAgreement = new FormEndUserLicenseAgreement();
                // Only DialogResult.Yes counts as agreement. Closing the dialog any other way ends
                // startup after a message box.
                if (formEndUserLicenseAgreement.ShowDialog() == DialogResult.Yes)
                {
                    licenseInfo.AcceptEULA();
                    Mivolix.Logging.LogFile.WriteToLogFile("User agreed to EULA.", "Info");
                }
                else
                {
                    MessageBox.Show(Properties.Resources.ResourceManager.GetString("NOT_AGREED_TO_EULA"), Properties.Resources.ResourceManager.GetString("NORRELIA"));
                    Mivolix.Logging.LogFile.WriteToLogFile("Need to agree to EULA. Exiting app.", "Info");
                    start_ok = false;
                }
            }

            // Skipped when the EULA was refused. Otherwise an unpermitted status needs the key
            // dialog to return Yes, and any other result ends startup without a message.
            if ((!permitted) & start_ok)
            {
                FormLicenseKeyDialog formLicenseKeyDialog = new FormLicenseKeyDialog();
                if (formLicenseKeyDialog.ShowDialog() == DialogResult.Yes)
                {
                    Mivolix.Logging.LogFile.WriteToLogFile("Label Boost License Activated.", "Info");
                }
                else
                {
                    start_ok = false;
                }
            }

            // The configuration is retrieved a second time, and the boolean result is taken as
            // whether the service is reachable. This check runs even when start_ok is already
            // false.
            bool service_ok = configuration.Retrieve();
            Mivolix.Logging.LogFile.WriteToLogFile("Checking Label Boost Service availability: " + Tools.ToLocalizedYesNoString(service_ok), "Info");
            if (service_ok)
            {
                // The configuration is written back only after a successful retrieval.
                configuration.WriteConfiguration();
            }
            else
            {
                MessageBox.Show(Properties.Resources.ResourceManager.GetString("SERVICE_NOT_RUNNING"), Properties.Resources.ResourceManager.GetString("NORRELIA"));
                Mivolix.Logging.LogFile.WriteToLogFile("The Label Boost service seems to not be running. Exiting app.", "Info");
                start_ok = false;
            }



            // If any step above failed, the main form is never shown and Main returns, which ends
            // the process.
            if (start_ok)
            {
                Application.Run(new MainForm());
            }
        }





    }
}
