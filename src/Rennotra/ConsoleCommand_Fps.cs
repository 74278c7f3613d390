/*
 * Console command "fps" or "toggle fps" that flips the console's FPS counter, choosing show or
 * hide from fpsVisible and reporting the new state.
 */
using UnityEngine;

namespace Rennotra
{
	public class ConsoleCommand_Fps : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"toggle fps",
				"fps",
			};

			if (!CanExecute(inputTxt, false))
			{
				return;
			}

			if (!Console.instance.fpsVisible)
			{
				Console.instance.DisplayFPS();
				Console.instance.tempConsoleOutput = "FPS counter " + Console.wordEnabled;
			}
			else
			{
				Console.instance.HideFPS();
				Console.instance.tempConsoleOutput = "FPS counter " + Console.wordDisabled;
			}
		}
	}
}
