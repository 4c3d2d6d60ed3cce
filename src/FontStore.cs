/*
 * Shares fonts loaded from Resources/Fonts by name and counts how many callers hold each one, so a
 * font is unloaded only when the last holder calls ReleaseFont.
 */
using UnityEngine;
using System.Collections.Generic;

public class FontStore : MonoBehaviour {
	private static Dictionary<string, FountCount> fonts = new Dictionary<string, FountCount>();

	private struct FountCount
	{
		public int nr;
		public Font font;
	}
	public static Font GetFont(string name)
	{
		if(name != null && fonts.ContainsKey(name))
		{
			FountCount fc = fonts[name];
			// The entry is a struct, so the changed copy has to be written back into the
			// dictionary.
			fc.nr ++;
			fonts[name] = fc;
			return fc.font;
		}

		Font result = Resources.Load("Fonts/" + name, typeof(Font)) as Font;
		if(result == null)
			return null;
		FountCount nfc = new FountCount();
		nfc.nr = 1;
		nfc.font = result;
		fonts[name] = nfc;

		return result;
	}

	public static void ReleaseFont(string name)
	{
		if(name == null)
			return;
		if(!fonts.ContainsKey(name))
			return;
		FountCount fc = fonts[name];
		fc.nr --;
		fonts[name] = fc;
		if(fc.nr < 1)
		{
			Resources.UnloadAsset(fc.font);
			fonts.Remove(name);
		}
	}
}
