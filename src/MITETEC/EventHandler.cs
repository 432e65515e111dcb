using UnityEngine;
using UnityEngine.EventSystems;

namespace MITETEC
{
    /// <summary>
    /// Hands a click on its object to OnClick; Game wires every button through it.
    /// </summary>
    public class EventHandler : MonoBehaviour, IPointerClickHandler
    {
        public System.Action<PointerEventData> OnClick;

        /// <summary>
        /// The object's EventHandler, added when it has none.
        /// </summary>
        public static EventHandler Get(GameObject go)
        {
            EventHandler handler = go.GetComponent<EventHandler>();
            if (handler == null)
            {
                handler = go.AddComponent<EventHandler>();
            }
            return handler;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (OnClick != null)
            {
                OnClick(eventData);
            }
        }
    }
}
