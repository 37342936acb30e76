/*
 * Drives the running service end to end through ServiceHost: each test sends commands or raw print
 * jobs, then checks the reply strings, the files in the service's folder and the documents
 * captured at the printer. The constructor runs before every test. It selects the test printer
 * with Active false, PrintingAppResolution 0 and PrinterResolution 200, and it clears the captured
 * printer output around that call. Tests share one service through the "Service" collection, so a
 * test that stops it starts it again. The licence test deletes the file it writes in a finally
 * block.
 */
using Newtonsoft.Json.Linq;
using NorreLia;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using Xunit;

/// <summary>
/// The service's jobs, run against LorvaLix.exe started from the build output.
/// </summary>
[Collection("Service")]
public class ServiceTests : IClassFixture<ServiceHost>
{
    /// <summary>
    /// One ServiceHost instance is shared by every test in this class; ClearPrinter and Documents
    /// act on its captured printer output.
    /// </summary>
    private readonly ServiceHost m_service;

    public ServiceTests(ServiceHost service)
    {
        m_service = service;
        m_service.ClearPrinter();
        // Resets the settings the tests change, with Active false for pass-through; fields a
        // request leaves out keep their stored values, as the later setservice calls that send
        // only Active rely on.
        Assert.Equal("success", ServiceHost.Command("setservice", "{\"SelectedPrinter\":\"" + ServiceHost.PrinterName + "\",\"Active\":false,\"PrintingAppResolution\":0,\"PrinterResolution\":200}"));
        // setservice can itself put a label-settings document on the printer, as
        // SetServiceKeepsSettingsAndSendsLabelSettingsToPrinter checks, so the capture is cleared
        // again before the test runs.
        m_service.ClearPrinter();
    }

    [Fact]
    public void StartLogsBannerAndSettingsAndSavesThem()
    {
        // The start-up log must carry the firewall result, the licence state and the configuration
        // dump, and the settings must already have been saved as NorreLia.json.
        string log = ServiceHost.Command("getlogfile");
        Assert.Contains("Firewall rule added: False", log);
        Assert.Contains("License: NoEULA", log);
        Assert.Contains("Configuration:", log);
        Assert.True(File.Exists(Tools.FullFilename("NorreLia.json")));
    }

    [Fact]
    public void PrintJobPassesThroughUnchangedInBypassAndWithoutLicence()
    {
        const string job = "^XA^FO50,50^A0N,30,30^FDHello^FS^XZ";
        ServiceHost.Print(job);
        // Exactly one document must arrive, and its bytes must match the sent job when read back
        // as ASCII.
        Assert.Equal(job, Encoding.ASCII.GetString(m_service.Documents(1).Single()));

        // Active, but the licence is not OK: still unchanged.
        m_service.ClearPrinter();
        Assert.Equal("success", ServiceHost.Command("setservice", "{\"Active\":true}"));
        // Cleared again because the setservice call just before may have sent its own document to
        // the printer.
        m_service.ClearPrinter();
        ServiceHost.Print(job);
        Assert.Equal(job, Encoding.ASCII.GetString(m_service.Documents(1).Single()));
    }

    [Fact]
    public void UnfinishedJobIsSentOnDisconnect()
    {
        // The job has no ^XZ, so the service can only tell it has ended when the connection
        // closes; the buffered bytes must then be forwarded as they are.
        ServiceHost.Print("^XA^FO10,10^FDpartial");
        Assert.Equal("^XA^FO10,10^FDpartial", Encoding.ASCII.GetString(m_service.Documents(1).Single()));
    }

    [Fact]
    public void PreDataImageIsScaledToThePrinterResolution()
    {
        // With the application at 100 and the printer at 200, images are expected to double in
        // size: the 10x4 bitmap below should arrive as 20x8.
        Assert.Equal("success", ServiceHost.Command("setservice", "{\"PrintingAppResolution\":100}"));
        m_service.ClearPrinter();
        byte[] png;
        using (Bitmap bitmap = new Bitmap(10, 4))
        using (MemoryStream stream = new MemoryStream())
        {
            bitmap.Save(stream, ImageFormat.Png);
            png = stream.ToArray();
        }
        // The header states the image's byte count, which lets the service tell where the image
        // ends and the label job begins inside one continuous stream.
        byte[] header = Encoding.ASCII.GetBytes("~DYR:LOGO,B,P," + png.Length + ",0,");
        byte[] job = Encoding.ASCII.GetBytes("^XA^FO0,0^IMR:LOGO.PNG^FS^XZ");
        ServiceHost.Print(header.Concat(png).Concat(job).ToArray());

        // The single job is expected to come out as two documents: the rewritten download first
        // and the label job second.
        byte[][] documents = m_service.Documents(2);
        string download = Encoding.ASCII.GetString(documents[0]);
        Assert.StartsWith("~DYR:LOGO,B,P,", download);
        // Finds where the image data starts inside the download by searching for its leading
        // bytes, then decodes the image from that offset.
        int imageStart = Tools.IndexOf(documents[0], new byte[] { 0x89, 0x50, 0x4E, 0x47 });
        using (Image scaled = Tools.LoadImageFromBytes(documents[0].Skip(imageStart).ToArray()))
        {
            Assert.Equal(new Size(20, 8), scaled.Size);
        }
        Assert.Equal(job, documents[1]);
    }

