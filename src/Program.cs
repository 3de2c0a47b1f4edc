/*
 * On Windows, sets a 90-column, 50-row console, which fixes the width every star line and centered
 * message uses. The first argument replaces the ping target. It then shows a welcome box, runs the
 * adapter check that chains the internet and DNS tests, and waits for a key.
 */
using System;
using BC_Health_checker.Classes;

namespace BC_Health_checker
{
    class Program
    {
        static void Main(string[] args)
        {
            if (OperatingSystem.IsWindows())
            {
                Console.WindowWidth = 90;
                Console.BufferWidth = 90;
                Console.WindowHeight = 50;
            }

            if (args.Length > 0)
            {
                NetworkChecker.internet_address = args[0];
            }

            ConsolePrinter.MessageBox("Welcome to Ixtaren Consult Health Check!\nI will now test your connection to the internet... please wait...", ConsoleColor.Green);

            NetworkChecker.DisplayNicConfiguration();

            Console.WriteLine("Press any key to exit...");
            Console.ReadKey();
        }
    }
}
