// Stand-in for the Unity engine: gizmo drawing, recorded instead of drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>One recorded gizmo: a and b are the line's ends, or the centre (a) and size (b) of a cube.</summary>
    public struct GizmoDrawing
    {
        /// <summary>"Line", "Cube", "WireCube" or "Sphere".</summary>
        public string kind;
        /// <summary>In world space: moved by the matrix in effect.</summary>
        public Vector3 a;
        /// <summary>The line's other end in world space, or the cube's size as given.</summary>
        public Vector3 b;
        public float radius;
        public Color color;
    }

    /// <summary>Keeps its colour and matrix and records every draw; cleared by Engine.Reset.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        /// <summary>Stand-in entry point: everything drawn since the last Engine.Reset.</summary>
        public static readonly List<GizmoDrawing> drawings = new List<GizmoDrawing>();

        static Gizmos()
        {
            Engine.Resetting += () =>
            {
                drawings.Clear();
                color = Color.white;
                matrix = Matrix4x4.identity;
            };
        }

        public static void DrawLine(Vector3 from, Vector3 to) { Record("Line", from, matrix.MultiplyPoint3x4(to), 0f); }
        public static void DrawCube(Vector3 center, Vector3 size) { Record("Cube", center, size, 0f); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Record("WireCube", center, size, 0f); }
        public static void DrawSphere(Vector3 center, float radius) { Record("Sphere", center, Vector3.zero, radius); }

        static void Record(string kind, Vector3 a, Vector3 b, float radius)
        {
            drawings.Add(new GizmoDrawing { kind = kind, a = matrix.MultiplyPoint3x4(a), b = b, radius = radius, color = color });
        }
    }
}
