/*
 * UI tests that open MainForm windows against the LorvaLix service started by the shared
 * ServiceHost, using helpers from User to find controls, click them, and answer dialogs. Each test
 * compares what the window shows, or the list of message texts Answering returns, with the
 * expected resource strings. Temp files get fresh GUID names and are deleted afterwards. Service
 * state such as the printer's spool folder and settings carries over between tests, so a test
 * empties the spool before it checks printed output.
 */
using Mivolix.Logging;
using Newtonsoft.Json.Linq;
using NorreLia;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static User;

/// <summary>
/// The main window's file, service settings, licence, log and printer-queue jobs,
/// with the window created behind the licence check.
/// </summary>
[Collection("Client")]
public class MainFormTests
{
    /// <summary>
    /// Collection fixture that xUnit passes in, so every test in the "Client" collection talks to
    /// the same running service.
    /// </summary>
    private readonly ServiceHost m_service;

    public MainFormTests(ServiceHost service)
    {
        m_service = service;
    }

    /// <summary>
    /// Searches only the drop-down items of top-level menus, not deeper submenus; Single throws
    /// unless exactly one item has the name.
    /// </summary>
    private static ToolStripMenuItem MenuItem(MainForm form, string name)
    {
        return (ToolStripMenuItem)form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Name == name);
    }

    /// <summary>
    /// Shows the form, then selects the tab page with the given name; the caller owns the form and
    /// must dispose it.
    /// </summary>
    private static MainForm ShowMainForm(string tabPage)
    {
        MainForm form = new MainForm();
        form.Show();
        Find<TabControl>(form, "tabControlMain").SelectedTab = Find<TabPage>(form, tabPage);
        return form;
    }

    [Fact]
    public void GroupsFileSavedAndOpenedAgainHoldsTheSameGroups()
    {
        // A GUID file name keeps runs from colliding in the shared temp folder.
        string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".json");
        using (MainForm form = new MainForm())
        {
            form.Show();
            Click(form, "buttonAddGroup");
            Find<TextBox>(form, "textBoxGroupName").Text = "Saved group";
            Answering(() => MenuItem(form, "toolStripMenuItemSave").PerformClick(), dialog => PickFile(dialog, fileName));
            Assert.Equal(fileName, Configuration.Instance.LastEnhancementConfig);
            // Answers any message box that closing raises with Yes so the form can close.
            Answering(form.Close, messageAnswer: DialogResult.Yes);
        }
        // A second window opens the saved file, so the groups must come from disk rather than from
        // the first window.
        using (MainForm form = new MainForm())
        {
            form.Show();
            Answering(() => MenuItem(form, "toolStripMenuItemOpen").PerformClick(), dialog => PickFile(dialog, fileName));
            Assert.Contains("Saved group", Find<ListBox>(form, "listBoxGroups").Items.Cast<string>());

            // Unreadable content must give exactly one LOAD_FAILED message.
            File.WriteAllText(fileName, "not a groups file");
            Assert.Equal(new[] { Resource("LOAD_FAILED") }, Answering(() => MenuItem(form, "toolStripMenuItemOpen").PerformClick(), dialog => PickFile(dialog, fileName)));
            // A file holding null is refused too, and the groups shown stay usable.
            File.WriteAllText(fileName, "null");
            Assert.Equal(new[] { Resource("LOAD_FAILED") }, Answering(() => MenuItem(form, "toolStripMenuItemOpen").PerformClick(), dialog => PickFile(dialog, fileName)));
            // After the failed loads, adding a group must still work and the earlier group must
            // still be listed.
            Click(form, "buttonAddGroup");
            Assert.Contains("Saved group", Find<ListBox>(form, "listBoxGroups").Items.Cast<string>());
            Answering(form.Close, messageAnswer: DialogResult.Yes);
        }
        File.Delete(fileName);
    }

    [Fact]
    public void ServiceSettingsReachTheServiceAndThePrinter()
    {
        using (MainForm form = ShowMainForm("tabPageService"))
        {
            // Uses the service's test printer so the output lands in ServiceHost.PrinterFolder.
            Find<ComboBox>(form, "comboBoxPrinter").Text = ServiceHost.PrinterName;
            Find<TextBox>(form, "textBoxLabelWidth").Text = "x";
            Assert.Equal(new[] { Resource("ENTRY_NOT_A_NUMBER") }, Answering(() => Click(form, "buttonApplyService")));

            // Empties the spool so Documents(1) sees only what this apply sends.
            m_service.ClearPrinter();
            Find<TextBox>(form, "textBoxLabelWidth").Text = "3";
            Find<TextBox>(form, "textBoxLabelLength").Text = "5";
            Find<ComboBox>(form, "comboBoxPrinterResolution").Text = "300";
            Find<CheckBox>(form, "checkBoxActive").Checked = true;
            Assert.Empty(Answering(() => Click(form, "buttonApplyService")));

            // Reads the settings back from the service instead of from the form.
            JObject settings = JObject.Parse(ServiceHost.Command("getservice"));
            Assert.Equal(ServiceHost.PrinterName, (string)settings["SelectedPrinter"]);
            Assert.Equal(3.0, (double)settings["LabelWidth"]);
            Assert.Equal(300, (int)settings["PrinterResolution"]);
            Assert.True((bool)settings["Active"]);
            // Label values are multiplied by the resolution: length 5 × 300 = 1500 and width 3 ×
            // 300 = 900.
            Assert.Equal("^XA^S(CLR,R,300^S(CLR,P,300^S(CLR,Z,300^S(CLS,L,1500^S(CLS,P,900^XZ", System.Text.Encoding.ASCII.GetString(m_service.Documents(1).Single()));
        }
    }

    [Fact]
    public void LicenceStatusDeactivationRefusalAndRequestFile()
    {
        string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".req");
        using (MainForm form = ShowMainForm("tabPageLicense"))
        {
            // The expected status is read on its own and mapped through Resource, the same way the
            // label is.
            LicenseInfo licenseInfo = new LicenseInfo();
            licenseInfo.Retrieve();
            Assert.Equal(Resource(licenseInfo.Status.ToString()), Find<Label>(form, "labelLicenseStatusValue").Text);
            // On the fresh settings ServiceHost starts with, deactivation must be refused with one
            // message.
            Assert.Equal(new[] { Resource("DEACTIVATION_FAILED") }, Answering(() => Click(form, "buttonDeactivate")));

            Answering(() => Click(form, "buttonSaveDeactivationRequest"), dialog => PickFile(dialog, fileName));
            Assert.Equal("deactivate", (string)JObject.Parse(File.ReadAllText(fileName))["Request"]);

            // A one-slot array lets the lambda hand back the name of the dialog type it was given.
            string[] opened = new string[1];
            Answering(() => Click(form, "buttonLicenseKey"), dialog =>
            {
                opened[0] = dialog.GetType().Name;
                Click(dialog, "buttonCancel");
            });
            Assert.Equal(nameof(FormLicenseKeyDialog), opened[0]);
        }
        File.Delete(fileName);
    }

    [Fact]
    public void ServiceLogAndLastLogLineAreShown()
    {
        using (MainForm form = ShowMainForm("tabPageLog"))
        {
            // Sends a command so that the service writes a log line the refresh can show.
            ServiceHost.Command("getservice");
            Button refresh = Find<Button>(form, "buttonRefreshLog");
            Assert.True(refresh.Parent.ClientRectangle.Contains(refresh.Bounds) && !refresh.Bounds.IntersectsWith(Find<ListBox>(form, "listBoxLog").Bounds), "The Refresh button is covered or outside its tab page");
            refresh.PerformClick();
            Assert.Contains(Find<ListBox>(form, "listBoxLog").Items.Cast<string>(), line => line.EndsWith("Command getservice from 127.0.0.1 -> ''"));

            // Join makes sure the line is written before DoEvents lets the form handle pending
            // messages, and only then is the status label read.
            Thread writer = new Thread(() => LogFile.WriteToLogFile("Written on another thread"));
            writer.Start();
            writer.Join();
            Application.DoEvents();
            Assert.Equal("Written on another thread", form.MainMenuStrip.Parent.Controls.OfType<StatusStrip>().Single().Items["toolStripStatusLabelDataReceived"].Text);
        }
    }

    [Fact]
    public void PrinterQueueShowsWhatInstallAndRemoveReturn()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            // Installing the queue must report a single message starting with "ERROR: ", and
            // removing it a single empty one.
            Assert.StartsWith("ERROR: ", Answering(() => MenuItem(form, "toolStripMenuItemInstallPrinterQueue").PerformClick()).Single());
            Assert.Equal(new[] { "" }, Answering(() => MenuItem(form, "toolStripMenuItemRemovePrinterQueue").PerformClick()));
        }
    }
}
