using Mivolix.Logging;
using Mivolix.TCP;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.IO;
using System.Text;

namespace NorreLia
{
  public partial class LicenseInfo
  {
    /// <summary>
    /// Values count up from zero: NoEULA 0, NoLicense 1, TrialLicense 2, DeadTrial 3, Licensed 4.
    /// </summary>
    public enum LicenseStatus
    {
      NoEULA = 0x0000,
      NoLicense,
      TrialLicense,
      DeadTrial,
      Licensed,
    }

    public string Key;
    public string BusinessName;
    public string GivenName;
    public string FamilyName;
    public string EMail;
    public string Country;
    public string State;
    public int TrialDaysRemaining;
    public bool UpdatesAndOffers;
    /// <summary>
    /// Serialized as the member name, e.g. "TrialLicense" rather than 2, in both directions.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public LicenseStatus Status;

    /// <summary>
    /// Starting at NoEULA means AcceptEULA is the only transition whose status check passes until
    /// Retrieve or Apply loads another status.
    /// </summary>
    public LicenseInfo()
    {
      Key = null;
      BusinessName = null;
      GivenName = null;
      FamilyName = null;
      EMail = null;
      Country = "United States";
      State = null;
      TrialDaysRemaining = 0;
      UpdatesAndOffers = false;
      Status = LicenseStatus.NoEULA;
    }

    public bool Apply()
    {
      LogFile.WriteToLogFile("LicenseInfo.Apply(" + Status.ToString() + ")", "Info");
      try
      {
        // Create the request with a JSON section, to identify what command and the parameters
        byte[] bufferRequest = Tools.PackCommand("setLicense", JsonConvert.SerializeObject(this, Formatting.None));
        MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);
        if (!client.SendData(bufferRequest)) return false;
        byte[] bytes = client.ReadData();
        if (bytes == null) return false;
        string s = Encoding.UTF8.GetString(bytes);
        // A reply counts as success only if it starts with "{" and ends with "}". PopulateObject
        // overwrites just the fields present in that JSON. Any other text is logged as the
        // service's error message.
        if (s.StartsWith("{") && s.EndsWith("}"))
        {   // populate our object from the returned JSON
          JsonConvert.PopulateObject(s, this);
          return true;
        }
        LogFile.WriteToLogFile("Service setLicense error: " + s, "Error");
      }
      catch (Exception ex)
      {
        LogFile.WriteToLogFile("Service setLicense exception: " + ex.Message, "Error");
      }
      // Reached only after a non-JSON reply or an exception, so the service's view replaces the
      // Status the caller set. A send failure or null reply returns earlier, leaving that locally
      // changed Status in place.
      Retrieve();
      return false;
    }

