// Stand-in for the Unity engine (which can't run here): the UI parts the game uses. Nothing is
// drawn; graphics keep their values, the layout group stacks its children, and the event system
// finds the graphics under a screen point.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine {

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour {
        [SerializeField] private float m_Alpha = 1;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }
}

namespace UnityEngine.Events {

    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI {

    public abstract class Graphic : MonoBehaviour {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
    }

    public class Image : Graphic {
        [SerializeField] private float m_FillAmount = 1;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic {
        [SerializeField] private string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Selectable : MonoBehaviour {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class ScrollRect : MonoBehaviour {
        [SerializeField] private float m_VerticalNormalizedPosition = 1;

        // 0 = bottom, 1 = top.
        public float verticalNormalizedPosition {
            get { return m_VerticalNormalizedPosition; }
            // This stub only stores the value, unlike Unity, which derives it from the content and
            // viewport and moves the content when it is set.
            set { m_VerticalNormalizedPosition = value; }
        }
    }

    public class CanvasScaler : MonoBehaviour {
        [SerializeField] private Vector2 m_ReferenceResolution;

        /// <summary>
        /// This stub only keeps the value; unlike Unity, it applies no canvas scaling.
        /// </summary>
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }

    // Each frame: stacks its active children top-down by their sizeDelta.y (keeping their x) and
    // makes its own height their total.
    public class VerticalLayoutGroup : MonoBehaviour {
        [SerializeField] private float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        internal void Layout() {
            RectTransform self = (RectTransform)transform;
            float total = 0;
            int count = 0;
            foreach (Transform child in self.children) {
                if (!child.go.activeSelf) continue;
                total += ((RectTransform)child).sizeDelta.y;
                count++;
            }
            if (count > 1) total += spacing * (count - 1);
            // Unity's VerticalLayoutGroup does not resize itself (that takes a ContentSizeFitter)
            // and sizes children from their layout properties; here the group's height always
            // becomes the children's total.
            self.sizeDelta = new Vector2(self.sizeDelta.x, total);
            float top = total / 2;
            foreach (Transform child in self.children) {
                if (!child.go.activeSelf) continue;
                RectTransform rt = (RectTransform)child;
                float h = rt.sizeDelta.y;
                rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, top - h / 2);
                top -= h + spacing;
            }
        }
    }
}

namespace UnityEngine.EventSystems {

    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour {
        private static EventSystem active;
        [SerializeField] private int m_DragThreshold = 10;

        // The scene's enabled EventSystem.
        public static EventSystem current { get { return active ? active : null; } set { active = value; } }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        private void OnEnable() {
            active = this;
        }

        private void OnDisable() {
            if (active == this) active = null;
        }

        // Every enabled raycast-target Graphic on an active object whose rect (position ±
        // sizeDelta/2) holds the point, topmost (last in hierarchy order) first. A CanvasGroup
        // with blocksRaycasts off hides its children.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            raycastResults.Clear();
            List<GameObject> hits = new List<GameObject>();
            EngineHost.WalkActive(go => {
                foreach (Component c in go.components) {
                    Graphic g = c as Graphic;
                    if (g == null || !g.enabled || !g.raycastTarget) continue;
                    RectTransform rt = (RectTransform)go.transform;
                    Vector2 p = rt.position;
                    Vector2 half = rt.sizeDelta / 2;
                    Vector2 q = eventData.position;
                    if (q.x < p.x - half.x || q.x > p.x + half.x || q.y < p.y - half.y || q.y > p.y + half.y) continue;
                    if (Blocked(go)) continue;
                    hits.Add(go);
                    break;
                }
            });
            for (int i = hits.Count - 1; i >= 0; i--) {
                raycastResults.Add(new RaycastResult { gameObject = hits[i] });
            }
        }

        static bool Blocked(GameObject go) {
            for (Transform t = go.transform; t != null; t = t.parent) {
                CanvasGroup group = t.gameObject.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.blocksRaycasts) return true;
                if (group.ignoreParentGroups) return false;
            }
            return false;
        }
    }
}
