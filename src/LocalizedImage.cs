/*
 * Keeps a SpriteRenderer showing the sprite for id in the current language, and reloads it
 * whenever LocalizationManager raises onLoadLanguage.
 */
using UnityEngine;

public class LocalizedImage : MonoBehaviour {
	
	[SerializeField]string id;
	Sprite s;
	SpriteRenderer image;
	void Start() {
		image = GetComponent<SpriteRenderer>();
		OnLoadImage();
		LocalizationManager.onLoadLanguage += OnLoadImage;
	}

	void OnDestroy()
	{
		LocalizationManager.onLoadLanguage -= OnLoadImage;
	}

	void OnLoadImage()
	{
		s = LocalizationManager.LocationSprite(id);
		// When this language has no sprite, the previous one stays.
		if(s != null)
		{
			image.sprite = s;
		}
	}
}
