// Stand-in for the game server: the command line, the game port and the config port, both on 127.0.0.1.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ServerStandIn
{
	public class Options
	{
		public int Port = 45678;
		public int HttpPort = 45679;
		public string AccountsFile;
		public int WaitSeconds = 30;
		public bool Dialog = true;

		// The remote config that GameManager reads.
		public int Donates = 0;
		public int Redirect = 1;
		public string Version = "2.0";
		public int Cancel = 1;
		public string Title = "Update available";
		public string Message = "A new version of the game is out.";
		public string Url = "https://example.com/game";

		public const string USAGE =
			"usage: Server [--port 45678] [--http-port 45679] [--accounts FILE] [--wait SECONDS] [--dialog 1|0]\n" +
			"              [--donates N] [--redirect 1|0] [--version 2.0] [--cancel 1|0] [--title TEXT] [--message TEXT] [--url URL]";

		public static Options Parse(string[] _Args)
		{
			Options options = new Options();
			for (int i = 0; i < _Args.Length; i += 2)
			{
				if (i + 1 >= _Args.Length)
					throw new ArgumentException("no value for " + _Args[i]);

				string value = _Args[i + 1];
				switch (_Args[i])
				{
					case "--port": options.Port = int.Parse(value); break;
					case "--http-port": options.HttpPort = int.Parse(value); break;
					case "--accounts": options.AccountsFile = value; break;
					case "--wait": options.WaitSeconds = int.Parse(value); break;
					case "--dialog": options.Dialog = int.Parse(value) != 0; break;
					case "--donates": options.Donates = int.Parse(value); break;
					case "--redirect": options.Redirect = int.Parse(value); break;
					case "--version": options.Version = value; break;
					case "--cancel": options.Cancel = int.Parse(value); break;
					case "--title": options.Title = value; break;
					case "--message": options.Message = value; break;
					case "--url": options.Url = value; break;
					default: throw new ArgumentException("unknown option " + _Args[i]);
				}
			}
			return options;
		}
	}

	public static class Program
	{
		public static int Main(string[] _Args)
		{
			Options options;
			try
			{
				options = Options.Parse(_Args);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine(Options.USAGE);
				return 2;
			}

			Game game = new Game(options);

			ConfigHttp http = new ConfigHttp(options, game);
			http.Start();

			TcpListener listener = new TcpListener(IPAddress.Loopback, options.Port);
			listener.Start();
			game.Log("game server stand-in on 127.0.0.1:" + options.Port + ", config on http://127.0.0.1:" + options.HttpPort + "/game_config.php");

			while (true)
			{
				Socket socket = listener.AcceptSocket();
				socket.NoDelay = true;
				Connection connection = new Connection(socket, game);
				game.Connected(connection);
				Thread thread = new Thread(connection.Run);
				thread.IsBackground = true;
				thread.Start();
			}
		}
	}
}
