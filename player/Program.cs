// The start: does the Unity player's part (see README). Reads typed commands from standard input.
using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string line;
			while ((line = Console.ReadLine()) != null) {
				if (line.Trim() == "quit") {
					break;
				}
			}
			return 0;
		}
	}
}
