using System.Collections.Generic;
using System.Text;

/// <summary>
/// String helpers for the hand-written language file scanner and for wrapping localized text.
/// </summary>
public static class StringHelper
{
	/// <summary>
	/// Index of the first c at or after start, or -1 when there is none.
	/// </summary>
	public static int findIndexChar(string text, char c, int start)
	{
		if(start < 0 || start >= text.Length)
			return -1;
		return text.IndexOf(c, start);
	}

	/// <summary>
	/// Index of the first occurrence of sub at or after start, or -1 when there is none.
	/// </summary>
	public static int findIndexSubString(string text, string sub, int start = 0)
	{
		if(start < 0 || start > text.Length)
			return -1;
		return text.IndexOf(sub, start, System.StringComparison.Ordinal);
	}

	/// <summary>
	/// Reads an optional minus sign and the digits that follow it; anything else ends the number,
	/// so "12px" gives 12 and text without digits gives 0.
	/// </summary>
	public static int StringToInt(string text)
	{
		int i = 0, sign = 1, value = 0;
		text = text.Trim();
		if(i < text.Length && text[i] == '-')
		{
			sign = -1;
			i++;
		}
		for(; i < text.Length && text[i] >= '0' && text[i] <= '9'; i++)
			value = value * 10 + (text[i] - '0');
		return sign * value;
	}

	/// <summary>
	/// Wraps text at spaces so no line is longer than maxCharacters (a longer word keeps its own
	/// line); existing line breaks stay. Arabic text is stored right to left, so its words are
	/// taken from the end: the first line read is the top line, each still right to left.
	/// </summary>
	public static string StringBreaker(string text, int maxCharacters, bool rightToLeft)
	{
		var result = new StringBuilder();
		string[] paragraphs = text.Split('\n');
		for(int p = 0; p < paragraphs.Length; p++)
		{
			var words = new List<string>(paragraphs[p].Split(' '));
			if(rightToLeft)
				words.Reverse();
			var line = new List<string>();
			int length = 0;
			for(int w = 0; w <= words.Count; w++)
			{
				if(w == words.Count || (line.Count > 0 && length + 1 + words[w].Length > maxCharacters))
				{
					if(rightToLeft)
						line.Reverse();
					result.Append(string.Join(" ", line));
					if(w == words.Count)
						break;
					result.Append('\n');
					line.Clear();
					length = 0;
				}
				length += (line.Count > 0 ? 1 : 0) + words[w].Length;
				line.Add(words[w]);
			}
			if(p < paragraphs.Length - 1)
				result.Append('\n');
		}
		return result.ToString();
	}
}
