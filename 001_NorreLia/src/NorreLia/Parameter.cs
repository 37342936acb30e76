/*
 * Holds one typed, optionally negated string value and reports edits to its owner through a
 * callback. The setters of Value, Type and Not compare against the stored field and, only when it
 * differs, set IsChanged, whose setter invokes DataChangedMethod whenever it is set to true.
 * Validate checks the value against a rule chosen by Type and leaves an error code in
 * LastErrorMessage when the check fails. Owners call ResetChangedFlag after handling a change to
 * clear the flag without triggering the callback.
 */
using Newtonsoft.Json;
using System;

namespace NorreLia
{
    public class Parameter
    {
        /// <summary>
        /// Starts as an empty string, so the constructor's assignment of "" counts as no change.
        /// </summary>
        private string m_value = "";
        private ParameterTypes m_type;
        private bool m_not;

        /// <summary>
        /// Not serialized; it is the owner's change handler, called from the IsChanged setter.
        /// </summary>
        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod;
        private bool m_isChanged;
        /// <summary>
        /// Starts empty, and Validate writes it only on failure, so after a successful call it
        /// still holds the code from an earlier failure.
        /// </summary>
        private string m_lastErrorMessage = "";

        public string Value {
            get {
                return m_value;
            }
            set
            {
                // Because of this equality guard, assigning the same text leaves IsChanged and the
                // callback untouched.
                if (m_value != value)
                {
                    m_value = value;
                    IsChanged = true;
                }
            }
        }

        public ParameterTypes Type {
            get
            {
                return m_type;
            }

            set
            {
                if (m_type != value)
                {
                    m_type = value;
                    IsChanged = true;
                }

            }
        }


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

        /// <summary>
        /// Setting true notifies on every assignment, even when the flag is already true, so
        /// repeated edits each fire the callback. Setting false never calls it.
        /// </summary>
        [JsonIgnore]
        public bool IsChanged
        {
            get
            {
                return m_isChanged;
            }

            set
            {
                m_isChanged = value;
                if (value && (DataChangedMethod != null))
                {
                    DataChangedMethod();
                }
            }
        }

        [JsonIgnore]
        public string LastErrorMessage
        {
            get
            {
                return m_lastErrorMessage;
            }
        }


        /// <summary>
        /// The callback is stored last, so the default assignments above it cannot fire it while
        /// the object is being built.
        /// </summary>
        public Parameter(DataChangedDelegate dataChangedMethod)
        {
            Value = "";
            Type = ParameterTypes.TEXT;
            Not = false;
            DataChangedMethod = dataChangedMethod;

        }

        /// <summary>
        /// Goes through the property setters, so each of the three fields that differs from the
        /// source sets IsChanged and fires the callback separately, up to three calls for one copy.
        /// </summary>
        public void CopyFrom(Parameter param)
        {
            Value = param.Value;
            Type = param.Type;
            Not = param.Not;
        }

        public void ResetChangedFlag()
        {
            IsChanged = false;
        }

        /// <summary>
        /// Returns false at the rule for the current Type and records that rule's code. For
        /// example, Type FONT with value "AB" has length 2, so it fails with
        /// "ENTRY_NOT_A_FONT_SPECIFIER". A type with no case here passes.
        /// </summary>
        public bool Validate()
        {
            switch (this.m_type)
            {
                case ParameterTypes.TEXT:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "TEXT_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.FILENAME:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "FILENAME_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.NUMBER:
                    if (!Tools.IsValidNumber(this.m_value))
                    {
                        this.m_lastErrorMessage = "ENTRY_NOT_A_NUMBER";
                        return false;
                    }
                    break;

                case ParameterTypes.COLOR:
                    if (!Tools.IsValidRGB(this.m_value))
                    {
                        this.m_lastErrorMessage = "ENTRY_NOT_AN_RGB_COLOR";
                        return false;
                    }
                    break;

                case ParameterTypes.DATE:
                    if (!Tools.IsValidDate(this.m_value))
                    {
                        this.m_lastErrorMessage = "ENTRY_NOT_A_VALID_DATE";
                        return false;
                    }
                    break;

                case ParameterTypes.FONT:
                    // A font specifier must be exactly one character, so both "" and "AB" fail.
                    if (this.m_value.Length != 1)
                    {
                        this.m_lastErrorMessage = "ENTRY_NOT_A_FONT_SPECIFIER";
                        return false;
                    }
                    break;

                case ParameterTypes.MONTH:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "MONTH_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.POSITION:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "POSITION_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.STATE:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "STATE_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.WEEKDAY:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "WEEKDAY_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                case ParameterTypes.YESNO:
                    if (string.IsNullOrEmpty(this.m_value))
                    {
                        this.m_lastErrorMessage = "YESNO_CANNOT_BE_EMPTY";
                        return false;
                    }
                    break;

                // Types without their own case accept any value.
                default:
                    break;
            }

            return true;

        }


        /// <summary>
        /// Used for display: with Not true and Value "5" it yields "Not 5"; otherwise it returns
        /// the bare value.
        /// </summary>
        public override string ToString()
        {
            if (this.Not)
            {
                return "Not " + this.Value;
            }
            else
            {
                return this.Value;
            }
        }


    }
}
