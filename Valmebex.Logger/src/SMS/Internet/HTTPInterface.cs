/*
 * Sends HTTP requests built from this instance's settings and returns text responses with status,
 * headers and timing. ResolveURL drives each call: it adds a scheme to the URL, creates the
 * request, then applies settings, custom headers and the POST body in that order. It then reads
 * the whole body with ProcessResponse and wraps it with GetHTTPResponse. One cookie container is
 * reused for every request, so cookies set by one response are sent on later calls from the same
 * instance.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Web;

namespace Valmebex.Logger.SMS.Internet
{
	/// <summary>
	/// Sends HTTP requests and collects their responses.
	/// </summary>
	public class HTTPInterface
	{
		/// <summary>
		/// Assigned to every request in SetupRequest, so cookies persist for the lifetime of this
		/// object.
		/// </summary>
		private CookieContainer m_objCookieContainer = new CookieContainer();

		private bool FollowRedirects = true;
		private bool m_UseHTTP10 = false;
		private bool m_UseKeepAliveConnection = true;

		private StringDictionary m_CustomHeaders = new StringDictionary();
		private StringDictionary m_DefaultUserAgents = new StringDictionary();
		private StringDictionary m_PostVariables = new StringDictionary();

		private string m_UserAgent = "DalleRex Web Interface";
		private string Referer = "";
		private string Accept = "";

		private string m_RangeFrom = "";
		private string m_RangeTo = "";
		private bool m_Range = false;
		private string m_RawPost = "";

		private string m_ProxyUserName = "";
		private string m_ProxyPassword = "";
		private string m_ProxyAddress = "";
		private bool m_blnByPassProxy = false;
		private bool m_blnClosedProxy = false;
		private bool m_blnUseAuthentication = false;

		public HTTPInterface()
		{
			m_DefaultUserAgents.Add("Internet Explorer 6", "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
			m_DefaultUserAgents.Add("Firefox 1.0", "Mozilla/5.0 (Windows; U; Windows NT 5.1; en-US; rv:1.7.5) Gecko/20041107 Firefox/1.0");
			m_DefaultUserAgents.Add("Nokia 6230", "Nokia6230/2.0 (03.14) Profile/MIDP-2.0 Configurlation/CLDC-1.1");
		}

		~HTTPInterface()
		{
		}

		protected bool UseKeepAliveConnection
		{
			get { return m_UseKeepAliveConnection; }
			set { m_UseKeepAliveConnection = value; }
		}

		protected string ProxyAddress
		{
			get { return m_ProxyAddress; }
			set { m_ProxyAddress = value; }
		}

		protected string ProxyUserName
		{
			get { return m_ProxyUserName; }
			set { m_ProxyUserName = value; }
		}

		protected string ProxyPassword
		{
			get { return m_ProxyPassword; }
			set { m_ProxyPassword = value; }
		}

		protected bool ByPassProxy
		{
			get { return m_blnByPassProxy; }
			set { m_blnByPassProxy = value; }
		}

		protected bool ClosedProxy
		{
			get { return m_blnClosedProxy; }
			set { m_blnClosedProxy = value; }
		}

		protected bool UseAuthentication
		{
			get { return m_blnUseAuthentication; }
			set { m_blnUseAuthentication = value; }
		}

		protected string UserAgent
		{
			get { return m_UserAgent; }
			set { m_UserAgent = value; }
		}

		protected string ConvertToString(byte[] bytes)
		{
			String strConvert = Encoding.GetEncoding(28591).GetString(bytes);
			return strConvert;
		}

		private void SetupRequest(HttpWebRequest objRequest)
		{
			if (m_UseHTTP10) { objRequest.ProtocolVersion = HttpVersion.Version10; }
			objRequest.AllowAutoRedirect = FollowRedirects;
			objRequest.UserAgent = UserAgent;
			objRequest.CookieContainer = m_objCookieContainer;
			if (Referer.Length > 0) { objRequest.Referer = Referer; }
			if (Accept.Length > 0) { objRequest.Accept = Accept; }
			// Builds a Range header from the two strings; Int32.Parse throws on non-numeric text.
			// For example, only m_RangeTo "500" gives AddRange(-500), the last 500 bytes; only
			// m_RangeFrom "100" gives bytes from 100 to the end; both give an inclusive span such
			// as 100-500.
			if (m_Range && (m_RangeFrom.Length + m_RangeTo.Length) > 0)
			{
				if (m_RangeFrom.Length == 0)
				{
					objRequest.AddRange(Int32.Parse(m_RangeTo) * -1);
				}
				else if (m_RangeTo.Length == 0)
				{
					objRequest.AddRange(Int32.Parse(m_RangeFrom));
				}
				else
				{
					objRequest.AddRange(Int32.Parse(m_RangeFrom), Int32.Parse(m_RangeTo));
				}
			}

			// Without either flag the request keeps the proxy that WebRequest.Create assigned;
			// with one set, it switches to the default proxy and adds credentials if a user name
			// or password was given.
			if (m_blnClosedProxy || m_blnUseAuthentication)
			{
				objRequest.Proxy = WebRequest.DefaultWebProxy;

				if (m_ProxyUserName.Length > 0 || m_ProxyPassword.Length > 0)
				{
					objRequest.Proxy.Credentials = new NetworkCredential(m_ProxyUserName, m_ProxyPassword);
				}
			}
		}

		private void SetupCustomHeaders(HttpWebRequest objRequest)
		{
			// Headers that .NET only allows through request properties throw ArgumentException;
			// each failure shows a message box and the loop continues with the remaining headers.
			foreach (System.Collections.DictionaryEntry Header in m_CustomHeaders)
			{
				try
				{
					objRequest.Headers.Add(Header.Key.ToString(), Header.Value.ToString());
				}
				catch (ArgumentException)
				{
					MessageBox.Show("ERROR: The header '" + Header.Key.ToString() + "' has to be set explicitly using one of the properties.");
				}
			}
		}

		private void SetupPostVariables(HttpWebRequest objRequest)
		{
			byte[] arPostData = null;

			// Form variables take precedence: if any exist, m_RawPost is ignored. With no form
			// variables and no raw body the request keeps its default method and sends no body.
			if (m_PostVariables.Count > 0)
			{
				objRequest.Method = "POST";
				objRequest.ContentType = "application/x-www-form-urlencoded";
				StringBuilder sbPostVars = new StringBuilder();
				// StringDictionary returns keys in lowercase and in no fixed order. For pairs a=1
				// and b="x y" this builds "a=1&b=x+y&", and the following Remove drops the
				// trailing '&'.
				foreach (System.Collections.DictionaryEntry pair in m_PostVariables)
				{
					sbPostVars.AppendFormat("{0}={1}&", HttpUtility.UrlEncode(pair.Key.ToString()), HttpUtility.UrlEncode(pair.Value.ToString()));
				}
				sbPostVars.Remove(sbPostVars.Length - 1, 1);
				arPostData = System.Text.Encoding.UTF8.GetBytes(sbPostVars.ToString());
			}
			else if (m_RawPost.Length > 0)
			{
				objRequest.Method = "POST";
				objRequest.ContentType = "text/xml; charset=utf-8";
				arPostData = System.Text.Encoding.UTF8.GetBytes(m_RawPost.Trim());
			}

			// ContentLength must be set before GetRequestStream. Opening the stream commits the
			// headers, which is why ResolveURL calls this after the other setup methods.
			if (arPostData != null)
			{
				objRequest.ContentLength = arPostData.Length;
				Stream streamWriter = objRequest.GetRequestStream();
				streamWriter.Write(arPostData, 0, arPostData.Length);
				streamWriter.Close();
			}
		}

		/// <summary>
		/// Reads the body in 256-byte chunks until Read returns 0 and collects each byte. It closes
		/// the response, so callers may still read its properties but not its stream. It returns
		/// null for an empty body.
		/// </summary>
		private byte[] ProcessResponse(HttpWebResponse objResponse)
		{
			Stream receiveStream = objResponse.GetResponseStream();
			byte[] readBytes = new byte[256];
			System.Collections.ArrayList arRawBytes = new System.Collections.ArrayList();
			int noBytesRead;

			do
			{
				noBytesRead = receiveStream.Read(readBytes, 0, readBytes.Length);
				if (noBytesRead > 0)
				{
					for (int i = 0; i < noBytesRead; i++)
					{
						arRawBytes.Add(readBytes[i]);
					}
				}
			} while (noBytesRead > 0);

			objResponse.Close();
			receiveStream.Close();

			if (arRawBytes.Count > 0)
			{
				return (byte[]) arRawBytes.ToArray(typeof(byte));
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Plain result holder; m_strStatusCode holds the numeric code as text, such as "200", and
		/// m_strResponseURI is filled by ResolveURL after redirects.
		/// </summary>
		protected class HTTPResponseEx
		{
			public string m_strStatusCode;
			public string m_strStatusDescription;
			public string m_strHeaders;
			public string m_strContent;
			public string m_strStatusResults;
			public string m_strResponseURI;
			public byte[] m_arRawBytes;
		}

		/// <summary>
		/// Throws for any content type not starting with "text/", so binary downloads never reach
		/// the caller as HTTPResponseEx.
		/// </summary>
		protected HTTPResponseEx  GetHTTPResponse(byte[] response, HttpWebResponse objResponse, DateTime dtRequestStart)
		{
			string strHTMLResponse;
			long lngBytesRead = response.Length;

			if (objResponse.ContentType.StartsWith("text/"))
			{
				// Only the decoded text is trimmed; m_arRawBytes keeps the original bytes
				// unchanged.
				strHTMLResponse = ConvertToString(response);
			}
			else
			{
				throw new Exception("Non-text response received. Right-click and choose 'Save' to save the response content.");
			}

			HTTPResponseEx hrData = new HTTPResponseEx();

			hrData.m_strStatusCode = ((int)objResponse.StatusCode).ToString();
			hrData.m_strStatusDescription = objResponse.StatusDescription;
			hrData.m_strHeaders = objResponse.Headers.ToString().Trim();
			hrData.m_strContent = strHTMLResponse.ToString().Trim();
			hrData.m_arRawBytes = response;

			// Elapsed time runs from before the request was created, so it includes connecting and
			// any upload. For example, 2048 bytes in 0.5 s gives (2048/1024)/0.5 = 4.00 KB/s; a
			// zero interval leaves the rate at -1.
			TimeSpan tsResponseLength = DateTime.Now - dtRequestStart;
			double lngBytesPerSec = -1;

			if (tsResponseLength.TotalSeconds > 0)
				lngBytesPerSec = System.Math.Round((lngBytesRead / 1024.0) / tsResponseLength.TotalSeconds, 2);

			hrData.m_strStatusResults = String.Format(" {0} bytes downloaded in {1:0.00} seconds (avg. {2:0.00} KB/s)", lngBytesRead.ToString("#,###,###"), tsResponseLength.TotalSeconds, lngBytesPerSec);

			return hrData;
		}

		private string FormatURL(string url)
		{
			if (!(url.ToLower().StartsWith("http://"))
				&& !(url.ToLower().StartsWith("https://")))
			{
				url = "http://" + url;
			}
			return url;
		}

		/// <summary>
		/// Returns null when the body is empty or when a ThreadAbortException is caught while
		/// waiting for the response. A WebException, including one for an error status code,
		/// propagates to the caller.
		/// </summary>
		protected HTTPResponseEx ResolveURL(string strURL)
		{
			// Serializes calls on this instance, because every request reads the same setting
			// fields and cookie container.
			lock (this)
			{

				strURL = FormatURL(strURL);
				bool blnOK = true;
				DateTime dtRequestStart = DateTime.Now;

				// Create a new HttpWebRequest object.
				HttpWebRequest objRequest = null;

				try
				{
					objRequest = WebRequest.Create(strURL) as HttpWebRequest;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				if (blnOK)
				{

					// sets up all the custom parameters of the webrequest
					SetupRequest(objRequest);
					SetupCustomHeaders(objRequest);
					SetupPostVariables(objRequest);

					// Retrieve the response headers
					HttpWebResponse objResponse = null;

					try
					{
						objResponse = objRequest.GetResponse() as HttpWebResponse;
					}
					catch (WebException ex)
					{
						throw ex;
					}
					catch (System.Threading.ThreadAbortException)
					{
						blnOK = false;
					}
					catch (System.Exception ex)
					{ 
						blnOK = false;
						throw ex;
					}
					if (blnOK)
					{
						byte[] byResponse;
						byResponse = this.ProcessResponse(objResponse);

						if (byResponse != null)
						{
							HTTPResponseEx hrData = GetHTTPResponse(byResponse, objResponse, dtRequestStart);
							hrData.m_strResponseURI = objResponse.ResponseUri.ToString();
							return hrData;
						}
					}
				}
				return null;

			}
		}
	}
}
