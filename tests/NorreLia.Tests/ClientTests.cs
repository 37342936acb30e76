/*
 * Drives the client's forms in-process against the shared service fixture, using the User helpers
 * to click controls by name and answer the modal dialogs each click opens. Each test either starts
 * the whole client through its non-public Main, or shows a single form and works its buttons. It
 * then checks the message-box texts that Answering returns, the dialog results and what the
 * service stores. Expected texts come from the client's resources through Resource, so the
 * assertions follow its localisation. Licence tests first delete License.json so the service
 * behaves like a fresh machine, and a test that stops the service restarts it in finally.
 */
using NorreLia;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static User;

/// <summary>
/// The client's start, its dialogs and the main window's groups, against the service.
/// </summary>
[Collection("Client")]
public class ClientTests
{
    private readonly ServiceHost m_service;

    public ClientTests(ServiceHost service)
    {
        m_service = service;
    }

    private static void RunProgramMain()
    {
        // Main is non-public and takes no arguments, so it is found by reflection and invoked with
        // null; it runs its dialogs on this thread while Answering answers them.
        typeof(FormLicenseKeyDialog).Assembly.GetType("NorreLia.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
    }

    /// <summary>
    /// A new machine: the service holds no licence state, so the EULA has not been accepted.
    /// </summary>
    private static void ForgetLicence()
    {
        File.Delete(Tools.FullFilename("License.json"));
    }

    [Fact]
    public void StartRecordsEulaConsentThenAsksForTheLicenceKey()
    {
        ForgetLicence();
        // Slot 0 receives the EULA form's caption and slot 1 the caption of the other dialog, so
        // the assertion checks which windows appeared.
        string[] shown = new string[2];
        var messages = Answering(RunProgramMain, form =>
        {
            if (form is FormEndUserLicenseAgreement)
            {
                shown[0] = form.Text;
                // Agreeing leads on to the licence key dialog, which the else branch then cancels.
                Click(form, "buttonAgree");
            }
            else
            {
                shown[1] = form.Text;
                Click(form, "buttonCancel");
            }
        });

        Assert.Equal(new[] { Resource("END_USER_LICENSE_AGREEMENT"), Resource("LICENSE_KEY") }, shown);
        // This path must show no message box at all.
        Assert.Empty(messages);
        LicenseInfo licenseInfo = new LicenseInfo();
        // After consent, the service holds a licence record with status NoLicense, and the
        // configuration can be read back.
        Assert.True(licenseInfo.Retrieve());
        Assert.Equal(LicenseInfo.LicenseStatus.NoLicense, licenseInfo.Status);
        Assert.True(Configuration.Instance.Retrieve());
    }

    [Fact]
    public void StartEndsWhenEulaIsDeclinedAndTheServiceIsDown()
    {
        // With the service down, neither configuration nor licence can be read, so Main must
        // report the declined EULA and then the missing service, in that order.
        m_service.Stop();
        try
        {
            Assert.False(Configuration.Instance.Retrieve());
            Assert.False(new LicenseInfo().Retrieve());
            var messages = Answering(RunProgramMain, form => Click(form, "buttonDecline"));
            Assert.Equal(new[] { Resource("NOT_AGREED_TO_EULA"), Resource("SERVICE_NOT_RUNNING") }, messages);
        }
        finally
        {
            m_service.Start();
        }
    }

    [Fact]
    public void KeyDialogShowsEachRefusal()
    {
        ForgetLicence();
        // Consent is given directly, so the key dialog opens in the NoLicense state.
        Assert.True(new LicenseInfo().AcceptEULA());
        // A unique path in the temp folder, deleted once the dialog has been disposed.
        string request = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".req");
        using (FormLicenseKeyDialog dialog = new FormLicenseKeyDialog())
        {
            dialog.Show();
            Assert.Equal(Resource("NoLicense"), Find<Label>(dialog, "labelStatusValue").Text);
            // An empty key gets its own message, separate from a failed activation.
            Assert.Equal(new[] { Resource("KEY_CANNOT_BE_EMPTY") }, Answering(() => Click(dialog, "buttonActivate")));
            Find<TextBox>(dialog, "textBoxKey").Text = "ABCD-1234";
            // With a key entered, activation and trial each fail against the service and report
            // with different messages.
            Assert.Equal(new[] { Resource("ACTIVATION_FAILED") }, Answering(() => Click(dialog, "buttonActivate")));
            Assert.Equal(new[] { Resource("TRIAL_ACTIVATION_FAILED") }, Answering(() => Click(dialog, "buttonStartTrial")));

            // Both file buttons open a file dialog, and the same path is typed into each, so the
            // saved request file is loaded back as a licence file and refused.
            Action<Form> pickRequestFile = form => PickFile(form, request);
            Assert.Empty(Answering(() => Click(dialog, "buttonSaveRequestFile"), pickRequestFile));
            // The request is written as indented JSON and carries the key from the text box.
            Assert.Contains("\"Key\": \"ABCD-1234\"", File.ReadAllText(request));
            Assert.Equal(new[] { Resource("OFFLINE_ACTIVATION_FAILED") }, Answering(() => Click(dialog, "buttonLoadLicenseFile"), pickRequestFile));

            // None of the refusals closes the dialog; only Cancel sets DialogResult.No.
            Assert.Equal(DialogResult.None, dialog.DialogResult);
            Click(dialog, "buttonCancel");
            Assert.Equal(DialogResult.No, dialog.DialogResult);
        }
        File.Delete(request);
    }

