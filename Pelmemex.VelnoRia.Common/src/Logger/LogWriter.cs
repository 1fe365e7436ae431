using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Logger
{
	#region LogWriter class

	/// <summary>
	/// Base of the log writers. A concrete writer is named in the configuration (WriterType)
	/// and created through its parameterless constructor; it writes events and headers.
	/// </summary>
	public abstract class LogWriter
	{
		private bool isOpen;
		private bool isGlobalActive;
		private LogWriterConfigurationTrigger configurationTrigger = LogWriterConfigurationTrigger.Once;
		private ConfigurationDictionary configurations = new ConfigurationDictionary();
		private ConfigurationDictionary processedConfigurations = new ConfigurationDictionary();
		private List<string> activationSections = new List<string>();
		private List<LogThreadID> threadActivations = new List<LogThreadID>();

		/// <summary>
		/// True while the writer belongs to the current activation section.
		/// </summary>
		public bool IsGlobalActive
		{
			get { return isGlobalActive; }
			set { isGlobalActive = value; }
		}

		public bool IsOpen
		{
			get { return isOpen; }
		}

		/// <summary>
		/// True when the calling thread (or any thread) is activated for this writer.
		/// </summary>
		public bool IsActive
		{
			get
			{
				Thread thread = Thread.CurrentThread;
				return threadActivations.Contains(LogThreadID.Any) ||
					threadActivations.Contains(new LogThreadID(thread.ManagedThreadId, thread.Name));
			}
		}

		public LogWriterConfigurationTrigger ConfigurationTrigger
		{
			get { return configurationTrigger; }
			set { configurationTrigger = value; }
		}

		/// <summary>
		/// Raw configuration values, still holding their %%tags%%.
		/// </summary>
		public ConfigurationDictionary Configurations
		{
			get { return configurations; }
		}

		/// <summary>
		/// Configuration values with their tags replaced; set before Open.
		/// </summary>
		public ConfigurationDictionary ProcessedConfigurations
		{
			get { return processedConfigurations; }
			set { processedConfigurations = value; }
		}

		public List<string> ActivationSections
		{
			get { return activationSections; }
		}

		public List<LogThreadID> ThreadActivations
		{
			get { return threadActivations; }
		}

		public void AddThreadActivation(int threadId)
		{
			LogThreadID id = (threadId == LogThreadID.Any.ID) ? LogThreadID.Any : new LogThreadID(threadId, null);
			if (!threadActivations.Contains(id))
				threadActivations.Add(id);
		}

		public void AddThreadActivation(string threadName)
		{
			LogThreadID id = new LogThreadID(-1, threadName);
			if (!threadActivations.Contains(id))
				threadActivations.Add(id);
		}

		// Writers that override Open and Close call the base, which keeps IsOpen.
		public virtual void Open()
		{
			isOpen = true;
		}

		public virtual void Close()
		{
			isOpen = false;
		}

		public virtual void Flush()
		{
		}

		public abstract void Write(LogEvent logEvent);

		public abstract void Write(LogHeader header);

		/// <summary>
		/// Tells whether a newly processed configuration must reopen the writer.
		/// </summary>
		public virtual bool RequiresUpdate(ConfigurationDictionary current, ConfigurationDictionary processed)
		{
			if (configurationTrigger == LogWriterConfigurationTrigger.Once)
				return false;
			if (current == null || processed == null)
				return current != processed;
			if (current.Count != processed.Count)
				return true;
			foreach (KeyValuePair<string, string> item in current)
			{
				string value;
				if (!processed.TryGetValue(item.Key, out value) || value != item.Value)
					return true;
			}
			return false;
		}
	}

	#endregion

	#region ConfigurationDictionary class

	/// <summary>
	/// Key/value settings of a writer, saved as &lt;Item Key="" Value=""/&gt; elements.
	/// </summary>
	public class ConfigurationDictionary : Dictionary<string, string>, IXmlSerializable
	{
		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			bool isEmpty = reader.IsEmptyElement;
			reader.ReadStartElement();
			if (isEmpty)
				return;
			while (reader.MoveToContent() == XmlNodeType.Element)
			{
				if (reader.LocalName == "Item")
					this[reader.GetAttribute("Key")] = reader.GetAttribute("Value");
				reader.Skip();
			}
			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			foreach (KeyValuePair<string, string> item in this)
			{
				writer.WriteStartElement("Item");
				writer.WriteAttributeString("Key", item.Key);
				writer.WriteAttributeString("Value", item.Value);
				writer.WriteEndElement();
			}
		}
	}

	#endregion

	#region LogContext class

	/// <summary>
	/// A named group of threads whose events belong together.
	/// </summary>
	public class LogContext
	{
		private string name;
		private List<LogThreadID> threadIDs = new List<LogThreadID>();

		public LogContext(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public List<LogThreadID> ThreadIDs
		{
			get { return threadIDs; }
		}
	}

	#endregion

	#region LogThreadID class

	/// <summary>
	/// A thread by managed id and/or name. Id 0 (Any) stands for every thread,
	/// -1 for a thread known by name only.
	/// </summary>
	public class LogThreadID
	{
		public static readonly LogThreadID Any = new LogThreadID(0, "*");

		private int id;
		private string name;

		public LogThreadID(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public int ID
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public override bool Equals(object obj)
		{
			LogThreadID other = obj as LogThreadID;
			if (other == null)
				return false;
			if (id > 0 && other.id > 0)
				return id == other.id;
			if (id == 0 || other.id == 0)
				return id == other.id;
			return name != null && name == other.name;
		}

		public override int GetHashCode()
		{
			// equality mixes ids and names, so every id shares one bucket

			return 0;
		}
	}

	#endregion
}
