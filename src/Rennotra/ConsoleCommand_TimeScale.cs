/*
 * Console command "time scale <x>" or "time speed <x>" that sets Time.timeScale.
 */
using UnityEngine;

namespace Rennotra
{
	public class ConsoleCommand_TimeScale : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"time scale",
				"time speed",
			};
			
			if (!CanExecute(inputTxt, true))
			{
				return;
			}
			
			// Both names are ten characters plus a space, so "time scale 0.5" leaves "0.5".
			string subString = inputTxt.Remove(0, 11);

			Time.timeScale = float.Parse(subString, System.Globalization.CultureInfo.InvariantCulture);
			Console.instance.tempConsoleOutput = "Time scale set to " + Console.colorVariable + subString + Console.endFormat;
		}
	}
}