    [Fact]
    public void GroupsEditedInTheMainWindowReachTheService()
    {
        using (MainForm form = new MainForm())
        {
            form.Show();
            // Adds a rule named Logo. The rule editor's library button opens a second dialog,
            // where the first label is picked, and then both dialogs are confirmed. Answering
            // hands each dialog to this lambda, so it branches on the form's type.
            Action addLogoRule = () => Answering(() => Click(form, "buttonAddRule"), editor =>
            {
                if (editor is FormEnhancementRuleEditor)
                {
                    Find<TextBox>(editor, "textBoxRuleName").Text = "Logo";
                    Click(editor, "buttonLibrary");
                    Click(editor, "buttonOk");
                }
                else
                {
                    Find<ListBox>(editor, "listBoxLabels").SelectedIndex = 0;
                    Click(editor, "buttonOk");
                }
            });
            Click(form, "buttonAddGroup");
            Find<TextBox>(form, "textBoxGroupName").Text = "Christmas";
            // Or is expected to be stored as GroupConditionsOperator 1, which is checked after
            // Apply.
            Find<RadioButton>(form, "radioButtonOr").Checked = true;
            Answering(() => Click(form, "buttonAddCondition"), editor =>
            {
                Find<ComboBox>(editor, "comboBoxSelectTrigger").SelectedIndex = (int)Triggers.TEXT_EXISTS;
                // Column 1 of row 0 holds the trigger's text parameter.
                Find<DataGridView>(editor, "dataGridViewTriggerParameters").Rows[0].Cells[1].Value = "Hello";
                Click(editor, "buttonOk");
            });
            addLogoRule();
            // A new group already holds an ALWAYS condition with an empty parameter, listed before
            // the added TEXT_EXISTS condition.
            Assert.Equal(new[] { Resource("ALWAYS") + ": ", Resource("TEXT_EXISTS") + ": Hello" }, Find<ListBox>(form, "listBoxConditions").Items.Cast<string>());
            Assert.Equal(new[] { "Logo" }, Find<ListBox>(form, "listBoxRules").Items.Cast<string>());
            Click(form, "buttonAddGroup");
            Find<TextBox>(form, "textBoxGroupName").Text = "Easter";
            addLogoRule();
            Click(form, "buttonAddGroup");
            Find<TextBox>(form, "textBoxGroupName").Text = "Halloween";

            // Halloween has no rule: Apply shows why and sends nothing.
            Assert.Equal(new[] { Resource("NO_ACTIONS") }, Answering(() => Click(form, "buttonApply")));
            // Deleting Halloween and moving the selected group up must make the service store
            // Easter ahead of Christmas, as asserted below.
            Click(form, "buttonDeleteGroup");
            Click(form, "buttonMoveUp");
            // With every remaining group holding a rule, Apply sends without showing any message.
            Assert.Empty(Answering(() => Click(form, "buttonApply")));

            string groups = ServiceHost.Command("getconfig");
            Assert.True(groups.IndexOf("\"GroupName\":\"Christmas\"") > groups.IndexOf("\"GroupName\":\"Easter\""));
            Assert.DoesNotContain("Halloween", groups);
            Assert.Contains("\"GroupConditionsOperator\":1", groups);
            Assert.Contains("\"RuleName\":\"Logo\"", groups);
            // The library image picked for the rule must be named after the current printer
            // resolution.
            Assert.Contains("SecondaryLabel_" + Configuration.Instance.PrinterResolution + ".png", groups);

            // Closing with changes that were not applied asks first.
            Find<TextBox>(form, "textBoxGroupName").Text = "Spring";
            // Answering No to the unapplied-changes question keeps the form open; answering Yes
            // lets it close.
            Assert.Equal(new[] { Resource("CHANGES_NOT_APPLIED") }, Answering(form.Close, messageAnswer: DialogResult.No));
            Assert.True(form.Visible);
            Answering(form.Close, messageAnswer: DialogResult.Yes);
            Assert.False(form.Visible);
        }
    }

