using UnityEngine;
using System.Collections;
using System.Threading;

public class ThreadingUtils : MonoBehaviour {
	
	private static volatile ThreadingUtils _I;
	Queue _BGTaskQueue;
	int MAX_BG_QUEUE_SIZE=1024;
	
	Queue _FGTaskQueue;
	int MAX_FG_QUEUE_SIZE=1024;
	
	int _MainThreadID = -1;
	int _BGThreadID = -1;
	AutoResetEvent _ARE;
	Thread _bg_t;
	
	private void Awake() {
		// Only the first instance serves the static calls; later ones disable themselves.
		if (_I!=null) {
			Debug.LogWarning("Another instance of Threading Utils is already running. Deactivating my instance.");
			this.enabled = false;
			return;
		}	
		_I = this;
		_MainThreadID = Thread.CurrentThread.ManagedThreadId;
		
		_BGTaskQueue = new Queue ();
		_FGTaskQueue = new Queue ();
		
		_ARE = new AutoResetEvent(false);
		_bg_t = new Thread(()=>{
			
			// Each Set releases one wait, so one background task runs per signal and at most one
			// per frame.
			while(_ARE.WaitOne()) {
				BGUpdate();
			}
			
		});
		//Sometimes the Unity runtime may ask you for the id even before Start() is run. In such cases, it's a safer bet to find out the ThreadID yourself.
		_BGThreadID = _bg_t.ManagedThreadId;
		_bg_t.IsBackground = true;
		_bg_t.Start();
	}
	// ----------------------
	// BACKGROUND THREAD CODE
	
	void BGUpdate()	{
		ThreadedTask t = null;
		lock(_BGTaskQueue.SyncRoot) {
			// A signal can outlive the task it was set for, so the queue may be empty on waking.
			if (_BGTaskQueue.Count == 0) return;
			t = (ThreadedTask)_BGTaskQueue.Dequeue();
		}
		// Runs outside the lock so a long task does not block enqueueing.
		t();
	}
	
	// ----------------------
	// FOREGROUND THREAD CODE
	
	void Update() {
		lock(_BGTaskQueue.SyncRoot) {
			//Was Update() called when there is atleast one BGUpdate() to run?
			if(_BGTaskQueue.Count>0) {
				//trigger Set that will cause the first block after your call to AutoResetEvent.WaitOne() to execute.
				_ARE.Set();
			}
		}
		
		ThreadedTask t = null;
		lock(_FGTaskQueue.SyncRoot) {
			//Is there anything that needs to be done on the FG Thread?
			if(_FGTaskQueue.Count>0) {
				// Only one foreground task runs per frame, so a backlog drains one item per frame.
				t = (ThreadedTask)_FGTaskQueue.Dequeue();
			}
		}
		if(t!=null) t();
	}
	
	// ----------------------
	// DELEGATE IMPLEMENTATION
	#region Threadeding Task
	public delegate void ThreadedTask();
	
	public static void RunOnBackgroundQueue(ThreadedTask t) {
		// Throws if no instance has run Awake yet.
		_I._RunOnBackgroundQueue(t);
	}
	
	private void _RunOnBackgroundQueue(ThreadedTask t) {
		lock(_BGTaskQueue.SyncRoot) {
			_BGTaskQueue.Enqueue(t);
		}
	}
	
	// wrapper for callers (so that they dont have to call something like ThreadingUtils._I.AddTaskToForegroundQueue(task))
	public static void RunOnForegroundQueue(ThreadedTask t) {
		_I._RunOnForegroundQueue(t);
	}
	
	private void _RunOnForegroundQueue(ThreadedTask t) {
		lock(_FGTaskQueue.SyncRoot) {
			_FGTaskQueue.Enqueue(t);
		}
	}
	#endregion
	
	public static void SetTimerWithDelay(float delay,System.Action t)
	{
		_I.RunLater(delay,t);
	}
}
