using System.Collections;
using System.IO;
using UnityEngine;

public class LanguageFileDownload : MonoBehaviour {

	public delegate void Complete(SystemLanguage loadedLanguage);
	public Complete complete;

	IEnumerator Start()
	{
		// The language is captured before the request, so the callback reports which language this
		// file belongs to even if the user switches meanwhile.
		var loadLanguage = LocalizationManager.Language;
		var link = "http://texts.example/web/api/config/texts/" + LocalizationManager.LanguageString;

		var data = default(string);
		// Create a WWW request and yield (=wait) for it to complete:
		using (var webData = new WWW(link))
		{
			yield return webData;
			// Test where the request failed (E.g. no netword connection, resource not found, etc.) and bail out:
			if (webData.error != null)
			{
				// On error nothing is written and complete is not called.
				yield break;
			}
			data = webData.text;
		}
		if (string.IsNullOrEmpty(data))
			yield break;//no file available


		var path = Application.persistentDataPath + "/Language";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}

		//save to file, under the language it was fetched for.
		File.WriteAllText(path + "/" + loadLanguage.ToString() + ".xml", data);
		// The file is saved as persistentDataPath/Language/<language>.xml before complete runs.
		if (complete != null)
		{
			complete(loadLanguage);
		}

		Destroy(gameObject);

	}
}