    [Fact]
    public void ConditionEditorTakesTriggersAndRejectsBadInput()
    {
        using (FormEnhancementConditionEditor editor = new FormEnhancementConditionEditor(null))
        {
            editor.Show();
            Find<ComboBox>(editor, "comboBoxSelectTrigger").SelectedIndex = (int)Triggers.WEEKDAY;
            // WEEKDAY with no day ticked is refused with a message prefixed by Input error.
            Assert.Equal(new[] { "Input error: " + Resource("WEEKDAY_CANNOT_BE_EMPTY") }, Answering(() => Click(editor, "buttonOk")));

            DataGridView grid = Find<DataGridView>(editor, "dataGridViewTriggerParameters");
            // Rows 1 and 5 produce Monday and Friday in the expected text below; with Not checked,
            // the condition is negated.
            grid.Rows[1].Cells[1].Value = true;
            grid.Rows[5].Cells[1].Value = true;
            Find<CheckBox>(editor, "checkBoxNot").Checked = true;
            Assert.Empty(Answering(() => Click(editor, "buttonOk")));
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal(Resource("NOT") + " " + Resource("WEEKDAY") + ": Monday,Friday", editor.GetCondition().ToString());
        }

        using (FormEnhancementConditionEditor editor = new FormEnhancementConditionEditor(null))
        {
            editor.Show();
            Find<ComboBox>(editor, "comboBoxSelectTrigger").SelectedIndex = (int)Triggers.BETWEEN_DATES;
            DataGridView grid = Find<DataGridView>(editor, "dataGridViewTriggerParameters");
            grid.Rows[0].Cells[1].Value = "not a date";
            grid.Rows[1].Cells[1].Value = "also not";
            // Both dates are invalid, but only the first message is checked, and it names the
            // first entry.
            Assert.Equal(Resource("FIRST_ENTRY_NO_VALID_DATE"), Answering(() => Click(editor, "buttonOk")).First());

            // Starting an edit on a date cell opens a calendar dialog; confirming it without a
            // change writes today's short date into the cell.
            grid.CurrentCell = grid.Rows[1].Cells[1];
            Answering(() => grid.BeginEdit(false), calendar => Click(calendar, "buttonOk"));
            Assert.Equal(DateTime.Today.ToShortDateString(), grid.Rows[1].Cells[1].Value);
        }
    }

