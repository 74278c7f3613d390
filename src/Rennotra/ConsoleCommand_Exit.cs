/*
 * Console command that, on "/quit", "quit" or "exit", writes a quitting message to
 * tempConsoleOutput and then calls Application.Quit.
 */
using UnityEngine;

namespace Rennotra
{
	public class ConsoleCommand_Exit : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"/quit",
				"quit",
				"exit",
			};

			if (!CanExecute(inputTxt, false))
			{
				return;
			}

			Console.instance.tempConsoleOutput = "Quitting the game...";

			Application.Quit();
		}
	}
}