    [Fact]
    public void SetServiceKeepsSettingsAndSendsLabelSettingsToPrinter()
    {
        // At PrinterResolution 200, LabelWidth 2.5 gives 2.5 x 200 = 500 and LabelLength 6 gives 6
        // x 200 = 1200, the values expected after ^S(CLS,P and ^S(CLS,L in the last document.
        Assert.Equal("success", ServiceHost.Command("setservice", "{\"LabelWidth\":2.5,\"LabelLength\":6}"));
        JObject settings = JObject.Parse(ServiceHost.Command("getservice"));
        Assert.Equal(2.5, (double)settings["LabelWidth"]);
        // SelectedPrinter was not part of this request, so it must still hold the value the
        // constructor set.
        Assert.Equal(ServiceHost.PrinterName, (string)settings["SelectedPrinter"]);
        Assert.Contains("^S(CLS,L,1200^S(CLS,P,500^XZ", Encoding.ASCII.GetString(m_service.Documents(1).Last()));
        // A string given for a numeric field is refused with an error: reply.
        Assert.StartsWith("error:", ServiceHost.Command("setservice", "{\"LabelWidth\":\"wide\"}"));
    }

    [Fact]
    public void GroupsAreKeptAndLoadedAgainAtStart()
    {
        // The group has GroupConditionsOperator 1 and empty condition and rule lists; getconfig is
        // checked only for the group name.
        string groups = "[{\"GroupName\":\"Christmas\",\"GroupConditionsOperator\":1,\"GroupConditions\":[],\"Rules\":[]}]";
        Assert.Equal("success", ServiceHost.Command("setconfig", groups));
        Assert.Contains("\"GroupName\":\"Christmas\"", ServiceHost.Command("getconfig"));

        // Restarting checks that the groups were written to disk and loaded again at start, not
        // just kept in memory.
        m_service.Stop();
        m_service.Start();
        Assert.Contains("\"GroupName\":\"Christmas\"", ServiceHost.Command("getconfig"));
        Assert.StartsWith("error:", ServiceHost.Command("setconfig", "not json"));

        // A groups file holding null leaves the service with no groups, not with a broken list.
        m_service.Stop();
        // Written while the service is stopped, so the next start reads this file.
        File.WriteAllText(Tools.FullFilename("Configuration.json"), "null");
        m_service.Start();
        Assert.Equal("[]", ServiceHost.Command("getconfig"));
    }

    [Fact]
    public void EulaConsentIsRecordedAndLicenceServerRefuses()
    {
        // With no licence state, the service reports NoEULA.
        Assert.Equal("NoEULA", (string)JObject.Parse(ServiceHost.Command("getlicense"))["Status"]);
        // Activation before consent is refused.
        Assert.StartsWith("error:", ServiceHost.Command("setlicense", "{\"Status\":\"Licensed\",\"Key\":\"ABCD-1234\"}"));
        // Setting NoLicense records consent together with the given name, and the reply carries
        // the stored licence.
        JObject license = JObject.Parse(ServiceHost.Command("setlicense", "{\"Status\":\"NoLicense\",\"GivenName\":\"Ada\"}"));
        Assert.Equal("NoLicense", (string)license["Status"]);
        Assert.Equal("Ada", (string)JObject.Parse(ServiceHost.Command("getlicense"))["GivenName"]);

        // After consent, activation and trial both depend on the licence server, which refuses
        // here, so the stored status must stay NoLicense.
        Assert.StartsWith("error:", ServiceHost.Command("setlicense", "{\"Status\":\"Licensed\",\"Key\":\"ABCD-1234\"}"));
        Assert.StartsWith("error:", ServiceHost.Command("setlicense", "{\"Status\":\"TrialLicense\"}"));
        Assert.Equal("NoLicense", (string)JObject.Parse(ServiceHost.Command("getlicense"))["Status"]);

        // A key yields an activation request carrying that key, while the words trialactivation
        // and deactivate yield requests of those names.
        JObject request = JObject.Parse(ServiceHost.Command("getofflinelicense", "ABCD-1234"));
        Assert.Equal("activation", (string)request["Request"]);
        Assert.Equal("ABCD-1234", (string)request["Key"]);
        Assert.Equal("trialactivation", (string)JObject.Parse(ServiceHost.Command("getofflinelicense", "trialactivation"))["Request"]);
        Assert.Equal("deactivate", (string)JObject.Parse(ServiceHost.Command("getofflinelicense", "deactivate"))["Request"]);
        // An offline licence the server never issued is refused with a plain message rather than
        // an error: reply.
        Assert.Equal("Unable to activate offline license", ServiceHost.Command("setofflinelicense", "{\"Status\":\"Licensed\",\"Key\":\"ABCD-1234\"}"));
    }

