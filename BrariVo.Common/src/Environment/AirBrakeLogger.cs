/*
 * Extends VSLogger so that error and fatal entries are also reported to Rollbar from a background
 * task, enriched with machine details, user and session identifiers and the exception's own data.
 * The constructor keeps the constants and version info that the reporting step reads later.
 * SendToAirbreake resolves the settings provider lazily, gathers WMI hardware details and custom
 * values, configures the shared Rollbar instance and sends the exception. GetIP supplies the
 * public address that is placed in every payload and caches it between reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sharpbrake.Client;
using System.Net;
using Microsoft.VisualBasic;
using System.Management;
using Microsoft.VisualBasic.Devices;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Windows;
using BrariVo.Common.Configuration;
using Exception = System.Exception;
using BrariVo.Common.UserInterface;
using Rollbar;
using Rollbar.DTOs;
using CommonServiceLocator;

namespace BrariVo.Common.Environment
{
	public class AirBrakeLogger : VSLogger
	{
		/// <summary>
		/// Base logging runs first; a report is sent only when log is true, and the message and
		/// original exception are wrapped in one new Exception so both reach the report.
		/// </summary>
		public override void Error(string message, Exception ex, bool log = true)
		{
			base.Error(message, ex, log);
			if (log)
			{
				var newEx = new Exception(message, ex);
				SendToAirbreake(newEx);
			}
		}

		/// <summary>
		/// Same as the message overload but reports the exception unchanged.
		/// </summary>
		public override void Error(Exception ex, bool log = true)
		{
			base.Error(ex, log);
			if (log)
			{
				SendToAirbreake(ex);
			}
		}

		/// <summary>
		/// Fatal entries are always reported, since there is no log flag; the message alone becomes
		/// a new Exception.
		/// </summary>
		public override void Fatal(string message)
		{
			base.Fatal(message);
			var newEx = new Exception(message);
			SendToAirbreake(newEx);
		}
		public override void Fatal(string message, Exception ex)
		{
			base.Fatal(message, ex);
			var newEx = new Exception(message, ex);
			SendToAirbreake(newEx);
		}

		/// <summary>
		/// Only the constants and version info are kept; SendToAirbreake reads them on every
		/// report.
		/// </summary>
		public AirBrakeLogger(IConstants consts, IVersionInfo version)
		{

			var config = new AirbrakeConfig();
			config.ProjectKey = consts.AirbrakeApiKey;
			config.ProjectId = consts.AirbrakeId;
			config.AppVersion = version.GetInternal().ToString();
			config.Environment = consts.AirbrakeEnvironment;
			_constants = consts;
			_versionInfo = version;
		}

		/// <summary>
		/// Returns at once, because the work runs on Task.Run; any failure inside, whether WMI,
		/// service location or Rollbar, is swallowed, so the caller never sees whether a report was
		/// sent.
		/// </summary>
		public void SendToAirbreake(Exception ex)
		{
			// The settings provider is resolved from the service locator on the first report, not
			// in the constructor, and reused afterwards.
			if (_settings == null)
			{
				_settings = ServiceLocator.Current.GetInstance<ISettingsProvider>();
			}
			if(ex!=null)
			{
				Task.Run (async () =>
					{
						try
						{
							string userName = _settings.Username;
							Dictionary<string, string> environments = new Dictionary<string, string>
							{
								{ "MachineName", System.Environment.MachineName},
								{ "OSversion", System.Environment.OSVersion.ToString()},
								{ "Version", System.Environment.Version.ToString()}
							};

							var win32_Processor = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
							foreach (ManagementObject queryObj in win32_Processor.Get())
							{
								environments.Add("Processor", queryObj["Name"].ToString());
							}

							var win32_videoController = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
							// Numbers video controllers so their keys are VideoDevice[0],
							// VideoDevice[1] and so on.
							int i = 0;
							foreach (ManagementObject queryObj in win32_videoController.Get())
							{
								environments.Add("VideoDevice[" + i++ + "]", queryObj["Name"].ToString());
							}
							// Bytes are divided by 1024 three times to give gigabytes, e.g.
							// 17179869184 bytes becomes "16.00 GB".
							environments.Add("TotalAvailableMemory", (new ComputerInfo().TotalPhysicalMemory / 1024.0 / 1024.0 / 1024.0).ToString("0.00 GB"));

							var customValues = new Dictionary<string, string>();
							var serviceSession = ServiceLocator.Current.GetInstance<ISessionManager>();
							if (serviceSession != null && serviceSession.IsSignedIn)
							{
								customValues.Add("UserId", serviceSession.Session.Account.ID.ToString());
							}

							if (!string.IsNullOrEmpty(userName))
							{
								customValues = new Dictionary<string, string>
								{
									{ "BrariVo.UserName", userName }
								};
							}

							// For this exception type the recent Pusher events are attached under
							// keys "0", "1" and so on, oldest first, because ToArray on a Queue
							// yields dequeue order; there are at most PusherEventQueue.MaxCapacity
							// of them.
							if (ex is ZalbeVo.BrariVoCacheException)
							{
								var array = PusherEventQueue.IncomingEvents.ToArray();
								for (int i1 = 0; i1 < array.Length; i1++)
								{
									customValues.Add(i1.ToString(), array[i1]);
								}
							}

							// Every Exception.Data entry is copied, with both key and value
							// converted by ToString.
							if (ex.Data.Count > 0)
							{
								var data = ex.Data;
								var keys = data.Keys;
								foreach (var key in keys)
								{
									customValues.Add(key.ToString(), data[key].ToString());
								}
							}
							
							// The Transform runs on each payload to set the code version and the
							// public IP from GetIP; the environment becomes Production for
							// WinStore or Direct installs and Staging otherwise.
							RollbarLoggerConfig config = new RollbarLoggerConfig(_constants.RollbarAppId, null);
							((RollbarPayloadManipulationOptions)config.RollbarPayloadManipulationOptions).Transform = delegate (Payload Payload)
								{
									Payload.Data.CodeVersion = _versionInfo.GetInternal().ToString();
									Payload.Data.Request = new Request
									{
										UserIp = this.GetIP()
									};
								};
							((RollbarDestinationOptions)config.RollbarDestinationOptions).Environment = _versionInfo.InstallationSource.Equals("WinStore") || _versionInfo.InstallationSource.Equals("Direct") ? "Production" : "Staging";
							if (serviceSession != null && serviceSession.IsSignedIn)
							{
								config.RollbarPayloadAdditionOptions.Person = new Person { Id = serviceSession.Session.Account.ID.ToString(), UserName = System.Environment.MachineName, Email = string.IsNullOrEmpty(serviceSession.Session.Account.Email) ? string.Empty : serviceSession.Session.Account.Email };
							}
							// The Rollbar infrastructure is initialised only once per process;
							// later reports only reconfigure the shared instance.
							if (!RollbarInfrastructure.Instance.IsInitialized)
								RollbarInfrastructure.Instance.Init(new RollbarInfrastructureConfig(_constants.RollbarAppId, config.RollbarDestinationOptions.Environment));
							RollbarLocator.RollbarInstance.Configure(config);
							// Environment values get the prefix "Environment." and custom values
							// "Param.", so the two sets stay apart in the report.
							var customParams = RollbarAssistant.CaptureState(ex, "Exception");
							foreach (var item in environments)
							{
								customParams.Add("Environment." + item.Key, item.Value);
							}
							foreach (var item in customValues)
							{
								customParams.Add("Param." + item.Key, item.Value);
							}
							customParams.Add("OSVersion", System.Environment.OSVersion.ToString());
							customParams.Add("Version", System.Environment.Version.ToString());
							customParams.Add("InstallationSource", _versionInfo.InstallationSource);
							RollbarLocator.RollbarInstance.Error(ex, customParams);
						}
						catch
						{

						}
					});
			}
		}

		public string GetIP()
		{
			// An empty cached value counts as missing, so a failed lookup is retried on the next
			// call instead of being kept.
			if (string.IsNullOrEmpty(_publicIP))
			{
				try
				{
					string myIP = new WebClient().DownloadString("http://checkip.dyndns.org/");
					// Takes the first IPv4-shaped match in the response; if there is none,
					// indexing throws and the catch stores an empty string.
					myIP = new Regex(@"\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}").Matches(myIP)[0].ToString();
					_publicIP = myIP;
				}
				catch
				{
					_publicIP = string.Empty;
				}
			}
			return _publicIP; 
		}

		#region IDisposable Support

		private ISettingsProvider _settings;
		private IConstants _constants;
		private IVersionInfo _versionInfo;
		private string _publicIP;
		// To detect redundant calls
		private bool disposedValue = false;

		// This code added to correctly implement the disposable pattern.
		protected virtual void Dispose(bool disposing)
		{
			// Only records that disposal happened; there are no resources of its own to release.
			if (!disposedValue)
			{
				disposedValue = true;
			}
		}

		~AirBrakeLogger()
		{
			// Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
			Dispose(false);
		}

		// This code added to correctly implement the disposable pattern.
		public override void Dispose()
		{
			// Base disposal runs first, and SuppressFinalize keeps the finalizer from calling
			// Dispose(false) again.
			base.Dispose();
			// Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
