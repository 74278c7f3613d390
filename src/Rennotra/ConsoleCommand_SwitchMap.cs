/*
 * Console command "map <scene>" that loads the named scene with Time.timeScale reset to 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Rennotra
{
	public class ConsoleCommand_SwitchMap : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"map",
			};
			
			if (!CanExecute(inputTxt, true))
			{
				return;
			}
			
			// Strips the four characters "map ", so "map Level2" loads "Level2".
			string subString = inputTxt.Remove(0, 4);
			
			Time.timeScale = 1;

			SceneManager.LoadScene(subString);
			
			Console.instance.tempConsoleOutput = "null";
		}
	}
}
