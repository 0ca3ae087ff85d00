// Stand-in for the game's server (not rebuilt here): a console program serving the client's API, its
// sample data and files on 127.0.0.1. Usage: dotnet run --project stubs/GameServer -- --port N [--refill-seconds S]
using System;
using System.Threading;

namespace GameServer
{
	internal static class Program
	{
		static int Main(string[] args)
		{
			var server = new Server();
			int port = 5080;
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				else if (args[i] == "--refill-seconds") server.RefillSeconds = int.Parse(args[i + 1]);
				else
				{
					Console.Error.WriteLine("usage: GameServer --port N [--refill-seconds S]");
					return 2;
				}
			}
			try
			{
				server.Start(port);
			}
			catch (InvalidOperationException e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
			Console.WriteLine($"Game server stand-in listening on http://127.0.0.1:{server.Port}/ (refill every {server.RefillSeconds} s)");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