    [Fact]
    public void RuleEditorMakesColorAndHighlightRulesAndRejectsEmptyFields()
    {
        // Both actions follow the same path: a text in the first parameter and a colour in the
        // second, which must be given as R,G,B.
        foreach (Actions action in new[] { Actions.COLOR_TEXT, Actions.HIGHLIGHT_TEXT })
        {
            using (FormEnhancementRuleEditor editor = new FormEnhancementRuleEditor(null))
            {
                editor.Show();
                Assert.Equal("Input error: " + Resource("RULENAME_CANNOT_BE_EMPTY"), Answering(() => Click(editor, "buttonOk")).Single());

                Find<TextBox>(editor, "textBoxRuleName").Text = "Red";
                ComboBox actions = Find<ComboBox>(editor, "comboBoxActions");
                // The combo box shows localised names, so the item is found through the resource
                // for the enum's name.
                actions.SelectedIndex = actions.FindStringExact(Resource(action.ToString()));
                Find<TextBox>(editor, "textBoxParameter1").Text = "Hello";
                Assert.Equal("Input error: " + Resource("ENTRY_NOT_AN_RGB_COLOR"), Answering(() => Click(editor, "buttonOk")).Single());

                // The colour dialog is reached through the modal form hosting it; choosing red and
                // returning OK must write 255,0,0 into the second parameter box.
                Answering(() => Click(editor, "buttonSelectColor"), picker =>
                {
                    ((ColorDialog)CommonDialogOf(picker)).Color = System.Drawing.Color.FromArgb(255, 0, 0);
                    picker.DialogResult = DialogResult.OK;
                });
                Assert.Equal("255,0,0", Find<TextBox>(editor, "textBoxParameter2").Text);
                Assert.Empty(Answering(() => Click(editor, "buttonOk")));
                EnhancementRule rule = editor.GetRule();
                Assert.Equal(action, rule.Action);
                Assert.Equal("Hello", rule.ActionParameter1.Value);
                Assert.Equal("255,0,0", rule.ActionParameter2.Value);
            }
        }

        using (FormEnhancementRuleEditor editor = new FormEnhancementRuleEditor(null))
        {
            editor.Show();
            Find<TextBox>(editor, "textBoxRuleName").Text = "Logo";
            // With a name but the default action left as it is, the rule is refused because no
            // image has been selected.
            Assert.Equal("Input error: " + Resource("IMAGE_NOT_SELECTED"), Answering(() => Click(editor, "buttonOk")).Single());
        }

        // The editor's group box draws its caption with or without a border.
        using (CustomGroupBox box = new CustomGroupBox { Text = "Caption", NoBorder = true, Size = new Size(200, 60) })
        using (Bitmap bitmap = new Bitmap(200, 60))
        {
            box.DrawToBitmap(bitmap, new Rectangle(0, 0, 200, 60));
            // Walks the top 20 pixel rows, using p % 200 as x and p / 200 as y, looking for any
            // opaque dark pixel, which the caption must supply even when NoBorder is set.
            Assert.Contains(Enumerable.Range(0, 200 * 20).Select(p => bitmap.GetPixel(p % 200, p / 200)), c => c.A > 0 && c.GetBrightness() < 0.4);
        }
    }

    [Fact]
    public void StripTextsWithoutAResourceEntryAreKept()
    {
        // Texts with no matching resource entry must come through localisation unchanged,
        // including drop-down items, tooltips and status items.
        ToolStripMenuItem file = new ToolStripMenuItem("File");
        file.DropDownItems.Add(new ToolStripMenuItem("Plain entry") { ToolTipText = "Plain tip" });
        using (Form form = new Form())
        using (MenuStrip menu = new MenuStrip())
        using (StatusStrip status = new StatusStrip())
        {
            menu.Items.Add(file);
            status.Items.Add("Ready");
            form.Controls.Add(menu);
            form.Controls.Add(status);
            GUITools.LocalizeControl(form);
            Assert.Equal("Ready", status.Items[0].Text);
            Assert.Equal("Plain entry", file.DropDownItems[0].Text);
            Assert.Equal("Plain tip", file.DropDownItems[0].ToolTipText);
        }
    }
}
