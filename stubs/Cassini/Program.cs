// A stand-in for the Cassini development web server, which the IDE starts in place of its own
// development server. It serves nothing: it names itself and its arguments, and stays up until
// Enter is pressed. CassiniSwitch embeds its builds and tells them apart by product name,
// version and bitness.
using System;

namespace Cassini
{
	static class Program
	{
		static void Main(string[] args)
		{
			Console.WriteLine("Cassini development web server stand-in, arguments: " + String.Join(" ", args));
			Console.ReadLine();
		}
	}
}
