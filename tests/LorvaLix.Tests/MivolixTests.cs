/*
 * Runs the Mivolix connections, printer helpers, log and TCP classes against local peers: loopback
 * listeners stand in for network printers and a temporary spool folder for the printer spooler.
 * Each test gets its own folder, named by a new GUID, pointed to by NORRELIA_SPOOL and deleted in
 * Dispose; LocalPrinter is the one printer folder made, and tests expect NoSuchPrinter to fail.
 */
using Mivolix.Connection;
using Mivolix.Logging;
using Mivolix.TCP;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;

/// <summary>
/// The library's jobs, each run as its caller runs it. In the service's collection,
/// because EscPos needs port 9100 and the spooler stand-in reads the process environment.
/// </summary>
[Collection("Service")]
public class MivolixTests : IDisposable
{
    private readonly string m_spoolFolder = Path.Combine(Path.GetTempPath(), "NorreLia-spool-" + Guid.NewGuid().ToString("N"));

    public MivolixTests()
    {
        Directory.CreateDirectory(Path.Combine(m_spoolFolder, "LocalPrinter"));
        // Tests of one xUnit collection run one at a time, so this process-wide variable is not
        // changed under another test of the collection.
        Environment.SetEnvironmentVariable("NORRELIA_SPOOL", m_spoolFolder);
    }

    public void Dispose()
    {
        Directory.Delete(m_spoolFolder, true);
    }

