// Stand-in for the Unity engine: renderers, materials, particles, text meshes and cameras (state only, nothing is drawn).
namespace UnityEngine
{
    public class Material : Object
    {
        public Vector2 mainTextureOffset;

        /// <summary>Stand-in entry point: a new material for the host.</summary>
        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    /// <summary>
    /// Reading material gives the renderer its own copy of the shared material the first time;
    /// setting it makes the given material the renderer's own.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;

        Material shared;
        bool ownsMaterial;

        public Material sharedMaterial
        {
            get { return shared; }
            set { shared = value; ownsMaterial = false; }
        }

        public Material material
        {
            get
            {
                if (!ownsMaterial)
                {
                    shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material();
                    ownsMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public float characterSize = 1f;
    }

    /// <summary>
    /// Keeps whether it plays and whether it was cleared; Simulate adds up the time it was given.
    /// Play, Stop and Clear reach the particle systems of the children too unless told otherwise.
    /// </summary>
    public class ParticleSystem : Component
    {
        public uint randomSeed;
        public float startSize = 1f;

        /// <summary>Stand-in entry points: cleared since the last Play, and the time simulated.</summary>
        public bool cleared;
        public float simulatedTime;

        bool playing;

        public bool isPlaying { get { return playing; } }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.playing = true;
                ps.cleared = false;
            }
        }

        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.playing = false;
        }

        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.cleared = true;
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps.simulatedTime = restart ? t : ps.simulatedTime + t;
        }

        ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    /// <summary>Maps world points with a plain perspective projection from its transform.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>Width over height; settable, 16/9 by default.</summary>
        public float aspect = 16f / 9f;

        /// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera cam in (Camera[])FindObjectsOfType(typeof(Camera)))
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.InverseTransformPoint(position);
            float tanHalf = System.MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + p.x / p.z / (2f * tanHalf * aspect), 0.5f + p.y / p.z / (2f * tanHalf), p.z);
        }
    }
}
