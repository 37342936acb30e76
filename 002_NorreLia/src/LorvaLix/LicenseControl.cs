using Mivolix.Logging;
using Newtonsoft.Json;
using NorreLia;
using System;
using System.Text;

namespace LorvaLix
{
    /// <summary>
    /// Keeps the licence state in the settings folder and asks the licence server for every
    /// activation, trial and deactivation, and to check an offline response file.
    /// </summary>
    static class LicenseControl
    {
        #region Private Data
        private const string LicenseFileName = "License.json";
        #endregion

        #region Licence State
        /// <summary>
        /// Loads the stored licence state into licenseInfo. A stored activation or trial counts
        /// only while the licence server confirms it; otherwise the state falls back to NoLicense.
        /// </summary>
        public static void GetLicenseInfo(ref LicenseInfo licenseInfo)
        {
            Tools.Load<LicenseInfo>(LicenseFileName, ref licenseInfo);
            if ((licenseInfo.Status == LicenseInfo.LicenseStatus.Licensed || licenseInfo.Status == LicenseInfo.LicenseStatus.TrialLicense)
                && !LicenseServer.Confirm(licenseInfo))
            {
                licenseInfo.Status = LicenseInfo.LicenseStatus.NoLicense;
            }
        }

        /// <summary>
        /// True only for a confirmed Licensed or TrialLicense state.
        /// </summary>
        public static bool isLicenseOK()
        {
            LicenseInfo licenseInfo = new LicenseInfo();
            GetLicenseInfo(ref licenseInfo);
            return licenseInfo.Status == LicenseInfo.LicenseStatus.Licensed || licenseInfo.Status == LicenseInfo.LicenseStatus.TrialLicense;
        }

        public static bool SaveLicenseInfo(LicenseInfo licenseInfo)
        {
            return Tools.Save(licenseInfo, LicenseFileName);
        }
        #endregion

        #region Licence Server Requests
        /// <summary>
        /// Activates request.Key; on success the key and status are stored. Returns false with the
        /// server's message when refused.
        /// </summary>
        public static bool Activate(LicenseInfo request, out string message)
        {
            return Store(LicenseServer.Activate(request, out message), request, LicenseInfo.LicenseStatus.Licensed);
        }

        public static bool ActivateTrial(LicenseInfo request, out string message)
        {
            return Store(LicenseServer.ActivateTrial(request, out message), request, LicenseInfo.LicenseStatus.TrialLicense);
        }

        public static bool Deactivate(LicenseInfo request, out string message)
        {
            return Store(LicenseServer.Deactivate(request, out message), request, LicenseInfo.LicenseStatus.NoLicense);
        }

        /// <summary>
        /// Takes a response file from the licence server (the stored licence as JSON) once the
        /// server has checked it.
        /// </summary>
        public static bool ActivateOffline(byte[] response)
        {
            if (!LicenseServer.CheckOfflineResponse(response, out string message))
            {
                LogFile.WriteToLogFile("ActivateOffline: " + message, "Error");
                return false;
            }
            LicenseInfo licenseInfo = JsonConvert.DeserializeObject<LicenseInfo>(Encoding.UTF8.GetString(response));
            return SaveLicenseInfo(licenseInfo);
        }

        /// <summary>
        /// Builds the offline request file for request: a licence key, "trialactivation" or
        /// "deactivate". The file is carried to the licence server, which answers with a response
        /// file for ActivateOffline. Returns an empty array when the request cannot be built.
        /// </summary>
        public static byte[] GetOffline(string request)
        {
            try
            {
                LicenseInfo licenseInfo = new LicenseInfo();
                GetLicenseInfo(ref licenseInfo);
                string type = (request == "trialactivation" || request == "deactivate") ? request : "activation";
                var offlineRequest = new
                {
                    Product = typeof(LicenseInfo).Namespace,
                    Request = type,
                    Key = (type == "activation") ? request : licenseInfo.Key,
                    Machine = Environment.MachineName,
                    licenseInfo.BusinessName,
                    licenseInfo.GivenName,
                    licenseInfo.FamilyName,
                    licenseInfo.EMail,
                    licenseInfo.Country,
                    licenseInfo.State,
                    Created = DateTime.UtcNow
                };
                return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(offlineRequest, Formatting.Indented));
            }
            catch (Exception ex)
            {
                LogFile.WriteToLogFile("GetOffline exception: " + ex.Message, "Error");
                return new byte[0];
            }
        }
        #endregion

        #region Utility Methods
        private static bool Store(bool accepted, LicenseInfo request, LicenseInfo.LicenseStatus status)
        {
            if (accepted)
            {
                request.Status = status;
                SaveLicenseInfo(request);
            }
            return accepted;
        }
        #endregion
    }
}
