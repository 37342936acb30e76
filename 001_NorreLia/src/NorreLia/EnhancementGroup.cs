/*
 * A named group that joins its conditions with one logical operator and carries the rules to
 * apply. The group's DataChangedMethod delegate is pushed into every child condition and rule.
 * This happens when the delegate is set, through the Add helpers, and through the collections'
 * CollectionChanged handlers, so items added directly to either collection also receive it.
 * IsChanged latches true from any child. Validate checks the name, then the conditions, then the
 * rules, stopping at the first failure and keeping its message. GetEnumerator lets foreach run
 * over a group's rules directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Forms;

using Newtonsoft.Json;

namespace NorreLia
{
    public class EnhancementGroup
    {
        #region Public Data

        /// <summary>
        /// Both collections must stay non-null, because IsChanged and the validators iterate them.
        /// A collection assigned in their place would not carry the CollectionChanged handlers
        /// attached in the constructor.
        /// </summary>
        public ObservableCollection<EnhancementCondition> GroupConditions;
        public ObservableCollection<EnhancementRule> Rules;
        #endregion

        #region Private Data
        private string m_groupName = "";
        private LogicalOperators m_groupConditionsOperator;
        private string m_lastErrorMessage = "";
        private bool m_isChanged = true;
        private DataChangedDelegate m_dataChangedMethod;

        /// <summary>
        /// Called from the constructor before the collections exist, hence the null checks.
        /// </summary>
        [JsonIgnore]
        public DataChangedDelegate DataChangedMethod 
        {
            get => m_dataChangedMethod;
            set
            {
                m_dataChangedMethod = value;
                if (Rules != null)
                    foreach (EnhancementRule rule in Rules)
                        rule.DataChangedMethod = value;
                if (GroupConditions != null)
                    foreach (EnhancementCondition condition in GroupConditions)
                        condition.DataChangedMethod = value;
            }
        }
        #endregion

        #region Public Properties

        public string GroupName
        {
            get => m_groupName;
            set
            {
                if (m_groupName != value)
                {
                    m_groupName = value;
                    IsChanged = true;
                }
            }
        }

        public LogicalOperators GroupConditionsOperator
        {
            get => m_groupConditionsOperator;
            set
            {
                if (m_groupConditionsOperator != value)
                {
                    m_groupConditionsOperator = value;
                    IsChanged = true;
                }
            }
        }

        [JsonIgnore]
        //true if any child condition or rule has changed
        public bool IsChanged
        {
            get
            {
                foreach (EnhancementCondition condition in GroupConditions)
                    if (condition.IsChanged)
                        m_isChanged = true;
                foreach (EnhancementRule rule in Rules)
                    if (rule.IsChanged)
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

        #region Constructor
        /// <summary>
        /// The name is set while the callback is still null, so that change calls nothing. The
        /// handlers are attached before the default condition is added, so that condition receives
        /// the delegate. A new group has one condition and no rules, so ValidateActions fails with
        /// NO_ACTIONS until a rule is added.
        /// </summary>
        public EnhancementGroup(string name, DataChangedDelegate dataChangedMethod)
        {
            GroupName = name;
            DataChangedMethod = dataChangedMethod;
            GroupConditions = new ObservableCollection<EnhancementCondition>();
            GroupConditions.CollectionChanged += GroupConditions_CollectionChanged;
            Rules = new ObservableCollection<EnhancementRule>();
            Rules.CollectionChanged += Rules_CollectionChanged;
            EnhancementCondition condition = new EnhancementCondition(DataChangedMethod);
            GroupConditions.Add(condition);
        }

        /// <summary>
        /// Only Add actions are handled. Items put in by a Replace keep whatever callback they
        /// already had.
        /// </summary>
        private void Rules_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (EnhancementRule item in e.NewItems)
                {
                    item.DataChangedMethod = DataChangedMethod;
                }
            }
        }

        private void GroupConditions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (EnhancementCondition item in e.NewItems)
                {
                    item.DataChangedMethod = DataChangedMethod;
                }
            }
        }
        #endregion

        #region Utility Methods

        #region ObservableCollection
        /// <summary>
        /// Unlike a direct Rules.Add, this also raises IsChanged. The delegate is assigned here and
        /// again by the handler, with the same value.
        /// </summary>
        public void AddRule(EnhancementRule rule)
        {
            rule.DataChangedMethod = DataChangedMethod;
            Rules.Add(rule);
            IsChanged = true;
        }

        /// <summary>
        /// An index outside the collection throws ArgumentOutOfRangeException from
        /// ObservableCollection before IsChanged is raised.
        /// </summary>
        public void RemoveRuleAt(int index)
        {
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
        #endregion

        #region IEnumerable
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
        /// Marks the group changed even when the rule was not found and false is returned.
        /// </summary>
        public bool Remove(EnhancementRule item)
        {
            bool ret = Rules.Remove(item);
            IsChanged = true;
            return ret;
        }
        #endregion

        /// <summary>
        /// Every child must be cleared as well, because the IsChanged getter re-latches from any
        /// child still flagged.
        /// </summary>
        public void ResetChangedFlag()
        {
            IsChanged = false;
            foreach (EnhancementCondition condition in GroupConditions)
                condition.ResetChangedFlag();
            foreach (EnhancementRule rule in Rules)
                rule.ResetChangedFlag();
        }

        /// <summary>
        /// The first failing step decides LastErrorMessage. The messages are code-like texts such
        /// as NO_CONDITIONS rather than sentences.
        /// </summary>
        public bool Validate()
        {
            if (String.IsNullOrEmpty(m_groupName))
            {
                m_lastErrorMessage = "GROUPNAME_CANNOT_BE_EMPTY";
                return false;
            }

            if (!ValidateConditions())
            {
                return false;
            }

            if (!ValidateActions())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty list fails with NO_CONDITIONS. Otherwise the first condition that fails passes
        /// its own message up.
        /// </summary>
        public bool ValidateConditions()
        {
            if (GroupConditions.Count > 0)
            {
                foreach(EnhancementCondition cond in GroupConditions)
                {
                    if (!cond.Validate())
                    {
                        m_lastErrorMessage = cond.LastErrorMessage;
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

        /// <summary>
        /// Mirrors ValidateConditions for the rules, with NO_ACTIONS for an empty list.
        /// </summary>
        public bool ValidateActions()
        {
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
        /// The name check on its own, with the same message Validate gives for an empty name.
        /// </summary>
        public bool ValidateGroupName()
        {
            if (String.IsNullOrEmpty(m_groupName))
            {
                m_lastErrorMessage = "GROUPNAME_CANNOT_BE_EMPTY";
                return false;
            }
            return true;
        }

        #endregion
    }
}
