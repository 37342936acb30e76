using Mivolix.TCP;
using NorreLia;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Starts LorvaLix.exe from the build output as a console program on port 9100, on fresh settings
/// and with its printer "TestPrinter" in a spool folder of its own, and talks to it as the client
/// does.
/// </summary>
public sealed class ServiceHost : IDisposable
{
    public const string PrinterName = "TestPrinter";
    public static readonly string OutputFolder = AppDomain.CurrentDomain.BaseDirectory;
    public readonly string SpoolFolder = Path.Combine(Path.GetTempPath(), "NorreLia-spool-" + Guid.NewGuid().ToString("N"));
    public string PrinterFolder => Path.Combine(SpoolFolder, PrinterName);
    private Process m_process;

    public ServiceHost()
    {
        foreach (string file in new[] { "License.json", "Configuration.json", "NorreLia.json" })
        {
            File.Delete(Tools.FullFilename(file));
        }
        Directory.CreateDirectory(PrinterFolder);
        Start();
    }

    public void Start()
    {
        ProcessStartInfo startInfo = new ProcessStartInfo("mono", "LorvaLix.exe console")
        {
            WorkingDirectory = OutputFolder,
            UseShellExecute = false
        };
        startInfo.EnvironmentVariables["NORRELIA_SPOOL"] = SpoolFolder;
        m_process = Process.Start(startInfo);
        for (int i = 0; i < 100; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", 9100))
                {
                    return;
                }
            }
            catch (SocketException)
            {
                Thread.Sleep(200);
            }
        }
        throw new TimeoutException("LorvaLix did not start listening on 9100");
    }

    public void Stop()
    {
        if (!m_process.HasExited)
        {
            m_process.Kill();
        }
        m_process.WaitForExit();
    }

    /// <summary>
    /// Sends a command framed by Tools.PackCommand and returns the service's reply.
    /// </summary>
    public static string Command(string command, string payload = "")
    {
        MyTcpClient client = new MyTcpClient("127.0.0.1", 9100);
        Assert.True(client.SendData(Tools.PackCommand(command, payload)));
        string reply = Encoding.UTF8.GetString(client.ReadData());
        client.Close();
        return reply;
    }

    /// <summary>
    /// Sends print data on one connection and closes it, as a printing application does.
    /// </summary>
    public static void Print(byte[] data)
    {
        using (TcpClient client = new TcpClient("127.0.0.1", 9100))
        {
            client.GetStream().Write(data, 0, data.Length);
        }
    }

    public static void Print(string data)
    {
        Print(Encoding.ASCII.GetBytes(data));
    }

    /// <summary>
    /// Waits for the printer to hold count documents and returns them in job order.
    /// </summary>
    public byte[][] Documents(int count)
    {
        for (int i = 0; i < 50 && Directory.GetFiles(PrinterFolder).Length < count; i++)
        {
            Thread.Sleep(200);
        }
        Thread.Sleep(200);
        return Directory.GetFiles(PrinterFolder)
            .OrderBy(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
            .Select(File.ReadAllBytes).ToArray();
    }

    public void ClearPrinter()
    {
        foreach (string file in Directory.GetFiles(PrinterFolder))
        {
            File.Delete(file);
        }
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(SpoolFolder, true);
    }
}