    public bool Retrieve()
    {
      try
      {
        // getLicense takes an empty parameter string.
        byte[] bufferRequest = Tools.PackCommand("getLicense", "");
        MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);
        if (!client.SendData(bufferRequest)) return false;
        byte[] bytes = client.ReadData();
        if (bytes == null) return false;
        string s = Encoding.UTF8.GetString(bytes);
        if (s.StartsWith("{") && s.EndsWith("}"))
        {
          JsonConvert.PopulateObject(s, this);
          LogFile.WriteToLogFile("LicenseInfo.Retrieve(" + Status.ToString() + ")", "Info");
          return true;
        }
        LogFile.WriteToLogFile("Service getLicense error: " + s, "Error");
      }
      catch (Exception e)
      {
        LogFile.WriteToLogFile("Service getLicense exception: " + e.Message, "Error");
      }
      return false;
    }

    public static byte[] GetOfflineTrialActivation()
    {
      return GetOfflineRequest("trialactivation");
    }

    public static byte[] GetOfflineDeactivation()
    {
      return GetOfflineRequest("deactivate");
    }

    public byte[] GetOfflineActivation()
    {
      // A null or empty Key falls back to "trialactivation" in GetOfflineRequest.
      return GetOfflineRequest(this.Key);
    }

    public static byte[] GetOfflineRequest(string key)
    {
      // This empty array is returned on send failure, null reply or exception, so callers detect
      // failure by a zero length.
      byte[] buffer = new byte[0];
      if (string.IsNullOrEmpty(key)) key = "trialactivation";
      LogFile.WriteToLogFile("LicenseInfo.GetOfflineRequest(" + key + ")", "Info");
      try
      {
        byte[] bufferRequest = Tools.PackCommand("getofflinelicense", key);
        MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);
        if (!client.SendData(bufferRequest)) return buffer;
        byte[] bytes = client.ReadData();
        if (bytes == null) return buffer;
        // WARNING: these are binary payload 
        if (bytes.Length == 0)
        {
          LogFile.WriteToLogFile("LicenseInfo.GetOfflineRequest(" + key + ") error", "Error");
        }
        buffer = bytes;
      }
      catch (Exception e)
      {
        LogFile.WriteToLogFile("LicenseInfo.GetOfflineRequest(" + key + ") exception: " + e.Message, "Error");
      }
      return buffer;
    }

    public bool ActivateOffline(string offlineFile)
    {
      try
      {
        // A missing file fails without contacting the service.
        if (!File.Exists(offlineFile))
        {
          LogFile.WriteToLogFile("LicenseInfo.ActivateOffline(" + offlineFile + ") file doesn't exist", "Error");
          return false;
        }
        byte[] file = File.ReadAllBytes(offlineFile);
        // The file's bytes are sent unchanged as the command parameter.
        byte[] bufferRequest = Tools.PackCommand("setofflinelicense", file);
        MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);
        if (!client.SendData(bufferRequest)) return false;
        byte[] bytes = client.ReadData();
        if (bytes == null) return false;
        string s = Encoding.UTF8.GetString(bytes);
        if (s.StartsWith("{") && s.EndsWith("}"))
        {
          JsonConvert.PopulateObject(s, this);
          LogFile.WriteToLogFile("LicenseInfo.ActivateOffline(" + offlineFile + ") = " + Status.ToString(), "Info");
          return true;
        }
        LogFile.WriteToLogFile("LicenseInfo.ActivateOffline(" + offlineFile + ") error: " + s, "Error");
      }
      catch (Exception e)
      {
        LogFile.WriteToLogFile("LicenseInfo.ActivateOffline(" + offlineFile + ") exception: " + e.Message, "Error");
      }
      return false;
    }

    public bool AcceptEULA()
    {
      // Allowed only from NoEULA; on success the status becomes NoLicense.
      if (Status != LicenseStatus.NoEULA) return false;
      Status = LicenseStatus.NoLicense;
      // Preserve any name, etc, we had user information retrieved
      return Apply();
    }

    public bool ActivateLicense()
    {
      // Allowed from NoLicense, TrialLicense or DeadTrial. A Licensed or NoEULA status returns
      // false without contacting the service.
      if(Status != LicenseStatus.NoLicense && Status != LicenseStatus.TrialLicense && Status != LicenseStatus.DeadTrial) return false;
      Status = LicenseStatus.Licensed;
      // Preserve any name, etc, we had user information retrieved
      return Apply();
    }

    public bool ActivateTrialLicense()
    {
      // Only NoLicense may start a trial, so DeadTrial cannot start a new one.
      if (Status != LicenseStatus.NoLicense) return false;
      Status = LicenseStatus.TrialLicense;
      // Preserve any name, etc, we had user information retrieved
      return Apply();
    }

    public bool DeactivateLicense()
    {
      // Can de-activate some form of license or a trial license - should not be EULA accepted / unlicensed
      if (Status != LicenseStatus.Licensed && Status != LicenseStatus.TrialLicense) return false;
      // The commonly used notion of deactivating a license is to remove the current one and return to unlicensed
      Status = LicenseStatus.NoLicense;
      // Preserve any name, etc, we had user information retrieved
      return Apply();
    }
  }
}
