// Stand-in for the Arabic text support library: orders each line right to left for a left-to-right renderer, no letter shaping.
using System;

namespace UnityArabicSupport
{
    public static class RTL
    {
        /// <summary>
        /// Returns each line (split on '\n') with its characters reversed. The other arguments
        /// are accepted and change nothing.
        /// </summary>
        public static string GetText(string text, bool option1, bool option2, int option3, bool option4)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                char[] chars = lines[i].ToCharArray();
                Array.Reverse(chars);
                lines[i] = new string(chars);
            }
            return string.Join("\n", lines);
        }
    }
}
