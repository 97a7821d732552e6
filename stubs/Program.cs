// Stand-in for the remote mail services (Gmail, Google and Microsoft OAuth, Microsoft Graph, Amazon SES):
// runs the stand-in proxy on its own. Used by the tests and the example only.
using System;
using System.Threading;

namespace StandIn
{
	public static class Program
	{
		/// <summary>Usage: StandIn [port] (default 8089). Runs until the process is killed.</summary>
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8089;
			StandInServer server = new StandInServer(port);
			server.Start();
			Console.WriteLine("Stand-in proxy listening on 127.0.0.1:" + server.Port);
			Console.WriteLine("Certificate thumbprint: " + server.Thumbprint);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
