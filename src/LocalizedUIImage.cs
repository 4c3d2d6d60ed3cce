using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Swaps the Image's sprite for the one stored under id, on start and on each language change; if
/// none is found, the current sprite stays.
/// </summary>
public class LocalizedUIImage : MonoBehaviour {
	
	[SerializeField] string id;
	
	Sprite s;
	Image image;
	
	void Start () {
		image = GetComponent<Image>();

		OnLoadImage();
		LocalizationManager.onLoadLanguage += OnLoadImage;
	}
	
	void OnDestroy () {
		LocalizationManager.onLoadLanguage -= OnLoadImage;
	}
	
	void OnLoadImage () {
		s = LocalizationManager.LocationSprite(id);
		if(s != null) {
			image.sprite = s;
		}
	}
}
