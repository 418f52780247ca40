/*
 * TraceLogger attaches an NLogTraceListener to Trace so that trace output reaches a dated file,
 * and on a cleanup stop it deletes old dated files. NLogTraceListener builds an NLog configuration
 * with file and console targets for levels Info through Fatal, and logs every Write and WriteLine
 * at Info. CustomTraceListener is a separate listener: Start configures file logging to a given
 * path, and Stop shuts NLog down.
 */
using System;
using System.IO;
using System.Diagnostics;
using NLog;
using NLog.Config;
using NLog.Targets;
using BrariVo.Common.Configuration;
using System.Threading.Tasks;
using System.Globalization;

namespace BrariVo.Common.Environment
{
	/// <summary>
	/// Sends System.Diagnostics Trace output to one log file per day under
	/// LocalApplicationData\BrariVo\Log, only while the Log setting is on.
	/// </summary>
	public class TraceLogger : ILogListener
	{
		public TraceLogger(ISettingsProvider settings)
		{
			_settings = settings;
		}


		private NLogTraceListener listener;
		private ISettingsProvider _settings;
		/// <summary>
		/// The log directory is created whether or not logging is on; a listener is added only
		/// once, so repeated calls do nothing. The file name uses the start date, so a session that
		/// runs past midnight keeps writing to the same file.
		/// </summary>
		public async Task Start()
		{
			try
			{
				var directory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "BrariVo", "Log");
				if (!Directory.Exists(directory))
				{
					Directory.CreateDirectory(directory);
				}
				if(_settings.Log && listener == null)
				{
					var path = Path.Combine(directory, DateTime.Now.ToString("MM.dd.yyyy") + ".txt");
					listener = new NLogTraceListener(path);
					Trace.Listeners.Add(listener);
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// The listener is not removed here; old files are deleted only when the Log setting and
		/// cleanup are both true.
		/// </summary>
		public void Stop(bool cleanup)
		{
			try
			{
				if (_settings.Log)
				{
					if (cleanup)
					{
						CleanOldFiles();
					}
				}
			}
			catch (Exception e)
			{
			}
		}

		private void CleanOldFiles()
		{
			try
			{
				var directory = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "BrariVo", "Log");
				if (!Directory.Exists(directory))
				{
					return;
				}
				foreach (var file in Directory.GetFiles(directory))
				{
					DateTime dt;
					// Files whose names do not parse as dates are left alone.
					if (DateTime.TryParse(Path.GetFileNameWithoutExtension(file), out dt))
					{
						var date = DateTime.ParseExact(Path.GetFileNameWithoutExtension(file), "MM.dd.yyyy", CultureInfo.InvariantCulture);
						var inteval = (DateTime.Now - date);
						// Days counts whole days, e.g. a file dated four days ago, checked at
						// 10:00, is 4 days and 10 hours old, so it is deleted; a file dated three
						// days ago is kept.
						if (inteval.Days > 3)
						{
							File.Delete(file);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

	}
	public class NLogTraceListener : TraceListener
	{
		private Logger _logger;

		public NLogTraceListener(string path)
		{
			var config = new LoggingConfiguration();
			var fileTarget = new FileTarget("logfile") { FileName = path };
			config.AddRule(LogLevel.Info, LogLevel.Fatal, fileTarget, "*");

			var consoleTarget = new ConsoleTarget("logconsole");
			config.AddRule(LogLevel.Info, LogLevel.Fatal, consoleTarget, "*");

			// The configuration is assigned to the logger's factory, so it replaces that factory's
			// whole configuration, not just this logger's.
			_logger = LogManager.GetCurrentClassLogger();
			_logger.Factory.Configuration = config;
		}

		public override void Write(string message)
		{
			// Write and WriteLine both log at Info, so the rules built in the constructor send
			// each message to the file and the console.
			var theEvent = new LogEventInfo(LogLevel.Info, _logger.Name, message);
			theEvent.Properties["CustomDateTimeValue"] = DateTime.Now.ToFileTimeUtc();
			theEvent.Properties["CustomValue"] = "My custom string";
			_logger.Log(theEvent);
		}

		public override void WriteLine(string message)
		{
			LogEventInfo theEvent = new LogEventInfo();
			theEvent.Message = message;
			theEvent.Level = LogLevel.Info;
			_logger.Log(theEvent);
		}
	}


	public class CustomTraceListener : TraceListener
	{
		/// <summary>
		/// Messages reach the file only after Start has configured the target.
		/// </summary>
		private Logger log = LogManager.GetLogger("out");

		public override void Write(string message)
		{
			if (log != null)
			{
				log.Info(message);
			}
		}
		public override void WriteLine(string message)
		{
			if (log != null)
			{
				log.Info(message);
			}
		}

		public void Start(string path)
		{
			var logFile = new FileInfo(path);
			SimpleConfigurator.ConfigureForTargetLogging(new FileTarget("out") { FileName = logFile.FullName });
		}

		public void Stop()
		{
			// Flushes and closes every NLog target in the process, not only this listener's.
			LogManager.Shutdown();
		}
	}


}
