using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

namespace Logger
{
	
	#region Log class

	/// <summary>
	/// Log class with methods to handle singleton pattern
	/// </summary>
	public class Log
	{
		#region Static members

		private static string[] tagDelimiters = {  "%%", "%%", };	// 配置中的标记使用此标记符
		private static object[] emptyArgs = new object[0];			// 写日志时如果内容集合为空的优化替换
		private static Log activeLog = new Log();					// 当前正在被活动使用的日志对象
		private static string errors;								// 已记录的错误列表

		#endregion

		// 记录前一个事件的写时间
		private DateTime lastEventTime = DateTime.Now;

		private List<LogWriter> writers = new List<LogWriter>();						// 用于输出日志的输出流集合
		private List<string> activations = new List<string>();							// 可以为输出流定义活动区域。在当前区域内的输出流才会被激活写入。
		private List<LogContext> contexts = new List<LogContext>();						// 属于一组关联内容的集合
		private Regex tagRegex;															// 判定日志文件中的占位标记的正则表达式对象
		private LogEventLevel level = LogEventLevel.Information;						// 日志的输入级别。
		private bool generateSourceInfo;												// 是否产生日志在源码中的位置
		private bool asynchronous;

		/// <summary>
		/// The header separator marker.
		/// </summary>
		public static HeaderSeparatorClass HeaderSeparator       = new HeaderSeparatorClass();

		/// <summary>
		/// Raised to let handlers process a whole writer configuration.
		/// </summary>
		public event ProcessConfigurationHandler ProcessConfiguration;

		/// <summary>
		/// Raised to let handlers process a single configuration tag.
		/// </summary>
		public event ProcessConfigurationTagHandler ProcessConfigurationTag;