    private static AConnection Load(string xml)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(xml);
        // AConnection.Load picks the class from the Type attribute and returns null for an unknown
        // type or missing settings.
        return AConnection.Load(document.DocumentElement);
    }

    private string[] PrinterDocuments()
    {
        // Sorted by file name, so documents compare in the order they were spooled.
        return Directory.GetFiles(Path.Combine(m_spoolFolder, "LocalPrinter")).OrderBy(f => f).Select(File.ReadAllText).ToArray();
    }

    [Fact]
    public void LoadBuildsTheConnectionNamedByType()
    {
        // Type matching ignores case (ethernet); Ethernet without Port and Serial without BaudRate
        // and its other settings give null.
        Assert.IsType<ConnectionEthernet>(Load("<Connection Type=\"ethernet\" Name=\"Net\" IP=\"127.0.0.1\" Port=\"9100\"/>"));
        Assert.IsType<ConnectionSerial>(Load("<Connection Type=\"Serial\" Port=\"/dev/ttyS0\" BaudRate=\"9600\" DataBits=\"8\" StopBit=\"1\"/>"));
        Assert.IsType<ConnectionAPD>(Load("<Connection Type=\"APD\" PrinterName=\"LocalPrinter\"/>"));
        Assert.Null(Load("<Connection Type=\"OPOS\"/>"));
        Assert.Null(Load("<Connection Type=\"Ethernet\" IP=\"127.0.0.1\"/>"));
        Assert.Null(Load("<Connection Type=\"Serial\" Port=\"/dev/ttyS0\"/>"));
    }

    [Fact]
    public void EthernetSendsToTheListener()
    {
        // Port 0 lets the system choose a free port, read back from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        AConnection connection = Load("<Connection Type=\"Ethernet\" IP=\"127.0.0.1\" Port=\"" + ((IPEndPoint)listener.LocalEndpoint).Port + "\"/>");
        Assert.True(connection.Connect());
        Assert.True(connection.Send(Encoding.ASCII.GetBytes("^XA^XZ")));
        Assert.True(connection.Disconnect());
        // Accepted only after Disconnect: the connection already waits in the listener's backlog,
        // and ReadToEnd ends once the client has closed.
        using (TcpClient peer = listener.AcceptTcpClient())
        using (StreamReader reader = new StreamReader(peer.GetStream()))
        {
            Assert.Equal("^XA^XZ", reader.ReadToEnd());
        }
        listener.Stop();
        Assert.False(connection.Send(new byte[1]));

        // A printer that drops the connection makes Send fail, not throw.
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        connection = Load("<Connection Type=\"Ethernet\" IP=\"127.0.0.1\" Port=\"" + ((IPEndPoint)listener.LocalEndpoint).Port + "\"/>");
        Assert.True(connection.Connect());
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            // Linger on with timeout 0 makes closing the peer send a reset instead of a normal
            // close.
            peer.Client.LingerState = new LingerOption(true, 0);
        }
        listener.Stop();
        Thread.Sleep(200);
        bool sent = true;
        // The first sends after the reset may still be buffered locally, so up to five 1024-byte
        // sends are tried until one fails.
        for (int i = 0; i < 5 && sent; i++)
        {
            sent = connection.Send(new byte[1024]);
        }
        Assert.False(sent);
        Assert.True(connection.Disconnect());
    }

    [Fact]
    public void SerialReportsAPortThatCannotOpen()
    {
        AConnection connection = Load("<Connection Type=\"Serial\" Port=\"/nonexistent/ttyS9\" BaudRate=\"9600\" Parity=\"Even\" DataBits=\"8\" StopBit=\"1\" HandShake=\"DTR\"/>");
        // Connect fails on a port path that does not exist, Send then fails too, and Disconnect
        // still reports true.
        Assert.False(connection.Connect());
        Assert.False(connection.Send(new byte[1]));
        Assert.True(connection.Disconnect());
    }

    [Fact]
    public void APDSendsThroughTheSpooler()
    {
        AConnection connection = Load("<Connection Type=\"APD\" PrinterName=\"LocalPrinter\"/>");
        Assert.True(connection.Connect());
        Assert.True(connection.Send(Encoding.ASCII.GetBytes("^XA^FDapd^FS^XZ")));
        // The spooler leaves one file holding exactly the sent bytes.
        Assert.Equal(new[] { "^XA^FDapd^FS^XZ" }, PrinterDocuments());
        Assert.False(Load("<Connection Type=\"APD\" PrinterName=\"NoSuchPrinter\"/>").Send(new byte[1]));
    }

    [Fact]
    public void EscPosTalksToAPeerOnPort9100()
    {
        Mivolix.EscPos.EscPos printer = new Mivolix.EscPos.EscPos("127.0.0.1");
        // With nothing listening on 9100 openPrinter returns -1; 0 means success.
        Assert.Equal(-1, printer.openPrinter());

        TcpListener listener = new TcpListener(IPAddress.Loopback, 9100);
        listener.Start();
        printer = new Mivolix.EscPos.EscPos("127.0.0.1");
        Assert.Equal(0, printer.openPrinter());
        using (TcpClient peer = listener.AcceptTcpClient())
        {
            Assert.Equal(0, printer.sendData(new byte[] { 0x1B, 0x40 }));
            byte[] received = new byte[2];
            // sendData returns 0 and the peer receives both bytes unchanged; receiveData returns
            // the number of bytes read, here 1.
            Assert.Equal(2, peer.GetStream().Read(received, 0, 2));
            Assert.Equal(new byte[] { 0x1B, 0x40 }, received);
            peer.GetStream().Write(new byte[] { 0x12 }, 0, 1);
            Assert.Equal(1, printer.receiveData(out byte[] reply));
            Assert.Equal(0x12, reply[0]);
        }
        printer.closePrinter();
        listener.Stop();
        // After closePrinter, sendData returns -1.
        Assert.Equal(-1, printer.sendData(new byte[1]));
    }

    [Fact]
    public void RawPrinterHelperWritesJobsAndDeletesThemAll()
    {
        foreach (string job in new[] { "first", "second" })
        {
            // ANSI marshalling gives one byte per ASCII character, so job.Length is the byte
            // count; the memory is freed after each send.
            IntPtr bytes = Marshal.StringToCoTaskMemAnsi(job);
            Assert.True(RawPrinterHelper.SendBytesToPrinter("LocalPrinter", bytes, job.Length));
            Marshal.FreeCoTaskMem(bytes);
        }
        Assert.Equal(new[] { "first", "second" }, PrinterDocuments());
        Assert.False(RawPrinterHelper.SendBytesToPrinter("NoSuchPrinter", IntPtr.Zero, 0));

        // DeleteAllJobs clears every document in the printer's folder.
        RawPrinterHelper.DeleteAllJobs("LocalPrinter");
        Assert.Empty(PrinterDocuments());
    }

    [Fact]
    public void LogFileWritesTheFileAndTheDelegate()
    {
        List<string> shown = new List<string>();
        LogFile.AddLogDelegate(shown.Add);
        // The GUID keeps these lines apart from other runs' entries in the shared log file.
        string id = Guid.NewGuid().ToString("N");
        LogFile.WriteToLogFile("shown " + id);
        // @ lines go to the file but reach the delegate only while LogVerbose is set, then
        // prefixed with ThreadID= and without the @; # lines reach only the delegate, with the #
        // kept.
        LogFile.WriteToLogFile("@quiet " + id);
        LogFile.WriteToLogFile("#screen only " + id);
        LogFile.LogVerbose = true;
        LogFile.WriteToLogFile("@verbose " + id);
        LogFile.LogVerbose = false;

        Assert.Contains("shown " + id, shown);
        Assert.DoesNotContain(shown, s => s.Contains("quiet " + id));
        Assert.Contains("#screen only " + id, shown);
        Assert.Contains(shown, s => s.StartsWith("ThreadID=") && s.EndsWith(" - verbose " + id));

        string log = LogFile.GetCurrentLogFile();
        Assert.Contains("shown " + id, log);
        Assert.Contains("quiet " + id, log);
        Assert.DoesNotContain("screen only " + id, log);
    }

    [Fact]
    public void ClientReadsTheListenersWholeReply()
    {
        // The delegate gets the data, its length and the sender's address and returns the reply,
        // or null when the data is null.
        MyTcpListener listener = new MyTcpListener(9101, true);
        listener.SetDataDelegate((data, length, from) => data == null ? null : Encoding.ASCII.GetBytes("reply to " + Encoding.ASCII.GetString(data, 0, length) + " from " + from));
        listener.Start();
        // Gives the listener time to start accepting before the client connects.
        Thread.Sleep(300);
        MyTcpClient client = new MyTcpClient("127.0.0.1", 9101);
        Assert.True(client.SendData(Encoding.ASCII.GetBytes("hello")));
        Assert.Equal("reply to hello from 127.0.0.1", Encoding.ASCII.GetString(client.ReadData()));
        client.Close();
        listener.Stop();
        Assert.False(listener.IsAlive());

        MyTcpClient nobody = new MyTcpClient("127.0.0.1", 9102);
        // Nothing listens on 9102, so SendData fails and ReadData returns null.
        Assert.False(nobody.SendData(new byte[1]));
        Assert.Null(nobody.ReadData());
    }
}
