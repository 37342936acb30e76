/*
 * Describes one trigger test: a trigger kind, up to two parameters, a Not flag, and a countdown
 * used when the trigger is COUNT_LIMIT. Each setter that changes a value raises IsChanged, which
 * calls the DataChangedMethod callback. That callback is also handed to both parameters, so their
 * edits report through the same delegate. Reading IsChanged latches true once either parameter
 * reports a change, and the flag stays true until ResetChangedFlag. Validate checks only the
 * parameters the current trigger uses, and keeps the first failure's message in LastErrorMessage.
 */
using Newtonsoft.Json;

namespace NorreLia
{
    public class EnhancementCondition
    {
        #region Properties
        private Triggers m_trigger;
        private Parameter m_triggerParameter1;
        private Parameter m_triggerParameter2;
        private bool m_not;
        private int m_CountLimit;
        private DataChangedDelegate m_dataChangedMethod;

        /// <summary>
        /// Kept out of JSON. The setter forwards the delegate only to parameters that already
        /// exist. In the constructor it runs before they are created, so the parameters get the
        /// delegate through their own constructor instead.
        /// </summary>
        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod 
        {
            get => m_dataChangedMethod;
            set
            {
                m_dataChangedMethod = value;
                if (TriggerParameter1 != null) TriggerParameter1.DataChangedMethod = value;
                if (TriggerParameter2 != null) TriggerParameter2.DataChangedMethod = value;
            }
        }

