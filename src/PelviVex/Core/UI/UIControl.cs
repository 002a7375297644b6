using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A UI Control. should be a child of a UIWindow instance.
/// </summary>

namespace PelviVex.Core.UI
{
    /// <summary>
    /// A control owned by a UIWindow; EnableControl does nothing here.
    /// </summary>
    public class UIControl : UIBase
    {
        private Action<PointerEventData> _onPointerDown = null;
        private Action<PointerEventData> _onPointerUp = null;

        private EventTrigger _pointerTrigger = null;

        // Called by the owning window on every Show, so overrides must cope with being called
        // again.
        public virtual void Initialize()
        {
        }

        public void EnableControl(bool state)
        {

        }

        public void SetOnPointerDown(Action<PointerEventData> callback)
        {
            _onPointerDown = callback;
            AddPointerTriggers();
        }

        public void SetOnPointerUp(Action<PointerEventData> callback)
        {
            _onPointerUp = callback;
            AddPointerTriggers();
        }

        // Pointer events reach the control through an EventTrigger, added on first use only, so
        // controls that never listen do not swallow presses meant for their parents.
        private void AddPointerTriggers()
        {
            if (_pointerTrigger != null)
                return;

            _pointerTrigger = gameObject.GetComponent<EventTrigger>();
            if (_pointerTrigger == null)
                _pointerTrigger = gameObject.AddComponent<EventTrigger>();

            EventTrigger.Entry e = new EventTrigger.Entry();
            e.eventID = EventTriggerType.PointerDown;
            e.callback.AddListener((data) =>
            {
                if (_onPointerDown != null)
                    _onPointerDown((PointerEventData)data);
            });
            _pointerTrigger.triggers.Add(e);

            e = new EventTrigger.Entry();
            e.eventID = EventTriggerType.PointerUp;
            e.callback.AddListener((data) =>
            {
                if (_onPointerUp != null)
                    _onPointerUp((PointerEventData)data);
            });
            _pointerTrigger.triggers.Add(e);
        }
    }
}
