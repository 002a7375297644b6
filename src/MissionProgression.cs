/*
 * Shows a panel with the next letter to collect and a scaled countdown of the distance to it, and
 * slides the panel on and off screen. Event handlers only record a pending state, and Update runs
 * a swappable delegate that either reads that state once or eases the panel toward its target. A
 * mission start parks the panel offscreen. The first letter spawn after that records the starting
 * distance and queues a slide in, and reaching the lead-out offset queues a slide out.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionProgression : MonoBehaviour {

	enum HolderState
	{
		Stay,
		MoveOut,
		MoveIn
	}

	private const float _ERROR_THRESHOLD = 1f;

	public RectTransform _Holder;
	public Text _DistanceLeft;
	public Text _NextLetter;
	public float _HolderOffscreenBuffer = 10f;
	public int _LeadInOffset = 50;
	public int _LeadOutOffset = 50;
	public int _NormalizedMaxValue = 1000;

	private float _inHolderX;
	private float _outHolderX;
	private bool _distanceSet;
	private int _distanceToNextLetter;
	private float _destHolderPosition;
	private float _curHolderPosition;
	private HolderState _nextHolderState;

	#region Initialization
	void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		_inHolderX = _Holder.anchoredPosition.x;
		// The offscreen X sits a full panel width plus the buffer to the left of the onscreen X.
		_outHolderX = _inHolderX - (_Holder.rect.width + _HolderOffscreenBuffer);
		ResetStates();

		SimpleEventManager.RegisterForEvent(GameEvents.Word_Mission_Started, OnWordMissionStarted);
		SimpleEventManager.RegisterForEvent(GameEvents.Word_Spawned, OnLetterSpawned);
	}
	#endregion

	private void ResetStates()
	{
		SetHolderX(_outHolderX);
		_nextHolderState = HolderState.Stay;
		// Restoring the checker delegate also abandons any slide that is in progress.
		_UpdateHolder = CheckHolderState;
		_distanceSet = false;
	}

	#region Events

	private void OnWordMissionStarted()
	{
		if(this == null)
			return;
		ResetStates();
	}

	private void OnLetterSpawned()
	{
		// Only the first spawn in each countdown records the starting distance.
		if(this == null || _distanceSet)
			return;

		_distanceToNextLetter = GetDistanceToNextLetter();
		_distanceSet = true;
		SetNextLetter();
		_nextHolderState = HolderState.MoveIn;
	}
	#endregion
	#region Update

	private void SetNextLetter()
	{
		string letter = RankAndMissionsHandler.GetNextLetterToBeCollected();
		_NextLetter.text = letter;
	}

	private System.Action _UpdateHolder = delegate { };

	private int GetDistanceToNextLetter()
	{
		return (int)(RankAndMissionsHandler.SpawnedLetterPosX - PlayerUtil.ThePlayerController()._VirtualSpacePosition.x);
	}

	void Update()
	{
		if(_distanceSet)
		{
			// Find the distance from the player to the next _SpawnedObject and set the text appropriately.
			// Normalize the value to make it nice and edible for the kids.

			int distance = GetDistanceToNextLetter();
			if(distance < 0)
				distance = 0;

			distance -= _LeadOutOffset;
			if(distance <= 0)
			{
				distance = 0;
				_distanceSet = false;
				_nextHolderState = HolderState.MoveOut; 
			}

			// The remaining distance is scaled against the raw starting distance: with a start of
			// 500, a lead-out of 50 and a current distance of 300, this gives 250*1000/500 = 500
			// m.
			distance = (int)(1f * _NormalizedMaxValue * distance / _distanceToNextLetter);
			_DistanceLeft.text = distance + " m";
		}

		_UpdateHolder();
	}

	private void StartMoveOut()
	{
		_curHolderPosition = _inHolderX;
		_destHolderPosition = _outHolderX;
		_UpdateHolder = MoveHolder;
	}

	private void StartMoveIn()
	{
		_curHolderPosition = _outHolderX;
		_destHolderPosition = _inHolderX;
		_UpdateHolder = MoveHolder;
	}

	private void MoveHolder()
	{
		// Each frame covers half the remaining gap, for example -300 to -150 to -75, until half
		// the gap is at most 1, and then the panel snaps to the target.
		float errorBandwidth = (_destHolderPosition - _curHolderPosition) * 0.5f;
		if(Mathf.Abs(errorBandwidth) > _ERROR_THRESHOLD)
			_curHolderPosition += errorBandwidth;
		else
		{
			_curHolderPosition = _destHolderPosition;
			OnHolderMoveComplete();
			return;
		}

		SetHolderX(_curHolderPosition);
	}

	private void OnHolderMoveComplete()
	{
		SetHolderX(_destHolderPosition);
		_UpdateHolder = CheckHolderState;
	}

	private void CheckHolderState()
	{
		if(_nextHolderState == HolderState.MoveOut)
			StartMoveOut();
		else if(_nextHolderState == HolderState.MoveIn)
			StartMoveIn();

		// A request that arrives mid-slide waits until that slide completes, and is then consumed
		// once.
		_nextHolderState = HolderState.Stay;
	}

	private void SetHolderX(float xpos)
	{
		Vector2 pos = _Holder.anchoredPosition;
		pos.x = xpos;
		_Holder.anchoredPosition = pos;
	}
	#endregion
}
