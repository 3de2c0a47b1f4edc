/*
 * Checks ConsolePrinter.MessageBox by capturing console output and comparing it with a banner
 * rebuilt from the current buffer width.
 */
using System;
using System.IO;
using BC_Health_checker.Classes;
using Xunit;

namespace BC_Health_checker.Tests
{
    public class ConsolePrinterTests
    {
        static string Centred(string line, int width)
        {
            // Padding is half the spare width: width 80 and "Welcome!" (8 chars) give 36 spaces,
            // and a line wider than the buffer gets none.
            return "".PadLeft(Math.Max(0, (width - line.Length) / 2)) + line + "\n\n";
        }

        [Fact]
        public void MessageBox_centres_each_line_between_two_star_lines()
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);

            ConsolePrinter.MessageBox("Welcome!\nplease wait...");

            int width = Console.BufferWidth;
            string star_line = "".PadLeft(width, '*') + "\n\n";
            Assert.Equal(star_line + Centred("Welcome!", width) + Centred("please wait...", width) + star_line, output.ToString());
        }
    }
}
