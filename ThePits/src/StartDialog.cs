/*
 * Shows startDialog.txt in black on white, then goes on to RoundScreen.
 */
using System;
using CGE;

namespace ThePits
{
	public class StartDialog : DialogScreen
	{
		public StartDialog() : base("..\\..\\Data\\startDialog.txt",
		                            ConsoleColor.Black, ConsoleColor.White, 0.5f, null, null,
		                            "RoundScreen")
		{
		}
	}
}