		/// <summary>
		/// Gets the collected error event names.
		/// </summary>
		public static string Errors
		{
			get { return errors; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Logger.Log"/> 
		/// class.
		/// 初始化标记的正则表达式对象
		/// </summary>
		public Log()
		{
			// Compile the regex in here, because we'll be reusing it.
			tagRegex = new 
				Regex(String.Format(@"{0}\s*([^<>]+?)\s*{1}", 
				tagDelimiters[0], tagDelimiters[1]), 
				RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
		}

		/// <summary>
		/// 开启日志
		/// </summary>
		public void Start()
		{
			Log.ActiveLog.EnterActivationSection(KnownLogActivations.None);
		}

		/// <summary>
		/// 停止日志
		/// </summary>
		public void Stop()
		{
			Log.ActiveLog.ExitActivationSection(KnownLogActivations.None);

			foreach (LogWriter writer in writers)
			{
				writer.IsGlobalActive = false;
				if (writer.IsOpen)
				{
					writer.Flush();
					writer.Close();
				}
			}
		}

		/// <summary>
		/// Loads the log configuration from a file.
		/// </summary>
		/// <param name="path">The path of the configuration file.</param>
		public void LoadConfiguration(string path)
		{
			
			using (FileStream fs = new FileStream (path, FileMode.Open, FileAccess.Read))
			{
				try
				{
					LoadConfiguration(fs);
				}
				catch (Exception err)
				{
					fs.Close();
					throw err;
				}
				
				fs.Close();
			}
		}

		public void LoadConfigurationFromString(string content)
		{
			MemoryStream stream = new MemoryStream();
			using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
			{
				writer.Write(content);
			}

			stream.Position = 0;
			LoadConfiguration(stream);
		}

		/// <summary>
		/// Loads the log configuration from a stream.
		/// 从输入流加载日志配置内容，此输入流只能是记录日志配置文件的流
		/// 把日志配置中的域做成一个单独的类，方便序列化
		/// </summary>
		/// <param name="input">Input Stream.</param>
		public void LoadConfiguration(Stream input)
		{
			XmlSerializer     serializer        = new XmlSerializer (typeof (LogConfiguration));
			LogConfiguration  configuration     = (LogConfiguration)serializer.Deserialize (input);
			
			// Load log parameters
			// 设置日志的级别
			// 是否生成源代码的信息
			Level               = (LogEventLevel)Enum.Parse (typeof (LogEventLevel), configuration.Level);
			GenerateSourceInfo  = configuration.GenerateSourceInfo;
			
			// Load log contexts
			// 为日志加载上下文
			foreach (LogContextConfiguration contextConfiguration in configuration.Contexts)
			{
				LogContext   context   = new LogContext (contextConfiguration.Name);
				
				// Load thread activations
				// 线程的激活，把每一个线程定义到context对象中去
				foreach (string s in contextConfiguration.ThreadActivations)
				{
					if (s == "*")
						context.ThreadIDs.Add (LogThreadID.Any);
					else
						context.ThreadIDs.Add (new LogThreadID(-1, s));
				}
	
				AddContext (context);
			}
	
			// Load log writer settings
			// 添加日志的写入器
			foreach (LogWriterConfiguration writerConfiguration in configuration.Writers)
			{
				Type  type  = Type.GetType (writerConfiguration.WriterType);
				if (type != null)
				{
					// Invoke the writer's constructor.
					// 使用无参构造函数创建一个写入对象
					System.Reflection.ConstructorInfo constructorInfo = type.GetConstructor(Type.EmptyTypes);
					if (constructorInfo != null)
					{
						LogWriter writer = (LogWriter)constructorInfo.Invoke(null);

						// Add writer 
						Writers.Add (writer);
	
						writer.ConfigurationTrigger	= writerConfiguration.ConfigurationTrigger;

						// Get writer properties
						foreach (KeyValuePair<string, string> dictionaryItem in writerConfiguration.Configurations)
						{
							writer.Configurations.Add (dictionaryItem.Key, dictionaryItem.Value);
						}
	
						// Load activation names
						foreach (LogActivationConfiguration idConfiguration in writerConfiguration.ActivationSections)
						{
							writer.ActivationSections.Add (idConfiguration.Name);
						}
	
						// Load thread activations
						foreach (string s in writerConfiguration.ThreadActivations)
						{
							if (s == "*")
								writer.AddThreadActivation (LogThreadID.Any.ID);
							else
								writer.AddThreadActivation (s);
						}

						continue;
					}
					else
						throw new ArgumentException 
							(String.Format ("Writer of type {0} does not have a constructor with no arguments", type.Name));
				}
				else
					throw new ArgumentException ("Unknown writer type " + writerConfiguration.WriterType);
			}
		}

		/// <summary>
		/// Saves the configuration to a file.
		/// </summary>
		/// <param name="path">The path to save to.</param>
		public void SaveConfiguration(string path)
		{
			// Create a LogConfiguration to save
			LogConfiguration  config  = new LogConfiguration();
			
			// Set log parameters
			config.Level                = level.ToString();
			config.GenerateSourceInfo   = generateSourceInfo;
	
			// Set log contexts
			foreach (LogContext context in contexts)
			{
				LogContextConfiguration  contextConfig  = new LogContextConfiguration();
			
				// Set name
				contextConfig.Name   = context.Name;
				
				// Set thread activations
				foreach (LogThreadID id in context.ThreadIDs)
				{
					if (id.ID == 0)
						contextConfig.ThreadActivations.Add ("*");
					else
						contextConfig.ThreadActivations.Add (id.Name);
				}

				config.Contexts.Add (contextConfig);
			}
	
			// Save log writer settings
			foreach (LogWriter writer in writers)
			{
				LogWriterConfiguration  writerConfig  = new LogWriterConfiguration();
				
				writerConfig.WriterType              = writer.GetType().AssemblyQualifiedName;
				writerConfig.Configurations          = writer.Configurations;
				writerConfig.ConfigurationTrigger    = writer.ConfigurationTrigger;
				
				// Add activation names
				foreach (string id in writer.ActivationSections)
				{
					LogActivationConfiguration  idConfig  = new LogActivationConfiguration();
					idConfig.Name                         = id;
					
					writerConfig.ActivationSections.Add (idConfig);
				}
				
				// Set thread activations
				foreach (LogThreadID id in writer.ThreadActivations)
				{
					if (id.ID == 0)
						writerConfig.ThreadActivations.Add ("*");
					else
						writerConfig.ThreadActivations.Add (id.Name);
				}
				
				config.Writers.Add (writerConfig);
			}
			
			SaveConfiguration (config, path);
		}

		/// <summary>
		/// Saves a configuration from a LogConfiguration object.
		/// </summary>
		/// <param name="config">Configuration to save.</param>
		/// <param name="path">The path to save at.</param>
		public void SaveConfiguration (LogConfiguration config, string path)
		{
			try
			{
				XmlSerializer    serializer  = new XmlSerializer (typeof (LogConfiguration));
				
				using (StreamWriter writer = new StreamWriter (path))
				{
					serializer.Serialize (writer, config);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Adds a new context.
		/// </summary>
		/// <param name="context">The new Context.</param>
		public void AddContext (LogContext context)
		{
			try
			{
				lock (contexts)
				{
					if (!contexts.Contains (context))
						contexts.Add (context);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Removes an existing context.
		/// </summary>
		/// <param name="context">Existing Context.</param>
		public void RemoveContext (LogContext context)
		{
			try
			{
				lock (contexts)
				{
					if (contexts.Contains (context))
						contexts.Remove (context);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Gets the active context (null if none).
		/// </summary>
		/// <value>The active context.</value>
		public static LogContext ActiveContext
		{
			get
			{
				try
				{
					Thread         thread   = Thread.CurrentThread;
					LogThreadID    id       = new LogThreadID(thread.ManagedThreadId, thread.Name);
						
					foreach (LogContext context in activeLog.contexts)
					{
						if (context.ThreadIDs.Contains(id) || context.ThreadIDs.Contains(LogThreadID.Any))
							return context;
					}
				}
				catch (Exception)
				{
					// We shouldn't throw on exceptions. But return a null context instead.
				}
				
				return null;
			}
		}

		/// <summary>
		/// Gets the named context (null if none).
		/// </summary>
		/// <param name="name">Context name.</param>
		/// <returns>The named context or null if none.</returns>
		public LogContext GetContext(string name)
		{
			return contexts.Find(
				delegate(LogContext lc) 
			                     {
				                       return lc.Name == name;
			                     });
		}

		#region Appends
		/// <summary>
		/// Appends the specified event.
		/// </summary>
		/// <param name="eventName">Name of event.</param>
		public static void Append (string eventName)
		{
			try
			{
				if (activeLog.generateSourceInfo)
				{
					// Get the calling source method
					StackFrame   stackFrame     = new StackFrame (1, true);
					MethodBase   method         = stackFrame.GetMethod ();
					string       methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string       source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					// Write an event
					activeLog.Write (source, LogEventLevel.Normal, null, eventName, emptyArgs);
				}
				else
				{
					// Write an event
					activeLog.Write (null, LogEventLevel.Normal, null, eventName, emptyArgs);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends the specified event.
		/// </summary>
		/// <param name="level">Level of event.</param>
		/// <param name="code">Code to log.</param>
		/// <param name="eventName">Name of event.</param>
		public static void Append (LogEventLevel level, Enum code, string eventName)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					activeLog.Write (source, level, code.ToString (), eventName, emptyArgs);
				}
				else
				{
					activeLog.Write (null, level, code.ToString (), eventName, emptyArgs);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends an error with the supplied event name and code
		/// </summary>
		/// <param name="eventName">Event to append</param>
		/// <param name="code">Code to append</param>
		public static void AppendError (Enum code, string eventName)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					// log an event
					activeLog.Write (source, LogEventLevel.Error, code.ToString (), eventName, emptyArgs);
				}
				else
				{
					// log an event
					activeLog.Write (null, LogEventLevel.Error, code.ToString (), eventName, emptyArgs);
				}

				// Flush any errors to file immediately
				activeLog.Flush ();
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends an error with the supplied event name, code, and content.
		/// </summary>
		/// <param name="eventName">Event to append</param>
		/// <param name="code">Code to append</param>
		/// <param name="content">Content to append</param>
		public static void AppendError (Enum code, string eventName, params object[] content)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					// log an event
					activeLog.Write (source, LogEventLevel.Error, code.ToString (), eventName, content);
				}
				else
				{
					// log an event
					activeLog.Write (null, LogEventLevel.Error, code.ToString (), eventName, content);
				}

				// Flush any errors to file immediately
				activeLog.Flush ();
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends an error with the supplied event name.
		/// </summary>
		/// <param name="eventName">Event to append</param>
		public static void AppendError (string eventName)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					// log an event
					activeLog.Write (source, LogEventLevel.Error, null, eventName, emptyArgs);
				}
				else
				{
					// log an event
					activeLog.Write (null, LogEventLevel.Error, null, eventName, emptyArgs);
				}

				// Flush any errors to file immediately
				activeLog.Flush ();
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends an error with the supplied event name, and content.
		/// </summary>
		/// <param name="eventName">Event to append</param>
		/// <param name="content">Content to log</param>
		public static void AppendError (string eventName, params object[] content)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					// log an event
					activeLog.Write (source, LogEventLevel.Error, null, eventName, content);
				}
				else
				{
					// log an event
					activeLog.Write (null, LogEventLevel.Error, null, eventName, content);
				}

				// Flush any errors to file immediately
				activeLog.Flush ();
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends the specified event.
		/// </summary>
		/// <param name="level">Level of event.</param>
		/// <param name="eventName">Name of event.</param>
		public static void Append (LogEventLevel level, string eventName)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					activeLog.Write (source, level, null, eventName, emptyArgs);
				}
				else
				{
					activeLog.Write (null, level, null, eventName, emptyArgs);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends the specified event.
		/// </summary>
		/// <param name="level">Level of event.</param>
		/// <param name="eventName">Name of event.</param>
		/// <param name="content">Content of log event</param>
		public static void Append (LogEventLevel level, string eventName, params object[] content)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					activeLog.Write (source, level, null, eventName, content);
				}
				else
				{
					activeLog.Write (null, level, null, eventName, content);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends the specified event.
		/// </summary>
		/// <param name="eventName">Name of event.</param>
		/// <param name="content">Content of log event</param>
		public static void Append (string eventName, params object[] content)
		{
			try
			{
				if (activeLog.GenerateSourceInfo)
				{
					StackFrame         stackFrame     = new StackFrame (1, true);
					MethodBase         method         = stackFrame.GetMethod ();
					string             methodName     = (method != null && !method.IsSpecialName) ? method.Name : "Unnamed";
					string             source         = String.Format 
						("{0}:{1}:line {2}: column {3}", stackFrame.GetFileName (), 
						methodName, stackFrame.GetFileLineNumber (), stackFrame.GetFileColumnNumber ());
					
					activeLog.Write (source, LogEventLevel.Normal, null, eventName, content);
				}
				else
				{
					activeLog.Write (null, LogEventLevel.Normal, null, eventName, content);
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}
		#endregion

		/// <summary>
		/// Writes an event to the active writers.
		/// </summary>
		/// <param name="source">Source location of event.</param>
		/// <param name="level">Level of event.</param>
		/// <param name="code">Code of event.</param>
		/// <param name="eventName">Name of event.</param>
		/// <param name="content">Content of log event.</param>
		public void Write (string source, LogEventLevel level, string code, string eventName, params object[] content)
		{
			try
			{
				// Collect error text
				if (level == LogEventLevel.Error)
					errors	= errors + "\n" + eventName;
	
				// Check event level
				if (level <= Level)
				{
					LogEvent   eventInfo   = new LogEvent();
					
					// Add the different properties
					eventInfo.Time     = DateTime.Now;
					eventInfo.Level    = level.ToString();
					eventInfo.Name     = eventName;
					eventInfo.Code     = code;
					eventInfo.Source   = source;
					
					// Add the thread Info
					Thread      thread   = Thread.CurrentThread;
					eventInfo.ThreadID   = thread.ManagedThreadId;
					eventInfo.ThreadName = thread.Name;
					
					// Add the active threads (first, by adding the current thread)
					LogThreadID idCurrent   = new LogThreadID(thread.ManagedThreadId, thread.Name);
						
					lock (contexts)
					{
						foreach (LogContext context in contexts)
						{
							if (context.ThreadIDs.Contains(idCurrent) || 
								context.ThreadIDs.Contains(LogThreadID.Any))
							{
								eventInfo.Contexts.Add (context);
							}
						}
					}
					
					// Add the content
					eventInfo.Content.AddRange (content);
					
					lastEventTime = eventInfo.Time;

					// Write the event to the active writers
					lock (writers)
					{
						foreach (LogWriter writer in writers)
						{
							if (writer.IsOpen && writer.IsActive && writer.IsGlobalActive)
							{
								writer.Write (eventInfo);
							}
						}
					}
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Flush any saved log events from any active log writers to the appropriate
		/// log locations.
		/// </summary>
		public void Flush ()
		{
			try
			{
				foreach (LogWriter writer in writers)
				{
					if (writer.IsOpen)
					{
						writer.Flush ();
					}
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Appends the header.
		/// </summary>
		/// <param name="name">The name of the header.</param>
		/// <param name="content">The string form of the header.</param>
		public static void AppendHeader (string name, string content)
		{
			activeLog.WriteHeader (name, content);
		}

		/// <summary>
		/// Appends the header to a log file.
		/// </summary>
		/// <param name="name">The name of the header.</param>
		/// <param name="content">The key-value pairs of the header.</param>
		public static void AppendHeader (string name, Dictionary<string, object> content)
		{
			try
			{
				StringBuilder   builder   = new StringBuilder();
	
				foreach (KeyValuePair<string, object> header in content)
				{
					if (header.Value is HeaderSeparatorClass)
					{
						builder.AppendLine (header.Key);
					}
					else
					{
						builder.Append ("   ");
						builder.Append (header.Key);
						builder.Append (" : ");
						builder.AppendLine (header.Value.ToString ());
					}
				}
	
				activeLog.WriteHeader (name, builder.ToString());
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}

		/// <summary>
		/// Append a header to the log
		/// </summary>
		/// <param name="name">The name of the header.</param>
		/// <param name="content">The content of the header.</param>
		public void WriteHeader (string name, string content)
		{
			try
			{
				LogHeader    header    = new LogHeader();
				
				// Set the header
				header.Name     = name;
				header.Header   = content;
				
	
				// Write the event to the active writers
				lock (writers)
				{
					foreach (LogWriter writer in writers)
					{
						if (writer.IsOpen && writer.IsActive && writer.IsGlobalActive)
						{
							writer.Write (header);
						}
					}
				}
			}
			catch (Exception)
			{
				// Ignore any exceptions
			}
		}
		
		/// <summary>
		/// 构造一个常用的日志头，包含系统、用户、版本和已加载程序集的信息
		/// </summary>
		/// <returns>The common header.</returns>
		public Dictionary<string, object> BuildCommonHeader()
		{
			Microsoft.VisualBasic.Devices.ComputerInfo  computerInfo   = new Microsoft.VisualBasic.Devices.ComputerInfo();
			Dictionary<string, object>                  headerParts    = new Dictionary<string, object>();

			headerParts.Add ("System Information", HeaderSeparator);
			headerParts.Add ("System Name", System.Environment.MachineName);
			headerParts.Add ("Operating System", computerInfo.OSFullName);
			headerParts.Add ("Total Physical Memory", computerInfo.TotalPhysicalMemory.ToString());
			headerParts.Add ("Total Virtual Memory", computerInfo.TotalVirtualMemory.ToString());
			headerParts.Add ("Available Physical Memory", computerInfo.AvailablePhysicalMemory.ToString());
			headerParts.Add ("Available Virtual Memory", computerInfo.AvailableVirtualMemory.ToString());
			headerParts.Add ("User Information", HeaderSeparator);
			headerParts.Add ("User Name", System.Environment.UserName);
			headerParts.Add ("Culture", System.Globalization.CultureInfo.CurrentCulture.EnglishName);
			headerParts.Add ("UI Culture", System.Globalization.CultureInfo.CurrentUICulture.EnglishName);
			headerParts.Add ("Time", DateTime.Now.ToString());
			headerParts.Add ("Versions", HeaderSeparator);
			headerParts.Add ("Product Name", Application.ProductName);
			headerParts.Add ("Product Version", Application.ProductVersion);
			headerParts.Add ("CLR runtime version", System.Environment.Version.ToString());
			headerParts.Add ("Assembly Loaded Information", HeaderSeparator);

			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Cast<System.Reflection.Assembly>().Where( 
				assembly => !(assembly is System.Reflection.Emit.AssemblyBuilder) &&
				assembly.GetType().FullName != "System.Reflection.Emit.InternalAssemblyBuilder" &&
				!assembly.GlobalAssemblyCache &&
				assembly.CodeBase != System.Reflection.Assembly.GetExecutingAssembly().CodeBase))
			{
				headerParts.Add(assembly.FullName, assembly.CodeBase);
			}

			return headerParts;
		}

		/// <summary>
		/// Formats the content into a ContentElement.
		/// </summary>
		/// <returns>The content.</returns>
		/// <param name="contentName">Content name.</param>
		/// <param name="contentValue">Content value.</param>
		public static ContentElement FormatContent(string contentName, object contentValue)
		{
			ContentElement	contentElement	= new ContentElement()
									{
										Name = contentName,
										Value = contentValue
									};
			return contentElement;
		}

		/// <summary>
		/// Defines a header separator type.
		/// </summary>
		public class HeaderSeparatorClass {};

		#region Log Properties
		/// <summary>
		/// Level definition.
		/// </summary>
		public LogEventLevel Level
		{
			get
			{
				return level;
			}
			set
			{
				level = value;
			}
		}

		/// <summary>
		/// Generate source info insides of events definition.
		/// </summary>
		public bool GenerateSourceInfo 
		{
			get
			{
				return generateSourceInfo;
			}
			set
			{
				generateSourceInfo = value;
			}
		}

		/// <summary>
		/// Get a collection of writers.
		/// </summary>
		/// <value>The writers.</value>
		public List<LogWriter> Writers
		{
			get
			{
				return writers;
			}
		}

		/// <summary>
		/// Gets the active writers, for backward compatibility
		/// </summary>
		/// <value></value>
		public static List<LogWriter> ActiveWriters
		{
			get
			{
				return activeLog.Writers;
			}
		}

		/// <summary>
		/// Gets or sets argument to indicate asynchronous logging mode.
		/// </summary>
		public bool Asynchronous
		{
			get { return asynchronous; }
			set { asynchronous = value; }
		}
		
		/// <summary>
		/// Gets the active log object.
		/// </summary>
		/// <value>The active log object.</value>
		public static Log ActiveLog
		{
			get
			{
				return activeLog;
			}
		}
		#endregion

		#region Activation

		/// <summary>
		/// Exits an activation section.
		/// </summary>
		/// <param name='activationSection'>
		/// Section to exit.
		/// </param>
		public void ExitActivationSection (KnownLogActivations activationSection)
		{
			ExitActivationSection(activationSection.ToString());
		}

		/// <summary>
		/// Exits an activation section.
		/// 
		/// 从激活区域移除
		/// </summary>
		/// <param name='activationSectionName'>
		/// Activation section to exit.
		/// </param>
		public void ExitActivationSection (string activationSectionName)
		{
			lock (activations)
			{
				if (!activations.Contains(activationSectionName))
					return;
				
				activations.Remove(activationSectionName);
			}

			lock (writers)
			{
				foreach (LogWriter writer in writers)
				{
					if (writer.IsGlobalActive)
					{
						if (!CheckWriterActivation(writer))
						{
							// Global activity changed
							writer.IsGlobalActive = false;
							writer.Close();
						}
					}
					else
					{
						if (CheckWriterActivation(writer))
						{
							ConfigurationDictionary	config	= DoProcessConfiguration(writer, writer.Configurations);

							if (!writer.IsOpen)
							{
								// Start the writer
								writer.ProcessedConfigurations = config;
								writer.Open();
							}
							else
							{
								// Check if the writer needs an update
								if (writer.RequiresUpdate(writer.ProcessedConfigurations, config))
								{
									writer.Flush();
									writer.Close();
									writer.ProcessedConfigurations = config;
									writer.Open();
								}
							}
							
							// Global activity changed
							writer.IsGlobalActive = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Determines whether the specified writer belongs to the current (last entered) activation section.
		/// </summary>
		/// <returns><c>true</c> if the writer is active in the current section; otherwise, <c>false</c>.</returns>
		/// <param name="writer">Writer.</param>
		private bool CheckWriterActivation(LogWriter writer)
		{
			if (activations.Count == 0)
				return false;

			string	lastActivationName	= activations[activations.Count - 1];

			return (writer.ActivationSections.Contains(lastActivationName));
		}

		/// <summary>
		/// Enters an activation section.
		/// 
		/// 按照先进后出的原则，推进激活堆栈
		/// </summary>
		/// <param name='activationSection'>
		/// Section to enter.
		/// </param>
		public void EnterActivationSection (KnownLogActivations activationSection)
		{
			EnterActivationSection(activationSection.ToString());
		}

		/// <summary>
		/// Enters an activation section.
		/// </summary>
		/// <param name='activationSectionName'>
		/// Section to enter.
		/// </param>
		public void EnterActivationSection (string activationSectionName)
		{
			lock (activations)
			{
				if (activations.Contains(activationSectionName))
					return;
				
				activations.Add(activationSectionName);
			}

			lock (writers)
			{
				foreach (LogWriter writer in writers)
				{
					if (CheckWriterActivation(writer))
					{
						ConfigurationDictionary	config	= DoProcessConfiguration(writer, writer.Configurations);

						if (!writer.IsOpen)
						{
							// Start the writer
							writer.ProcessedConfigurations = config;
							writer.Open();
						}
						else
						{
							// Check if the writer needs an update
							if (writer.RequiresUpdate(writer.ProcessedConfigurations, config))
							{
								writer.Flush();
								writer.Close();
								writer.ProcessedConfigurations = config;
								writer.Open();
							}
						}
						
						// Global activity changed
						writer.IsGlobalActive = true;
					}
					else
					{
						// Global activity changed
						writer.IsGlobalActive = false;
					}
				}
			}
		}
		#endregion
				
		#region Write configuration
		/// <summary>
		/// Processes a ConfigurationDictionary to process extra, special tags
		/// such as time and process id.
		/// </summary>
		/// <param name="writer">Writer whose configuration is processed.</param>
		/// <param name="config">Configuration dictionary to process.</param>
		/// <returns>Processed configuration dictionary.</returns>
		private ConfigurationDictionary DoProcessConfiguration (LogWriter writer, ConfigurationDictionary config)
		{
			ConfigurationDictionary	cfg	= config;

			// Process own configuration
			if (ProcessConfiguration != null)
			{
				// Create the arguments
				ProcessConfigurationArgs	args		= new ProcessConfigurationArgs();
				args.Configuration	= cfg;
				args.ProcessedConfiguration	= null;
				
				// Call all event handlers to try to process the configuration
				ProcessConfiguration(writer, args);
				
				// If the handlers managed to process the configuration...
				if (args.ProcessedConfiguration != null)
				{
					// Update the configuration to reference to the processed arguments
					cfg	= args.ProcessedConfiguration;
				}
			}
			
			// Declare a dictionary
			ConfigurationDictionary	processedConfig	= new ConfigurationDictionary();
			
			// Check tags in the configuration
			foreach (KeyValuePair<string, string> element in cfg)
			{
				// Get the value
				string		processedValue	= element.Value;

				// Check each tag in the value of the element of the dictionary
				for (Match match = tagRegex.Match(element.Value); match.Success; match = match.NextMatch())
				{
					// Variables
					string	tag			= match.Groups[1].Value;
					string		tg			= null;
					string		format		= null;
					string		tagValue	= null;
					// Check if tag contains format
					if (tag.Contains(":"))
					{
						// Split the format from the tag
						string[]	splittedTag	= tag.Split( new char[] { ':' }, 2);
						
						// Get the tag and the format
						tg			= splittedTag[0];
						format		= splittedTag[1].Trim();
					}
					else 
					{
						tg			= tag;
						format		= null;
					}
					
					// Process the tag
					tg	= tg.Trim().ToLowerInvariant();
					
					// If there's event handlers for the event...
					bool	managed				= false;
					if (ProcessConfigurationTag != null)
					{
						// Create the event's args
						ProcessConfigurationTagArgs	args			= new ProcessConfigurationTagArgs();
						args.Key				= element.Key;
						args.Tag				= tg;
						args.Format				= format;
						args.TagValue			= null;

						// Call all event handlers
						ProcessConfigurationTag(writer, args);
						
						// If the tag has been managed and its storing a value...
						if (args.TagValue != null)
						{
							managed				= true;
							tagValue			= args.TagValue;
						}
					}
					
					if (!managed)
					{
						// Process the tag
						tagValue	= DoProcessConfigurationTag(tg, format);
					}
					
					if (tagValue != null)
					{
						// The tag has been succesfully processed, so replace the 
						// entire tag with the processed value
						processedValue	= processedValue.Replace(match.Groups[0].Value, tagValue);
					}
					else
					{
						// Remove the tag, as we have no way to replace it
						processedValue	= processedValue.Replace(match.Groups[0].Value, "");
					}
				}
				
				// Add processed line tot he processed configuration
				processedConfig.Add(element.Key, processedValue);
			}
			
			// Return the processed configuration
			return processedConfig;
		}

		/// <summary>
		/// Processes a specifict tag.
		/// </summary>
		/// <param name="tag">Tag to process.</param>
		/// <param name="format">Format to give to the content of the tag.</param>
		/// <returns>String containing the content of the tag</returns>
		private string DoProcessConfigurationTag(string tag, string format)
		{
			try
			{
				switch (tag)
				{
						// Process Id
					case "processid":
						int processId = System.Diagnostics.Process.GetCurrentProcess().Id;
						return processId.ToString(format);
					// Date
					case "date":
						return DateTime.Today.ToString(format);
					// Date and time
					case "time":
					case "datetime":
						return DateTime.Now.ToString(format);
					// Computer's name
					case "computername":
						return Environment.MachineName;
					// User's name
					case "username":
						return Environment.UserName;
					// Application's name
					case "productname":
						return Application.ProductName;
					// Application's version
					case "productversion":
						return Application.ProductVersion;
					// Unknown tag, so return nothing
					default:
						return null;
				}
			}
			catch(FormatException)
			{
				return null;
			}
		}
		#endregion
	}

	#endregion

	#region ContentElement class

	public class ContentElement
	{
		public string			Name;

		public object			Value;
	}

	#endregion

	#region ProcessConfigurationArgs class
	/// <summary>
	/// Class containing all arguments for the ProcessConfiguration event
	/// </summary>
	/// <remarks>
	/// By default, the process concatenate the result of the single 
	/// ProcessConfigurationTag events for each of the keys of the
	/// LogWriter configuration dictionary. With this object passed to the
	/// ProcessConfiguration event, you can override that behaviour, to
	/// process the whole configuration from scratch.
	/// </remarks>
	public class ProcessConfigurationArgs : EventArgs
	{
		ConfigurationDictionary	configuration;		ConfigurationDictionary	processedConfiguration;
		
		/// <summary>
		/// Gets the original configuration.
		/// </summary>
		/// <value></value>
		public ConfigurationDictionary Configuration
		{
			get { return configuration; }
			set { configuration = value; }
		}
		
		/// <summary>
		/// Gets or sets the processed configuration.
		/// </summary>
		/// <value></value>
		public ConfigurationDictionary ProcessedConfiguration
		{
			get { return processedConfiguration; }
			set { processedConfiguration = value; }
		}
	}
	#endregion

	#region ProcessConfigurationTagArgs class
	/// <summary>
	/// Class containing all arguments for the ProcessConfigurationTag event
	/// </summary>
	public class ProcessConfigurationTagArgs : EventArgs
	{
		string	key;		string	tag;		string	format;		string	tagValue;

		/// <summary>
		/// Gets the key where the tag has been found.
		/// </summary>
		/// <value></value>
		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		/// <summary>
		/// Gets the tag to process.
		/// </summary>
		/// <value></value>
		public string Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		/// <summary>
		/// Gets the format for the processed tag.
		/// </summary>
		/// <value></value>
		public string Format
		{
			get { return format; }
			set { format = value; }
		}

		/// <summary>
		/// Gets or sets the processed value of the tag.
		/// </summary>
		/// <value></value>
		public string TagValue
		{
			get { return tagValue; }
			set { tagValue = value; }
		}
		
		/// <summary>
		/// Checks that the tag is the specified one
		/// </summary>
		public bool Match(string tagName)
		{
			return (string.Compare(tagName, tag, true) == 0);
		}
	}
	#endregion

	#region LogContextConfiguration class

	public class LogContextConfiguration
	{
		public string			Name;

		public List<string>		ThreadActivations	= new List<string>();
	}

	#endregion

	#region LogConfiguration class

	public class LogConfiguration
	{
		public string							Level;
		public bool								GenerateSourceInfo;
		public List<LogContextConfiguration>	Contexts	= new List<LogContextConfiguration>();
		public List<LogWriterConfiguration>		Writers		= new List<LogWriterConfiguration>();
	}

	#endregion

	#region LogWriterConfiguration class

	public class LogWriterConfiguration
	{
		public string							WriterType;
		public LogWriterConfigurationTrigger	ConfigurationTrigger;
		public ConfigurationDictionary			Configurations;

		public List<LogActivationConfiguration>	ActivationSections	= new List<LogActivationConfiguration>();
		public List<string>						ThreadActivations	= new List<string>();
	}

	#endregion

	#region LogActivationConfiguration class

	public class LogActivationConfiguration
	{
		public string Name;
	}

	#endregion
	
	#region LogEvent class

	public class LogEvent
	{
		public DateTime							Time
		{
			get
			{
				return time;
			}
			set
			{
				time	= value;
			}
		}
		public List<LogContext>					Contexts
		{
			get
			{
				return contexts;
			}
		}
		public string							Source
		{
			get
			{
				return source;
			}
			set
			{
				source	= value;
			}
		}
		public string							Level
		{
			get
			{
				return level;
			}
			set
			{
				level	= value;
			}
		}
		public string							Code
		{
			get
			{
				return code;
			}
			set
			{
				code	= value;
			}
		}
		public string							Name
		{
			get
			{
				return name;
			}
			set
			{
				name	= value;
			}
		}
		public int								ThreadID
		{
			get
			{
				return threadID;
			}
			set
			{
				threadID	= value;
			}
		}
		public string							ThreadName
		{
			get
			{
				return threadName;
			}
			set
			{
				threadName	= value;
			}
		}
		public List<object>						Content
		{
			get
			{
				return content;
			}
		}

		private List<LogContext>					contexts	= new List<LogContext>();
		private DateTime							time;
		private string								source;
		private string								level;
		private string								code;
		private string								name;
		private int									threadID;
		private string								threadName;
		private List<object>						content		= new List<object>();
	}

	#endregion

	#region LogHeader class

	public class LogHeader
	{
		public string Header
		{
			get
			{
				return header;
			}
			set
			{
				header	= value;
			}
		}
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				name	= value;
			}
		}
		private string					header;
		private string					name;
	}

	#endregion

}
