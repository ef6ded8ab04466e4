// Stand-in back end's command line: dotnet run --project stubs/Server -- [--urls http://127.0.0.1:5080] [--data path/to/data.json]
using System;
using System.Threading.Tasks;

namespace ZennoRel.Server
{
	static class Program
	{
		static async Task Main(string[] args)
		{
			var url = "http://127.0.0.1:5080";
			string data = null;
			for (var i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--urls") url = args[++i];
				else if (args[i] == "--data") data = args[++i];
			}

			var server = ServerApp.Start(url, data);
			Console.WriteLine($"ZennoRel server on {server.Address}, data {server.DataFilePath} (Ctrl+C stops it)");
			await server.WaitForShutdownAsync();
			await server.DisposeAsync();
		}
	}
}
