// Stand-in for a PrimeProbe 2 (or PrimeMag) flow sensor at the far end of its serial cable, reached
// as a serial device server on 127.0.0.1 (the [SerialComms] COMn setting names host:port). It
// answers the text lines Valmebex.Logger.PrimeProbe2's PrimeProbe2Logger sends ("Name?" reads a
// setting, "Name=value" writes it and is answered "OK") and keeps what it was programmed with.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalleRex.Stubs
{
	public class SimulatedPrimeProbe2
	{
		/// <summary>The settings as the sensor holds them, by command name.</summary>
		public Dictionary<string, string> Settings = new Dictionary<string, string>();
		/// <summary>The one-shot commands received (WakeUp, Sleep, Shipping, ZeroEmptyPipe, ResetTotalisers).</summary>
		public List<string> Actions = new List<string>();

		private DateTime m_Started = DateTime.Now;
		private DateTime m_LastTotalled = DateTime.Now;
		private double m_dblTotal;

		/// <summary>The flow now, in the flow units: swinging between a fifth and four fifths of full scale over two minutes.</summary>
		private double CurrentFlow(DateTime now)
		{
			double fullScale = double.Parse(Settings["FullScale"], System.Globalization.CultureInfo.InvariantCulture);
			return fullScale * (0.5 + 0.3 * Math.Sin((now - m_Started).TotalSeconds * Math.PI / 60.0));
		}

		private TcpListener m_Listener;

		public SimulatedPrimeProbe2(int port, string serialNumber, bool primeMag)
		{
			Settings["SerialNumber"] = serialNumber;
			Settings["Version"] = primeMag ? "PrimeMag 3.40" : "PrimeProbe2 3.40";
			Settings["SensorModel"] = primeMag ? "32" : "16";
			Settings["PipeDiameter"] = "150";
			Settings["FlowUnits"] = "11";
			Settings["FullScale"] = "50";
			Settings["Channel1Pulses"] = "1";
			Settings["Channel2Pulses"] = "1";
			Settings["CutOffThreshold"] = "0";
			Settings["SkipThreshold"] = "10";
			Settings["TimeConstant"] = "5";
			Settings["EnergySaving"] = "0";
			Settings["EmptyPipeDetection"] = "0";
			Settings["Velocity"] = "2.83";
			Settings["InsertionPosition"] = "0";
			Settings["Channel1PulseTime"] = "0";
			Settings["Output1"] = "1";
			Settings["Output2"] = "0";
			Settings["AutomaticFactors"] = "1";
			Settings["ProfileFactor"] = "0.9";
			Settings["InsertionFactor"] = "0.9";
			Settings["DisplayUnits"] = "32";
			Settings["MeasureProfileType"] = "0";
			Settings["MaximumOutputFrequency"] = "0";
			Settings["Batteries"] = "80,75";
			m_Listener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port { get { return ((IPEndPoint)m_Listener.LocalEndpoint).Port; } }

		public void Start()
		{
			m_Listener.Start();
			Thread thread = new Thread(Serve);
			thread.IsBackground = true;
			thread.Start();
		}

		public void Stop()
		{
			m_Listener.Stop();
		}

		/// <summary>The answer to one request line.</summary>
		public string Answer(string request)
		{
			lock (Settings)
			{
				// The total counts the flow (taken per second) over the time since it was last counted.
				DateTime now = DateTime.Now;
				m_dblTotal += CurrentFlow(now) * (now - m_LastTotalled).TotalSeconds;
				m_LastTotalled = now;
				if (request == "CurrentFlow?")
					return CurrentFlow(now).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
				if (request == "CurrentTotal?")
					return m_dblTotal.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
				if (request.EndsWith("?"))
				{
					string value;
					return Settings.TryGetValue(request.TrimEnd('?'), out value) ? value : "ER";
				}
				int equals = request.IndexOf('=');
				if (equals < 0)
					return "ER";
				string name = request.Substring(0, equals);
				if (name == "WakeUp" || name == "Sleep" || name == "Shipping" || name == "ZeroEmptyPipe" || name == "ResetTotalisers")
				{
					Actions.Add(name);
					if (name == "ResetTotalisers")
						m_dblTotal = 0;
				}
				else if (name == "SerialNumber" || name == "Version" || name == "SensorModel")
					return "ER";
				else
					Settings[name] = request.Substring(equals + 1);
				return "OK";
			}
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_Listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				Thread thread = new Thread(delegate ()
				{
					using (client)
					{
						NetworkStream stream = client.GetStream();
						StringBuilder line = new StringBuilder();
						int b;
						try
						{
							while ((b = stream.ReadByte()) >= 0)
							{
								if (b != '\r')
								{
									line.Append((char)b);
									continue;
								}
								byte[] reply = Encoding.ASCII.GetBytes(Answer(line.ToString()) + "\r");
								stream.Write(reply, 0, reply.Length);
								line.Length = 0;
							}
						}
						catch (IOException) { }
					}
				});
				thread.IsBackground = true;
				thread.Start();
			}
		}
	}
}
