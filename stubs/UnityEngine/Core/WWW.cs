// Stand-in for the Unity engine: WWW (an HTTP GET on a background thread; config.example goes to Engine.ConfigHost).
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// The download runs on a thread of its own; isDone turns true once text, bytes and error are set.
	/// Requests for the host config.example go over plain HTTP to Engine.ConfigHost; without it they
	/// fail, as on a device without network.
	/// </summary>
	public class WWW
	{
		static readonly HttpClient s_Client = new HttpClient();

		byte[] m_Bytes = new byte[0];
		string m_Error;
		volatile bool m_Done;

		public WWW(string _Url)
		{
			Uri uri;
			if (!Uri.TryCreate(_Url, UriKind.Absolute, out uri))
			{
				Finish(null, "Malformed URL: " + _Url);
				return;
			}
			if (uri.Host == "config.example")
			{
				if (string.IsNullOrEmpty(Engine.ConfigHost))
				{
					Finish(null, "Couldn't resolve host name: config.example");
					return;
				}
				uri = new Uri("http://" + Engine.ConfigHost + uri.PathAndQuery);
			}
			Task.Run(() => Get(uri));
		}

		async Task Get(Uri _Uri)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.GetAsync(_Uri))
				{
					byte[] bytes = await response.Content.ReadAsByteArrayAsync();
					Finish(bytes, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
				}
			}
			catch (Exception e)
			{
				Finish(null, e.Message);
			}
		}

		void Finish(byte[] _Bytes, string _Error)
		{
			if (_Bytes != null)
				m_Bytes = _Bytes;
			m_Error = _Error;
			m_Done = true;
		}

		public bool isDone { get { return m_Done; } }
		/// <summary>Null unless the download is done and failed.</summary>
		public string error { get { return m_Done ? m_Error : null; } }
		public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
		public string text { get { return m_Done ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; } }

		public static string EscapeURL(string _S) { return WebUtility.UrlEncode(_S); }
	}
}
