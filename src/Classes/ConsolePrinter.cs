/*
 * Prints colored console text centered on the buffer width. MessageBox splits a message at
 * newlines, frames the lines with two rows of asterisks as wide as the buffer, and centers each
 * line in the chosen color through PrintCenterMessage.
 */
using System;
using System.Collections.Generic;

namespace BC_Health_checker.Classes
{
    class ConsolePrinter
    {
        public static string StarLine()
        {
            return "".PadLeft(Console.BufferWidth, '*');
        }

        public static void PrintCenterMessage(string message, ConsoleColor text_color = ConsoleColor.White)
        {
            Console.ForegroundColor = text_color;
            // The padding is half the free width, rounded down. A 20-character message on a
            // 90-column buffer gets 35 spaces. A message wider than the buffer gives a negative
            // count, so the loop adds no spaces.
            int spaces = (Console.BufferWidth - message.Length) / 2;
            for (int i = 0; i < spaces; i++)
            {
                Console.Write(" ");
            }
            Console.WriteLine(message + "\n");
            Console.ResetColor();
        }

        static void PrintCenterMessages(string[] messages, ConsoleColor text_color = ConsoleColor.White)
        {
            foreach (string message in messages)
            {
                PrintCenterMessage(message, text_color);
            }
        }



        public static void MessageBox(string message, ConsoleColor text_color = ConsoleColor.White)
        {
            List<string> messages = new List<string>();

            messages.Add(StarLine());

            foreach (string mes in message.Split("\n"))
            {
                messages.Add(mes);
            }

            messages.Add(StarLine());

            PrintCenterMessages(messages.ToArray(), text_color);

            
        }
    }
}
