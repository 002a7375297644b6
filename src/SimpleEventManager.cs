// GameEvents and SimpleEventManager live in Game.SimpleEventSystem, which some files name in full;
// this makes them visible unqualified everywhere else too, so both spellings are the same types.
global using Game.SimpleEventSystem;

using System;
using System.Collections.Generic;

namespace Game.SimpleEventSystem
{
    /// <summary>
    /// A game-wide event hub. Listeners are kept per event in the order they registered; a listener
    /// registered twice is called twice. Listeners that take an object get the notify's data, or
    /// null when the event is sent without data.
    /// </summary>
    public static class SimpleEventManager
    {
        private static readonly Dictionary<GameEvents, List<Delegate>> _listeners = new Dictionary<GameEvents, List<Delegate>>();

        public static void RegisterForEvent(GameEvents gameEvent, Action listener)
        {
            Add(gameEvent, listener);
        }

        public static void RegisterForEvent(GameEvents gameEvent, Action<object> listener)
        {
            Add(gameEvent, listener);
        }

        /// <summary>
        /// Removes one registration of listener (either kind). A null listener removes every
        /// listener of the event.
        /// </summary>
        public static void DeRegisterForEvent(GameEvents gameEvent, Delegate listener)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(gameEvent, out list))
            {
                return;
            }
            if (listener == null)
            {
                list.Clear();
            }
            else
            {
                list.Remove(listener);
            }
        }

        public static void NotifyEvent(GameEvents gameEvent)
        {
            NotifyEvent(gameEvent, null);
        }

        /// <summary>
        /// Calls every listener of the event. The list is copied first, so listeners may register
        /// or deregister while it runs; those changes apply from the next notify.
        /// </summary>
        public static void NotifyEvent(GameEvents gameEvent, object data)
        {
            List<Delegate> list;
            if (!_listeners.TryGetValue(gameEvent, out list))
            {
                return;
            }
            foreach (Delegate listener in list.ToArray())
            {
                Action plain = listener as Action;
                if (plain != null)
                {
                    plain();
                }
                else
                {
                    ((Action<object>)listener)(data);
                }
            }
        }

        private static void Add(GameEvents gameEvent, Delegate listener)
        {
            if (listener == null)
            {
                return;
            }
            List<Delegate> list;
            if (!_listeners.TryGetValue(gameEvent, out list))
            {
                list = new List<Delegate>();
                _listeners[gameEvent] = list;
            }
            list.Add(listener);
        }
    }
}
