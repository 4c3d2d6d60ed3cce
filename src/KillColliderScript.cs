/*
 * Trigger volume for the dog. When a chest collider named CollidChest or CollidChestRook enters,
 * it marks the player dead and starts CatchBen. A collider tagged mtSlideDog sets animation state
 * 40, and NoSlide sets it back to 0 after 0.3 seconds.
 */
using UnityEngine;
using System.Collections;

public class KillColliderScript : MonoBehaviour
{
    [SerializeField] private Dfx_SlowMotion slowMotion;

    // Use this for initialization
    void Start()
    {
    }
    
    // Update is called once per frame
    void Update()
    {
    }
    
    void OnTriggerEnter(Collider _coll)
    {
        if (_coll.name == "CollidChest" || _coll.name == "CollidChestRook")
        {
            StartCoroutine("CatchBen");
            EnemyDog.iADog.deadPlayer = true;
        }
        if (_coll.tag == "mtSlideDog")
        {
            EnemyDog.iADog.dogAnim.SetInteger("AnimState", 40);
            Invoke("NoSlide", 0.3f);
        }   
    }

    void NoSlide ()
    {
        EnemyDog.iADog.dogAnim.SetInteger("AnimState", 0);
    }
    
    IEnumerator CatchBen()
    {
        EnemyDog.iADog.dogAnim.SetInteger("AnimState", 30);
        // Runs only when the dog is not already in its kill state. The sequence is: brake, wait
        // 0.4 s, call LoseBackward, PlayFade(3), wait 0.5 s, and reset slow motion. It then calls
        // the PlayerLose handler, or reloads the current level when no handler is set.
        if (EnemyDog.iADog.DogState != EnemyDog.EnemyState.kill)
        {
            EnemyDog.iADog.StarCatchBrake();
            EnemyDog.iADog.passes = true;
            EnemyDog.iADog.DogState = EnemyDog.EnemyState.catchBen;
            yield return new WaitForSeconds(0.4f);
            EnemyDog.iADog.ben.LoseBackward();

            GM.instance.slowMotion.PlayFade(3f);
            yield return new WaitForSeconds(0.5f);
            GM.instance.slowMotion.Stop();
            GM.instance.slowMotion.Play(0f);
            if (GM.PlayerLose != null)
            {
                GM.PlayerLose ();
            }
            else
            {
                Loader.Load(Application.loadedLevelName, true);
            }
        }
    }
}
