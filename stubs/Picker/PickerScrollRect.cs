// Stand-in for the Picker carousel package (an outside UI asset): a ScrollRect whose selected item is the content child nearest its centre.
using UnityEngine;
using UnityEngine.UI;

namespace Picker
{
    public class PickerScrollRect : ScrollRect
    {
        protected override void Awake()
        {
            base.Awake();
            if (content == null)
            {
                GameObject holder = new GameObject("Content", typeof(RectTransform));
                holder.transform.SetParent(transform, false);
                content = (RectTransform)holder.transform;
            }
        }

        public GameObject GetSelectedItem()
        {
            if (content == null)
            {
                return null;
            }
            float center = transform.position.x;
            GameObject selected = null;
            float best = float.MaxValue;
            foreach (Transform child in content)
            {
                if (!child.gameObject.activeSelf)
                {
                    continue;
                }
                float distance = Mathf.Abs(child.position.x - center);
                if (distance < best)
                {
                    best = distance;
                    selected = child.gameObject;
                }
            }
            return selected;
        }
    }
}