        public Triggers Trigger
        {
            get => m_trigger;
            set
            {
                if (m_trigger != value)
                {
                    m_trigger = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one always assigns and then re-reads the countdown from
        /// the new parameter. Because the Trigger setter does no such reload, set Trigger to
        /// COUNT_LIMIT before assigning this parameter.
        /// </summary>
        public Parameter TriggerParameter1
        {
            get => m_triggerParameter1;
            set
            {
                if (m_triggerParameter1 != value)
                    IsChanged = true;
                m_triggerParameter1 = value;
                ResetCountLimit();
            }
        }

        public Parameter TriggerParameter2
        {
            get => m_triggerParameter2;
            set
            {
                if (m_triggerParameter2 != value)
                {
                    m_triggerParameter2 = value;
                    IsChanged = true;
                }
            }
        }

        public bool Not
        {
            get => m_not;
            set
            {
                if (m_not != value)
                {
                    m_not = value;
                    IsChanged = true;
                }
            }
        }

        /// <summary>
        /// The getter reads both parameters, so both must be non-null, as the constructor ensures.
        /// Setting true calls the callback; setting false never does.
        /// </summary>
        [JsonIgnore]
        public bool IsChanged 
        { 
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
                m_isChanged = value;
                if (value && DataChangedMethod != null)
                    DataChangedMethod.Invoke();
            }
        }

        [JsonIgnore]
        public string LastErrorMessage { get => m_lastErrorMessage; }

        #endregion

        #region Private Data
        /// <summary>
        /// Starts true, so a new condition counts as changed until its flag is reset.
        /// </summary>
        private bool m_isChanged = true;
        private string m_lastErrorMessage = "";

        /// <summary>
        /// Parallel to TriggerParameterTypes: the entry at each index of one matches the entry at
        /// the same index of the other. For example, index 1 pairs the two date names with DATE,
        /// and index 6 pairs COUNT_LIMIT with NUMBER. Both tables have seven entries.
        /// </summary>
        public static readonly string[] TriggerParameters =
            {
                "",
                "START_DATE,END_DATE",
                "WEEKDAY",
                "MONTH",
                "STATE",
                "TEXT_TO_LOOK_FOR",
                "COUNT_LIMIT"
            };

        public static readonly ParameterTypes[] TriggerParameterTypes =
            {
                ParameterTypes.NONE,
                ParameterTypes.DATE,
                ParameterTypes.WEEKDAY,
                ParameterTypes.MONTH,
                ParameterTypes.STATE,
                ParameterTypes.TEXT,
                ParameterTypes.NUMBER
            };
        #endregion


        #region Constructor
        /// <summary>
        /// Assigning the first parameter always counts as a change from null, so a non-null
        /// callback is already invoked during construction.
        /// </summary>
        public EnhancementCondition(DataChangedDelegate dataChangedMethod)
        {
            DataChangedMethod = dataChangedMethod;
            Trigger = Triggers.ALWAYS;
            TriggerParameter1 = new Parameter(DataChangedMethod);
            TriggerParameter2 = new Parameter(DataChangedMethod);
            Not = false;
        }
        #endregion

        #region Utility Methods
        public void SetCountLimit(int limit)
        {
            m_CountLimit = limit;
        }

        /// <summary>
        /// Passes and consumes one unit while the count is positive. With a limit of 2, successive
        /// calls return true, true, false, false. Zero or a negative count never passes and is not
        /// decremented.
        /// </summary>
        public bool CheckCountLimitAndDecrement()
        {
            bool withinLimit = false;

            if (m_CountLimit > 0)
            {
                withinLimit = true;
                m_CountLimit -= 1;
            }

            return withinLimit;
        }

        /// <summary>
        /// Has effect only for COUNT_LIMIT. TryParse leaves 0 when the text is not a whole number,
        /// so "3" gives 3 and "abc" gives 0. Later edits to the parameter's value are not picked up
        /// until this method runs again.
        /// </summary>
        public void ResetCountLimit()
        {
            if (m_trigger == Triggers.COUNT_LIMIT)
            {
                m_CountLimit = 0;
                int.TryParse(m_triggerParameter1.Value, out m_CountLimit);
            }
        }

        /// <summary>
        /// Copies values into this condition's own parameter objects instead of taking the other
        /// condition's objects. The countdown is neither copied nor reloaded.
        /// </summary>
        public void CopyFrom(EnhancementCondition condition)
        {
            Trigger = condition.Trigger;
            TriggerParameter1.CopyFrom(condition.TriggerParameter1);
            TriggerParameter2.CopyFrom(condition.TriggerParameter2);
            Not = condition.Not;
        }

        /// <summary>
        /// Both parameter flags must be cleared as well, or the next read of IsChanged would latch
        /// true again.
        /// </summary>
        public void ResetChangedFlag()
        {
            IsChanged = false;
            TriggerParameter1.ResetChangedFlag();
            TriggerParameter2.ResetChangedFlag();
        }

        /// <summary>
        /// ALWAYS and the triggers not listed, such as COUNT_LIMIT, pass without their parameters
        /// being checked. On failure, the parameter's error is stored.
        /// </summary>
        public bool Validate()
        {
            switch (m_trigger)
            {
                case Triggers.ALWAYS:
                    return true;
                // Start is checked before end, so when both are invalid only the start parameter's
                // message is kept.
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
                case Triggers.WEEKDAY:
                case Triggers.MONTH:
                case Triggers.STATE:
                case Triggers.TEXT_EXISTS:
                    if (!m_triggerParameter1.Validate())
                    {
                        m_lastErrorMessage = m_triggerParameter1.LastErrorMessage;
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// The label is looked up in the resources by the trigger's enum name, and by "NOT" when
        /// negated. The second value and its comma are appended only when its Value is not an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            string str = "";

            if (Not == false)
            {
                if (TriggerParameter2.Value == "")
                    str = Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value;
                else
                    str = Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value + ", " + TriggerParameter2.Value;
            }
            else
            {
                if (TriggerParameter2.Value == "")
                    str = Properties.Resources.ResourceManager.GetString("NOT") + " " + Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value;
                else
                    str = Properties.Resources.ResourceManager.GetString("NOT") + " " + Properties.Resources.ResourceManager.GetString(Trigger.ToString()) + ": " + TriggerParameter1.Value + ", " + TriggerParameter2.Value;
            }

            return str;
        }
        #endregion
    }
}
