// Stand-in for UnityEngine.UI's ScrollRect (Unity UI): keeps its content, position and velocity; velocity moves the content and dies down as in Unity's inertia.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private const float DecelerationRate = 0.135f;

        /// <summary>
        /// Kept apart from the content: scrolling leaves it unchanged and setting it moves nothing,
        /// while Unity derives it from the content's place in the viewport.
        /// </summary>
        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get; set; }
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set { m_NormalizedPosition = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { m_NormalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { m_NormalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }

        public void StopMovement()
        {
            velocity = Vector2.zero;
        }

        protected virtual void LateUpdate()
        {
            Vector2 v = velocity;
            if (v == Vector2.zero)
            {
                return;
            }
            if (!inertia)
            {
                velocity = Vector2.zero;
                return;
            }
            float dt = Time.unscaledDeltaTime;
            if (content != null)
            {
                content.anchoredPosition += v * dt;
            }
            v *= Mathf.Pow(DecelerationRate, dt);
            if (Mathf.Abs(v.x) < 1f)
            {
                v.x = 0f;
            }
            if (Mathf.Abs(v.y) < 1f)
            {
                v.y = 0f;
            }
            velocity = v;
        }
    }
}
