// Stand-in for Unity's WWW (UnityEngine): a real HTTP GET on a background thread; offline, `error` is set.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		volatile bool done;
		byte[] data = new byte[0];
		string failure;
		readonly string url;

		public WWW(string url)
		{
			this.url = url;
			new Thread(Get) { IsBackground = true }.Start();
		}

		public bool isDone { get { return done; } }
		public string error { get { return done ? failure : null; } }
		public byte[] bytes { get { return done ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		void Get()
		{
			try
			{
				var request = (HttpWebRequest)WebRequest.Create(url);
				request.Timeout = 15000;
				request.ReadWriteTimeout = 15000;
				using (var response = (HttpWebResponse)request.GetResponse())
				using (var stream = response.GetResponseStream())
				{
					var memory = new MemoryStream();
					stream.CopyTo(memory);
					data = memory.ToArray();
				}
			}
			catch (WebException e)
			{
				var response = e.Response as HttpWebResponse;
				failure = response != null ? (int)response.StatusCode + " " + response.StatusDescription : e.Message;
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		/// <summary>
		/// Dispose does nothing here, so a request still running goes on in the background; Unity's
		/// Dispose aborts a download in progress.
		/// </summary>
		public void Dispose() { }
	}
}
