/*
 * Console command "max fps <n>" that sets Application.targetFrameRate.
 */
using UnityEngine;

namespace Rennotra
{
	public class ConsoleCommand_MaxFps : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"max fps"
			};
			
			if (!CanExecute(inputTxt, true))
			{
				return;
			}
			
			// Removes "max fps " (eight characters), so "max fps 60" gives "60"; int.Parse throws
			// on non-integer text.
			string subString = inputTxt.Remove(0, 8);

			Application.targetFrameRate = int.Parse(subString);
			Console.instance.tempConsoleOutput = "Max FPS set to " + subString;
		}
	}
}
