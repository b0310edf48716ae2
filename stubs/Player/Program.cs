// The console start that plays the engine player's part: the program itself. It runs 60 frames a
// second in real time and reads one command a line from standard input; end of input quits.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace ConsolePlayer
{
	public static class Program
	{
		public static int Main(string[] _Args)
		{
			try {
				Host.Boot(_Args);
			} catch(ArgumentException e) {
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: Player [--server 127.0.0.1:45678] [--config-host HOST:PORT] [--ai-debug] [--bundle-id ID] [--bundle-version V]");
				return 2;
			}
			Host.RealTime = true;

			// Lines come from a reader thread, so that frames run while no command is typed; null
			// marks the end of the input.
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() => {
				string line;
				while((line = Console.In.ReadLine()) != null) {
					lines.Add(line);
				}
				lines.Add(null);
			});
			reader.IsBackground = true;
			reader.Start();

			while(!Host.Quitting) {
				string line;
				if(lines.TryTake(out line)) {
					if(line == null) {
						break;
					}
					string output = Host.Execute(line);
					if(output.Length > 0) {
						Console.WriteLine(output.TrimEnd('\n'));
					}
					Console.Out.Flush();
				} else {
					Host.Step();
				}
			}
			Host.Quit();
			return 0;
		}
	}
}
