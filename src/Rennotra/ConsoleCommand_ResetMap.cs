/*
 * Console command that reloads the active scene on "reset" or "restart", reports its name, and
 * resets Time.timeScale to 1, because a global time scale persists across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rennotra
{
	public class ConsoleCommand_ResetMap : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"reset",
				"restart",
			};

			if (!CanExecute(inputTxt, false))
			{
				return;
			}

			SceneManager.LoadScene(SceneManager.GetActiveScene().name);

			Console.instance.tempConsoleOutput = "Map " + Console.colorVariable + SceneManager.GetActiveScene().name + Console.endFormat + " restarted";
			
			Time.timeScale = 1;
		}
	}
}
