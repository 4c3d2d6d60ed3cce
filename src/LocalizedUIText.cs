/*
 * Sets a UI Text from the entry for id and refreshes it on each language change, taking a font
 * from FontStore when the entry names one. In Arabic a linked secondary text is shown under id
 * plus "-2", and this text moves to ArabicRectPos and shrinks by ArabicRezise. Other languages
 * restore the layout saved in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityArabicSupport;

public class LocalizedUIText : MonoBehaviour {
	
	[SerializeField]
	public string id;

    [SerializeField]
    public LocalizedUIText secondaryText;

	LocationText lt;
	Text text;

    [SerializeField]
    Vector2 ArabicRectPos = Vector2.zero;

    [Range(0.1f, 1.0f)]
    [SerializeField]
    float ArabicRezise = 0.75f;
    Vector3 sceneScale;
    Vector2 scenePosition;

	private void Awake () {
		text = GetComponent<Text>();
		// Captured before any language is applied, so the non-Arabic branch can restore the scene
		// layout.
		sceneScale = transform.localScale;
		scenePosition = GetComponent<RectTransform>().anchoredPosition;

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
		// With no entry, the text, layout and secondary text keep their previous state.
		if(lt == null)
            return;

		text.text = lt.text;

        if (LocalizationManager.Language == SystemLanguage.Arabic && secondaryText != null)
        {
            // For id "title" the second part uses "title-2". The id is set before activation, so
            // if that object starts inactive, its Awake loads this entry.
            secondaryText.id = id + "-2";

            GetComponent<RectTransform>().anchoredPosition = ArabicRectPos;
            secondaryText.gameObject.SetActive(true);

            // Scaled from the scene's scale, so every Arabic language load gives the same size.
            transform.localScale = sceneScale * ArabicRezise;
        }
        else if (secondaryText != null)
        {
            // Any other language takes back the scene's layout and hides the second part.
            GetComponent<RectTransform>().anchoredPosition = scenePosition;
            secondaryText.gameObject.SetActive(false);
            transform.localScale = sceneScale;
        }

        if (!string.IsNullOrEmpty(lt.font))
        {
			Font font = FontStore.GetFont(lt.font);
			if(font != null) {
				text.font = font;
			}
		}
	}

	void Release () {
		if(lt != null && !string.IsNullOrEmpty(lt.font)) {
			FontStore.ReleaseFont(lt.font);
		}
	}
}
