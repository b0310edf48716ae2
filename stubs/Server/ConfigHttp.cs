// Stand-in for the game server: the remote config (GET /game_config.php) over HTTP on 127.0.0.1.
using System;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

namespace ServerStandIn
{
	public class ConfigHttp
	{
		private Options m_Options;
		private Game m_Game;
		private HttpListener m_Listener = new HttpListener();

		public ConfigHttp(Options _Options, Game _Game)
		{
			m_Options = _Options;
			m_Game = _Game;
			m_Listener.Prefixes.Add("http://127.0.0.1:" + _Options.HttpPort + "/");
		}

		public void Start()
		{
			m_Listener.Start();
			Thread thread = new Thread(Run);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// The JSON that GameManager.DownloadConfig reads: ints and strings from the command line.
		/// </summary>
		private string ConfigJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.WriteObjectStart();
			writer.WritePropertyName("donates"); writer.Write(m_Options.Donates);
			writer.WritePropertyName("redirect"); writer.Write(m_Options.Redirect);
			writer.WritePropertyName("version"); writer.Write(m_Options.Version);
			writer.WritePropertyName("title"); writer.Write(m_Options.Title);
			writer.WritePropertyName("message"); writer.Write(m_Options.Message);
			writer.WritePropertyName("cancel"); writer.Write(m_Options.Cancel);
			writer.WritePropertyName("url"); writer.Write(m_Options.Url);
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		private void Run()
		{
			while (true)
			{
				HttpListenerContext context = m_Listener.GetContext();
				HttpListenerRequest request = context.Request;
				HttpListenerResponse response = context.Response;
				string body;

				if (request.HttpMethod == "GET" && request.Url.AbsolutePath == "/game_config.php")
				{
					body = ConfigJson();
					response.StatusCode = 200;
					response.ContentType = "application/json";
				}
				else
				{
					body = "not found";
					response.StatusCode = 404;
					response.ContentType = "text/plain";
				}

				m_Game.Log("http " + request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + response.StatusCode + " " + body);

				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					response.ContentLength64 = bytes.Length;
					response.OutputStream.Write(bytes, 0, bytes.Length);
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
