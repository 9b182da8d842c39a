// Stand-in for Unity's UnityEngine.Camera, Ray and RectTransformUtility: the camera keeps its values and renders
// nothing. Screen, viewport and world space are the same space in the stand-in, so every conversion is the
// identity.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera", else the first camera, else null.
        public static Camera main
        {
            get
            {
                Camera[] cameras = Object.FindObjectsOfType<Camera>();
                foreach (Camera camera in cameras)
                    if (camera.enabled && camera.gameObject.CompareTag("MainCamera")) return camera;
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }

        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

        // Draws the camera's view once (nothing to draw).
        public void Render() { }

        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Vector3 ScreenToViewportPoint(Vector3 position) => position;

        // A ray from the screen point straight into the scene (+z).
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(pos, Vector3.forward);
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }
    }

    public static class RectTransformUtility
    {
        // World point to screen point for a camera (or a screen-space canvas when cam is null).
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            Vector3 screen = cam == null ? worldPoint : cam.WorldToScreenPoint(worldPoint);
            return new Vector2(screen.x, screen.y);
        }
    }
}
