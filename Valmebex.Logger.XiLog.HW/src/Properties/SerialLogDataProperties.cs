using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Valmebex.Logger.XiLog.HW.Args;

namespace Valmebex.Logger.XiLog.HW.Properties
{
	/// <summary>
	/// The logged data read from a logger over the cable: Init reads the range of days it holds,
	/// Upload then reads the daily report of each board of the chosen channels for each chosen
	/// day, on a worker thread, reporting by events. The reports read are enumerated.
	/// </summary>
	public class SerialLogDataProperties : IEnumerable
	{
		public event UploadEvent evtUploadComplete;
		public event MessageEvent evtUploadStep;
		public event FailEvent evtFailed;
		public event UploadDate evtUploadDate;

		private XiLogLogger m_Logger;
		private List<DailyReportArgs> m_Reports = new List<DailyReportArgs>();
		private ChannelProperties[] m_Channels = new ChannelProperties[0];
		private DateTime m_Start = DateTime.Today;
		private DateTime m_End = DateTime.Today;
		private bool m_Cancel;

		/// <summary>The channels the data was read for.</summary>
		public ChannelProperties[] Channels { get { return m_Channels; } }
		/// <summary>The first and last day the logger holds data for.</summary>
		public DateTime Start { get { return m_Start; } }
		public DateTime End { get { return m_End; } }
		public bool Cancel { get { return m_Cancel; } set { m_Cancel = value; } }

		/// <summary>Reads the range of days the logger (connected) holds data for.</summary>
		public void Init(XiLogLogger logger)
		{
			m_Logger = logger;
			logger.GetLoggedDataRange(out m_Start, out m_End);
		}

		/// <summary>
		/// Reads the daily reports of the channels' boards for the dates, connecting the cable
		/// first when it is not; steps is the number of reports.
		/// </summary>
		public void Upload(DateTime[] dates, ChannelProperties[] channels, ref int steps, bool threaded)
		{
			m_Channels = channels;
			m_Reports.Clear();
			m_Cancel = false;
			List<BoardProperties.BoardType> boards = new List<BoardProperties.BoardType>();
			foreach (ChannelProperties channel in channels)
			{
				if (!boards.Contains(channel.Board))
					boards.Add(channel.Board);
			}
			steps = dates.Length * boards.Count;
			ThreadStart run = delegate
			{
				try
				{
					if (!m_Logger.SerialPort.IsConnected && !m_Logger.Connect())
						throw new LoggerException(XiLogRes.GetResourceString("srFailedToConnect"));
					if (evtUploadStep != null)
						evtUploadStep("srConnected");
					foreach (DateTime date in dates)
					{
						foreach (BoardProperties.BoardType board in boards)
						{
							if (m_Cancel)
							{
								m_Logger.Disconnect();
								return;
							}
							m_Reports.Add(m_Logger.GetDailyReport(board, date));
							if (evtUploadDate != null)
								evtUploadDate("srReadingDay", date);
						}
					}
					m_Logger.Disconnect();
					if (evtUploadComplete != null)
						evtUploadComplete();
				}
				catch (Exception ex)
				{
					m_Logger.Disconnect();
					if (evtFailed != null)
						evtFailed(ex);
				}
			};
			XiLogProperties.Start(run, threaded, "XiLog logged data");
		}

		public IEnumerator GetEnumerator()
		{
			return m_Reports.GetEnumerator();
		}
	}
}
