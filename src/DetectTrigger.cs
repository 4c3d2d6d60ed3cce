/*
 * Any collider entering this trigger, whatever its tag, adds one level segment through the shared
 * generator.
 */
using UnityEngine;

public class DetectTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider _Coll)
    {
        LvlManager_SegmGenerator.modules.AddSegment();
    }
}