    [Fact]
    public void LicenceStoredWithoutTheServerDoesNotEnhance()
    {
        // A licence written straight into the file without the server's involvement must not count
        // as licensed.
        File.WriteAllText(Tools.FullFilename("License.json"), "{\"Status\":\"Licensed\",\"Key\":\"ABCD-1234\"}");
        try
        {
            // Checked both in-process through LicenseControl and through the service's getlicense
            // reply.
            Assert.False(LorvaLix.LicenseControl.isLicenseOK());
            Assert.Equal("NoLicense", (string)JObject.Parse(ServiceHost.Command("getlicense"))["Status"]);
            Assert.Equal("success", ServiceHost.Command("setservice", "{\"Active\":true}"));
            // Active plus a group whose rule names Hello and Howdy; because the licence is not OK,
            // the job below must still arrive unchanged.
            Assert.Equal("success", ServiceHost.Command("setconfig", "[{\"GroupName\":\"All\",\"GroupConditions\":[{\"Trigger\":0}],\"Rules\":[{\"RuleName\":\"r\",\"Action\":2,\"ActionParameter1\":{\"Value\":\"Hello\"},\"ActionParameter2\":{\"Value\":\"Howdy\"}}]}]"));
            m_service.ClearPrinter();
            ServiceHost.Print("^XA^FO50,50^FDHello^FS^XZ");
            Assert.Equal("^XA^FO50,50^FDHello^FS^XZ", Encoding.ASCII.GetString(m_service.Documents(1).Single()));
        }
        finally
        {
            // Deleted in finally so that a failed assertion does not leave a licence file behind
            // for later tests.
            File.Delete(Tools.FullFilename("License.json"));
        }
    }

    [Fact]
    public void GetLogFileReturnsTheServiceLog()
    {
        ServiceHost.Command("getservice");
        // Each command is logged with its source address; here the log is read in-process through
        // LogFile.Retrieve rather than through getlogfile.
        Assert.Contains("Command getservice from 127.0.0.1", Mivolix.Logging.LogFile.Retrieve());
    }

    [Fact]
    public void CommandFromAnotherMachineIsRefused()
    {
        // This machine's own network address stands for another machine on the network.
        IPAddress address = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(u => u.Address)
            .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
        // Without a non-loopback IPv4 address there is nothing to test, and the test passes
        // without checking anything.
        if (address == null)
        {
            return;
        }
        Mivolix.TCP.MyTcpClient client = new Mivolix.TCP.MyTcpClient(address.ToString(), 9100);
        Assert.True(client.SendData(Tools.PackCommand("getconfig", "")));
        // The refusal reply names both the command and the sender's address.
        Assert.Equal("error: Command 'getconfig' refused from " + address, Encoding.UTF8.GetString(client.ReadData()));
        client.Close();
    }

    [Fact]
    public void UnknownCommandIsAnError()
    {
        // Unknown command names get an error reply that quotes the name.
        Assert.Equal("error: Unknown command 'printall'", ServiceHost.Command("printall"));
    }

    [Fact]
    public void ResolutionOfReceivedDataIsKept()
    {
        // The ^S(CLR,Z,600 setting in the received job is expected to be stored as
        // ReceivedDataResolution.
        ServiceHost.Print("^XA^S(CLR,Z,600^FO10,10^FDx^FS^XZ");
        // Waiting for the document first means the job has been processed before getservice is
        // asked.
        m_service.Documents(1);
        Assert.Equal(600, (int)JObject.Parse(ServiceHost.Command("getservice"))["ReceivedDataResolution"]);
    }
}
