/*
 * Holds the ordered list of enhancement groups, saves and loads it as JSON files, and accepts or
 * returns it as JSON for exchange. Every group, condition and rule is wired to OnDataChanged,
 * which clears m_sentToService so that NeedsSendingToService turns true after any edit; list
 * operations clear it directly. After the list is replaced from a file or from bytes, delegates
 * are reattached, changed flags are cleared and count limits are re-read from each condition's
 * first parameter. IsChanged and Validate both walk all groups; Validate stops at the first
 * invalid one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace NorreLia
{
    class EnhancementGroupList : IEnumerable<EnhancementGroup>, IEnumerable, IList<EnhancementGroup>, ICollection<EnhancementGroup>
    {
        private List<EnhancementGroup> m_configurationGroups;
        /// <summary>
        /// False means the current groups have not been marked as sent since they last changed;
        /// every mutating method below sets it to false.
        /// </summary>
        private bool m_sentToService = false;
        public bool IsChanged
        { 
            get
            {
                // All groups are visited without stopping early, so each group's getter runs and
                // latches its own flag from its children. An empty list reports false.
                bool retVal = false;
                foreach (EnhancementGroup group in m_configurationGroups)
                {
                    if (group.IsChanged)
                        retVal = true;
                }
                return retVal;
            }
        }

        private void OnDataChanged()
        {
            m_sentToService = false;
        }

        public bool NeedsSendingToService
        {
            get
            {
                // Nothing in the service sets the sent flag, so this stays true.
                return !m_sentToService;
            }
        }

        public int Count
        {
            get
            {
                return m_configurationGroups.Count;
            }
        }
                
        public bool IsReadOnly => false;

        [JsonIgnore]
        public string LastErrorMessage
        {
            get
            {
                return m_lastErrorMessage;
            }
        }

        /// <summary>
        /// Reading works as on a list, but assignment throws NotSupportedException even though
        /// IsReadOnly is false; use Insert, RemoveAt or MoveItem instead.
        /// </summary>
        public EnhancementGroup this[int index]
        {
            get
            {
                return m_configurationGroups[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        private string m_lastErrorMessage = "";

        public EnhancementGroupList()
        {
            m_configurationGroups = new List<EnhancementGroup>();
        }

        #region method for manipulating configurations
        public EnhancementGroup AddNewGroup(string groupName)
        {
            // The group is created with OnDataChanged, so its default condition and any later
            // children report into this list.
            EnhancementGroup item = new EnhancementGroup(groupName, OnDataChanged);
            m_configurationGroups.Add(item);
            m_sentToService = false;
            return item;
        }

        public void AddItem(EnhancementGroup config)
        {
            // Attaches OnDataChanged before adding, and the group passes it down to its conditions
            // and rules.
            config.DataChangedMethod = OnDataChanged;
            m_configurationGroups.Add(config);
            m_sentToService = false;
        }

        public void DeleteItem(EnhancementGroup config)
        {
            m_configurationGroups.Remove(config);
            m_sentToService = false;
        }

        public void DeleteItem(int index)
        {
            // Out-of-range indices are ignored without an error, whereas RemoveAt throws.
            if (index >= 0 && index < m_configurationGroups.Count)
            {
                m_configurationGroups.RemoveAt(index);
                m_sentToService = false;
            }
        }

        public void Clear()
        {
            m_configurationGroups.Clear();
            m_sentToService = false;
        }

        public EnhancementGroup GetItem(int index)
        {
            return m_configurationGroups[index];
        }

        public int MoveItem(int oldIndex, int newIndex)
        {
            // Returns -1 if either index is out of range and 0 otherwise, including when both
            // indices are equal, in which case nothing changes.
            if (oldIndex < 0 || oldIndex >= m_configurationGroups.Count
                || newIndex < 0 || newIndex >= m_configurationGroups.Count)
            {
                return -1;
            }

            if (oldIndex == newIndex)
            {
                return 0;
            }

            // Removing first and then inserting places the item at newIndex in the final list:
            // moving index 0 to 2 in A,B,C,D gives B,C,A,D.
            EnhancementGroup item = m_configurationGroups[oldIndex];

            // remove the item
            m_configurationGroups.RemoveAt(oldIndex);

            // insert it at the new position
            m_configurationGroups.Insert(newIndex, item);
            m_sentToService = false;

            return 0;
        }

        public string SetConfiguration(byte[] configuration)
        {
            try
            {
                    // The list is replaced only when the JSON deserializes to a non-null list.
                    // Invalid or null input comes back as an error string, and the current groups
                    // stay.
                    m_configurationGroups = JsonConvert.DeserializeObject<List<EnhancementGroup>>(Encoding.UTF8.GetString(configuration)) ?? throw new InvalidDataException("No list of groups");
                    // Save writes the new list and clears the changed flags. ResetCountLimits then
                    // attaches OnDataChanged through each group and reloads every count-limit
                    // countdown.
                    Save(Tools.FullFilename("Configuration.json"));
                    ResetCountLimits();
                    return "success";
            }
            catch (Exception ex)
            {
                return "error:" + ex.Message;
            }
        }

        public string GetConfiguration()
        {
            try
            {
                return JsonConvert.SerializeObject(m_configurationGroups, Formatting.None);
            }
            catch (Exception ex)
            {
                return "error:" + ex.Message;
            }
        }
        #endregion

        #region file handling
        public int Load(string filePath)
        {
            int rv = 0;
            try
            {
                string jsonFileContents = File.ReadAllText(filePath);
                // New conditions and groups start with their changed flags set, and the delegates
                // are not stored in the JSON. After loading, the delegates are therefore attached,
                // the flags cleared and the countdowns reloaded, in that order.
                m_configurationGroups = JsonConvert.DeserializeObject<List<EnhancementGroup>>(jsonFileContents) ?? throw new InvalidDataException("No list of groups");
                SetAllDelegates();
                ResetChangedFlag();
                ResetCountLimits();
            }
            catch(Exception)
            {
                // Any failure, such as a missing file, invalid JSON or an empty or null list,
                // returns -1. If the read failed, the previous groups are kept.
                rv = -1;
            }
            // Runs after success and failure alike, so every Load marks the list as needing to be
            // sent.
            m_sentToService = false;
            return rv;
        }

        public int Save(string filePath)
        {
            int rv = 0;
            if (!string.IsNullOrEmpty(filePath))
            {
                // Written indented here, while GetConfiguration and GetJson produce compact JSON.
                // An empty path returns -1 and writes nothing; write errors are not caught in this
                // method.
                string json = JsonConvert.SerializeObject(m_configurationGroups, Newtonsoft.Json.Formatting.Indented);
                File.WriteAllText(filePath, json);
                ResetChangedFlag();
            }
            else
            {
                rv = -1;
            }
            return rv;
        }

        public void ResetChangedFlag()
        {
            foreach (EnhancementGroup group in m_configurationGroups)
            {
                group.ResetChangedFlag();
            }
        }

        public void ResetCountLimits()
        {
            // Besides reloading each condition's countdown, this reattaches OnDataChanged and
            // clears each rule's flag; the conditions' flags are not touched.
            foreach (EnhancementGroup group in m_configurationGroups)
            {
                group.DataChangedMethod = OnDataChanged;
                foreach(EnhancementCondition condition in group.GroupConditions)
                {
                    condition.ResetCountLimit();
                }
                foreach (EnhancementRule rule in group.Rules)
                {
                    rule.IsChanged = false;
                }
            }
        }

        public void SetAllDelegates()
        {
            foreach (EnhancementGroup group in m_configurationGroups)
            {
                // Assigning the group's delegate already cascades to its conditions and rules, so
                // the explicit loops set the same delegate a second time.
                group.DataChangedMethod = OnDataChanged;
                foreach (EnhancementCondition condition in group.GroupConditions)
                {
                    condition.DataChangedMethod = OnDataChanged;
                }
                foreach (EnhancementRule rule in group.Rules)
                {
                    rule.DataChangedMethod = OnDataChanged;
                }
            }
        }
        #endregion

        #region Validation

        public bool Validate()
        {
            // Stops at the first invalid group and copies its message; an empty list validates as
            // true.
            foreach (EnhancementGroup group in m_configurationGroups)
            {
                if(!group.Validate())
                {
                    m_lastErrorMessage = group.LastErrorMessage;
                    return false;
                }
            }
            return true;
        }

        #endregion

        public string GetJson()
        {
            // Gives the same output as GetConfiguration but without its error handling.
            return JsonConvert.SerializeObject(m_configurationGroups);
        }

        public IEnumerator<EnhancementGroup> GetEnumerator()
        {
            return m_configurationGroups.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public int IndexOf(EnhancementGroup item)
        {
            return m_configurationGroups.IndexOf(item);
        }

        public void Insert(int index, EnhancementGroup item)
        {
            m_configurationGroups.Insert(index, item);
            m_sentToService = false;
        }

        public void RemoveAt(int index)
        {
            m_configurationGroups.RemoveAt(index);
            m_sentToService = false;
        }

        public void Add(EnhancementGroup item)
        {
            // Appends the group as given and, unlike AddItem, does not attach OnDataChanged.
            m_configurationGroups.Add(item);
            m_sentToService = false;
        }

        public bool Contains(EnhancementGroup item)
        {
            return m_configurationGroups.Contains(item);
        }

        public void CopyTo(EnhancementGroup[] array, int arrayIndex)
        {
            m_configurationGroups.CopyTo(array, arrayIndex);
        }

        public bool Remove(EnhancementGroup item)
        {
            // Marks the list as unsent even when the group was not present.
            bool rv = m_configurationGroups.Remove(item);
            m_sentToService = false;
            return rv;
        }
    }
}
