using System;
using System.Globalization;

/// <summary>
/// Plays the game from commands typed one a line, printing the screen after each:
/// wait SECONDS | tap upper|lower | hold upper|lower SECONDS | press NAME|NUMBER | escape | quit.
/// The saved prefs live in playerprefs.txt in the working directory.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.Launch("playerprefs.txt");
        Console.WriteLine(Host.Show());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : "";
            if (command == "wait" && words.Length == 2)
            {
                Host.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
            }
            else if ((command == "tap" || command == "hold") && words.Length == (command == "tap" ? 2 : 3) && (words[1] == "upper" || words[1] == "lower"))
            {
                Host.Touch(words[1] == "upper", command == "tap" ? 0 : float.Parse(words[2], CultureInfo.InvariantCulture));
            }
            else if (command == "press" && words.Length > 1)
            {
                if (!Host.Press(line.Trim().Substring(6).Trim()))
                {
                    Console.WriteLine("no such pressable button");
                    continue;
                }
            }
            else if (command == "escape")
            {
                Host.Escape();
            }
            else
            {
                Console.WriteLine("commands: wait SECONDS | tap upper|lower | hold upper|lower SECONDS | press NAME|NUMBER | escape | quit");
                continue;
            }
            Console.WriteLine(Host.Show());
        }
        Host.Quit();
    }
}
