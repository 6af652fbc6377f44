// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems),
// TextMeshPro (TMPro) and Cinemachine (Unity.Cinemachine) parts that this project's scripts use:
// data and events only, nothing is drawn. Not Unity's code: see README.md.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var call in listeners.ToList())
                call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public enum InputButton { Left, Right, Middle }

        public InputButton button;
        public GameObject pointerDrag;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    /// <summary>A click invokes onClick while the button is interactable.</summary>
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        /// <summary>
        /// Clicks with any mouse button invoke onClick here; Unity's Button acts only on the left
        /// button, and only while the button is active and enabled.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (interactable && enabled) onClick.Invoke();
        }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value;
    }
}

namespace Unity.Cinemachine
{
    /// <summary>Puts its object's x and y on Follow's each LateUpdate.</summary>
    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;

        void LateUpdate()
        {
            if (Follow == null) return;
            var p = transform.position;
            transform.position = new Vector3(Follow.position.x, Follow.position.y, p.z);
        }
    }
}
