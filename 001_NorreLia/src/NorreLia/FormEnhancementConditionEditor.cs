/*
 * Lets the user edit an enhancement condition in a dialog: pick a trigger in the combo box, set
 * its parameters in a two-column grid, and optionally invert it with the NOT box. The constructor
 * works on a private copy of the given condition, fills the trigger list and grid columns, then
 * loads the copy into the controls; changing the trigger rebuilds the grid rows from the copy. OK
 * writes the grid back into the copy and validates it, Cancel drops the copy, and the caller reads
 * the outcome through GetCondition after the dialog closes. The selected trigger's parameter type
 * is kept in a field that the grid's edit handler reads to decide whether to open a date picker.
 */
using log4net;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace NorreLia
{
    /// <summary>
    /// Form for edtiting/setup the conditions when scripting or enhancement operations will be run
    /// </summary>
    public partial class FormEnhancementConditionEditor : Form
    {
        /// <summary>
        /// Working copy that OK fills in and GetCondition returns; Cancel sets it to null, so a
        /// caller reading it after a cancelled dialog gets null.
        /// </summary>
        private EnhancementCondition m_Condition;
        /// <summary>
        /// Parameter type of the trigger now shown in the grid; the selection handler sets it and
        /// the editing handler reads it, so it only means something after a trigger has been
        /// selected.
        /// </summary>
        private ParameterTypes m_TriggerParameterType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="condition">condition to edit</param>
        public FormEnhancementConditionEditor(EnhancementCondition condition)
        {
            this.InitializeComponent();

            // Editing happens on a copy, so the caller's condition stays unchanged until it takes
            // the result from GetCondition; with a null argument the dialog starts from an empty
            // condition.
            m_Condition = new EnhancementCondition(null);

            if (condition != null)
            {
                m_Condition.CopyFrom(condition);
            }

            // The combo box index is later cast straight to Triggers, both in ShowConditionInGUI
            // and in the OK handler, so the order of items added here has to line up with the enum
            // values; COUNT_LIMIT is left out of the list.
            foreach (Triggers et in Enum.GetValues(typeof(Triggers)))
            {
                if (et != Triggers.COUNT_LIMIT)
                {
                    comboBoxSelectTrigger.Items.Add(et.ToString());
                }
            }

            // Column 0 is the read-only parameter label and column 1 the editable value; the
            // selection handler adds its own text or check box cells to each row, so these columns
            // mainly supply headers and sizing.
            DataGridViewTextBoxColumn varName = new DataGridViewTextBoxColumn();
            varName.HeaderText = Properties.Resources.ResourceManager.GetString("NAME");
            varName.ReadOnly = true;
            varName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTriggerParameters.Columns.Add(varName);

            DataGridViewTextBoxColumn varValue = new DataGridViewTextBoxColumn();
            varValue.Visible = true;
            varValue.Width = 100;
            varValue.HeaderText = Properties.Resources.ResourceManager.GetString("VALUE");
            varValue.ReadOnly = false;
            varValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewTriggerParameters.Columns.Add(varValue);

            // Rows come only from the trigger's parameter definitions, so the user may not add,
            // delete, reorder or resize them, and the row indexes the OK handler reads stay fixed.
            dataGridViewTriggerParameters.ColumnHeadersVisible = true;
            dataGridViewTriggerParameters.AllowUserToAddRows = false;
            dataGridViewTriggerParameters.AllowUserToDeleteRows = false;
            dataGridViewTriggerParameters.AllowUserToOrderColumns = false;
            dataGridViewTriggerParameters.AllowUserToResizeRows = false;
            dataGridViewTriggerParameters.RowHeadersVisible = false;

            dataGridViewTriggerParameters.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
            dataGridViewTriggerParameters.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;

            GUITools.LocalizeControl(this);
            // ShowConditionInGUI runs last because it needs the columns and the trigger list built
            // above; it gets the original argument rather than the copy, but both hold the same
            // values here, and null leaves every control at its default.
            ShowConditionInGUI(condition);
        }

        /// <summary>
        /// Get condition
        /// </summary>
        /// <returns>condition</returns>
        public EnhancementCondition GetCondition()
        {
            // Returns the edited copy after OK and null after Cancel; if the dialog is closed some
            // other way, it returns the copy in whatever state the last OK attempt left it.
            return m_Condition;
        }

        /// <summary>
        /// Loads a condition into the controls. Changing the selected trigger item raises
        /// SelectedIndexChanged, which rebuilds the grid rows from m_Condition; the switch below
        /// then overwrites the value cells of those freshly built rows.
        /// </summary>
        private void ShowConditionInGUI(EnhancementCondition condition)
        {
            if (condition != null)
            {
                // The NOT flag and trigger come from the argument while the parameter values below
                // come from m_Condition; the constructor made the two match.
                checkBoxNot.Checked = condition.Not;
                comboBoxSelectTrigger.SelectedItem = Properties.Resources.ResourceManager.GetString(condition.Trigger.ToString());

                // The switch goes by the index the combo box ended on, not by condition.Trigger,
                // so showing the parameters depends on the resource-text lookup above finding the
                // trigger's item.
                switch ((Triggers)comboBoxSelectTrigger.SelectedIndex)
                {
                    case Triggers.ALWAYS:
                        //Always
                        break;
                    // Rows 0 and 1 were built by the selection handler; writing the stored Value
                    // strings puts the start and end dates into them in the form the OK handler
                    // saved.
                    case Triggers.BETWEEN_DATES:
                        //Certain Time Period
                        dataGridViewTriggerParameters.Rows[0].Cells[1].Value = m_Condition.TriggerParameter1.Value;
                        dataGridViewTriggerParameters.Rows[1].Cells[1].Value = m_Condition.TriggerParameter2.Value;
                        break;
                    case Triggers.WEEKDAY:
                        //By Weekday
                        string[] days = m_Condition.TriggerParameter1.Value.Split(',');

                        if (days.Length == 0)
                        {
                            break;
                        }

                        // The selection handler built one row per entry of Tools.Weekdays.
                        // Column 0 holds the displayed day text, which is what Ok stores, so
                        // matching here is exact and case-sensitive.
                        for (int i = 0; i < Tools.Weekdays.Length; i++)
                        {
                            // Every row is cleared before matching, so a row the selection handler
                            // checked with its case-insensitive comparison stays checked only if
                            // its displayed text also equals a stored entry exactly.
                            dataGridViewTriggerParameters.Rows[i].Cells[1].Value = false;
                            foreach (string s in days)
                            {
                                if (dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString() == s)
                                {
                                    dataGridViewTriggerParameters.Rows[i].Cells[1].Value = true;
                                }
                            }
                        }
                        break;
                    case Triggers.MONTH:
                        //By Month
                        string[] months = m_Condition.TriggerParameter1.Value.Split(',');

                        if (months.Length == 0)
                        {
                            break;
                        }

                        // Same matching as the weekday case: each month row is cleared, then
                        // checked if its displayed text equals one stored entry; a stored list
                        // "X,Y" checks only the rows whose column 0 reads X or Y.
                        for (int i = 0; i < Tools.Months.Length; i++)
                        {
                            dataGridViewTriggerParameters.Rows[i].Cells[1].Value = false;
                            foreach (string s in months)
                            {
                                if (dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString() == s)
                                {
                                    dataGridViewTriggerParameters.Rows[i].Cells[1].Value = true;
                                }
                            }
                        }
                        break;
                    case Triggers.STATE:
                        //By State
                        string[] states = m_Condition.TriggerParameter1.Value.Split(',');

                        if (states.Length == 0)
                        {
                            break;
                        }

                        // State rows show the Tools.USStates Item1 value itself rather than a
                        // resource text, so the exact match here is against the raw Item1.
                        for (int i = 0; i < Tools.USStates.Length; i++)
                        {
                            dataGridViewTriggerParameters.Rows[i].Cells[1].Value = false;
                            foreach (string s in states)
                            {
                                if (dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString() == s)
                                {
                                    dataGridViewTriggerParameters.Rows[i].Cells[1].Value = true;
                                }
                            }
                        }
                        break;
                    // Uses only row 0; the stored string replaces the parameter object the
                    // selection handler placed in the cell.
                    case Triggers.TEXT_EXISTS:
                        //Barcode Starts with
                        dataGridViewTriggerParameters.Rows[0].Cells[1].Value = m_Condition.TriggerParameter1.Value;
                        break;
                    case Triggers.COUNT_LIMIT:
                        //Count Limit
                        dataGridViewTriggerParameters.Rows[0].Cells[1].Value = m_Condition.TriggerParameter1.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the controls into m_Condition and then validates it. dataOk records whether the
        /// trigger-specific step accepted the input, and the dialog closes only if that step
        /// succeeded and Validate passes. Trigger and Not are written before any check, so a
        /// rejected attempt still leaves them changed in the copy.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            bool dataOk = false;
            m_Condition.Trigger = (Triggers)comboBoxSelectTrigger.SelectedIndex;
            m_Condition.Not = checkBoxNot.Checked;

            switch (m_Condition.Trigger)
            {
                case Triggers.ALWAYS:
                    //Always
                    dataOk = true;
                    break;
                case Triggers.BETWEEN_DATES:
                    //Time Period
                    if (Tools.IsValidDate(dataGridViewTriggerParameters.Rows[0].Cells[1].Value.ToString()))
                    {
                        // Tools.ToDate returns a nullable; if either value is null, the lifted >=
                        // below yields false, so the input is reported as an out-of-order range
                        // rather than throwing.
                        DateTime? from = Tools.ToDate(dataGridViewTriggerParameters.Rows[0].Cells[1].Value.ToString());

                        if (Tools.IsValidDate(dataGridViewTriggerParameters.Rows[1].Cells[1].Value.ToString()))
                        {
                            DateTime? to = Tools.ToDate(dataGridViewTriggerParameters.Rows[1].Cells[1].Value.ToString());

                            // Equal dates pass, so a one-day range is allowed; a start of 5 March
                            // with an end of 4 March shows the second-date message and leaves the
                            // stored parameters untouched.
                            if (to >= from)
                            {
                                // Both dates are stored as short date strings of the current
                                // culture, the same strings ShowConditionInGUI later writes back
                                // into the grid.
                                m_Condition.TriggerParameter1.Value = from.Value.ToShortDateString();
                                m_Condition.TriggerParameter1.Type = ParameterTypes.DATE;
                                m_Condition.TriggerParameter2.Value = to.Value.ToShortDateString();
                                m_Condition.TriggerParameter2.Type = ParameterTypes.DATE;
                                dataOk = true;
                            }
                            else
                            {
                                MessageBox.Show(Properties.Resources.ResourceManager.GetString("SECOND_DATE_NOT_EQUAL_OR_GREATER"));
                            }
                        }
                        else
                        {
                            MessageBox.Show(Properties.Resources.ResourceManager.GetString("SECOND_ENTRY_NO_VALID_DATE"));
                        }
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.ResourceManager.GetString("FIRST_ENTRY_NO_VALID_DATE"));
                    }
                    break;
                case Triggers.WEEKDAY:
                    //By Weekday
                    string days = "";

                    // Builds a comma list from the displayed text of each checked row, in row
                    // order: with rows A, B, C and A and C checked the result is "A,C", and with
                    // none checked it is the empty string, which is still accepted here. A checked
                    // cell holds bool true, whose text is "True".
                    for (int i = 0; i < Tools.Weekdays.Length; i++)
                    {
                        if (dataGridViewTriggerParameters.Rows[i].Cells[1].Value.ToString() == "True")
                        {
                            if (days != "")
                            {
                                days += ",";
                            }

                            days += dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString();
                        }
                    }

                    m_Condition.TriggerParameter1.Value = days;
                    m_Condition.TriggerParameter1.Type = ParameterTypes.WEEKDAY;
                    dataOk = true;
                    break;
                case Triggers.MONTH:
                    //By Month
                    string months = "";

                    // Same join as the weekday case, over the month rows.
                    for (int i = 0; i < Tools.Months.Length; i++)
                    {
                        if (dataGridViewTriggerParameters.Rows[i].Cells[1].Value.ToString() == "True")
                        {
                            if (months != "")
                            {
                                months += ",";
                            }

                            months += dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString();
                        }
                    }

                    m_Condition.TriggerParameter1.Value = months;
                    m_Condition.TriggerParameter1.Type = ParameterTypes.MONTH;
                    dataOk = true;
                    break;
                case Triggers.STATE:
                    //By State
                    string states = "";

                    // Same join over the state rows; column 0 holds the raw Tools.USStates Item1
                    // value, so that is what gets stored.
                    for (int i = 0; i < Tools.USStates.Length; i++)
                    {
                        if (dataGridViewTriggerParameters.Rows[i].Cells[1].Value.ToString() == "True")
                        {
                            if (states != "")
                            {
                                states += ",";
                            }

                            states += dataGridViewTriggerParameters.Rows[i].Cells[0].Value.ToString();
                        }
                    }

                    m_Condition.TriggerParameter1.Value = states;
                    m_Condition.TriggerParameter1.Type = ParameterTypes.STATE;
                    dataOk = true;
                    break;
                case Triggers.TEXT_EXISTS:
                    //Barcode Starts with
                    m_Condition.TriggerParameter1.Value = dataGridViewTriggerParameters.Rows[0].Cells[1].Value.ToString();
                    m_Condition.TriggerParameter1.Type = ParameterTypes.TEXT;
                    dataOk = true;
                    break;
                case Triggers.COUNT_LIMIT:
                    //Count Limit
                    if (Tools.IsValidInteger(dataGridViewTriggerParameters.Rows[0].Cells[1].Value.ToString()))
                    {
                        m_Condition.TriggerParameter1.Value = dataGridViewTriggerParameters.Rows[0].Cells[1].Value.ToString();
                        m_Condition.TriggerParameter1.Type = ParameterTypes.NUMBER;
                        int limit = 0;
                        if (int.TryParse(m_Condition.TriggerParameter1.Value, out limit))
                        {
                            m_Condition.SetCountLimit(limit);
                            dataOk = true;
                        }
                        else
                        {
                            MessageBox.Show(Properties.Resources.ResourceManager.GetString("ENTRY_NO_VALID_NUMBER"));
                        }

                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.ResourceManager.GetString("ENTRY_NO_VALID_NUMBER"));
                    }
                    break;
                default:
                    break;
            }

            // Validate runs even when dataOk is false; on failure its LastErrorMessage is used as
            // a resource key for the message and the dialog stays open. If it passes while dataOk
            // is false, the trigger's own message has already been shown and the dialog also stays
            // open.
            if (!m_Condition.Validate())
            {
                MessageBox.Show("Input error: " + Properties.Resources.ResourceManager.GetString(m_Condition.LastErrorMessage));
                return;
            }

            if (dataOk)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Dropping the copy is how GetCondition lets the caller tell a cancel apart from OK.
            m_Condition = null;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Rebuilds the grid for the selected trigger. The trigger's entry in
        /// EnhancementCondition.TriggerParameterTypes gives the cell kind, and its comma list in
        /// TriggerParameters gives one label per entry, looked up as a resource key and used
        /// unchanged when no resource exists. Values are preloaded from m_Condition, so switching
        /// triggers shows the copy's current parameters in the new layout.
        /// </summary>
        private void comboBoxSelectTrigger_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clearing first keeps rows of the previous trigger from mixing with the new ones;
            // with no selection the grid stays empty.
            dataGridViewTriggerParameters.Rows.Clear();
            int index = comboBoxSelectTrigger.SelectedIndex;

            if (index > -1)
            {
                m_TriggerParameterType = EnhancementCondition.TriggerParameterTypes[index];
                string[] parameters = EnhancementCondition.TriggerParameters[index].Split(',');
                int count = 0;

                foreach (string s in parameters)
                {
                    string value = Properties.Resources.ResourceManager.GetString(s);
                    if (value == null)
                    {
                        value = s;
                    }

                    // An entry whose label is empty adds no row, but count below still advances,
                    // so the next entry is paired with the second parameter.
                    if (!String.IsNullOrEmpty(value))
                    {
                        switch (m_TriggerParameterType)
                        {
                            // Weekday, month and state types ignore the entry label and add one
                            // row per item of the matching Tools list, once for each non-empty
                            // entry. Column 0 shows the resource text for the upper-cased Item1,
                            // and the box is checked when any stored entry equals the item's Item1
                            // or Item2 in any letter case.
                            case ParameterTypes.WEEKDAY:
                                for (int i = 0; i < Tools.Weekdays.Length; i++)
                                {
                                    Tuple<string, string> day = Tools.Weekdays[i];
                                    DataGridViewRow row = new DataGridViewRow();
                                    row.Cells.Add(new DataGridViewTextBoxCell() { Value = Properties.Resources.ResourceManager.GetString(day.Item1.ToUpper()) });
                                    DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell();
                                    cell.Value = false;

                                    foreach (string entry in m_Condition.TriggerParameter1.Value.Split(','))
                                    {
                                        if (entry.ToUpper() == day.Item1.ToUpper() || entry.ToUpper() == day.Item2.ToUpper())
                                        {
                                            cell.Value = true;
                                        }
                                    }

                                    row.Cells.Add(cell);
                                    dataGridViewTriggerParameters.Rows.Add(row);
                                }
                                break;
                            case ParameterTypes.MONTH:
                                for (int i = 0; i < Tools.Months.Length; i++)
                                {
                                    Tuple<string, string> month = Tools.Months[i];
                                    DataGridViewRow row = new DataGridViewRow();
                                    row.Cells.Add(new DataGridViewTextBoxCell() { Value = Properties.Resources.ResourceManager.GetString(month.Item1.ToUpper()) });
                                    DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell();
                                    cell.Value = false;

                                    foreach (string entry in m_Condition.TriggerParameter1.Value.Split(','))
                                    {
                                        if (entry.ToUpper() == month.Item1.ToUpper() || entry.ToUpper() == month.Item2.ToUpper())
                                        {
                                            cell.Value = true;
                                        }
                                    }

                                    row.Cells.Add(cell);
                                    dataGridViewTriggerParameters.Rows.Add(row);
                                }
                                break;
                            case ParameterTypes.STATE:
                                for (int i = 0; i < Tools.USStates.Length; i++)
                                {
                                    Tuple<string, string> state = Tools.USStates[i];
                                    DataGridViewRow row = new DataGridViewRow();
                                    // State rows show Item1 itself rather than a resource text,
                                    // which is why the OK handler stores raw Item1 values for
                                    // states.
                                    row.Cells.Add(new DataGridViewTextBoxCell() { Value = state.Item1 });
                                    DataGridViewCheckBoxCell cell = new DataGridViewCheckBoxCell();
                                    cell.Value = false;

                                    foreach (string entry in m_Condition.TriggerParameter1.Value.Split(','))
                                    {
                                        if (entry.ToUpper() == state.Item1.ToUpper() || entry.ToUpper() == state.Item2.ToUpper())
                                        {
                                            cell.Value = true;
                                        }
                                    }
                                    row.Cells.Add(cell);
                                    dataGridViewTriggerParameters.Rows.Add(row);
                                }
                                break;
                            // The box is checked only when the stored text is exactly "True", the
                            // text form of bool true; any other value, including "true", leaves it
                            // clear.
                            case ParameterTypes.YESNO:
                                DataGridViewRow rowYesNo = new DataGridViewRow();
                                rowYesNo.Cells.Add(new DataGridViewTextBoxCell() { Value = value });
                                DataGridViewCheckBoxCell checkBoxCell = new DataGridViewCheckBoxCell();
                                if (m_Condition.TriggerParameter1.Value == "True")
                                {
                                    checkBoxCell.Value = true;
                                }
                                else
                                {
                                    checkBoxCell.Value = false;
                                }
                                rowYesNo.Cells.Add(checkBoxCell);
                                dataGridViewTriggerParameters.Rows.Add(rowYesNo);
                                break;
                            // The first entry is bound to TriggerParameter1 and every later one to
                            // TriggerParameter2: a list "A,B" gives row 0 for parameter 1 and row
                            // 1 for parameter 2. The cell holds the parameter object itself, not
                            // its Value, until ShowConditionInGUI or the user replaces it with a
                            // string.
                            case ParameterTypes.TEXT:
                                DataGridViewRow rowText = new DataGridViewRow();
                                rowText.Cells.Add(new DataGridViewTextBoxCell() { Value = value });
                                DataGridViewTextBoxCell cellText = new DataGridViewTextBoxCell();
                                if (count == 0)
                                {
                                    cellText.Value = m_Condition.TriggerParameter1;
                                }
                                else
                                {
                                    cellText.Value = m_Condition.TriggerParameter2;
                                }
                                rowText.Cells.Add(cellText);
                                dataGridViewTriggerParameters.Rows.Add(rowText);
                                break;
                            // Same pairing of entries to parameters as the text case.
                            case ParameterTypes.NUMBER:
                                DataGridViewRow rowNumber = new DataGridViewRow();
                                rowNumber.Cells.Add(new DataGridViewTextBoxCell() { Value = value });
                                DataGridViewTextBoxCell cellNumber = new DataGridViewTextBoxCell();
                                if (count == 0)
                                {
                                    cellNumber.Value = m_Condition.TriggerParameter1;
                                }
                                else
                                {
                                    cellNumber.Value = m_Condition.TriggerParameter2;
                                }
                                rowNumber.Cells.Add(cellNumber);
                                dataGridViewTriggerParameters.Rows.Add(rowNumber);
                                break;
                            // Any other type, including DATE and COLOR, gets the same
                            // two-parameter text rows.
                            default:
                                DataGridViewRow rowDefault = new DataGridViewRow();
                                rowDefault.Cells.Add(new DataGridViewTextBoxCell() { Value = value });
                                DataGridViewTextBoxCell cellDefault = new DataGridViewTextBoxCell();
                                if (count == 0)
                                {
                                    cellDefault.Value = m_Condition.TriggerParameter1;
                                }
                                else
                                {
                                    cellDefault.Value = m_Condition.TriggerParameter2;
                                }
                                rowDefault.Cells.Add(cellDefault);
                                dataGridViewTriggerParameters.Rows.Add(rowDefault);
                                break;
                        }
                    }

                    // count advances for every list entry, including empty ones, and decides which
                    // parameter a text row is bound to.
                    count++;
                }
            }
        }

        private void dataGridViewTriggerParameters_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        /// <summary>
        /// Runs whenever a grid cell enters edit mode. For DATE triggers it opens a calendar dialog
        /// in place of typing; the chosen date, in short date form, is written both to the editing
        /// control and to the current cell, then committed so the value survives leaving edit mode.
        /// Cancelling the calendar leaves the cell unchanged, and the dialog is disposed either
        /// way.
        /// </summary>
        private void dataGridViewTriggerParameters_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            switch (m_TriggerParameterType)
            {
                // COLOR triggers get no special editor here, so their cells use the grid's default
                // editing control.
                case ParameterTypes.COLOR:
                    break;
                case ParameterTypes.DATE:
                    CalendarDialog dlg = new CalendarDialog();
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        DateTime date = dlg.SelectedDate;
                        string text = date.ToShortDateString();
                        e.Control.Text = text;
                        dataGridViewTriggerParameters.CurrentCell.Value = text;
                        dataGridViewTriggerParameters.CommitEdit(DataGridViewDataErrorContexts.Commit);
                        dataGridViewTriggerParameters.Refresh();
                    }
                    dlg.Dispose();
                    break;
                default:
                    break;
            }
        }
    }
}
