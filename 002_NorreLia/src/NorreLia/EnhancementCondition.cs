/*
 * Models one trigger condition: a trigger kind, up to two parameters and a Not flag, with change
 * tracking and validation. Every setter that alters a value sets IsChanged, and that setter calls
 * the shared DataChangedMethod delegate. The delegate is handed down to both parameters, so their
 * edits are reported the same way. For the COUNT_LIMIT trigger the condition also keeps a
 * countdown parsed from the first parameter, and CheckCountLimitAndDecrement uses it up one step
 * per call.
 */
using Newtonsoft.Json;
using System.Text;

namespace NorreLia
{
    public class EnhancementCondition
    {
        /// <summary>
        /// Starts true, so a new condition reports itself as changed until ResetChangedFlag runs.
        /// </summary>
        private bool m_isChanged = true;

        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod
        {
            get
            {
                return m_dataChangedMethod;
            }
            // The null checks are needed because the constructor assigns the delegate before
            // either parameter exists.
            set
            {
                m_dataChangedMethod = value;
                if (TriggerParameter1 != null)
                    TriggerParameter1.DataChangedMethod = value;
                if (TriggerParameter2 != null)
                    TriggerParameter2.DataChangedMethod = value;
            }
        }

        private Triggers m_trigger;
        /// <summary>
        /// Parallel arrays of seven entries: entry i of one pairs with entry i of the other, so
        /// index 1 pairs the START_DATE,END_DATE names with ParameterTypes.DATE.
        /// </summary>
        public static readonly string[] TriggerParameters = { "", "START_DATE,END_DATE", "WEEKDAY", "MONTH", "STATE", "TEXT_TO_LOOK_FOR", "COUNT_LIMIT" };
        public static readonly ParameterTypes[] TriggerParameterTypes = { ParameterTypes.NONE, ParameterTypes.DATE, ParameterTypes.WEEKDAY, ParameterTypes.MONTH, ParameterTypes.STATE, ParameterTypes.TEXT, ParameterTypes.NUMBER };
        public Triggers Trigger
        {
            get { return m_trigger; }
            set
            {
                // Only a real change marks the condition as changed. Changing the trigger alone
                // does not re-parse the count limit, so set the trigger before assigning
                // TriggerParameter1.
                if (m_trigger != value)
                {
                    m_trigger = value;
                    IsChanged = true;
                }
            }
        }

        private Parameter m_triggerParameter1;
        public Parameter TriggerParameter1 
        {
            get
            {
                return m_triggerParameter1;
            }
            set
            {
                // Compared by reference. ResetCountLimit runs on every assignment, even of the
                // same object, so assigning a parameter while the trigger is COUNT_LIMIT reloads
                // the countdown from its Value.
                if (m_triggerParameter1 != value)
                    IsChanged = true;
                m_triggerParameter1 = value;
                ResetCountLimit();
            }
        }

        private Parameter m_triggerParameter2;
        public Parameter TriggerParameter2 
        {
            get
            {
                return m_triggerParameter2;
            }
            set
            {
                if (m_triggerParameter2 != value)
                {
                    m_triggerParameter2 = value;
                    IsChanged = true;
                }
            }
        }

        private bool m_not;
        public bool Not 
        {
            get
            {
                return m_not;
            }
            set
            {
                if (m_not != value)
                {
                    m_not = value;
                    IsChanged = true;
                }
            }
        }

        [JsonIgnore]
        public bool IsChanged
        {
            // Latches: once either parameter reports a change, m_isChanged stays true until
            // ResetChangedFlag, even if the parameter later clears its own flag. Both parameters
            // must be non-null here.
            get
            {
                if (m_triggerParameter1.IsChanged)
                    m_isChanged = true;
                if (m_triggerParameter2.IsChanged)
                    m_isChanged = true;
                return m_isChanged;
            }
            set
            {
                // Assigning true calls the delegate on every assignment, even when the flag was
                // already true; assigning false never calls it.
                m_isChanged = value;
                if (value && DataChangedMethod != null)
                    DataChangedMethod();
            }
        }
        
        private string m_lastErrorMessage = "";
        [JsonIgnore]
        public string LastErrorMessage
        {
            get
            {
                return m_lastErrorMessage;
            }
        }

