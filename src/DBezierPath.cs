using UnityEngine;

/// <summary>
/// A path for DFollowCtrlPath: nodes in this object's local space, one rotation per node, and the
/// accuracy points sampled along a smooth curve through the nodes.
/// </summary>
[AddComponentMenu("D Utilities/Editable Path/Bezier Path")]
public class DBezierPath : MonoBehaviour
{
    /// <summary>
    /// The path's points, in this object's local space.
    /// </summary>
    public Vector3[] node;

    /// <summary>
    /// Euler angles, one per node, that a follower turns to on its way.
    /// </summary>
    public Vector3[] rotaNode;

    /// <summary>
    /// Accuracy points per node-to-node span.
    /// </summary>
    public int pathResol = 10;

    private Vector3[] accuracy;
    private Matrix4x4 sampledMatrix;

    /// <summary>
    /// World points along the curve: pathResol per span, then the last node, so point
    /// i * pathResol is node i. Sampled on first use and again whenever this object has moved, so
    /// it is ready whichever Awake runs first; in the editor, where the nodes are being edited, on
    /// every use.
    /// </summary>
    public Vector3[] nodeAccuracy
    {
        get
        {
            if (accuracy == null || !Application.isPlaying || !sampledMatrix.Equals(transform.localToWorldMatrix))
                SampleCurve();
            return accuracy;
        }
    }

    /// <summary>
    /// The straight distance between two accuracy points.
    /// </summary>
    public float CalculateDistance(int a, int b)
    {
        Vector3[] points = nodeAccuracy;
        return Vector3.Distance(points[a], points[b]);
    }

    /// <summary>
    /// Each span from node i to node i + 1 is a cubic Bezier whose handles follow the neighbouring
    /// nodes: the first handle leaves node i along (node[i + 1] - node[i - 1]) / 6, the second
    /// reaches node i + 1 along (node[i + 2] - node[i]) / 6. The path's ends use themselves as the
    /// missing neighbour.
    /// </summary>
    void SampleCurve()
    {
        sampledMatrix = transform.localToWorldMatrix;
        if (node.Length == 0)
        {
            accuracy = new Vector3[0];
            return;
        }

        int last = node.Length - 1;
        accuracy = new Vector3[last * pathResol + 1];
        for (int i = 0; i < last; i++)
        {
            Vector3 p0 = node[i];
            Vector3 p3 = node[i + 1];
            Vector3 p1 = p0 + (p3 - node[Mathf.Max(i - 1, 0)]) / 6f;
            Vector3 p2 = p3 - (node[Mathf.Min(i + 2, last)] - p0) / 6f;
            for (int j = 0; j < pathResol; j++)
            {
                accuracy[i * pathResol + j] = transform.TransformPoint(Bezier(p0, p1, p2, p3, (float)j / pathResol));
            }
        }
        accuracy[last * pathResol] = transform.TransformPoint(node[last]);
    }

    static Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float u = 1f - t;
        return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
    }
}
