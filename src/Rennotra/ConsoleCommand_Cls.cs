/*
 * Console command that, on "cls" or "clr", empties the console history and sets tempConsoleOutput
 * to "null".
 */
namespace Rennotra
{
	public class ConsoleCommand_Cls : ConsoleCommand
	{
		public override void Execute(string inputTxt)
		{
			name = new string[]
			{
				"cls",
				"clr",
			};

			if (!CanExecute(inputTxt, false))
			{
				return;
			}

			Console.instance.ClearConsoleHistory();
			
			Console.instance.tempConsoleOutput = "null";
		}
	}
}
