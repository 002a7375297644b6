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

        private void Initialize()
        {
            // Controls and transitions are reread on every Show so added children and components
            // are picked up.
            RefreshControlsList();
            InitTransitions();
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

            int templateID = transform.childCount;

            // Children are walked last to first, so the list is in reverse sibling order.
            while (templateID-- > 0)
            {
                Transform control = transform.GetChild(templateID);

                UIControl item = control.GetComponent<UIControl>();

                // No UIControl... hmmm. what is this supposed to do then?
                if (item == null)
                    continue;

                // Add to the list
                _controls.Add(item);
            }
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
                    });

                    return;
                }
                else {
                    OnInTransitionComplete();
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

            IsClosed = true;
            _previousWindow = null;
            gameObject.SetActive (false);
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
                Close();
        }

        bool IsBackButtonPressed()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
                return true;

            return false;
        }
    }
}
