using UnityEngine;

/// <summary>
/// Places segment copies end to start.
/// </summary>
public class LvlManager_SegmGenerator : MonoBehaviour 
{
    public static LvlManager_SegmGenerator modules;

    public LvlManager_Segment[] segments;

    private int currIndex;
    private int nextIndex;

    [SerializeField]
    private GameObject[] modulos;
    private int modulesUsed = 0;

	void Awake () 
    {
        modules = this;
	    // Every segment in the array must have a generation trigger, or this loop throws.
	    for(int i = 0; i < segments.Length; i++)
        {
            segments[i].generationTrigger.generator = this;
        }
	}
	
    public void NextSegment()
    {
        // Only the first two segment prefabs are ever chosen, whatever the array length.
        int index = Random.Range(0, 2);

        Transform seg = (Instantiate(segments[index].gameObject) as GameObject).transform;

        // The new piece is placed so its start pivot lands on the end pivot of the segment at
        // nextIndex.
        seg.position = segments[nextIndex].endPivot.position - segments[currIndex].startPivot.localPosition;
        currIndex = nextIndex;
        // nextIndex grows without bound, so calls past segments.Length throw.
        nextIndex++;
    }

    public void AddSegment()
    {
        NextSegment();
    }

}
