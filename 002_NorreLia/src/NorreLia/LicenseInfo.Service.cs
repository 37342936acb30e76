using LorvaLix;
using Mivolix.Logging;
using Newtonsoft.Json;
using System;
using System.Text;

namespace NorreLia
{
    /// <summary>
    /// The service's side of LicenseInfo: the setlicense and getlicense commands.
    /// </summary>
    public partial class LicenseInfo
    {
        /// <summary>
        /// The licence state that the service holds.
        /// </summary>
        public static LicenseInfo GetLicenseInfo()
        {
            LicenseInfo licenseInfo = new LicenseInfo();
            LicenseControl.GetLicenseInfo(ref licenseInfo);
            return licenseInfo;
        }

        /// <summary>
        /// Takes the client's requested LicenseInfo (JSON). From NoEULA to NoLicense is the EULA
        /// consent, recorded here; a request for Licensed or TrialLicense, and from Licensed or
        /// TrialLicense back to NoLicense, goes through LicenseControl to the licence server. The
        /// name and address fields of the request are kept either way. Returns the resulting
        /// LicenseInfo as JSON, or an error text when the change is refused.
        /// </summary>
        public static string SetLicenseInfo(byte[] licenseInfo)
        {
            try
            {
                LicenseInfo request = JsonConvert.DeserializeObject<LicenseInfo>(Encoding.UTF8.GetString(licenseInfo));
                LicenseInfo current = GetLicenseInfo();
                current.BusinessName = request.BusinessName;
                current.GivenName = request.GivenName;
                current.FamilyName = request.FamilyName;
                current.EMail = request.EMail;
                current.Country = request.Country;
                current.State = request.State;
                current.UpdatesAndOffers = request.UpdatesAndOffers;

                string message = null;
                bool accepted = false;
                if (current.Status == LicenseStatus.NoEULA)
                {
                    accepted = (request.Status == LicenseStatus.NoLicense);
                    if (accepted)
                    {
                        current.Status = LicenseStatus.NoLicense;
                        LicenseControl.SaveLicenseInfo(current);
                    }
                    message = "the EULA has not been accepted";
                }
                else if (request.Status == LicenseStatus.Licensed)
                {
                    accepted = LicenseControl.Activate(request, out message);
                }
                else if (request.Status == LicenseStatus.TrialLicense)
                {
                    accepted = LicenseControl.ActivateTrial(request, out message);
                }
                else if (request.Status == LicenseStatus.NoLicense && (current.Status == LicenseStatus.Licensed || current.Status == LicenseStatus.TrialLicense))
                {
                    accepted = LicenseControl.Deactivate(request, out message);
                }
                else
                {
                    message = "unsupported licence change from " + current.Status.ToString() + " to " + request.Status.ToString();
                }

                if (!accepted)
                {
                    LicenseControl.SaveLicenseInfo(current);
                    LogFile.WriteToLogFile("SetLicenseInfo refused: " + message, "Error");
                    return "error: " + message;
                }
                return JsonConvert.SerializeObject(GetLicenseInfo(), Formatting.None);
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message;
            }
        }
    }
}
