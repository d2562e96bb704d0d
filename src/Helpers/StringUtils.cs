/*
 * Inserts line breaks into text, either after every fixed number of characters or at spaces
 * between words.
 */
using System;
using System.Text.RegularExpressions;

namespace LoneWolf.Droid.Helpers
{
    public class StringUtils
    {
        public static string SpliceText(string text, int lineLength)
        {
            // Each run of lineLength characters gets a newline after it, so "abcdef" with 3
            // becomes "abc", newline, "def", newline, ending with a trailing break.
            return Regex.Replace(text, "(.{" + lineLength.ToString() + "})", "$1" + Environment.NewLine);
        }

        public static string SmartSpliceText(string text, int lineLength)
        {
            string newText = "";

            string[] words = text.Split(' ');
            int count = 1;
            foreach (var word in words)
            {
                // The break-free length is compared with lineLength times the line count, so the
                // limits are cumulative. Each word adds a trailing space, and a first word too
                // long to fit is preceded by a newline.
                if (newText.Replace(Environment.NewLine, "").Length + word.Length < lineLength * count)
                {
                    newText += word + " ";
                }
                else
                {
                    newText += Environment.NewLine + word + " ";
                    count += 1;
                }
            }
            return newText;
        }
    }
}
