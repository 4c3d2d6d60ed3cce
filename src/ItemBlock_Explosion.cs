/*
 * Scatters a burst of collectible items from a block and then pulls them into the player. When
 * enabled and not already exploded, it spawns itemsAmount copies of itemPrefab at appearPosition
 * and, for about two seconds, eases them toward random points around the block. The first object
 * with PlayerProperties to enter the trigger becomes the target. Update then draws each item
 * toward that player's itemRepository or the player itself, and at the cutoff shines the omnitrix,
 * raises GM.GetCoin and destroys the item. GM.OnContinue runs ResetDycObject, which destroys
 * spawned items and clears state so the next enable explodes again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(SphereCollider), typeof(Rigidbody))]
public class ItemBlock_Explosion : MonoBehaviour {
    [SerializeField]
    GameObject itemPrefab;

    public Vector3 appearPosition;
    [Range(2, 50)]
    [SerializeField]
    private int itemsAmount = 10;
    public float boundingSize = 0.75f;


    Transform[] items;

    public bool isExplode;

    SphereCollider coll;

    PlayerProperties player;
    float exploTime = 0.1f;

    List<ItemObj> objs = new List<ItemObj>();
    List<ItemObj> toRemove = new List<ItemObj>();

    /// <summary>
    /// Per-item state for the pull: tMove is progress, and distance is the gap baked on trigger
    /// entry that sets how fast progress grows.
    /// </summary>
    [System.Serializable]
    class ItemObj {
        public GameObject obj;
        public float tMove = 0.0f;
        public float distance = 1f;

        public ItemObj(GameObject obj) {
            this.obj = obj;
        }
    }

    private void Awake() {
        coll = GetComponent<SphereCollider>();
    }

    private void Start() {
        GM.OnContinue += ResetDycObject;
    }

    private void OnDestroy() {
        GM.OnContinue -= ResetDycObject;
    }

    private void OnDrawGizmos() {
        Gizmos.color = new Color(0f, 1f, 0.8f, 0.5f);
        Gizmos.DrawSphere(transform.TransformPoint(appearPosition), 0.15f);
    }

    /// <summary>
    /// isExplode stops a re-enable from spawning a second set until ResetDycObject clears it.
    /// </summary>
    private void OnEnable() {
        if(!isExplode) {
            StartCoroutine(Explode());
        }
    }

    /// <summary>
    /// exploTime ends at 0.05, so each item's speed is between 10 and 20. A lerp factor of
    /// deltaTime times speed closes about 17% to 33% of the remaining gap per frame at 60 fps, for
    /// about 2.05 s.
    /// </summary>
    IEnumerator Explode() {
        isExplode = true;
        if(exploTime <= 0) {
            exploTime = 0.01f;
        }
        exploTime = 0.05f;
        Vector3[] tPos = new Vector3[itemsAmount];
        float[] speed = new float[itemsAmount];

        items = new Transform[itemsAmount];

        for(int i = 0; i < items.Length; i++) {
            // Targets lie in the block's local XY plane inside a circle of radius coll.radius
            // minus 0.8 and are converted to world space each frame.
            tPos[i] = (Vector3)UnityEngine.Random.insideUnitCircle * (coll.radius - 0.8f);
            speed[i] = UnityEngine.Random.Range(0.5f / exploTime, 1f / exploTime);

            GameObject newObj = Instantiate<GameObject>(itemPrefab);
            items[i] = newObj.transform;
            items[i].position = transform.TransformPoint(appearPosition);

            objs.Add(new ItemObj(newObj));
        }

        PlaySound.PlayRandomSemitone(GM.instance.fxWorldAudioGroup, "SFX_GetItemBig", new float[] { 7 }, -4, 0.9f);

        float elapsedTime = 0;

        while(elapsedTime <= exploTime + 2f + Time.deltaTime) {
            for(int i = 0; i < items.Length; i++) {
                if(items[i]) {
                    items[i].position = Vector3.Lerp(items[i].position, transform.TransformPoint(tPos[i]), Time.deltaTime * speed[i]);
                }
            }
            elapsedTime += Time.deltaTime;
            yield return null;
        }
    }

    public void ResetDycObject() {
        isExplode = false;
        player = null;

        foreach(Transform item in items) {
            if(item) {
                Destroy(item.gameObject);
            }
        }

        items = new Transform[0];

        objs.Clear();
    }

    /// <summary>
    /// Only the first player to enter is taken; later entries are ignored until ResetDycObject
    /// clears player.
    /// </summary>
    private void OnTriggerEnter(Collider other) {
        if(player != null) {
            return;
        }

        PlayerProperties p = other.GetComponent<PlayerProperties>();
        if(p == null)
            return;

        player = p;
        Vector3 pos = player.transform.position;

        if(player.itemRepository != null) {
            pos = player.itemRepository.position;
        }

        // Progress grows at twice this distance per second, so an item 2 units away passes the 0.7
        // cutoff after about 0.175 s.
        for(int i = 0; i < objs.Count; i++) {//Bake distance
            objs[i].distance = (pos - objs[i].obj.transform.position).magnitude;
        }
    }

    private void Update() {
        if(player == null) {
            return;
        }

        if(isExplode && objs.Count > 0) {
            Vector3 pos = player.transform.position;

            if(player.itemRepository != null) {
                pos = player.itemRepository.position;
            }

            for(int i = 0; i < objs.Count; i++) {
                if(objs[i] == null) {
                    continue;
                }

                Vector3 startpos = objs[i].obj.transform.position;
                objs[i].tMove += Time.deltaTime * (objs[i].distance / 0.5f);

                // The factor 1 + cos(π + π/2·tMove) equals 1 − cos(π/2·tMove). It is 0 at the
                // start and about 0.55 at the 0.7 cutoff, and it is applied from the current
                // position each frame, so items ease in toward the target.
                objs[i].obj.transform.position = Vector3.Lerp(startpos, pos, 1.0f + Mathf.Cos(Mathf.PI + Mathf.PI * 0.5f * (objs[i].tMove)));
                if(objs[i].tMove > 0.7f) {
                    GM.instance.playerController.GetComponent<CharacterEffect>().OmnitrixShine();
                    toRemove.Add(objs[i]);

                    if(GM.GetCoin != null) {
                        GM.GetCoin(startpos);
                    }
                }
            }

            // Removal is deferred to this second loop so objs is not changed while it is being
            // iterated.
            for(int i = 0; i < toRemove.Count; i++) {
                Destroy(toRemove[i].obj);
                objs.Remove(toRemove[i]);
            }
            toRemove.Clear();
        }
    }
}
