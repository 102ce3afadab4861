/*
 * Start of the program: runs FormRun.
 */
using System;
using System.Windows.Forms;
using PokerStarsBotClientv2.Forms;

namespace PokerStarsBotClientv2
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new FormRun());
		}
	}
}
