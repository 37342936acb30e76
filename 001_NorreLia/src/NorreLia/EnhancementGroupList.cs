/*
 * Holds an ordered, editable list of enhancement groups and tracks two kinds of pending change:
 * each group's own IsChanged flag, which matters for the file, and one list-wide flag for whether
 * the local service has the current contents. Structural edits and the OnDataChanged callback
 * clear that sent flag. Retrieve and Apply exchange the list as JSON with a service over a
 * loopback TCP connection, and Load and Save read and write it as a JSON file. After any
 * deserialization, SetAllDelegates must run so that edits inside groups, conditions and rules
 * report back to this list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Mivolix.Logging;
using Mivolix.TCP;

namespace NorreLia
{
	class EnhancementGroupList : IEnumerable<EnhancementGroup>, IList<EnhancementGroup>
	{
		/// <summary>
		/// Retrieve and Load replace this list object as a whole, so any enumerator or reference
		/// taken earlier points at the old contents.
		/// </summary>
		private List<EnhancementGroup> m_configurationGroups;
		/// <summary>
		/// Only Validate sets this, and a later successful validation does not clear it.
		/// </summary>
		private string m_lastErrorMessage = "";
		/// <summary>
		/// Starts false, so a new list counts as needing to be sent. Only Retrieve or a confirmed
		/// Apply sets it to true.
		/// </summary>
		private bool m_sentToService = false;

		public bool IsChanged
		{
			get
			{
				// Checks every group without stopping early. An empty list reports false.
				bool isChanged = false;
				foreach (EnhancementGroup group in m_configurationGroups)
				{
					if (group.IsChanged)
					{
						isChanged = true;
					}
				}

				return isChanged;
			}
		}

		/// <summary>
		/// Groups, conditions and rules call this when they change, which marks the whole list as
		/// unsent.
		/// </summary>
		private void OnDataChanged()
		{
			m_sentToService = false;
		}

		public bool NeedsSendingToService
		{
			get
			{
				return (m_sentToService == false);
			}
		}

		public EnhancementGroupList()
		{
			m_configurationGroups = new List<EnhancementGroup>();
		}

		public EnhancementGroup AddNewGroup(string groupName)
		{
			EnhancementGroup newItem = new EnhancementGroup(groupName, new DataChangedDelegate(OnDataChanged));
			m_configurationGroups.Add(newItem);
			m_sentToService = false;
			return newItem;
		}

		public void AddItem(EnhancementGroup config)
		{
			// This wires only the group itself. The conditions and rules inside it keep whatever
			// callback they already had, whereas SetAllDelegates wires them all.
			config.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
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
			// An out-of-range index is ignored and leaves the sent flag as it was.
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
			// Returns -1 if either index is out of range. The value of newIndex is the item's
			// final position: with [A,B,C], MoveItem(0,2) removes A to get [B,C] and then inserts
			// it at 2 to give [B,C,A].
			if (oldIndex < 0 || oldIndex >= m_configurationGroups.Count || newIndex < 0 || newIndex >= m_configurationGroups.Count)
			{
				return -1;
			}
			// A move onto the same index succeeds but does not mark the list unsent.
			if (oldIndex == newIndex)
			{
				return 0;
			}

			EnhancementGroup t = m_configurationGroups[oldIndex];
			m_configurationGroups.RemoveAt(oldIndex);
			m_configurationGroups.Insert(newIndex, t);
			m_sentToService = false;

			return 0;
		}

		public bool Retrieve()
		{
			bool result = false;


			try
			{
				byte[] packetCmd = Tools.PackCommand("getconfig", "");
				MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);

				if (client.SendData(packetCmd))
				{
					byte[] packetResponse = client.ReadData();
					if (packetResponse != null)
					{
						string reply = Encoding.UTF8.GetString(packetResponse);
						// Only a reply wrapped in brackets is treated as the JSON list. Any other
						// text is logged as the service's error, and the current list is kept.
						if (reply.StartsWith("[") && reply.EndsWith("]"))
						{
							m_configurationGroups = JsonConvert.DeserializeObject<List<EnhancementGroup>>(reply);
							// Freshly deserialized objects have no callbacks, so they are wired
							// first. The state just read counts as unchanged and as already held
							// by the service.
							SetAllDelegates();
							ResetChangedFlag();
							m_sentToService = true;
							result = true;
						}
						else
						{
							LogFile.WriteToLogFile("Service getconfig error: " + reply, "Error");
						}
					}
					else
					{
						LogFile.WriteToLogFile("Service getconfig error: response is null", "Error");
					}
				}
				else
				{
					LogFile.WriteToLogFile("Service getconfig error: error sending the command", "Error");
				}
			}
			catch (Exception ex)
			{
				LogFile.WriteToLogFile("Service getconfig exception: " + ex.Message, "Error");
			}

			return result;
		}

		public bool Apply()
		{
			bool result = false;

			try
			{

				// Sends the whole list as compact JSON. Only the exact reply "success" counts as
				// accepted.
				byte[] packetCmd = Tools.PackCommand("setconfig", GetJson());
				MyTcpClient client = new MyTcpClient("127.0.0.1", Configuration.Instance.ListeningPortNumber);

				if (client.SendData(packetCmd))
				{
					byte[] packetResponse = client.ReadData();
					if (packetResponse != null)
					{
						string reply = Encoding.UTF8.GetString(packetResponse);
						if (reply.Equals("success"))
						{
							m_sentToService = true;
							result = true;
						}
						else
						{
							LogFile.WriteToLogFile("Apply to Service error: " + reply, "Error");
						}

					}
					else
					{
						LogFile.WriteToLogFile("Apply to Service error: response is null", "Error");
					}
				}
				else
				{
					LogFile.WriteToLogFile("Apply to Service error: error sending the command", "Error");
				}
			}
			catch (Exception ex)
			{
				LogFile.WriteToLogFile("Apply to Service exception: " + ex.Message, "Error");
			}

			// Only a confirmed send leaves the list marked as sent.
			m_sentToService = result;

			return result;
		}


		public int Load(string filePath)
		{
			int result = 0;
			try
			{
				string json = File.ReadAllText(filePath);
				// A file holding JSON null becomes an exception here, so it also returns -1. If
				// reading or parsing fails, the previous list stays in place.
				m_configurationGroups = JsonConvert.DeserializeObject<List<EnhancementGroup>>(json) ?? throw new InvalidDataException("No list of groups");

				SetAllDelegates();


				ResetChangedFlag();
				// Also sets each group's callback again and clears each rule's IsChanged flag.
				ResetCountLimits();
			}
			catch (Exception)
			{
				result = -1;
			}

			// Set on both success and failure, because file contents are not known to match the
			// service.
			m_sentToService = false;

			return result;
		}

		public int Save(string filePath)
		{
			int result = 0;

			// A null or empty path returns -1 without writing. Write errors are not caught here
			// and reach the caller, unlike in Load. The sent flag is left untouched.
			if (!String.IsNullOrEmpty(filePath))
			{
				var json = JsonConvert.SerializeObject(m_configurationGroups, Formatting.Indented);
				File.WriteAllText(filePath, json);
				ResetChangedFlag();
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public void ResetChangedFlag()
		{
			foreach (EnhancementGroup eg in m_configurationGroups)
			{
				eg.ResetChangedFlag();
			}
		}

		public void ResetCountLimits()
		{
			foreach (EnhancementGroup eg in m_configurationGroups)
			{
				eg.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
				foreach (EnhancementCondition groupCondition in eg.GroupConditions)
				{
					groupCondition.ResetCountLimit();
				}

				foreach (EnhancementRule r in eg.Rules)
				{
					r.IsChanged = false;
				}
			}
		}

		public void SetAllDelegates()
		{
			foreach (EnhancementGroup eg in m_configurationGroups)
			{
				eg.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
				foreach (EnhancementCondition groupCondition in eg.GroupConditions)
				{
					groupCondition.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
				}

				foreach (EnhancementRule r in eg.Rules)
				{
					r.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
				}
			}
		}

		/// <summary>
		/// Stops at the first group that fails and copies that group's message.
		/// </summary>
		public bool Validate()
		{
			foreach (EnhancementGroup eg in m_configurationGroups)
			{
				if (!eg.Validate())
				{
					m_lastErrorMessage = eg.LastErrorMessage;
					return false;
				}
			}

			return true;
		}

		public string GetJson()
		{

			// Compact output, unlike the indented JSON that Save writes to disk.
			return JsonConvert.SerializeObject(m_configurationGroups);
		}

		[JsonIgnore]
		public string LastErrorMessage { get => m_lastErrorMessage; }
		public int Count => m_configurationGroups.Count;
		public bool IsReadOnly => false;

		/// <summary>
		/// The setter throws, so replacing a group needs RemoveAt followed by Insert.
		/// </summary>
		public EnhancementGroup this[int index] { get => m_configurationGroups[index]; set => throw new NotSupportedException(); }

		public IEnumerator<EnhancementGroup> GetEnumerator()
		{
			return m_configurationGroups.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public int IndexOf(EnhancementGroup item)
		{
			return m_configurationGroups.IndexOf(item);
		}

		public void Insert(int index, EnhancementGroup item)
		{
			item.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
			m_configurationGroups.Insert(index, item);
			m_sentToService = false;
		}

		public void RemoveAt(int index)
		{
			// Throws on a bad index, unlike DeleteItem(int).
			m_configurationGroups.RemoveAt(index);
			m_sentToService = false;
		}

		public void Add(EnhancementGroup item)
		{
			item.DataChangedMethod = new DataChangedDelegate(OnDataChanged);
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
			var result = m_configurationGroups.Remove(item);
			// The list is marked unsent even when the item was not found and nothing was removed.
			m_sentToService = false;
			return result;
		}
	}
}
