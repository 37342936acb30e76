/*
 * Runs the configuration window: it edits an in-memory list of enhancement groups, each with an
 * AND or OR operator, conditions and rules, and hands them on through Apply, while also editing
 * the shared Configuration, the licence and the log view. The group list box mirrors m_groups
 * index for index, and SelectedGroup turns the list's selection into a group. ShowGroups and
 * ShowGroup redraw the controls from the data with m_updating set, so the change handlers, which
 * write edits back into the selected group, ignore the events that redrawing raises. Loading or
 * saving a groups file records its path as LastEnhancementConfig and writes the configuration at
 * once.
 */
using Mivolix.Logging;
using System;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// The main window: the enhancement groups kept by the service, the groups file, the service
    /// settings, the licence, the service's log and the printer queue.
    /// </summary>
    public partial class MainForm : Form
    {
        #region Private Data
        /// <summary>
        /// Indexed in step with listBoxGroups; every change to its order or count is followed by
        /// ShowGroups so the two stay aligned.
        /// </summary>
        private EnhancementGroupList m_groups = new EnhancementGroupList();
        /// <summary>
        /// Re-read by ShowLicense after each licence action, so the labels show the status as it is
        /// after the change.
        /// </summary>
        private LicenseInfo m_licenseInfo = new LicenseInfo();
        /// <summary>
        /// Set while the controls are filled from the data, so that their change events do not
        /// write back.
        /// </summary>
        private bool m_updating;
        #endregion

        #region Constructor
        public MainForm()
        {
            InitializeComponent();
            GUITools.LocalizeControl(this);
            // Registered before the loading below, so any log line written while loading can
            // already reach the status strip.
            LogFile.AddLogDelegate(OnLogWritten);

            // The groups are retrieved before ShowGroups(0), which selects the first one, or none
            // when the list is empty.
            m_groups.Retrieve();
            ShowGroups(0);
            ShowServiceSettings();
            ShowLicense();
        }
        #endregion

        #region Utility Methods
        /// <summary>
        /// Returns the resource string for a key; some keys come from data, such as status names
        /// and validation error keys.
        /// </summary>
        private static string Localized(string key)
        {
            return Properties.Resources.ResourceManager.GetString(key);
        }

        private static void ShowMessage(string message)
        {
            MessageBox.Show(message, Localized("NORRELIA"));
        }

        private EnhancementGroup SelectedGroup
        {
            get
            {
                // Relies on the list box and m_groups sharing indexes; -1, no selection, gives
                // null, which ShowGroup treats as no group.
                return listBoxGroups.SelectedIndex >= 0 ? m_groups[listBoxGroups.SelectedIndex] : null;
            }
        }

        /// <summary>
        /// Fills the group list and selects the group at index, or none.
        /// </summary>
        private void ShowGroups(int index)
        {
            m_updating = true;
            listBoxGroups.Items.Clear();
            foreach (EnhancementGroup group in m_groups)
            {
                listBoxGroups.Items.Add(group.GroupName);
            }
            // Clamps the wanted index to the last group: with 3 groups, 5 becomes 2; with no
            // groups, Count - 1 is -1 and nothing is selected. The SelectedIndexChanged this
            // raises is ignored because m_updating is set, and ShowGroup runs once below instead.
            listBoxGroups.SelectedIndex = Math.Min(index, m_groups.Count - 1);
            m_updating = false;
            ShowGroup();
        }

        /// <summary>
        /// Shows the selected group's name, operator, conditions and rules.
        /// </summary>
        private void ShowGroup()
        {
            EnhancementGroup group = SelectedGroup;
            m_updating = true;
            // With no group the panel is disabled, the name is emptied and both operator buttons
            // end up unchecked.
            panelGroup.Enabled = (group != null);
            textBoxGroupName.Text = group?.GroupName ?? "";
            radioButtonAnd.Checked = (group != null && group.GroupConditionsOperator == LogicalOperators.AND);
            radioButtonOr.Checked = (group != null && group.GroupConditionsOperator == LogicalOperators.OR);
            listBoxConditions.Items.Clear();
            listBoxRules.Items.Clear();
            if (group != null)
            {
                foreach (EnhancementCondition condition in group.GroupConditions)
                {
                    listBoxConditions.Items.Add(condition.ToString());
                }
                foreach (EnhancementRule rule in group.Rules)
                {
                    listBoxRules.Items.Add(rule.ToString());
                }
            }
            m_updating = false;
        }

        private void ShowServiceSettings()
        {
            Configuration configuration = Configuration.Instance;
            comboBoxPrinter.Items.Clear();
            // The printer list is rebuilt from the printers installed now, and the configured name
            // is then put in the box's text.
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                comboBoxPrinter.Items.Add(printer);
            }
            comboBoxPrinter.Text = configuration.SelectedPrinter;
            textBoxLabelWidth.Text = configuration.LabelWidth.ToString();
            textBoxLabelLength.Text = configuration.LabelLength.ToString();
            comboBoxPrinterResolution.Text = configuration.PrinterResolution.ToString();
            comboBoxPrintingAppResolution.Text = configuration.PrintingAppResolution.ToString();
            checkBoxActive.Checked = configuration.Active;
            checkBoxLocal.Checked = configuration.Local;
        }

        private void ShowLicense()
        {
            m_licenseInfo.Retrieve();
            labelLicenseStatusValue.Text = Localized(m_licenseInfo.Status.ToString());
            labelLicenseTrialDays.Text = string.Format(Localized("TRIAL_DAYS_REMAINING"), m_licenseInfo.TrialDaysRemaining);
        }

        /// <summary>
        /// The last line written to the log, shown in the status strip. Log lines come from any
        /// thread, so they are handed to the window's thread.
        /// </summary>
        private void OnLogWritten(string text)
        {
            // Called from another thread, the call is queued with BeginInvoke, which does not
            // wait, and skipped once the window is disposed, since invoking on a disposed control
            // fails.
            if (InvokeRequired)
            {
                if (!IsDisposed)
                {
                    BeginInvoke(new LogWritten(OnLogWritten), text);
                }
                return;
            }
            toolStripStatusLabelDataReceived.Text = text;
        }
        #endregion

        #region Groups File
        /// <summary>
        /// Loads the groups from a file and remembers it as LastEnhancementConfig.
        /// </summary>
        internal bool OpenGroupsFile(string fileName)
        {
            // Load returns 0 on success; on any other value the message is shown, the path is not
            // recorded and the list is not redrawn.
            if (m_groups.Load(fileName) != 0)
            {
                ShowMessage(Localized("LOAD_FAILED"));
                return false;
            }
            // The path is recorded and written to the configuration only after a successful load,
            // and the first group is then selected.
            Configuration.Instance.LastEnhancementConfig = fileName;
            Configuration.Instance.WriteConfiguration();
            ShowGroups(0);
            return true;
        }

        internal void SaveGroupsFile(string fileName)
        {
            // The path is recorded as LastEnhancementConfig right after saving, so the next open
            // or save dialog starts from it.
            m_groups.Save(fileName);
            Configuration.Instance.LastEnhancementConfig = fileName;
            Configuration.Instance.WriteConfiguration();
        }

        private void toolStripMenuItemOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Groups|*.json|All files|*.*";
            dlg.FileName = Configuration.Instance.LastEnhancementConfig;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                OpenGroupsFile(dlg.FileName);
            }
        }

        private void toolStripMenuItemSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "Groups|*.json|All files|*.*";
            dlg.FileName = Configuration.Instance.LastEnhancementConfig;
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SaveGroupsFile(dlg.FileName);
            }
        }

        private void toolStripMenuItemExit_Click(object sender, EventArgs e)
        {
            Close();
        }
        #endregion

        #region Groups
        private void listBoxGroups_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!m_updating)
            {
                ShowGroup();
            }
        }

        private void buttonAddGroup_Click(object sender, EventArgs e)
        {
            m_groups.AddNewGroup(Localized("NEW_GROUP"));
            // Count is read after adding, so Count - 1 selects the last entry of the grown list.
            ShowGroups(m_groups.Count - 1);
        }

        private void buttonDeleteGroup_Click(object sender, EventArgs e)
        {
            int index = listBoxGroups.SelectedIndex;
            m_groups.DeleteItem(index);
            // Selects the entry before the deleted one: deleting index 2 selects 1, deleting index
            // 0 selects the new first group, and an emptied list ends with no selection through
            // the clamp in ShowGroups.
            ShowGroups(Math.Max(index - 1, 0));
        }

        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            int index = listBoxGroups.SelectedIndex;
            // The list is redrawn only when MoveItem returns 0, and the selection then follows the
            // group to its new index; on any other result nothing changes on screen.
            if (m_groups.MoveItem(index, index - 1) == 0)
            {
                ShowGroups(index - 1);
            }
        }

        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            int index = listBoxGroups.SelectedIndex;
            if (m_groups.MoveItem(index, index + 1) == 0)
            {
                ShowGroups(index + 1);
            }
        }

        private void textBoxGroupName_TextChanged(object sender, EventArgs e)
        {
            if (!m_updating && SelectedGroup != null)
            {
                // The group is renamed on each keystroke; the list entry is replaced with
                // m_updating set so that a selection event it raises does not run ShowGroup and
                // reset the text box while the user types.
                SelectedGroup.GroupName = textBoxGroupName.Text;
                m_updating = true;
                listBoxGroups.Items[listBoxGroups.SelectedIndex] = textBoxGroupName.Text;
                m_updating = false;
            }
        }

        private void radioButtonOperator_CheckedChanged(object sender, EventArgs e)
        {
            if (!m_updating && SelectedGroup != null)
            {
                // Both buttons share this handler, so it also runs for the one being unchecked;
                // reading radioButtonOr gives the same answer either way: OR when it is checked,
                // AND otherwise.
                SelectedGroup.GroupConditionsOperator = radioButtonOr.Checked ? LogicalOperators.OR : LogicalOperators.AND;
            }
        }

        private void buttonAddCondition_Click(object sender, EventArgs e)
        {
            // A null argument opens the editor for a new condition; the group gains it only when
            // the editor ends with OK.
            FormEnhancementConditionEditor dlg = new FormEnhancementConditionEditor(null);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SelectedGroup.AddCondition(dlg.GetCondition());
                ShowGroup();
            }
        }

        private void buttonEditCondition_Click(object sender, EventArgs e)
        {
            int index = listBoxConditions.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            FormEnhancementConditionEditor dlg = new FormEnhancementConditionEditor(SelectedGroup.GroupConditions[index]);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // The edited values are copied into the existing condition, so it keeps its place
                // in the group's list.
                SelectedGroup.GroupConditions[index].CopyFrom(dlg.GetCondition());
                ShowGroup();
            }
        }

        private void buttonDeleteCondition_Click(object sender, EventArgs e)
        {
            if (listBoxConditions.SelectedIndex >= 0)
            {
                SelectedGroup.RemoveConditionAt(listBoxConditions.SelectedIndex);
                ShowGroup();
            }
        }

        private void buttonAddRule_Click(object sender, EventArgs e)
        {
            FormEnhancementRuleEditor dlg = new FormEnhancementRuleEditor(null);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SelectedGroup.AddRule(dlg.GetRule());
                ShowGroup();
            }
        }

        private void buttonEditRule_Click(object sender, EventArgs e)
        {
            int index = listBoxRules.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            FormEnhancementRuleEditor dlg = new FormEnhancementRuleEditor(SelectedGroup.Rules[index]);
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                // As with conditions, the rule is updated in place and keeps its index.
                SelectedGroup.Rules[index].CopyFrom(dlg.GetRule());
                ShowGroup();
            }
        }

        private void buttonDeleteRule_Click(object sender, EventArgs e)
        {
            if (listBoxRules.SelectedIndex >= 0)
            {
                SelectedGroup.RemoveRuleAt(listBoxRules.SelectedIndex);
                ShowGroup();
            }
        }

        /// <summary>
        /// Validates the groups and sends them to the service.
        /// </summary>
        private void buttonApply_Click(object sender, EventArgs e)
        {
            // Nothing is sent unless validation passes; the LastErrorMessage it leaves is itself a
            // resource key to localize.
            if (!m_groups.Validate())
            {
                ShowMessage(Localized(m_groups.LastErrorMessage));
            }
            else if (!m_groups.Apply())
            {
                ShowMessage(Localized("APPLY_FAILED"));
            }
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Asks only when NeedsSendingToService is set; answering No cancels the close, Yes
            // closes without applying.
            if (m_groups.NeedsSendingToService
                && MessageBox.Show(Localized("CHANGES_NOT_APPLIED"), Localized("NORRELIA"), MessageBoxButtons.YesNo) == DialogResult.No)
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region Service Settings
        private void buttonApplyService_Click(object sender, EventArgs e)
        {
            // All four entries are parsed, in the current culture, before anything is assigned, so
            // one non-numeric entry leaves the configuration untouched; the || chain stops at the
            // first failure.
            if (!double.TryParse(textBoxLabelWidth.Text, out double labelWidth) || !double.TryParse(textBoxLabelLength.Text, out double labelLength)
                || !int.TryParse(comboBoxPrinterResolution.Text, out int printerResolution) || !int.TryParse(comboBoxPrintingAppResolution.Text, out int printingAppResolution))
            {
                ShowMessage(Localized("ENTRY_NOT_A_NUMBER"));
                return;
            }
            Configuration configuration = Configuration.Instance;
            configuration.SelectedPrinter = comboBoxPrinter.Text;
            configuration.LabelWidth = labelWidth;
            configuration.LabelLength = labelLength;
            configuration.PrinterResolution = printerResolution;
            configuration.PrintingAppResolution = printingAppResolution;
            configuration.Active = checkBoxActive.Checked;
            configuration.Local = checkBoxLocal.Checked;
            // The values are already set on the shared Configuration before Apply, so on failure
            // they stay changed in memory but are not written by WriteConfiguration.
            if (configuration.Apply())
            {
                configuration.WriteConfiguration();
            }
            else
            {
                ShowMessage(Localized("APPLY_SERVICE_FAILED"));
            }
        }
        #endregion

        #region Licence
        private void buttonLicenseKey_Click(object sender, EventArgs e)
        {
            new FormLicenseKeyDialog().ShowDialog(this);
            // The licence is re-read whatever the dialog returned, since any of its actions may
            // have changed the status.
            ShowLicense();
        }

        private void buttonDeactivate_Click(object sender, EventArgs e)
        {
            if (!m_licenseInfo.DeactivateLicense())
            {
                ShowMessage(Localized("DEACTIVATION_FAILED"));
            }
            // Refreshed on success and failure alike.
            ShowLicense();
        }

        /// <summary>
        /// Writes the offline deactivation request for the licence server to a file.
        /// </summary>
        internal void SaveDeactivationRequest(string fileName)
        {
            // Takes nothing from the fields; an empty array means no request was built, and then
            // no file is written.
            byte[] request = LicenseInfo.GetOfflineDeactivation();
            if (request.Length == 0)
            {
                ShowMessage(Localized("OFFLINE_REQUEST_FAILED"));
                return;
            }
            File.WriteAllBytes(fileName, request);
        }

        private void buttonSaveDeactivationRequest_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "License request|*.req|All files|*.*";
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                SaveDeactivationRequest(dlg.FileName);
            }
        }
        #endregion

        #region Log and Printer Queue
        private void buttonRefreshLog_Click(object sender, EventArgs e)
        {
            listBoxLog.Items.Clear();
            // The log is split on Environment.NewLine with empty parts kept, so text ending in a
            // newline gives an empty last entry.
            listBoxLog.Items.AddRange(LogFile.Retrieve().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        private void toolStripMenuItemInstallPrinterQueue_Click(object sender, EventArgs e)
        {
            // Whatever text the helper returns is shown as is.
            ShowMessage(Tools.CreatePrinterDriver());
        }

        private void toolStripMenuItemRemovePrinterQueue_Click(object sender, EventArgs e)
        {
            ShowMessage(Tools.RemovePrinterDriver());
        }
        #endregion
    }
}
