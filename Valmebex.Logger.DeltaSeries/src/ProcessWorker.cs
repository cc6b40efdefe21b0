using System;
using System.ComponentModel;
using System.Threading;

namespace Valmebex.Logger.DeltaSeries
{
	/// <summary>What a process hands back to whoever started it (a result, a message).</summary>
	public class ProcessWorkerOutputArgs : EventArgs
	{
		public object Result { get; set; }
		public string Message { get; set; }
	}

	/// <summary>
	/// One job at a time on a logger (programming, readback, a test), run on a pool thread, with
	/// its name, progress, comments and a cancel flag the job checks itself.
	/// </summary>
	public class ProcessWorker : INotifyPropertyChanged
	{
		public delegate void ProcessStartDelegate(ProcessWorker worker, object state, ProcessWorkerOutputArgs outputArgs);

		private readonly object m_Lock = new object();
		private bool m_IsProcessing, m_IsCancellable, m_IsCancelled, m_IsIndeterminate;
		private int m_MaxProgress = 100, m_Progress;
		private string m_Name = string.Empty, m_Comments = string.Empty;

		public event PropertyChangedEventHandler PropertyChanged;

		public bool IsProcessing
		{
			get { return m_IsProcessing; }
			private set { m_IsProcessing = value; OnPropertyChanged("IsProcessing"); }
		}

		public bool IsCancellable
		{
			get { return m_IsCancellable; }
			set { m_IsCancellable = value; OnPropertyChanged("IsCancellable"); }
		}

		/// <summary>Set to ask the running job to stop.</summary>
		public bool IsCancelled
		{
			get { return m_IsCancelled; }
			set { m_IsCancelled = value; OnPropertyChanged("IsCancelled"); }
		}

		public bool IsIndeterminate
		{
			get { return m_IsIndeterminate; }
			set { m_IsIndeterminate = value; OnPropertyChanged("IsIndeterminate"); }
		}

		public int MaxProgress
		{
			get { return m_MaxProgress; }
			set { m_MaxProgress = value; OnPropertyChanged("MaxProgress"); }
		}

		/// <summary>How far the job is, 0 to 100.</summary>
		public int ProgressPercentage
		{
			get { return m_MaxProgress <= 0 ? 0 : Math.Min(100, m_Progress * 100 / m_MaxProgress); }
		}

		public string Name
		{
			get { return m_Name; }
			private set { m_Name = value ?? string.Empty; OnPropertyChanged("Name"); }
		}

		public string Comments
		{
			get { return m_Comments; }
			private set { m_Comments = value ?? string.Empty; OnPropertyChanged("Comments"); OnPropertyChanged("HasComments"); }
		}

		public bool HasComments
		{
			get { return m_Comments.Length > 0; }
		}

		/// <summary>Moves the progress on and says what the job is doing.</summary>
		public void Update(int progress, string comments)
		{
			m_Progress = progress;
			OnPropertyChanged("ProgressPercentage");
			Comments = comments;
		}

		/// <summary>Says what the job is doing.</summary>
		public void Update(string comments)
		{
			Comments = comments;
		}

		/// <summary>
		/// Runs the job on a pool thread unless one is running; false when one is. The job gets this
		/// worker, the state and the output arguments.
		/// </summary>
		public bool StartProcess(object state, string name, string comments, ProcessWorkerOutputArgs outputArgs, ProcessStartDelegate start)
		{
			lock (m_Lock)
			{
				if (m_IsProcessing)
					return false;
				m_Progress = 0;
				m_IsCancelled = false;
				m_IsCancellable = false;
				m_IsIndeterminate = true;
				Name = name;
				Comments = comments;
				IsProcessing = true;
			}
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					start(this, state, outputArgs ?? new ProcessWorkerOutputArgs());
				}
				finally
				{
					IsProcessing = false;
				}
			});
			return true;
		}

		private void OnPropertyChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(name));
		}
	}

	/// <summary>
	/// The logger's signal strength test: it is started on the logger (which samples its modem's
	/// signal after a delay) and its results are read back when it has finished.
	/// </summary>
	public class SignalTester
	{
		/// <summary>The results of a signal test.</summary>
		public class SignalTestResultsArgs : EventArgs
		{
			public SignalTestResultsArgs(Commands.SignalStrengthResults results)
			{
				Results = results;
			}

			public Commands.SignalStrengthResults Results { get; private set; }

			public string NetworkName
			{
				get { return Results.NetworkName; }
			}
		}

		private DeltaLogger m_Logger;
		private bool m_IsTesting;

		public SignalTester(DeltaLogger logger)
		{
			m_Logger = logger;
			SampleCount = 10;
			SampleInterval = 5;
		}

		/// <summary>Samples the test takes.</summary>
		public int SampleCount { get; set; }

		/// <summary>Seconds between samples.</summary>
		public int SampleInterval { get; set; }

		/// <summary>Seconds the logger waits before the first sample.</summary>
		public ushort DelayBeforeStart { get; set; }

		/// <summary>The last results read; null until then.</summary>
		public Commands.SignalStrengthResults TestResults { get; private set; }

		public bool HasResults
		{
			get { return TestResults != null && TestResults.Samples.Value > 0; }
		}

		public bool IsTesting
		{
			get { return m_IsTesting; }
			private set
			{
				m_IsTesting = value;
				EventHandler handler = IsTestingChanged;
				if (handler != null)
					handler(this, EventArgs.Empty);
			}
		}

		public event EventHandler IsTestingChanged;

		/// <summary>Starts the test on the logger and reads its results once it has had time to finish.</summary>
		public void StartSignalTest()
		{
			m_Logger.Process.StartProcess(null, Resources.SignalTest, string.Empty, null, delegate(ProcessWorker worker, object state, ProcessWorkerOutputArgs output)
			{
				Commands.SignalStrengthTest test = new Commands.SignalStrengthTest("#", "d");
				test.DelayBeforeStart.Value = DelayBeforeStart;
				test.SampleCount.Value = SampleCount;
				test.SampleInterval.Value = SampleInterval;
				if (!m_Logger.SendCommand(test))
					return;
				IsTesting = true;
				worker.IsCancellable = true;
				worker.IsIndeterminate = false;
				int seconds = DelayBeforeStart + SampleCount * SampleInterval;
				worker.MaxProgress = Math.Max(1, seconds);
				for (int i = 0; i < seconds && !worker.IsCancelled; i++)
				{
					worker.Update(i, Resources.SignalTest);
					System.Threading.Thread.Sleep(1000);
				}
				if (worker.IsCancelled)
					m_Logger.SendCommand(new Commands.Abort("#", "d"));
				else
					ReadResults();
				IsTesting = false;
			});
		}

		/// <summary>Reads the logger's last results and hands them to the callback.</summary>
		public void GetLatestResults(EventHandler<SignalTestResultsArgs> callback)
		{
			System.Threading.ThreadPool.QueueUserWorkItem(delegate
			{
				if (ReadResults())
					callback(this, new SignalTestResultsArgs(TestResults));
			});
		}

		private bool ReadResults()
		{
			Commands.SignalStrengthResults results = new Commands.SignalStrengthResults("#", "d");
			if (!m_Logger.SendCommand(results, Commands.CommandFormat.Upper))
				return false;
			TestResults = results;
			return true;
		}
	}
}
