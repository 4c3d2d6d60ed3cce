/*
 * Sets the comic image at Start from GM's current level alien: Cannonbolt gets its own icon and
 * every other type the ShockSquatch one; skipped without a GM instance.
 */
using UnityEngine;

public class AlienComic : MonoBehaviour {

    [SerializeField]
    Sprite IconCannonbolt; 
    [SerializeField]
    Sprite IconShockSquatch;
    [SerializeField]
    SpriteRenderer ImageAlien;

    // Use this for initialization
    void Start ()
    {
        if (GM.instance == null)
        {
            return;
        }

        ImageAlien.sprite = (GM.instance.currentLevel.LevelAlien == UIMain.AlienTypeLevel.Cannonbolt) ? IconCannonbolt : IconShockSquatch;
    }

}