        /// <summary>
        /// Remaining number of times a COUNT_LIMIT condition may pass.
        /// </summary>
        private int m_CountLimit;
        private DataChangedDelegate m_dataChangedMethod;

        public EnhancementCondition(DataChangedDelegate dataChangedMethod)
        {
            // Order matters: the delegate is set first, so the Trigger assignment can notify it
            // and the parameters created below receive it.
            DataChangedMethod = dataChangedMethod;
            Trigger = Triggers.ALWAYS;
            TriggerParameter1 = new Parameter(DataChangedMethod);
            TriggerParameter2 = new Parameter(DataChangedMethod);
            Not = false;
        }

        #region triggers
        public void SetCountLimit(int limit)
        {
            m_CountLimit = limit;
        }

        /// <summary>
        /// Returns true and counts down while the limit is positive. A limit of 2 gives true, true,
        /// then false on every later call, and the value never goes below zero.
        /// </summary>
        public bool CheckCountLimitAndDecrement()
        {
            bool returnVal = false;
            if (m_CountLimit > 0)
            {
                returnVal = true;
                m_CountLimit--;
            }
            return returnVal;
        }

        public void ResetCountLimit()
        {
            if (m_trigger == Triggers.COUNT_LIMIT)
            {
                m_CountLimit = 0;
                // TryParse leaves 0 on a non-numeric Value, so the check fails from the first
                // call; "5" gives five true results. With any other trigger the countdown is left
                // as it was.
                int.TryParse(m_triggerParameter1.Value, out m_CountLimit);
            }
        }
        #endregion


        public void CopyFrom(EnhancementCondition condition)
        {
            Trigger = condition.Trigger;
            // Copies into the existing parameter objects instead of replacing them, so the
            // TriggerParameter1 setter and ResetCountLimit do not run here.
            TriggerParameter1.CopyFrom(condition.TriggerParameter1);
            TriggerParameter2.CopyFrom(condition.TriggerParameter2);
            Not = condition.Not;
        }

        public void ResetChangedFlag()
        {
            // Both parameters must be cleared as well as the own flag, because the getter would
            // otherwise set it again from a parameter that is still flagged.
            IsChanged = false;
            TriggerParameter1.ResetChangedFlag();
            TriggerParameter2.ResetChangedFlag();
        }

        #region validation
        public bool Validate()
        {
            // BETWEEN_DATES checks both parameters, ALWAYS needs none, and every other trigger
            // checks only the first. The first failure copies its message and stops. A successful
            // run leaves the previous LastErrorMessage in place.
            switch(m_trigger)
            {
                case Triggers.BETWEEN_DATES:
                    if (!m_triggerParameter1.Validate())
                    {
                        m_lastErrorMessage = m_triggerParameter1.LastErrorMessage;
                        return false;
                    }
                    if (!m_triggerParameter2.Validate())
                    {
                        m_lastErrorMessage = m_triggerParameter2.LastErrorMessage;
                        return false;
                    }
                    break;
                case Triggers.ALWAYS:
                    break;
                default:
                    if (!m_triggerParameter1.Validate())
                    {
                        m_lastErrorMessage = m_triggerParameter1.LastErrorMessage;
                        return false;
                    }
                    break;
            }
            return true;
        }
        #endregion

        public override string ToString()
        {
            string rv = "";

            // Builds text of the form "NOT trigger: value1, value2" from resource strings looked
            // up by the trigger's enum name. The NOT prefix appears only when Not is set, and the
            // second value only when it is non-empty. For example, COUNT_LIMIT with "5" and ""
            // gives the COUNT_LIMIT text followed by ": 5".
            if (Not)
            {
                if (TriggerParameter2.Value == "")
                    rv = Properties.Resources.ResourceManager.GetString("NOT") + " " + Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value;
                else
                    rv = Properties.Resources.ResourceManager.GetString("NOT") + " " + Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value + ", " + TriggerParameter2.Value;
            }
            else
            {
                if (TriggerParameter2.Value == "")
                    rv = Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value;
                else
                    rv = Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value + ", " + TriggerParameter2.Value;
            }
            return rv;
        }
    }
}
