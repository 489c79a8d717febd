// Stand-in for Unity (Camera, Canvas): a fixed orthographic view, size 10 (20 world units high) around the camera
// position, mapped onto a 1920x1080 screen; Canvas only has the static no-op ForceUpdateCanvases.
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private const float ScreenWidth = 1920;
        private const float ScreenHeight = 1080;
        private const float PixelsPerUnit = ScreenHeight / (2 * 10f);

        /// <summary>The first active and enabled Camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                {
                    if (camera.isActiveAndEnabled)
                        return camera;
                }
                return null;
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) * PixelsPerUnit + ScreenWidth / 2,
                               (position.y - eye.y) * PixelsPerUnit + ScreenHeight / 2,
                               position.z - eye.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - ScreenWidth / 2) / PixelsPerUnit + eye.x,
                               (position.y - ScreenHeight / 2) / PixelsPerUnit + eye.y,
                               position.z + eye.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases()
        {
        }
    }
}
