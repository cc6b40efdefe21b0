// Stand-in for the Internet SMS gateway (an HTTP SMS service of the Premtext kind) that
// Valmebex.Logger's InternetSMSInterface talks to. It listens on 127.0.0.1; the program reaches it
// through the [InternetSMS] TargetURL setting. GET ...receive?username&password[&start&end] lists
// received messages as "number,type,yyyyMMddHHmmss,HEX" lines (without a period: those not listed
// before); GET ...send?username&password&da&message stores the message and answers
// "RESULT=success". A message sent to the number of a simulated text logger is answered by it;
// GET ...inbox?from=&text= (or &hex=) puts a message in as if a phone had sent it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace DalleRex.Stubs
{
	public class InternetSMSGateway
	{
		public class Message
		{
			public string Number;
			public DateTime Time;
			public byte[] Bytes;
			public bool Listed;
		}

		public string UserName = "user", Password = "secret";
		public List<Message> Inbox = new List<Message>();
		public List<Message> Outbox = new List<Message>();
		/// <summary>Simulated loggers by their number (international digits, without "+").</summary>
		public Dictionary<string, SimulatedTextLogger> Loggers = new Dictionary<string, SimulatedTextLogger>();

		private HttpListener m_Listener = new HttpListener();

		/// <summary>Serves on http://127.0.0.1:port/; returns that address.</summary>
		public string Start(int port)
		{
			string url = string.Format("http://127.0.0.1:{0}/", port);
			m_Listener.Prefixes.Add(url);
			m_Listener.Start();
			Thread thread = new Thread(ServeProc);
			thread.IsBackground = true;
			thread.Start();
			return url;
		}

		public void Stop()
		{
			m_Listener.Close();
		}

		public void Receive(string number, byte[] bytes, DateTime time)
		{
			lock (Inbox)
				Inbox.Add(new Message { Number = number, Bytes = bytes, Time = time });
		}

		private void ServeProc()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					break;
				}
				string body;
				try
				{
					body = Handle(context.Request);
				}
				catch (Exception ex)
				{
					body = "RESULT=invalid-data " + ex.Message;
				}
				byte[] bytes = Encoding.GetEncoding(28591).GetBytes(body);
				context.Response.ContentType = "text/plain";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			}
		}

		private string Handle(HttpListenerRequest request)
		{
			string path = request.Url.AbsolutePath.ToLower();
			var q = request.QueryString;
			if (path.EndsWith("inbox"))
			{
				byte[] bytes = q["hex"] != null ? FromHex(q["hex"]) : Encoding.GetEncoding(28591).GetBytes(q["text"] ?? "");
				Receive(q["from"], bytes, DateTime.Now);
				return "RESULT=success";
			}
			if (q["username"] != UserName || q["password"] != Password)
				return "RESULT=invalid-user";
			if (path.EndsWith("send"))
			{
				Message sent = new Message { Number = q["da"], Time = DateTime.Now, Bytes = Encoding.GetEncoding(28591).GetBytes(q["message"] ?? "") };
				lock (Outbox)
					Outbox.Add(sent);
				SimulatedTextLogger logger;
				if (Loggers.TryGetValue(sent.Number, out logger))
				{
					string reply = logger.Answer(q["message"]);
					if (reply != null)
						Receive(sent.Number, Encoding.GetEncoding(28591).GetBytes(reply), DateTime.Now);
				}
				return "RESULT=success";
			}
			if (path.EndsWith("receive"))
			{
				DateTime start = q["start"] != null ? Parse(q["start"]) : DateTime.MinValue;
				DateTime end = q["end"] != null ? Parse(q["end"]) : DateTime.MaxValue;
				bool period = q["start"] != null || q["end"] != null;
				StringBuilder lines = new StringBuilder();
				lock (Inbox)
					foreach (Message m in Inbox)
					{
						if (period ? m.Time < start || m.Time > end : m.Listed)
							continue;
						m.Listed = true;
						lines.AppendFormat("{0},{1},{2},{3}\n", m.Number, "SMS", m.Time.ToString("yyyyMMddHHmmss"), BitConverter.ToString(m.Bytes).Replace("-", ""));
					}
				return lines.ToString();
			}
			return "RESULT=invalid-data";
		}

		private static DateTime Parse(string text)
		{
			return DateTime.ParseExact(text, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
		}

		private static byte[] FromHex(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return bytes;
		}
	}
}
