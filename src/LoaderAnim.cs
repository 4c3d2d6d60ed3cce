/*
 * Scrolls the renderer's main texture offset in steps. Every incrementTime seconds the offset
 * grows by increment along the enabled axes.
 */
using UnityEngine;

public class LoaderAnim : MonoBehaviour
{
    public bool moveInHorizontal = true;
    public bool moveInVertical = false;
    public float increment = 0.25f;
    public float incrementTime = 0.125f;
    public float breakTime = 0.75f;

    private float offset;
    private float tim;
    private Vector2 offSet;

    void Awake()
    {
        tim = Time.time + 0.1f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > tim)
        {
            tim = Time.time + incrementTime;

            offset += increment;
            // With the defaults the offset goes 0.25, 0.5, 0.75, then 1.0 passes 0.75 and wraps to
            // 0.
            if (offset > breakTime)
            {
                offset = 0;
            }

            offSet = new Vector2((moveInHorizontal ? offset : 0), (moveInVertical ? offset : 0));
            GetComponent<Renderer>().material.mainTextureOffset = offSet;

        }
    }
}
