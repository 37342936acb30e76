// Stand-in for the licence server that the service asks for every key activation, trial
// activation, deactivation and offline response file. The real server can't be had here, so this
// one always refuses: no key, trial, date, setting or response file gets past it, and an
// activation stored earlier is never confirmed.
using NorreLia;

namespace LorvaLix
{
    /// <summary>
    /// The licence server as LicenseControl sees it. Every request is refused with a message.
    /// </summary>
    static class LicenseServer
    {
        private const string Refused = "The licence server refused the request.";

        public static bool Activate(LicenseInfo request, out string message)
        {
            message = Refused;
            return false;
        }

        public static bool ActivateTrial(LicenseInfo request, out string message)
        {
            message = Refused;
            return false;
        }

        public static bool Deactivate(LicenseInfo request, out string message)
        {
            message = Refused;
            return false;
        }

        public static bool CheckOfflineResponse(byte[] response, out string message)
        {
            message = Refused;
            return false;
        }

        /// <summary>
        /// Confirms that a stored activation or trial is still valid.
        /// </summary>
        public static bool Confirm(LicenseInfo stored)
        {
            return false;
        }
    }
}
