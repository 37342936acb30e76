/*
 * Bundles a named set of conditions with a set of rules and a logical operator, and tracks whether
 * any of it has changed. One DataChangedMethod delegate is pushed from the group down to every
 * condition and rule. This happens whether they arrive through the Add methods or directly through
 * the observable collections, so a change anywhere reaches the same callback. IsChanged combines
 * the group's own flag with its children's, and ResetChangedFlag clears them all. Validate checks
 * the name, the conditions and the rules in that order and keeps the first failure's code in
 * LastErrorMessage.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NorreLia
{
    public class EnhancementGroup
    {
        /// <summary>
        /// Public fields, so items may be added straight to the collections; the CollectionChanged
        /// handlers still hand the group's delegate to them.
        /// </summary>
        public ObservableCollection<EnhancementCondition> GroupConditions;
        public ObservableCollection<EnhancementRule> Rules;

        public string GroupName
        {
            get
            {
                return m_groupName;
            }
            set
            {
                // Only a different name marks the group as changed and fires the delegate.
                if (m_groupName != value)
                {
                    m_groupName = value;
                    IsChanged = true;
                }
            }
        }

        private string m_groupName = "";
        private string m_lastErrorMessage = "";

        private LogicalOperators m_groupConditionsOperator;
        public LogicalOperators GroupConditionsOperator
        {
            get
            {
                return m_groupConditionsOperator;
            }
            set
            {
                if (m_groupConditionsOperator != value)
                {
                    m_groupConditionsOperator = value;
                    IsChanged = true;
                }
            }
        }

        private bool m_isChanged = true;
        [JsonIgnore]
        public bool IsChanged
        {
            get
            {
                // Every condition and rule is visited with no early exit, so each of their getters
                // runs. Any changed child latches the group flag to true until ResetChangedFlag.
                foreach (EnhancementCondition condition in GroupConditions)
                {
                    if (condition.IsChanged)
                        m_isChanged = true;
                }
                foreach (EnhancementRule rule in Rules)
                {
                    if (rule.IsChanged)
                        m_isChanged = true;
                }

                return m_isChanged;
            }
            set
            {
                // Assigning true calls the delegate on each assignment; assigning false never
                // does.
                m_isChanged = value;
                if (value && DataChangedMethod != null)
                    DataChangedMethod();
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

        private DataChangedDelegate m_dataChangedMethod;
        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod
        {
            get
            {
                return m_dataChangedMethod;
            }
            set
            {
                // The null checks cover the constructor, which assigns the delegate before the
                // collections exist. Later assignments replace the delegate on every current rule
                // and condition, and conditions pass it on to their parameters.
                m_dataChangedMethod = value;
                if(Rules != null)
                {
                    foreach (EnhancementRule rule in Rules)
                        rule.DataChangedMethod = value;
                }
                if (GroupConditions != null)
                {
                    foreach (EnhancementCondition condition in GroupConditions)
                        condition.DataChangedMethod = value;
                }
            }
        }

        public EnhancementGroup(string name, DataChangedDelegate dataChangedMethod)
        {
            // No delegate is set yet, so the change raised by setting the name is not reported.
            GroupName = name;
            DataChangedMethod = dataChangedMethod;
            GroupConditions = new ObservableCollection<EnhancementCondition>();
            Rules = new ObservableCollection<EnhancementRule>();
            // The handlers are attached before the default condition is added, so it receives the
            // delegate. A new group therefore holds one ALWAYS condition and no rules, and it
            // fails ValidateActions with NO_ACTIONS until a rule is added.
            GroupConditions.CollectionChanged += GroupConditions_CollectionChanged;
            Rules.CollectionChanged += Rules_CollectionChanged;
            EnhancementCondition condition = new EnhancementCondition(DataChangedMethod);
            GroupConditions.Add(condition);
        }

        private void Rules_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add is handled: each new rule gets the group's delegate, which covers rules
            // added to Rules directly.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (EnhancementRule item in e.NewItems)
                {
                    item.DataChangedMethod = DataChangedMethod;
                }
            }
        }

        private void GroupConditions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (EnhancementCondition item in e.NewItems)
                {
                    item.DataChangedMethod = DataChangedMethod;
                }
            }
        }

        public void AddRule(EnhancementRule rule)
        {
            // The delegate is set here and again by the collection handler; IsChanged = true then
            // reports the addition through it.
            rule.DataChangedMethod = DataChangedMethod;
            Rules.Add(rule);
            IsChanged = true;
        }

        public void RemoveRuleAt(int index)
        {
            // An out-of-range index throws from the collection before the flag is raised.
            Rules.RemoveAt(index);
            IsChanged = true;
        }
        public void AddCondition(EnhancementCondition condition)
        {
            condition.DataChangedMethod = DataChangedMethod;
            GroupConditions.Add(condition);
            IsChanged = true;
        }

        public void RemoveConditionAt(int index)
        {
            GroupConditions.RemoveAt(index);
            IsChanged = true;
        }

        /// <summary>
        /// Enumerates Rules only. Because this is a public GetEnumerator, foreach can run over a
        /// group even though the class declares no enumerable interface.
        /// </summary>
        public IEnumerator<EnhancementRule> GetEnumerator()
        {
            return Rules.GetEnumerator();
        }

        public void Add(EnhancementRule item)
        {
            item.DataChangedMethod = DataChangedMethod;
            Rules.Add(item);
            IsChanged = true;
        }

        /// <summary>
        /// The group is marked as changed even when the rule was not found.
        /// </summary>
        public bool Remove(EnhancementRule item)
        {
            bool rv = Rules.Remove(item);
            IsChanged = true;
            return rv;
        }

        public void ResetChangedFlag()
        {
            // Clears the group flag and then every child's flag, so the getter, which re-reads the
            // children, can return false afterwards.
            IsChanged = false;
            foreach (EnhancementCondition condition in GroupConditions)
                condition.ResetChangedFlag();
            foreach (EnhancementRule rule in Rules)
                rule.ResetChangedFlag();
        }

        #region validation
        public bool Validate()
        {
            // Stops at the first failure. LastErrorMessage then holds GROUPNAME_CANNOT_BE_EMPTY,
            // NO_CONDITIONS, NO_ACTIONS or the failing child's message.
            if (string.IsNullOrEmpty(m_groupName))
            {
                m_lastErrorMessage = "GROUPNAME_CANNOT_BE_EMPTY";
                return false;
            }
            if (!ValidateConditions())
                return false;
            if (!ValidateActions())
                return false;
            return true;
        }

        public bool ValidateConditions()
        {
            // An empty condition list fails with NO_CONDITIONS; otherwise the first condition that
            // fails supplies the message.
            if (GroupConditions.Count > 0)
            {
                foreach (EnhancementCondition condition in GroupConditions)
                {
                    if(!condition.Validate())
                    {
                        m_lastErrorMessage = condition.LastErrorMessage;
                        return false;
                    }
                }
            }
            else
            {
                m_lastErrorMessage = "NO_CONDITIONS";
                return false;
            }
            return true;
        }

        public bool ValidateActions()
        {
            // Follows the same pattern as ValidateConditions, with NO_ACTIONS when there are no
            // rules.
            if (Rules.Count > 0)
            {
                foreach (EnhancementRule rule in Rules)
                {
                    if (!rule.Validate())
                    {
                        m_lastErrorMessage = rule.LastErrorMessage;
                        return false;
                    }
                }
            }
            else
            {
                m_lastErrorMessage = "NO_ACTIONS";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the same name check as the first step of Validate, without touching conditions or
        /// rules.
        /// </summary>
        public bool ValidateGroupName()
        {
            if (string.IsNullOrEmpty(m_groupName))
            {
                m_lastErrorMessage = "GROUPNAME_CANNOT_BE_EMPTY";
                return false;
            }
            return true;
        }
        #endregion
    }
}
