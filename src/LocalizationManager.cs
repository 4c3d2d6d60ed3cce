/*
 * Holds the active language and the text, texture-path and audio-path tables parsed from that
 * language's XML file, which the getters read. Init picks the saved language or the device
 * language. Changing the language saves the choice, reparses the tables and starts a download, and
 * when the download finishes it overwrites the local file and triggers another parse. Each
 * successful parse raises onLoadLanguage so that components such as LocalizedImage can refresh,
 * and the getters call Init on first use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityArabicSupport;
using System.IO;
/// <summary>
///LocalizationManager.
/// </summary>
public class LocalizationManager
{
	public delegate void OnLoadLanguage();
	public static OnLoadLanguage onLoadLanguage;

	static SystemLanguage lang = SystemLanguage.English;
	static string langString;
	static Dictionary<string, LocationText> texts = new Dictionary<string, LocationText>();
	static Dictionary<string, LocationTexture> textures = new Dictionary<string, LocationTexture>();
	static Dictionary<string, LocationAudio> audios = new Dictionary<string, LocationAudio>();
	static bool inited = false;

	public static void Init()
	{
		// Init only parses what is on disk or bundled, and starts no download.
		if(PlayerPrefs.HasKey("SL"))
		{
			lang = (SystemLanguage)PlayerPrefs.GetInt("SL");
		}
		else
		{
			lang = Application.systemLanguage;
		}
		langString = lang.ToString();
		LoadLanguage();
		inited = true;
	}

	public static void NewLanguage(SystemLanguage newLang)
	{
		// Ignored until Init has run. The Language setter already saves, parses and downloads, so
		// the parse below runs a second time.
		if(!inited)
			return;
		lang = newLang;
		Language = lang;
		langString = lang.ToString();
		LoadLanguage();
	}

	//change language.
	public static SystemLanguage Language
	{
		get{ return lang;}
		set
		{
			lang = value;
			PlayerPrefs.SetInt("SL",(int)value);
			langString = lang.ToString();
			LoadLanguage();
			DownloadWebFile();
		}
	}

	public static string LanguageString
	{
		get{ return langString; }
	}

	public static void ResetDefault()
	{
		// The saved choice is dropped too, so the next Init starts from the device language.
		PlayerPrefs.DeleteKey("SL");
		lang = Application.systemLanguage;
		langString = lang.ToString();
		LoadLanguage();
		DownloadWebFile();
	}
	//Load the localized file xml.
	private static void LoadLanguage()
	{
		string webPath = Application.persistentDataPath + "/Language/" + lang.ToString() + ".xml";

		var data = default(string);

		// Reads the downloaded file when one was saved, else the bundled file from
		// Resources/Language, falling back to English when this language has none.
		if(File.Exists(webPath))
		{
			data = File.ReadAllText(webPath);
		}
		else
		{
		TextAsset ta = Resources.Load("Language/" + langString) as TextAsset;
		if(ta == null)
		{
			Debug.LogWarning("Error loading language. File " + langString + ".xml doesn't exists in the Assets/Resources/Languages folder");
			ta = Resources.Load("Language/English") as TextAsset;
		}
		data = ta.text;
		}

		// An empty file leaves the previous tables in place and raises no onLoadLanguage.
		if(string.IsNullOrEmpty(data))
		{
			Debug.LogWarning("The file " + langString + ".xml is empty.");
			return;
		}
		int i = 0;
		int e = 0, l;
		var id = default(string);
		texts.Clear();
		textures.Clear();
		audios.Clear();
		while(true)
		{
			// The letter after each '<' picks the kind of entry: s for text, t for texture, a for
			// audio. Any other letter, such as the '/' of a closing tag, matches no case, and the
			// scan moves on to the next '<'.
			i = StringHelper.findIndexChar(data,'<',i);
			if(i < 0)
				break;
			switch(data[++i])
			{
				case 's'://string
					// Attributes are read from the text between the tag letter and '>'. Here i is
					// reused as an index into vals, so it must be reset to just past '>' before
					// the body is read. The offsets 4 and 6 skip id=" and font=" or size=". For
					// example, <s id="title" size="32">Hello</s> gives id title, size 32, no font
					// and text Hello.
					e = l = StringHelper.findIndexChar(data,'>',++i);
					string vals = data.Substring(i,e-i);
					id = null;
					string font = null;
					i = StringHelper.findIndexSubString(vals,"id=");
					if(i > -1)
					{
						i += 4;
						e = StringHelper.findIndexChar(vals,'"',i);
						id = vals.Substring(i,StringHelper.findIndexChar(vals,'"',i) - i);
					}
					i = StringHelper.findIndexSubString(vals,"font=");
					if(i > -1)
					{
						i += 6;
						e = StringHelper.findIndexChar(vals,'"',i);
						font = vals.Substring(i,StringHelper.findIndexChar(vals,'"',i) - i);
					}
					int size = -1;
					i = StringHelper.findIndexSubString(vals,"size=");
					if(i > -1)
					{
						i += 6;
						e = StringHelper.findIndexChar(vals,'"',i);
						size = StringHelper.StringToInt(vals.Substring(i,StringHelper.findIndexChar(vals,'"',i) - i));
					}

					i  = l + 1;
					// An entry without an id is dropped, and the scan then passes over its body.
					if(id == null)
						break;
					LocationText lt = new LocationText();
					lt.text  = data.Substring(i, StringHelper.findIndexSubString(data,"</s>",i) - i);
				// Arabic text is passed through RTL.GetText before it is stored.
				if(lang == SystemLanguage.Arabic)
					lt.text = RTL.GetText(lt.text, true, false, 0, false);
					lt.font = font;
					lt.size = size;
					// For a duplicate id, the first entry is kept and a warning is logged.
					if(!texts.ContainsKey(id))
					{
						texts.Add(id,lt); 
					}
					else
					{
						Debug.LogWarning(langString + ".xml Already countais Key: " + id);
					}
					break;
				case 't'://texture
					e = l = StringHelper.findIndexChar(data,'>',++i);
					vals = data.Substring(i,e-i);
					id = null;
					i = StringHelper.findIndexSubString(vals,"id=");
					if(i > -1)
					{
						i += 4;
						e = StringHelper.findIndexChar(vals,'"',i);
						id = vals.Substring(i,StringHelper.findIndexChar(vals,'"',i) - i);
					}
					
					i  = l + 1;
					if(id == null)
						break;
					LocationTexture lte = new LocationTexture();
					lte.location  = data.Substring(i, StringHelper.findIndexSubString(data,"</t>",i) - i);
					if(!textures.ContainsKey(id))
					{
						textures.Add(id,lte); 
					}
					else
					{
						Debug.LogWarning(langString + ".xml Already countais Key: " + id);
					} 
					break;
				case 'a'://Audio
					e = l = StringHelper.findIndexChar(data,'>',++i);
					vals = data.Substring(i,e-i);
					id = null;
					i = StringHelper.findIndexSubString(vals,"id=");
					if(i > -1)
					{
						i += 4;
						e = StringHelper.findIndexChar(vals,'"',i);
						id = vals.Substring(i,StringHelper.findIndexChar(vals,'"',i) - i);
					}
					
					i  = l + 1;
					if(id == null)
						break;
					LocationAudio lta = new LocationAudio();
					lta.location  = data.Substring(i, StringHelper.findIndexSubString(data,"</a>",i) - i);
					if(!audios.ContainsKey(id))
					{
						audios.Add(id,lta); 
					}
					else
					{
						Debug.LogWarning(langString + ".xml Already countais Key: " + id);
					} 

					break;
			}
		}

		if (onLoadLanguage != null)
		{
			onLoadLanguage();
		}
	}

	//Download and save the Language file.
	public static void DownloadWebFile()
	{

		GameObject go = new GameObject("LanguageFileDownloader",typeof(LanguageFileDownload));
		go.GetComponent<LanguageFileDownload>().complete += (SystemLanguage loadedLanguage) =>{
            // The language may change again before the download finishes, so the saved file is
            // parsed only when it is still for the current language.
            if (loadedLanguage == LocalizationManager.lang)
            {
                LoadLanguage();
            }
        };
	}

	//Get a string value from the xml. 
	public static LocationText GetText(string id)
	{
		if(!inited)
		{
			Init();
		}
		// Returns null for an id that the current file does not define.
		if(!texts.ContainsKey(id))
			return null;
		return texts[id];
	}

	//Get a texture from language.
	public static LocationTexture GetTexture(string id)
	{
		if(!inited)
		{
			Init();
		}
		if(!textures.ContainsKey(id))
			return null;
		return textures[id];
	}

	//Get a Sprite from language.
	public static Sprite LocationSprite(string id)
	{
		if(!inited)
		{
			Init();
		}
		// Sprites load from Resources/LocalizedImages/<language name>/<id>, and the result is null
		// when no sprite exists there.
		return Resources.Load("LocalizedImages/" + LocalizationManager.lang + "/" + id, typeof(Sprite)) as Sprite;
	}

	//Get an audio entry from language.
	public static LocationAudio GetAudio(string id)
	{
		if(!inited)
		{
			Init();
		}
		if(!audios.ContainsKey(id))
			return null;
		return audios[id];
	}
	
}
