using System;
using System.Collections.Generic;
using UnityEngine;


namespace PelviVex.Core.UI
{
    /// <summary>
    /// Stacked window; only the active one reacts to Escape, and closing reopens the window it
    /// covered.
    /// </summary>
    public sealed class UIWindow : UIBase
    {

        /// <summary>
        /// Shared by all windows; null while a window is transitioning in.
        /// </summary>
        private static UIWindow _currentActiveWindow = null;

        private List<UIControl> _controls = null;
        private UIWindow _previousWindow = null;

        private UITransition _inTransition;
        private UITransition _outTransition;

        private bool _open = false;
        public bool IsClosed { get { return !_open; } private set { _open = !value; } }

        // Each callback stays set until replaced; none is cleared on close.
        private Action _onBackButtonIntercept = null;
        private Action _onClose = null;
        private Action _onFocus = null;
        private Action _onAllControlsTransitionInComplete = null;

        private void Initialize()
        {
            // Controls and transitions are reread on every Show so added children and components
            // are picked up.
            RefreshControlsList();
            InitTransitions();
            InitControls();
        }

        // Every control under the window, nested or inactive, is initialised again on each Show;
        // parents come before their children.
        private void InitControls()
        {
            UIControl[] controls = GetComponentsInChildren<UIControl>(true);

            foreach (UIControl c in controls)
                c.Initialize();
        }

        private void InitTransitions()
        {
            _inTransition = null;
            _outTransition = null;

            UITransition[] m_transitions = GetComponents<UITransition>();

            // No transitions
            if (m_transitions == null || m_transitions.Length <= 0)
                return;

            // Start transitions (in transitions)
            _inTransition = UITransition.FindTransitionOfType(TransitionType.Start, m_transitions);

            // Final transitions
            _outTransition = UITransition.FindTransitionOfType(TransitionType.Finish, m_transitions);
        }

        private void RefreshControlsList()
        {
            if (_controls == null)
                _controls = new List<UIControl>();

            _controls.Clear();

            int childIndex = transform.childCount;

            // Children are walked last to first, so the list is in reverse sibling order.
            while (childIndex-- > 0)
            {
                Transform control = transform.GetChild(childIndex);

                UIControl item = control.GetComponent<UIControl>();

                // No UIControl... hmmm. what is this supposed to do then?
                if (item == null)
                    continue;

                // Add to the list
                _controls.Add(item);
            }
        }

        // Replaces the default back action (closing this window) while this window is current.
        public void SetOnBackButtonInterceptHandler(Action handler)
        {
            _onBackButtonIntercept = handler;
        }

        // Runs after the window has closed and the window it covered has been shown again.
        public void SetOnCloseCallback(Action callback)
        {
            _onClose = callback;
        }

        // Runs each time the window becomes the current one: when it opens, and when a window
        // that covered it closes.
        public void SetOnFocusCallback(Action callback)
        {
            _onFocus = callback;
        }

        // Runs once the Start transitions of the window's controls have all finished, each time
        // the window opens from closed.
        public void SetOnAllControlsTransitionInCompleteCallback(Action callback)
        {
            _onAllControlsTransitionInComplete = callback;
        }

        public bool IsCurrentWindow()
        {
            return _currentActiveWindow == this;
        }

        // Shows this window as if the given windows, oldest first, had been opened before it:
        // closing it reopens the last of them, closing that one the one before, and so on.
        public void ShowWithHistory(UIWindow[] history)
        {
            UIWindow previous = null;

            foreach (UIWindow w in history)
            {
                if (w == null || w == this || w == previous)
                    continue;

                // The oldest window keeps whatever it already covered.
                if (previous != null)
                    w._previousWindow = previous;

                w.transform.SetAsLastSibling();
                w.gameObject.SetActive(true);
                w.IsClosed = false;

                previous = w;
            }

            if (previous != null)
                _previousWindow = previous;

            Show();
        }

        public void Show()
        {
            if (_currentActiveWindow == this)
                return;

            Initialize();

            // Keeps the first recorded previous window, so showing again does not overwrite it
            // with itself.
            if (_previousWindow == null)
                _previousWindow = _currentActiveWindow;

            // Draws on top of sibling windows.
            transform.SetAsLastSibling();

            if (IsClosed)
            {
                gameObject.SetActive(true);

                // This is done for checking if window is active while during a transition
                // We need to disable previous window before we transition in
                _currentActiveWindow = null;

                if (_inTransition != null)
                {
                    _inTransition.StartTransition(() =>
                    {
                        OnInTransitionComplete();
                        TransitionInControls();
                    });

                    return;
                }
                else {
                    OnInTransitionComplete();
                    TransitionInControls();
                }    
            }
            else {
                OnInTransitionComplete();
            }
        }

        void OnInTransitionComplete()
        {
            _currentActiveWindow = this;
            IsClosed = false;

            if (_onFocus != null)
                _onFocus();
        }

        // Plays the Start transition of each active control that has one, all at once, and
        // reports when the last of them ends (at once if there are none).
        void TransitionInControls()
        {
            List<UITransition> startTransitions = new List<UITransition>();

            foreach (UIControl c in _controls)
            {
                if (!c.gameObject.activeInHierarchy)
                    continue;

                UITransition t = UITransition.FindTransitionOfType(TransitionType.Start, c.GetComponents<UITransition>());
                if (t != null)
                    startTransitions.Add(t);
            }

            int pending = startTransitions.Count;
            if (pending == 0)
            {
                OnAllControlsTransitionInComplete();
                return;
            }

            foreach (UITransition t in startTransitions)
            {
                t.StartTransition(() =>
                {
                    pending--;
                    if (pending == 0)
                        OnAllControlsTransitionInComplete();
                });
            }
        }

        void OnAllControlsTransitionInComplete()
        {
            // A window closed while its controls were still coming in does not report.
            if (IsClosed)
                return;

            if (_onAllControlsTransitionInComplete != null)
                _onAllControlsTransitionInComplete();
        }

        public void Close()
        {
            if (_outTransition == null)
            {
                SetClosed();
            }
            else {
                _outTransition.StartTransition(() =>
                {
                    SetClosed();
                });
            }
        }

        /// <summary>
        /// The previous window is reshown only if it is still open.
        /// </summary>
        void SetClosed()
        {
            if(_previousWindow != null && !_previousWindow.IsClosed)
            {
                _previousWindow.Show();
            }

            // A closed window is never the current one, or a later Show would return at once.
            if (_currentActiveWindow == this)
                _currentActiveWindow = null;

            IsClosed = true;
            _previousWindow = null;
            gameObject.SetActive (false);

            if (_onClose != null)
                _onClose();
        }

        public void EnableControls(bool state)
        {
            if (_controls == null)
                return;

            foreach (UIControl c in _controls)
                c.EnableControl(state);
        }

        void Update()
        {
            // no window active... abort... abort... abort...
            if (_currentActiveWindow != this)
                return;

            if (IsBackButtonPressed())
            {
                if (_onBackButtonIntercept != null)
                    _onBackButtonIntercept();
                else
                    Close();
            }
        }

        bool IsBackButtonPressed()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                return true;

            return false;
        }
    }
}
