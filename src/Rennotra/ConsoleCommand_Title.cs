/*
 * Redraws the console's start-up art when the input is exactly "title", then sets its temporary
 * output to "null".
 */
using UnityEngine;

namespace Rennotra
{
    /// <summary>
    /// This is the basic command script.
    /// </summary>
    public class ConsoleCommand_Title : ConsoleCommand
    {
        public override void Execute(string inputTxt)
        {
            // The name is assigned on each Execute, so it stays empty until Execute first runs.
            name = new string[] { "title" };

            if (!CanExecute(inputTxt, false))
            {
                return;
            }

            Console.instance.DrawStartupASCIIArt();
            // To reset anything that might modify the default return.
            Console.instance.tempConsoleOutput = "null";
        }
    }
}
