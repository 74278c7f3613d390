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
			
			// Every scene in the build settings is logged, loaded or not.
			for (var i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
			{
				Console.Log(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)));
			}

			Console.instance.tempConsoleOutput = "All scenes listed";
		}
	}
}
