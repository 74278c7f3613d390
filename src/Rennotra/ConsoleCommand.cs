/*
 * A subclass sets name to its command words and overrides Execute, using CanExecute to test typed
 * input against those names.
 */
namespace Rennotra
{
    /// The base console command class. Create a class that inherits from this to extend or modify custom functionalities.
    public class ConsoleCommand
    {
        public virtual void Execute(string inputTxt) { }

        /// Checks whether the input matches one of the command names.
        public bool CanExecute(string inputTxt, bool startsWith = false)
        {
            // An empty name list never matches; otherwise any matching name makes the result true.
            if (name.Length == 0) { return false; }
            bool fullFilled = false;

            foreach (string cName in name)
            {
                if (startsWith)
                {
                    // Prefix mode needs the name plus a space, so "title" alone fails while "title
                    // x" passes; exact mode compares case-sensitively.
                    if (inputTxt.StartsWith(cName + " "))
                    {
                        fullFilled = true;
                    }
                }
                else
                {
                    if (cName == inputTxt)
                    {
                        fullFilled = true;
                    }
                }
            }

            return fullFilled;
        }

        public string[] name = new string[] { };
        public string variable = "";
    }
}
