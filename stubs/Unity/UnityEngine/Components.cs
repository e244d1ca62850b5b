// Stand-in for UnityEngine's Camera, Canvas and CanvasGroup components (Unity engine).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.AllGameObjects(false))
                {
                    if (go.CompareTag("MainCamera"))
                    {
                        Camera camera = go.GetComponent<Camera>();
                        if (camera != null && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        // Screen and world share one space here.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // Unity maps through the camera's projection, taking z as the distance in front of the
            // camera.
            return position;
        }
    }

    public sealed class Canvas : Behaviour
    {
        [SerializeField]
        private bool m_OverrideSorting;

        public bool overrideSorting
        {
            get { return m_OverrideSorting; }
            set { m_OverrideSorting = value; }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }
}
