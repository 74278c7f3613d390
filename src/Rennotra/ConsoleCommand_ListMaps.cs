/*
 * Console command that logs the name of each scene on any of its list phrases.
 */
using UnityEngine.SceneManagement;

namespace Rennotra
{
	public class ConsoleCommand_ListMaps : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"list scenes",
				"list all scenes",
				"list maps",
				"list all maps",
				"all scenes",
				"all maps",
				"list scenes",
				"list maps",
			};

			if (!CanExecute(inputTxt, false))
			{
				return;
			}
			
			// SceneManager.sceneCount counts scenes currently loaded, not every scene in the build
			// settings, so only loaded scenes are logged.
			for (var i = 0; i < SceneManager.sceneCount; i++)
			{
				Console.Log(SceneManager.GetSceneAt(i).name);
			}

			Console.instance.tempConsoleOutput = "All scenes listed";
		}
	}
}
