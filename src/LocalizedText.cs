/*
 * Fills a TextMesh with the text for id in the current language and redoes it on every language
 * change, optionally wrapped to maxCharacters, with the Arabic flag passed to the wrapper. A font
 * taken from FontStore for one entry is released before the next lookup and on destroy.
 */
using UnityEngine;
using UnityArabicSupport;

[RequireComponent(typeof(TextMesh))]
public class LocalizedText : MonoBehaviour {

	[SerializeField]
	string id;
	
	LocationText lt;
	TextMesh text;
	
	[SerializeField]
	public int maxCharacters = -1;

	private void Awake () {
		text = GetComponent<TextMesh> ();

		OnLoadLanguage();
		LocalizationManager.onLoadLanguage += OnLoadLanguage;
	}
	
	private void OnDestroy () {
		LocalizationManager.onLoadLanguage -= OnLoadLanguage;

		Release();
	}
	
	void OnLoadLanguage () {
		Release();

		lt = LocalizationManager.GetText(id);
		if(lt == null)
        {
			// With no entry the scene's own text is kept and only wrapped, and lt stays null, so
			// the next Release does nothing.
			text.text = (maxCharacters > 0) ? 
                StringHelper.StringBreaker(text.text, maxCharacters, LocalizationManager.Language == SystemLanguage.Arabic) : text.text;
            return;
        }

		text.text = (maxCharacters > 0) ? 
            StringHelper.StringBreaker(lt.text, maxCharacters, LocalizationManager.Language == SystemLanguage.Arabic) : lt.text;

        if (!string.IsNullOrEmpty(lt.font)) {
			Font font = FontStore.GetFont(lt.font);
			if(font != null) {
				text.font = font;
				GetComponent<Renderer>().material = font.material;
			}
		}

		// A size of -1 or less keeps the TextMesh's own character size.
		if(lt.size > -1) {
			text.characterSize = lt.size;
		}
	}

	void Release () {
		if(lt != null && !string.IsNullOrEmpty(lt.font)) {
			FontStore.ReleaseFont(lt.font);
		}
	}
}
