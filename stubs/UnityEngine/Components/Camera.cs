// Stand-in for UnityEngine's Camera (headless: renders nothing; converts points between world, viewport and the Screen; see README).
namespace UnityEngine
{
    /// <summary>
    /// Holds a camera's settings and converts points between world, viewport and screen from its
    /// transform. Render does nothing here, unlike Unity, where it renders the camera's view at
    /// once. The culling mask, clear flags and background colour are only stored.
    /// </summary>
    public class Camera : Behaviour
    {
        bool m_Orthographic;
        float m_OrthographicSize = 5f;
        float m_FieldOfView = 60f;
        float m_Aspect = -1f;   // below zero: the screen's
        float m_NearClipPlane = 0.3f;
        float m_FarClipPlane = 1000f;
        Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
        int m_CullingMask = -1;
        float m_Depth;
        RenderTexture m_TargetTexture;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get {
                foreach (GameObject go in Engine.ActiveObjects()) {
                    if (go.tag != "MainCamera")
                        continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                        return c;
                }
                return null;
            }
        }

        public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
        public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
        public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
        public float depth { get { return m_Depth; } set { m_Depth = value; } }
        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>
        /// Gives the whole screen or target texture, unlike Unity, whose pixel size is that of the
        /// camera's viewport rectangle.
        /// </summary>
        public int pixelWidth { get { return m_TargetTexture != null ? m_TargetTexture.width : Screen.width; } }
        public int pixelHeight { get { return m_TargetTexture != null ? m_TargetTexture.height : Screen.height; } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        public void ResetAspect() { m_Aspect = -1f; }

        public void Render() { }

        // Half the view's height and width at a distance from the camera, in world units.
        Vector2 HalfExtents(float distance)
        {
            float h = m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        // Viewport: (0,0) bottom left to (1,1) top right; z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfExtents(p.z);
            return new Vector3((p.x / half.x + 1f) * 0.5f, (p.y / half.y + 1f) * 0.5f, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            Vector2 half = HalfExtents(position.z);
            Vector3 p = new Vector3((position.x * 2f - 1f) * half.x, (position.y * 2f - 1f) * half.y, position.z);
            return t.position + t.rotation * p;
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

        // From the near plane, straight ahead for an orthographic camera, else away from the camera's position.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            Transform t = transform;
            return new Ray(origin, m_Orthographic ? t.rotation * Vector3.forward : origin - t.position);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
    }
}
