/*
 * Extends the level by cloning a template segment after lastSegment, which always holds the end of
 * the chain; Awake publishes this instance in the static modules field.
 */
using UnityEngine;

public class LvlManager_SegmGenerator : MonoBehaviour 
{
    public static LvlManager_SegmGenerator modules;

    public LvlManager_Segment[] segments;

    private LvlManager_Segment lastSegment;

    [SerializeField]
    private GameObject[] modulos;
    private int modulesUsed = 0;

	void Awake () 
    {
        modules = this;
	    for(int i = 0; i < segments.Length; i++)
        {
            segments[i].generationTrigger.generator = this;
        }
        lastSegment = segments[segments.Length - 1];
	}
	
    public void NextSegment()
    {
        // Integer Random.Range excludes its upper bound, so only segments 0 and 1 are picked.
        int index = Random.Range(0, 2);

        LvlManager_Segment seg = Instantiate(segments[index].gameObject).GetComponent<LvlManager_Segment>();

        // The new piece is placed so its start pivot lands on the end pivot of the last piece.
        seg.transform.position = lastSegment.endPivot.position - seg.startPivot.localPosition;
        lastSegment = seg;
    }

    public void AddSegment()
    {
        NextSegment();
    }

}
