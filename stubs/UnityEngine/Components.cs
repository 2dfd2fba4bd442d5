// Stand-in for Unity's built-in components (Camera, renderers, colliders, Canvas, CanvasGroup, ParticleSystem) and Physics: values only, nothing is drawn or simulated.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The active camera tagged MainCamera; a scene without one gets a blank "Main Camera".
        public static Camera main
        {
            get
            {
                foreach (Component c in World.ActiveComponents(typeof(Camera)))
                    if (c.gameObject.tag == "MainCamera" && ((Camera)c).enabled)
                        return (Camera)c;
                var go = new GameObject("Main Camera") { tag = "MainCamera" };
                return go.AddComponent<Camera>();
            }
        }

        internal static void EnsureMain() { Camera unused = main; }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // Screen and world space are taken as the same.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 WorldToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Ray ScreenPointToRay(Vector3 pos) { return new Ray(pos, new Vector3(0, 0, 1)); }
    }

    public class Renderer : Component
    {
        // Two blank slots, as the game's card meshes have (slot 0 artwork, slot 1 back).
        private Material[] slots = { new Material(), new Material() };

        public Material material
        {
            get { return slots.Length > 0 ? slots[0] : null; }
            set { if (slots.Length == 0) slots = new Material[1]; slots[0] = value; }
        }

        // A copy of the array, as in Unity: changes count once assigned back.
        public Material[] materials
        {
            get { return (Material[])slots.Clone(); }
            set { slots = (Material[])value.Clone(); }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Light : Behaviour
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal virtual bool Hit(Ray ray, out float distance) { distance = 0; return false; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        // The box placed and scaled with its transform (not turned), met by the camera's ray (along z):
        // the distance to where the ray enters it, 0 from inside.
        internal override bool Hit(Ray ray, out float distance)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 mid = transform.position + new Vector3(center.x * scale.x, center.y * scale.y, center.z * scale.z);
            Vector3 half = new Vector3(Mathf.Abs(size.x * scale.x) / 2, Mathf.Abs(size.y * scale.y) / 2, Mathf.Abs(size.z * scale.z) / 2);
            distance = System.Math.Max(0, mid.z - half.z - ray.origin.z);
            return Mathf.Abs(ray.origin.x - mid.x) <= half.x && Mathf.Abs(ray.origin.y - mid.y) <= half.y && mid.z + half.z >= ray.origin.z;
        }
    }

    public class Canvas : Behaviour
    {
        public float planeDistance { get; set; } = 100;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    // Play and Stop only set the playing state (with the child systems, as Unity's defaults do).
    public class ParticleSystem : Component
    {
        private bool playing, looping;
        private ParticleSystemShapeType shapeType;
        private MeshRenderer shapeRenderer;

        public bool isPlaying { get { return playing; } }
        public bool isEmitting { get { return playing; } }

        public void Play() { SetPlaying(true); }
        public void Stop() { SetPlaying(false); }
        public void Clear() { }
        public void Simulate(float t) { playing = false; }   // Unity leaves a simulated system paused

        private void SetPlaying(bool value)
        {
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
                p.playing = value;
        }

        public ShapeModule shape { get { return new ShapeModule(this); } }
        public MainModule main { get { return new MainModule(this); } }

        // The modules are views on their system, as in Unity: setting through a copy changes the system.
        public struct ShapeModule
        {
            private readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public ParticleSystemShapeType shapeType { get { return system.shapeType; } set { system.shapeType = value; } }
            public MeshRenderer meshRenderer { get { return system.shapeRenderer; } set { system.shapeRenderer = value; } }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public bool loop { get { return system.looping; } set { system.looping = value; } }
        }
    }

    public enum ParticleSystemShapeType
    {
        Sphere,
        MeshRenderer
    }

    public struct RaycastHit
    {
        internal Collider collider;
        internal float distance;
        public Transform transform { get { return collider is null ? null : collider.transform; } }
    }

    // Rays hit the enabled colliders of active objects on a layer in the mask: the nearest one.
    public static class Physics
    {
        private const int IgnoreRaycastLayer = 2;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider c in World.ActiveComponents(typeof(Collider)))
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && c.Hit(ray, out float distance)
                    && distance <= maxDistance && (hitInfo.collider is null || distance < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = distance };
            return !(hitInfo.collider is null);
        }

        // A press sends OnMouseDown to the scripts of the object whose collider is under the pointer, as
        // Unity does before the frame's Update.
        internal static void SendMouseDown()
        {
            if (Input.GetMouseButtonDown(0) && Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, float.MaxValue, ~(1 << IgnoreRaycastLayer)))
                foreach (Component c in hit.collider.gameObject.components.ToArray())
                    if (c is MonoBehaviour b && b.live)
                        Messages.Send(b, "OnMouseDown");
        }
    }
}
