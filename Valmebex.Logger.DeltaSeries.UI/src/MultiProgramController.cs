/*
 * Copies the configuration of one chosen source logger onto other attached loggers that match it
 * in analogue channel count, digital channel count and modem flag. The manager's detect and
 * disconnect events keep a list of per-logger view models in step with the attached loggers, and
 * the current source is left out of that list. Programming runs on the thread pool: the logger's
 * state goes to Working, the source config is copied in, and the completion handler sets Success
 * or Failed and raises LoggerProgrammed. Once a listed logger's config has loaded, it is
 * programmed again if the controller is enabled and either auto-program is on or it was
 * disconnected mid-programming. The Loggers list and Source are mostly read and changed under one
 * shared lock object.
 */
namespace Valmebex.Logger.DeltaSeries.UI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using Valmebex.Logger.DeltaSeries;
	using Valmebex.Logger.DeltaSeries.UI.ViewModels;
	using Valmebex.MVVM;
	using Valmebex.MVVM.Threading;
	using DalleRex.CommonData;

	public class MultiProgramController
	{
		#region Event LoggerProgrammed

		/// <summary>
		/// Raised from the completion handler only after the logger's view model state has been set
		/// and repopulated; a logger no longer in the list raises nothing.
		/// </summary>
		public event EventHandler<ProgrammedLoggedArgs> LoggerProgrammed;

		#endregion

		#region Private Fields

		/// <summary>
		/// Incremented on each construction and decremented in the finalizer, so it counts
		/// instances not yet finalized.
		/// </summary>
		private static int count;
		/// <summary>
		/// One command shared by every logger view model; it can run only with a source set, a
		/// compatible logger and a listed view model that is not Working.
		/// </summary>
		private RelayCommand m_ProgramCommand;
		/// <summary>
		/// Set by the first Close, so a later Close neither unsubscribes nor clears the list again.
		/// </summary>
		private bool m_Closed;
		private DeltaManager m_Manager;
		/// <summary>
		/// Guards the Loggers list and Source against the UI thread, manager events and thread-pool
		/// programming touching them together.
		/// </summary>
		private object loggerLock = new object();
		private MultiProgramViewModel m_ViewModel;

		#endregion

		#region Public Properties

		/// <summary>
		/// Close sets this to false, which stops config loads from starting automatic programming.
		/// </summary>
		public bool Enabled
		{
			get { return this.ViewModel.Enabled; }
			set { this.ViewModel.Enabled = value; }
		}

		public MultiProgramViewModel ViewModel
		{
			get { return this.m_ViewModel; }
		}

		#endregion

		#region Constructor & Destructor

		public MultiProgramController(DeltaManager manager, IContext context)
		{
			count++;

			m_Manager = manager;
			m_ViewModel = new MultiProgramViewModel(context);

			// subscribe to manager events
			m_Manager.LocalLoggerDetected += manager_LocalLoggerDetected;
			m_Manager.LocalLoggerDisconnected += manager_LocalLoggerDisconnected;
			// The parameter is cast with as, so anything that is not a DeltaLogger becomes null
			// and IsLoggerCompatible rejects it.
			m_ProgramCommand = new RelayCommand(p => ProgramLogger(p as DeltaLogger), p =>
			{
				MultiProgramLoggerViewModel loggerVm = ViewModel.Loggers.FirstOrDefault(vm => vm.Logger == p);
				return IsLoggerCompatible(p as DeltaLogger) && loggerVm != null &&
					loggerVm.State != ProgramState.Working && ViewModel.Source != null;
			});
			ViewModel.ProgramAllCommand = new RelayCommand(p => ProgramAll(), p => ViewModel.Source != null);
		}

		~MultiProgramController()
		{
			count--;
		}

		#endregion

		#region PublicMethods

		/// <summary>
		/// Changing the source rebuilds the list, because both compatibility and which logger is
		/// left out depend on the source.
		/// </summary>
		public void SetSource(DeltaLogger newSource)
		{
			lock (loggerLock) { ViewModel.Source = new MultiProgramLoggerViewModel(newSource); }
			RefreshInternal();
		}

		#endregion

		#region Private Methods

		#region Set Loggers

		/// <summary>
		/// The source is compared by reference and skipped so it never programs itself;
		/// IsCompatible is worked out once, against whatever source is set at this moment.
		/// </summary>
		private void AddLogger(DeltaLogger logger)
		{
			if (ViewModel.Source == null || logger != ViewModel.Source.Logger) // If equal, we are dealing with the source logger
			{
				logger.ConfigPopulationSuccessful += logger_ConfigPopulationSuccessful;
				MultiProgramLoggerViewModel vm = new MultiProgramLoggerViewModel(logger);
				vm.ProgramCommand = m_ProgramCommand;
				vm.IsCompatible = this.IsLoggerCompatible(logger);
				ViewModel.Loggers.Add(vm);
			}
		}

		private void RemoveLogger(DeltaLogger logger)
		{
			// Unsubscribes even when no view model is found, so a logger never keeps this handler
			// after removal.
			logger.ConfigPopulationSuccessful -= logger_ConfigPopulationSuccessful;
			MultiProgramLoggerViewModel vm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == logger);
			if (vm != null)
			{
				ViewModel.Loggers.Remove(vm);
			}
		}

		#endregion

		#region Programming

		/// <summary>
		/// Returns at once; the work below runs later on a thread-pool thread, and a null or
		/// incompatible logger does nothing.
		/// </summary>
		private void ProgramLogger(DeltaLogger logger)
		{
			System.Threading.ThreadPool.QueueUserWorkItem((state) =>
			{
				if (logger == null) { return; }
				if (this.IsLoggerCompatible(logger))
				{
					// The logger's own site ID is saved first because CopyFrom overwrites it, then
					// restored at the following step.
					string siteID = logger.Config.SiteID;
					MultiProgramLoggerViewModel loggerVm;
					lock (loggerLock) { loggerVm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == logger); }
					if (loggerVm != null)
					{
						loggerVm.State = ProgramState.Working;
						loggerVm.ProcessModel.IsProcessing = true;
						if (logger.Config.CopyFrom(m_ViewModel.Source.Logger.Config))
						{
							// Each logger gets its serial number as site name and keeps its own
							// site ID; everything else comes from the source.
							logger.Config.SiteName = logger.Config.SerialNumber;
							logger.Config.SiteID = siteID;
							// Subscribed before Program is called so the completion is caught; the
							// handler unsubscribes itself.
							logger.ProgramCompleted += logger_ProgramCompleted;
							logger.Program(new ProgramArgs(true, false, true));
							// Auto-zero runs per analogue channel straight after Program returns,
							// without waiting for the completion event.
							if (this.ViewModel.AutoZero)
							{
								foreach (AnalogueChannel channel in logger.Config.AnalogueChannels)
								{
									channel.AutoZero(logger);
								}
							}
						}
						else
						{
							// A failed CopyFrom marks the logger Failed and nothing is programmed.
							loggerVm.State = ProgramState.Failed;
							loggerVm.ProcessModel.IsProcessing = false;
						}
					}
				}
			});
		}

		private void logger_ProgramCompleted(object sender, ProgramCompletedEventArgs e)
		{
			e.Logger.ProgramCompleted -= logger_ProgramCompleted;
			MultiProgramLoggerViewModel loggerVm;
			lock (loggerLock) { loggerVm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == e.Logger); }
			if (loggerVm != null)
			{
				// Any error report marks the logger as Failed.
				loggerVm.State = e.ErrorReports.Any() ? ProgramState.Failed : ProgramState.Success;
				loggerVm.Populate();
				if (LoggerProgrammed != null) { LoggerProgrammed(this, new ProgrammedLoggedArgs(e.Logger)); }
			}
		}
		#endregion

		#region IsLoggerCompatible

		/// <summary>
		/// Is the logger compatible to have its configuration overriden
		/// </summary>
		/// <param name="logger">The logger that will recieve the configuration change</param>
		/// <returns>Returns true if compatible, otherwise false</returns>
		public bool IsLoggerCompatible(DeltaLogger logger)
		{
			// Compatible only when analogue count, digital count and modem flag all match; the
			// flag is nullable, so null equals null but null against false fails. Example: source
			// 4/2/true against a logger 4/2/null gives false.
			if (logger == null || this.m_ViewModel.Source == null) { return false; }

			DeltaLogger sourceLogger = this.m_ViewModel.Source.Logger;
			if (logger.Config.LoggerInformation.AnalogueChannels.Value == sourceLogger.Config.LoggerInformation.AnalogueChannels.Value)
			{
				if (logger.Config.LoggerInformation.DigitalChannels.Value == sourceLogger.Config.LoggerInformation.DigitalChannels.Value)
				{
					bool? loggerModem = logger.Config.LoggerInformation.HasModem.Value;
					bool? sourceModem = sourceLogger.Config.LoggerInformation.HasModem.Value;
					if (loggerModem == sourceModem)
					{
						return true;
					}
				}
			}
			return false;
		}
		#endregion

		#region Refresh

		/// <summary>
		/// Every logger is removed and then re-added, so each gets a fresh view model and a
		/// compatibility check against the current source; ToArray is needed because RemoveLogger
		/// changes the collection.
		/// </summary>
		private void RefreshInternal()
		{
			lock (loggerLock)
			{
				foreach (var vm in ViewModel.Loggers.ToArray())
				{
					RemoveLogger(vm.Logger);
				}
				foreach (var logger in m_Manager.AttachedLoggers)
				{
					AddLogger(logger);
				}
			}
		}

		/// <summary>
		/// Source must already be set, since its Logger is read to rebuild the list with the same
		/// source.
		/// </summary>
		public void Refresh()
		{
			SetSource(ViewModel.Source.Logger);
		}

		#endregion

		public void Close()
		{
			lock (loggerLock)
			{
				// Enabled is cleared on every call, including repeats after the controller is
				// closed.
				this.Enabled = false;
				if (!m_Closed)
				{
					// unsubscribe to manager events
					m_Manager.LocalLoggerDetected -= manager_LocalLoggerDetected;
					m_Manager.LocalLoggerDisconnected -= manager_LocalLoggerDisconnected;

					foreach (MultiProgramLoggerViewModel vm in ViewModel.Loggers.ToArray())
					{
						RemoveLogger(vm.Logger);
					}
					m_Closed = true;
				}
			}
		}

		/// <summary>
		/// Works on a snapshot and skips loggers already Working; incompatible ones are dropped
		/// inside ProgramLogger.
		/// </summary>
		public void ProgramAll()
		{
			foreach (MultiProgramLoggerViewModel loggerVm in m_ViewModel.Loggers.ToArray())
			{
				if (loggerVm.State != ProgramState.Working)
				{
					ProgramLogger(loggerVm.Logger);
				}
			}
		}

		#endregion

		#region Events

		private void manager_LocalLoggerDisconnected(object sender, ConnectionChangedEventArgs e)
		{
			lock (loggerLock)
			{
				MultiProgramLoggerViewModel loggerVm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == e.ChangedLogger);
				if (loggerVm != null)
				{
					// A logger still programming is flagged, not removed, so when its config loads
					// again it is programmed once more.
					if (loggerVm.State == ProgramState.Working)
					{
						loggerVm.DisconnectedWhileProgramming = true;
					}
					else
					{
						RemoveLogger(e.ChangedLogger);
					}
				}
			}
		}

		private void manager_LocalLoggerDetected(object sender, LoggerConnectedEventArgs e)
		{
			lock (loggerLock)
			{
				// Already listed loggers are not added again, so a refresh that added one first
				// does not lead to a duplicate.
				MultiProgramLoggerViewModel vm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == e.ChangedLogger);
				if (vm == null)
				{
					AddLogger(e.ChangedLogger);
				}
			}
		}

		private void logger_ConfigPopulationSuccessful(object sender)
		{
			if (sender == null) { return; }
			// When disabled, a config load triggers nothing; when enabled, AutoProgram programs
			// any logger whose config loads, otherwise only one flagged as disconnected while
			// programming.
			if (Enabled)
			{
				MultiProgramLoggerViewModel vm = ViewModel.Loggers.FirstOrDefault(p => p.Logger == sender);
				if (this.ViewModel.AutoProgram)
				{
					ProgramLogger(sender as DeltaLogger);
				}
				else if (vm != null && vm.DisconnectedWhileProgramming)
				{
					ProgramLogger(sender as DeltaLogger);
				}
			}
		}
		#endregion
	}
}
