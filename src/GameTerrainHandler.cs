/*
 * Generates an endless 2D terrain and scrolls it past a player who stays near a fixed screen
 * anchor. Terrain features are appended to a Catmull-Rom wave while its end is within one
 * view-frame width ahead, and trimmed from its head once it falls a frame width behind. Each frame
 * the view origin `_position` moves to the player's virtual position minus `_Offset`. The terrain
 * and shadow meshes are rebuilt from the wave, registered movables are moved from virtual to view
 * space, and the platform edge under the player is refreshed. Distance accumulated from player
 * velocity drives difficulty, milestones and shadow decoration. The static helpers dereference the
 * instance set in Awake and its wave.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameTerrainHandler : MonoBehaviour, ITerrainMoverHelper
{
	/// <summary>
	/// Screen anchor of the player. The first-play callback replaces it with the player's position,
	/// x scaled to the aspect ratio. Player virtual position minus this gives `_position`.
	/// </summary>
	private Vector3 _Offset = new Vector3(-50.0f, -5.0f, 0);
	/// <summary>
	/// Overwritten on first play by the terrain mesh length. Half of each side bounds
	/// `_viewFrameRect`, and one full width ahead or behind is the append and trim threshold.
	/// </summary>
	public Vector3 _ViewFrameSize = new Vector3(147.0f, 100.0f, 0);
	/// <summary>
	/// Distance that maps to curve input 1. For example, at distance 500 the difficulty curve is
	/// evaluated at 0.5.
	/// </summary>
	public double _MaxConfigurableDistance = 1000.0f;
	/// <summary>
	/// Divides the curve output before it is floored. With 1.0, a curve value of 1.7 gives level 1.
	/// </summary>
	private double _difficultySection = 1.0f;
	/// <summary>
	/// First index of each difficulty level in the sorted `_terrainFeatures`, or -1 when that level
	/// has no features. The CurrentDifficulty setter reads it so that an empty level is never
	/// selected.
	/// </summary>
	private int[] _difficultyStartPoints = new int[] {-1, -1, -1 };
	/// <summary>
	/// Mesh vertex count plus one, and below it the virtual x span per section. Both are set in the
	/// first-play callback.
	/// </summary>
	private int _terrainSections = 10;
	private float _unitX = 1.0f;

	/// <summary>
	/// Assigned in Awake. Every static accessor below dereferences it.
	/// </summary>
	static GameTerrainHandler _instance = null;
	/// <summary>
	/// Holds the last reported platform state, so the analytics on and off reports fire only on a
	/// change.
	/// </summary>
	public bool _OnBetterTerrain;

	private const int TOTAL_DIFFICULTY_LEVELS = 3;

	public LayerMask _TerrainLayerMask;
	public LayerMask _BetterTerrainLayerMask;
	private bool _IsReady = false;

	public static GameTerrainHandler GetReference()
	{
		return _instance;
	}

	/// <summary>
	/// These static helpers sample the wave by x only. The input's y and z are ignored.
	/// </summary>
	public static Vector3 GetSlopeAtVirtualPosition(Vector3 pos)
	{
		return _instance.GetWave().GetSlopeForX(pos.x);
	}

	public static Vector3 GetNormalAtVirtualPosition(Vector3 pos)
	{
		return _instance.GetWave().GetNormalForX(pos.x);
	}

	public static Vector3 GetSnapPointNearVirtualPosition(Vector3 pos)
	{
		return _instance.GetWave().GetPositionForX(pos.x);
	}

	public static bool GetSnapPointAndNormal(Vector3 inPos, out Vector3 outPos, out Vector3 outNorm)
	{
		return _instance.GetWave().GetPosAndNormal(inPos, out outPos, out outNorm);
	}

	/// <summary>
	/// Virtual = view + `_position`. With `_position` (100,0,0), view (5,2,0) becomes virtual
	/// (105,2,0), and PosInViewSpace reverses it.
	/// </summary>
	public static Vector3 GetPositionInVirtualSpace(Vector3 pos)
	{
		return _instance.PosInVirtualSpace(pos);
	}

	public static Vector3 GetPositionInViewSpace(Vector3 pos)
	{
		return _instance.PosInViewSpace(pos);
	}

	public static bool IsVirtualPosInView(Vector3 viewpos)
	{
		return _instance.IsInView(viewpos);
	}

	#region ITerrainMover_Help_Methods

	/// <summary>
	/// Tests against the platform edge picked by UpdateCurrentPlayerEdge rather than the ground
	/// mesh. It fails when there is no edge or `from.x` is outside the edge span. Otherwise it
	/// succeeds only when the dot product in xy of (hit - from) and direction is not negative.
	/// Example: from y=5, hit y=3, direction (0,-1) gives prod 2 and a hit; direction (0,1) gives
	/// -2 and a miss. Every outcome also updates `_OnBetterTerrain`.
	/// </summary>
	public bool BetterRaycastForMover(Vector3 from, Vector3 direction, ref Vector3 hitPosition, ref Vector3 hitNormal)
	{
		if (!GetEdgeCollisionAndNormal(from, ref hitPosition, ref hitNormal))
		{
			HandleOffBetterTerrainEvent();
			return false;
		}

		Vector3 cov = hitPosition - from;
		float prod = cov.x * direction.x + cov.y * direction.y;

		if (prod < 0.0f)
		{
			HandleOffBetterTerrainEvent();
			return false;
		}
		else
		{
			HandleOnBetterTerrainEvent();
			return true;
		}
	}

	/// <summary>
	/// Sets the flag and reports only when the current edge is one of the listed platform types.
	/// For any other type the flag stays false, so later calls check again.
	/// </summary>
	private void HandleOnBetterTerrainEvent()
	{
		if (_OnBetterTerrain)
		{
			return;
		}

		var type = GetCurrentEdgeType();
		if (
			type == SpawnableObjectType.Platform ||
			type == SpawnableObjectType.Platform_high ||
			type == SpawnableObjectType.Platform_Set ||
			type == SpawnableObjectType.PlatformFire ||
			type == SpawnableObjectType.PlatformLone ||
			type == SpawnableObjectType.PlatformLong ||
			type == SpawnableObjectType.Platformx3
		)
		{
			CBHAAnalyticsHandler.CurrentGS.ReportPlayerOnPlatform();
			_OnBetterTerrain = true;
		}
	}

	/// <summary>
	/// Reports leaving only on a true to false change.
	/// </summary>
	private void HandleOffBetterTerrainEvent()
	{
		if (!_OnBetterTerrain)
		{
			return;
		}
		_OnBetterTerrain = false;
		CBHAAnalyticsHandler.CurrentGS.ReportPlayerOffPlatform();
	}

	/// <summary>
	/// Same directional test as BetterRaycastForMover, but against the ground segment cached for
	/// this frame. Here the ground always yields a point, so only the direction decides the result.
	/// </summary>
	public bool RaycastForMover(Vector3 from, Vector3 direction, ref Vector3 hitPosition, ref Vector3 hitNormal)
	{
		GetPlayerPositionAndNormalOnTerrain(from, ref hitPosition, ref hitNormal);
		Vector3 cov = hitPosition - from;
		float prod = cov.x * direction.x + cov.y * direction.y;
		if(prod < 0.0f)
		{
			return false;
		}
		return true;
	}

	public bool IsReady()
	{
		return _IsReady;
	}

	/// <summary>
	/// Called at the end of every UpdateTerrainhandler, so movers see IsReady as true after the
	/// first terrain update.
	/// </summary>
	private void SetIsReadyForMovers()
	{
		_IsReady = true;
	}
	#endregion

	/// <summary>
	/// Per-frame cache for GetPlayerPositionAndNormalOnTerrain. `_playerTerrainIndex` is the mesh
	/// vertex just right of the player's screen x, found once on first play.
	/// </summary>
	int _playerTerrainIndex;
	Vector3 _playerTerrainPosition;
	Vector3 _playerTerrainNormal;
	int _lastFrameCount = 0;

	public TerrainMeshGenerator _terrainMesh;
	public TerrainMeshGenerator _shadowMesh;
	public int _shadowPointOffset;
	public Vector2 _shadowOffset;
	public Vector2 _shadowScale;
	public Vector2 _shadowObjectOffset;
	public GameObject _PlayerGameObject;
	public Vector3 _position;
	private DifficultyLevel _Difficulty;
	private AnimationCurve _DifficultyCurve;
	public DifficultyProfile[] _DifficultyProfiles;
	private Rect _viewFrameRect;
	private List<IMovabaleObject> _movableObjects;
	private SpawnableObjectHandler _spawnObjectHandler;
	private TerrainFeature[] _terrainFeatures;
	private int _featureSelector;
	public string _featureName;
	public CatmullRommWave wave;
	private Camera _gameCameraRef;
	private Func<TerrainFeature>[] _terrainAppendModeHandlers;
	private TerrainAppendingMode _activeTerrainAppendingMode;
	public CameraZoom _CameraZoom;

	/// <summary>
	/// Computes at most once per frame. A later call in the same frame returns the cached values
	/// whatever `pos` is. It interpolates linearly on the segment from vertex index-1 to index.
	/// Example: p1 (0,0), p2 (2,1) and view x=1 give y=0.5, with the normal (-1,2) normalized.
	/// </summary>
	public void GetPlayerPositionAndNormalOnTerrain(Vector3 pos, ref Vector3 hitPos, ref Vector3 hitNorm)
	{
		if(Time.frameCount <= _lastFrameCount)
		{
			hitPos = _playerTerrainPosition;
			hitNorm = _playerTerrainNormal;
			return;
		}
		_lastFrameCount = Time.frameCount;

		Vector3 viewPos = GetPositionInViewSpace(pos);
		Vector3 p1 = _terrainMesh.GetMeshPoint(_playerTerrainIndex - 1);
		Vector3 p2 = _terrainMesh.GetMeshPoint(_playerTerrainIndex);
		Vector3 diff = p2 - p1;

		// The slope diff.y/diff.x needs the two vertices to differ in x.
		viewPos.y = p1.y + diff.y/diff.x*(viewPos.x - p1.x);
		_playerTerrainPosition = GetPositionInVirtualSpace(viewPos);
		_playerTerrainNormal.x = -diff.y;
		_playerTerrainNormal.y = diff.x;
		_playerTerrainNormal.z = 0;
		_playerTerrainNormal.Normalize();

		hitPos = _playerTerrainPosition;
		hitNorm = _playerTerrainNormal;
	}

	/// <summary>
	/// Takes the first vertex whose x exceeds the player's screen x (`_Offset.x`), so vertices
	/// index-1 and index bracket the player. If no vertex qualifies, the previous index is kept.
	/// </summary>
	private void FindPlayerTerrainIndex()
	{
		int numSect = _terrainMesh._NumberOfVertsX + 1;
		float x = _Offset.x;
		for(int i = 0; i < numSect; i++)
		{
			if(_terrainMesh.GetMeshPoint(i).x > x)
			{
				_playerTerrainIndex = i;
				break;
			}
		}
	}

	/// <summary>
	/// The setter silently ignores a level that has no features (start point -1), keeping the
	/// current difficulty.
	/// </summary>
	public DifficultyLevel CurrentDifficulty
	{
		get { return _Difficulty; }
		set
		{
			if (_difficultyStartPoints[(int)value] != -1)
			{
				_Difficulty = value;
			}
		}
	}

	/// <summary>
	/// Registers two PlayLoop callbacks. The first-play one sizes the view from the mesh. The
	/// repeat-play one resets the run and builds the starting terrain.
	/// </summary>
	void Awake()
	{
		_instance = this;
		_movableObjects = new List<IMovabaleObject>();
		_spawnObjectHandler = GetComponent<SpawnableObjectHandler>();
		_difficultySection = 1.0f;

		InitializeTerrainAppendingHandlers();
		_activeTerrainAppendingMode = TerrainAppendingMode.Mostly_Random;

		PlayLoop.OnFirstPlay(
			()=>
			{
				_Offset = _PlayerGameObject.transform.position;
				_Offset.x = AspectRatioHandler.ScaleXToAspect(_Offset.x);

				_PlayerGameObject.GetComponent<PlayerController>().ResetOffset(_Offset);

				_terrainMesh.InitializeMesh(false);
				_ViewFrameSize.x = _terrainMesh._LengthX;
				_ViewFrameSize.y = _terrainMesh._LengthY;
				// The rect is centred on the view-space origin, so IsInView accepts points within
				// half a frame of `_position`.
				_viewFrameRect = new Rect(-_ViewFrameSize.x / 2.0f, -_ViewFrameSize.y / 2.0f, _ViewFrameSize.x, _ViewFrameSize.y);

				_terrainSections = _terrainMesh._NumberOfVertsX + 1;
				_unitX = _terrainMesh.GetSpanXFor(_ViewFrameSize.x);
				// Shifts the shadow left by `_shadowPointOffset` sections. For example, unitX 1.5
				// and offset 4 give -6.
				_shadowOffset.x = -_unitX * _shadowPointOffset;
				MeshCalculationUtil.Startup(_terrainSections);
				// Must run after InitializeMesh because it reads mesh points.
				FindPlayerTerrainIndex();
			}
		);

		PlayLoop.OnRepeatPlay(
			()=>
			{
				// Terrain is rebuilt only in single-player and tutorial modes.
				if (GameManager.IsGameModeActive(GameMode.SINGLE_PLAYER) || GameManager.IsGameModeActive(GameMode.TUTORIAL))
				{
					LoadLevelData();
					InitializeShadowMesh();

					_distCovered = 0.0f;
					_dispCovered = Vector3.zero;

					InitMilestone();

					InitializePlatformPhysicsSystems();

					_tFeatureInfo.Clear();
					_valleyPointsHolder.Clear();
					// A new wave discards the previous curve. The start feature appended below
					// begins at its end point.
					wave = new CatmullRommWave(_terrainMesh.GetXSpan());

					TerrainFeature startFeature = null;
					// Easy is set before the rank lookup, because the curve applied there may
					// raise the level even at distance 0.
					CurrentDifficulty = DifficultyLevel.Easy;

					GetDifficultySettingFromRank(RankAndMissionsHandler.GetCurrentRank());

					if (TutorialModeManager.IsTutorialEnabled())
					{
						startFeature = GetTutorialTerrainFeature();
					}
					else if (GameManager.IsTrialModeActive() || DailyRewardsHandler.IsDailyRewardTrialActive())
					{
						startFeature = GetStartTerrainForTrialMode();
					}
					else
					{
						startFeature = GetStartTerrainFeature(CurrentDifficulty);
					}

					// Covers a null result from the tutorial or trial lookup. The Easy lookup can
					// itself return null after logging an error.
					if (startFeature == null)
					{
						startFeature = GetStartTerrainFeature(DifficultyLevel.Easy);
					}

					// SetPosition reads this camera, so it must be set before the calls below.
					_gameCameraRef = CameraAssistant.GameCamera();
					_spawnObjectHandler.ReInitialize();

					AppendTerrain(startFeature); // start displaying the terrain from start

					if (TutorialModeManager.IsTutorialEnabled())
					{
						TutorialModeManager.LoadTutorialFeature();
					}

					SetPosition(_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition - _Offset);

					UpdateTerrainhandler();
					AdjustStartScreenForResolution();

					// On the first play the lookup map is still null here, so the
					// UpdateTerrainhandler call above cannot pick a moving-obstacle terrain. On
					// later plays the previous map is used until it is rebuilt.
					InitializeRatioHandlingForMovingObstacleTerrains();
				}
			}
		);
	}


	/// <summary>
	/// The table is indexed by the enum's integer value and sized by its name count. A mode without
	/// an assigned handler stays null.
	/// </summary>
	private void InitializeTerrainAppendingHandlers()
	{
		int handlersCount = Enum.GetNames(typeof(TerrainAppendingMode)).Length;
		_terrainAppendModeHandlers = new Func<TerrainFeature>[handlersCount];

		_terrainAppendModeHandlers[(int)TerrainAppendingMode.Mostly_Random] = TerrainAppendMode_MostlyRandom;
		_terrainAppendModeHandlers[(int)TerrainAppendingMode.Loopable_Playlist] = TerrainAppendMode_LoopablePlaylist;
	}

	public void AppendStartTerrain(DifficultyLevel level)
	{
		TerrainFeature feature = GetStartTerrainFeature(level);
		AppendTerrain(feature);
	}

	/// <summary>
	/// Restarts the wave and the spawnables from a named feature. Unlike repeat play, it leaves
	/// distance, difficulty, milestones and edges untouched.
	/// </summary>
	public void ReInitializeWithTerrain(string featureName, TerrainFeature[] list)
	{
		_tFeatureInfo.Clear();
		wave = new CatmullRommWave(_terrainMesh.GetXSpan());

		_spawnObjectHandler.ReInitialize();

		ForceAppendTerrain(featureName, list);

		SetPosition(_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition - _Offset);

		UpdateTerrainhandler();
		AdjustStartScreenForResolution();
	}

	/// <summary>
	/// If the feature is null, ForceAppendTerrain appends nothing and the new wave stays empty.
	/// </summary>
	public void ReInitializeWithTerrain(TerrainFeature feature)
	{
		_tFeatureInfo.Clear();
		wave = new CatmullRommWave(_terrainMesh.GetXSpan());

		_spawnObjectHandler.ReInitialize();

		ForceAppendTerrain(feature);

		SetPosition(_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition - _Offset);

		UpdateTerrainhandler();
		AdjustStartScreenForResolution();
	}

	/// <summary>
	/// Uses the first profile whose `_ValidTillRank` is at least the rank, so profiles are meant to
	/// be in ascending order. Example: limits 5 and 10 give rank 7 the second profile. A rank past
	/// every limit keeps the previous curve.
	/// </summary>
	private void GetDifficultySettingFromRank(int rank)
	{
		int i = 0;
		for(; i < _DifficultyProfiles.Length; i++)
		{
			if(rank <= _DifficultyProfiles[i]._ValidTillRank)
			{
				break;
			}
		}

		if(i >= _DifficultyProfiles.Length)
		{
			return;
		}

		_DifficultyCurve = _DifficultyProfiles[i]._DifficultyCurve;
		UpdateTerrainDifficulty(GetDistanceCovered());
	}

	private void AdjustPlayerHeightFromGround()
	{
		// Moves the player so its height from the ground becomes 3. A height of 5 lowers y by 2.
		_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition.y += -(PlayerUtil.HeightFromGround() - 3.0f);
		SetPosition(_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition - _Offset);
	}

	/// <summary>
	/// Sets the default camera at player x plus the scaled start offset. It then moves the next
	/// closest spawnable to a scaled offset from that camera x, keeping its view-space y.
	/// </summary>
	private void AdjustStartScreenForResolution()
	{
		Vector2 camPos = Vector2.zero;
		Vector3 playerPos = _PlayerGameObject.transform.position;
		camPos.x = playerPos.x + AspectRatioHandler.ScaleXToAspect(GameManager.Instance._StartScreenPlayerOffsset);
		camPos.y = GameManager.Instance._StartScreenCamHeight;
		_CameraZoom.SetDefaultCamPos(camPos);

		SpawnableObject obj = _spawnObjectHandler.FindNextClosestObject();
		if (obj == null) { return; }

		Vector3 pos = PosInViewSpace(obj.GetVirtualPosition());
		pos.x = camPos.x + AspectRatioHandler.ScaleXToAspect(GameManager.Instance._StartScreenKartOffsset);

		obj.SetPosition(PosInVirtualSpace(pos));
	}

	/// <summary>
	/// Records an appended feature and the wave end after appending. Entries are kept in the order
	/// they were appended.
	/// </summary>
	private struct TFeatureInfo
	{
		public Vector3 _endPoint;
		public TerrainFeature _feature;
		public TFeatureInfo(TerrainFeature feature, Vector3 endPoint)
		{
			_feature = feature;
			_endPoint = endPoint;
		}
	}
	List<TFeatureInfo> _tFeatureInfo = new List<TFeatureInfo>();

	/// <summary>
	/// Drops at most one entry per call, the front one once the player passes its end. Entry 0 is
	/// the feature the player is on.
	/// </summary>
	public void UpdateTInfo()
	{
		if (_tFeatureInfo == null || _tFeatureInfo.Count <= 0) { return; }
		TFeatureInfo info = _tFeatureInfo[0];

		if(info._endPoint.x < PlayerUtil.VirtualPosition().x)
		{
			_tFeatureInfo.RemoveAt(0);
		}
	}

	/// <summary>
	/// Only the placeholders are shifted here, by the offset from the feature's first curve point
	/// to the current wave end. That end must be read before AddCurve extends the wave.
	/// </summary>
	private void AppendTerrain(TerrainFeature terrain)
	{
		_featureName = terrain._featureName;

		Vector3[] curvePoints = terrain.GetCurvePoints();
		PlaceHolderInfo[] objects = terrain.GetPlaceholderInfo();

		TransformPositionsToOrigin(objects, curvePoints[0], wave.GetEndPoint());
		wave.AddCurve(curvePoints);
		_spawnObjectHandler.AddSpawnableObjects(objects);

		_tFeatureInfo.Add(new TFeatureInfo(terrain, wave.GetEndPoint()));
	}

	/// <summary>
	/// Spawnables are cleared up to the head point as it stands before TrimHead moves it, so the
	/// order matters.
	/// </summary>
	private void TrimTerrain()
	{
		_spawnObjectHandler.ClearSpawnableObjects(wave.GetHeadPoint());
		wave.TrimHead();
	}

	/// <summary>
	/// Shifts each element in place by origin - basePosition, which maps basePosition exactly onto
	/// origin.
	/// </summary>
	private void TransformPositionsToOrigin(Vector3[] points, Vector3 basePosition, Vector3 origin)
	{
		Vector3 diff = origin - basePosition;
		for (int i = 0; i < points.Length; i++)
		{
			points[i] += diff;
		}
	}

	private void TransformPositionsToOrigin(PlaceHolderInfo[] points, Vector3 basePosition, Vector3 origin)
	{
		Vector3 diff = origin - basePosition;
		for (int i = 0; i < points.Length; i++)
		{
			points[i]._position += diff;
		}
	}

	/// <summary>
	/// The origin follows the player only once the game is ready to play. The terrain and movables
	/// still update every frame.
	/// </summary>
	void Update()
	{
		Vector3 playerVirtualPos = _PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition;

		if (GameManager.Instance.IsReadyToPlay())
		{
			SetPosition(playerVirtualPos - _Offset);
		}

		UpdateTerrainhandler();
		UpdateAllMovableObjects();
		UpdateCurrentPlayerEdge(playerVirtualPos);
		UpdateTInfo();
	}

	/// <summary>
	/// The shadow mesh is built from the terrain mesh, so it updates second. Appending and trimming
	/// then use the new `_position`.
	/// </summary>
	public void UpdateTerrainhandler()
	{
		_terrainMesh.UpdateMesh();
		UpdateShadowMesh();
		
		HandleTerrainLoading();
		CheckForMilestone();
		SetIsReadyForMovers();
		UpdateTerrainDifficulty(GetDistanceCovered());
	}

	/// <summary>
	/// Example: distance 250 over 1000 gives 0.25. A curve value of 1.6 divided by 1 and floored
	/// gives level 1. Results above 2 are capped at the last level.
	/// </summary>
	private void UpdateTerrainDifficulty(float dist)
	{
		if (_DifficultyCurve == null || _DifficultyCurve.length <= 0) { return; }

		float ratio = (float)(dist / _MaxConfigurableDistance);

		ratio = (float)(_DifficultyCurve.Evaluate(ratio) / _difficultySection);
		ratio = Mathf.Floor(ratio);
		if(ratio > TOTAL_DIFFICULTY_LEVELS - 1)
		{
			ratio = TOTAL_DIFFICULTY_LEVELS - 1;
		}

		CurrentDifficulty = (DifficultyLevel)(int)ratio;
	}

	/// <summary>
	/// Keeps the object as a valley only when it is a SpawnableObject whose type maps to a valley
	/// type.
	/// </summary>
	public void RegisterMovableObject(IMovabaleObject obj)
	{
		CBHAAnalyticsHandler.MovablesAnalysisHookOnRegistration(obj);
		_movableObjects.Add(obj);
		AddValleyPoints(obj as SpawnableObject);
	}

	public void DeRegisterMovableObject(IMovabaleObject obj)
	{
		_movableObjects.Remove(obj);
		_valleyPointsHolder.Remove(obj as SpawnableObject);
	}

	#region Valley_Handling
	// A valley spans this far on each side of its spawnable's virtual position.
	public float _SmallValleyHalfWidth = 10.0f;
	public float _LargeValleyHalfWidth = 20.0f;

	// The valley spawnables on the terrain, each held from its registration to its removal.
	private List<SpawnableObject> _valleyPointsHolder = new List<SpawnableObject>();

	private void AddValleyPoints(SpawnableObject obj)
	{
		if (obj != null && ValleyScript.SpawnableTypeToValleyType(obj._Type) != ValleyType.none)
		{
			_valleyPointsHolder.Add(obj);
		}
	}

	/// <summary>
	/// Checks x only, with inclusive bounds. A large valley at x=100 with half-width 20 covers 80
	/// to 120.
	/// </summary>
	public bool IsPosInValleyPosition(Vector3 pos)
	{
		foreach (var valley in _valleyPointsHolder)
		{
			float halfWidth = ValleyScript.SpawnableTypeToValleyType(valley._Type) == ValleyType.LargeValley ? _LargeValleyHalfWidth : _SmallValleyHalfWidth;
			if (Mathf.Abs(pos.x - valley.GetVirtualPosition().x) <= halfWidth)
			{
				return true;
			}
		}
		return false;
	}

	public void ClearValleyPointsHolderOnGameOver()
	{
		_valleyPointsHolder.Clear();
	}
	#endregion

	private void UpdateAllMovableObjects()
	{
		// Update the position to current cam view frame. This reduces the floating point accuracy error with higher values. Maitain the normalized position in place.
		foreach(var item in _movableObjects)
		{
			Vector3 itemVPos = item.GetVirtualPosition(); 
			// Shadow objects are converted with the shadow offset removed as well, matching how
			// SpawnObjectOnShadowMesh placed them.
			if(item is SpawnableObject && (item as SpawnableObject).IsOnShadowTerrain())
			{
				// Shadow object
				item.GetTransform().position = VirtualShadowPosToViewPos(itemVPos);
			}
			else
			{
				item.GetTransform().position = PosInViewSpace(itemVPos);
			}
		}
	}

	/// <summary>
	/// The player is given the same offset, so both compute positions from one anchor.
	/// </summary>
	public void SetOffset(Vector3 offset)
	{
		_Offset = offset;
		_PlayerGameObject.GetComponent<PlayerController>().ResetOffset(_Offset);
	}

	/// <summary>
	/// terrainStartX is the left edge of the frame in virtual x plus the camera x. Example:
	/// `_position.x` 100, width 147, camera x 0 give 26.5. Each call also adds one velocity step to
	/// the distance counters.
	/// </summary>
	public void SetPosition(Vector3 pos)
	{
		_position = pos;
		float terrainStartX = _position.x - _ViewFrameSize.x/2.0f + _gameCameraRef.transform.position.x;
		MeshCalculationUtil.RebuildTerrainMesh(_terrainSections, _terrainMesh, wave, pos, terrainStartX, _unitX);
		TrackTerrainSpeed(pos);
	}

	public Vector3 NormalInVirtualSpace(Vector3 pos)
	{
		return wave.GetNormalForX(pos.x);
	}

	public CatmullRommWave GetWave()
	{
		return wave;
	}

	public float YPositionForX(float x)
	{
		return wave.GetYForX(x);
	}

	public Vector3 PosInVirtualSpace(Vector3 pos)
	{
		pos += _position;
		return pos;
	}

	public Vector3 PosInViewSpace(Vector3 pos)
	{
		pos -= _position;
		return pos;
	}

	public bool IsInView(Vector3 pos)
	{
		pos = PosInViewSpace(pos);
		return _viewFrameRect.Contains(pos);
	}

	/// <summary>
	/// Points behind the player's virtual x are rejected before the frame test.
	/// </summary>
	public bool IsInViewInFrontOfPlayer(Vector3 pos)
	{
		if(pos.x < _PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition.x){ return false;}
		pos = PosInViewSpace(pos);
		return _viewFrameRect.Contains(pos);
	}

	Vector3 _terrainSpeed;
	Vector3 _dispCovered;
	float _distCovered;

	/// <summary>
	/// Each step is velocity times the smoothed delta time. Distance sums the step magnitudes, so
	/// it only grows, while displacement keeps direction.
	/// </summary>
	private void TrackTerrainSpeed(Vector3 pos)
	{
		_terrainSpeed = _PlayerGameObject.GetComponent<PlayerController>()._CurVelocity*GameManager.SmoothDeltaTime;
		_dispCovered += _terrainSpeed;
		_distCovered += _terrainSpeed.magnitude;
	}

	public Vector3 GetTerrainSpeed()
	{
		return _terrainSpeed;
	}

	public Vector3 GetDisplacementCovered()
	{
		return _dispCovered;
	}

	public float GetDistanceCovered()
	{
		return _distCovered;
	}

	public void ResetDistanceCovered()
	{
		_distCovered = 0;
		_dispCovered = Vector3.zero;
	}

	private TerrainFeature[] _startTerrainFeatures;
	private TerrainFeature[] _tutorialFeatures;
	private TerrainFeature[] _movingObstacleTerrain;
	private int _lastMovingObstacleFeature;
	private TerrainFeature[] _wordCollectableTerrain;
	private int _lastWordCollectableTerrain;

	/// <summary>
	/// Shuffles, then sorts by difficulty, so features are grouped by level in random order within
	/// each group. Then it records where each level starts. Example: levels [0,0,1,1,1,2] give
	/// start points {0,2,5}. It reads element 0, so the feature array must not be empty.
	/// </summary>
	private void LoadLevelData()
	{
		TerrainLoader.ClassifyTerrainFeatures();
		_terrainFeatures = TerrainLoader.GetGameTerrainFeatures();

		_terrainFeatures.Shuffle();
		Array.Sort(_terrainFeatures, (TerrainFeature v1, TerrainFeature v2) =>
			{
				int v1DifOrder = (int)v1._diffLevel;
				int v2DiffOrder = (int)v2._diffLevel;
				if (v1DifOrder < v2DiffOrder)
				{
					return -1;
				}
				if (v1DifOrder > v2DiffOrder)
				{
					return 1;
				}
				return 0;
			}
		);

		// Set the Difficulty Levels of the features
		int i = 0;
		DifficultyLevel level = _terrainFeatures[i]._diffLevel;
		_difficultyStartPoints[(int)level] = i;

		for (; i < _terrainFeatures.Length; i++)
		{
			if (_terrainFeatures[i]._diffLevel != level)
			{
				level = _terrainFeatures[i]._diffLevel;
				_difficultyStartPoints[(int)level] = i;
			}
		}
	}

	/// <summary>
	/// Returns a random feature of the given difficulty: Find takes the first match after a
	/// shuffle. The trial-mode start terrain is excluded. Returns null after logging when nothing
	/// matches.
	/// </summary>
	private TerrainFeature GetStartTerrainFeature(DifficultyLevel difficulty)
	{
		if (_startTerrainFeatures == null)
		{
			_startTerrainFeatures = TerrainLoader.GetStartTerrainFeatures();
		}
		_startTerrainFeatures.Shuffle();

		string trialModeTerrainName = GameManager.GetTrialModeStartTerrainName();

		var feature = Array.Find(_startTerrainFeatures, x =>
		{
			if (x._featureName == trialModeTerrainName)
			{
				return false;
			}
			if (x._diffLevel == difficulty)
			{
				return true;
			}
			return false;
		}
		);

		if (feature == null)
		{
			Debug.LogError("No Start Terrain Feature found for Difficulty level: " + difficulty.ToString());
		}

		return feature;
	}

	/// <summary>
	/// Matches only the trial-mode start terrain by name. The shuffle does not change which feature
	/// is found.
	/// </summary>
	private TerrainFeature GetStartTerrainForTrialMode()
	{
		if (_startTerrainFeatures == null)
		{
			_startTerrainFeatures = TerrainLoader.GetStartTerrainFeatures();
		}

		string trialModeTerrainName = GameManager.GetTrialModeStartTerrainName();

		_startTerrainFeatures.Shuffle();

		var feature = Array.Find(_startTerrainFeatures, x =>
		{
			if (x._featureName == trialModeTerrainName)
			{
				return true;
			}
			return false;
		}
		);

		if (feature == null)
		{
			Debug.LogError("No Start Terrain Feature found for Trial Mode");
		}
		return feature;
	}

	/// <summary>
	/// With no tutorial terrains loaded it falls back to a normal start feature. If the named
	/// terrain is absent it returns null, and the repeat-play caller then uses an Easy start
	/// feature.
	/// </summary>
	private TerrainFeature GetTutorialTerrainFeature()
	{
		string targetName = TutorialModeManager.TutorialTerrainName();

		if(_tutorialFeatures == null)
		{
			_tutorialFeatures = TerrainLoader.GetTutorialTerrains();
		}

		if(_tutorialFeatures == null || _tutorialFeatures.Length <= 0)
		{
			return GetStartTerrainFeature(CurrentDifficulty);
		}

		int ind = Array.FindIndex(_tutorialFeatures, x=> 
		{
			if(x._featureName == targetName)
			{
				return true;
			}
			return false;
		}
		);

		if(ind < 0)
		{
			Debug.LogError("Tutorial Start terrain: "+targetName+" not defined in file");
			return null;
		}
		return _tutorialFeatures[ind];

	}

	/// <summary>
	/// Round-robin search that starts one past the last returned index and wraps by setting i to -1
	/// before the next increment. It stops on reaching the last index without rechecking it.
	/// Example: length 3 and last 0 check 1, 2, then stop. The same feature is therefore never
	/// returned twice in a row, and if it is the only match the result is null.
	/// </summary>
	private TerrainFeature GetMovinObstacleFeature(DifficultyLevel difficulty)
	{
		if (_movingObstacleTerrain == null)
		{
			_movingObstacleTerrain = TerrainLoader.GetMovingObstacleTerrainFeatures();
			if (_movingObstacleTerrain != null)
			{
				_movingObstacleTerrain.Shuffle();
				_lastMovingObstacleFeature = 0;
			}
		}

		if (_movingObstacleTerrain == null || _movingObstacleTerrain.Length <= 0)
		{
			Debug.LogError("No Moving Obstcle Terrains Defined");
			return null;
		}

		int i = _lastMovingObstacleFeature;
		while (++i != _lastMovingObstacleFeature)
		{
			if(i >= _movingObstacleTerrain.Length)
			{
				i = -1;
				continue;
			}

			if(_movingObstacleTerrain[i]._diffLevel == difficulty)
			{
				_lastMovingObstacleFeature = i;
				return _movingObstacleTerrain[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Same round-robin search as GetMovinObstacleFeature, over word-collectable terrains.
	/// </summary>
	private TerrainFeature GetTerrainWithWordCollectable(DifficultyLevel difficulty)
	{
		if(_wordCollectableTerrain == null)
		{
			_wordCollectableTerrain = TerrainLoader.GetWordCollectableTerrainFeatures();
			if (_wordCollectableTerrain != null)
			{
				_wordCollectableTerrain.Shuffle();
				_lastWordCollectableTerrain = 0;
			}
		}

		if (_wordCollectableTerrain == null || _wordCollectableTerrain.Length <= 0)
		{
			Debug.LogError("No Word Collectable Terrains Defined");
			return null;
		}

		int i = _lastWordCollectableTerrain;
		while (++i != _lastWordCollectableTerrain)
		{
			if (i >= _wordCollectableTerrain.Length)
			{
				i = -1;
				continue;
			}

			if (_wordCollectableTerrain[i]._diffLevel == difficulty)
			{
				_lastWordCollectableTerrain = i;
				return _wordCollectableTerrain[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The range ends at the next level's start, or at the array length when that start is -1. The
	/// selector cycles within it. Example: starts {0,4,9}, level 1: indices 4 to 8 are returned in
	/// turn, and after 8 it resets to 4.
	/// </summary>
	private TerrainFeature GetTerrainFeature(DifficultyLevel difficulty)
	{
		int endIndex = _terrainFeatures.Length;
		if (((int)difficulty < (TOTAL_DIFFICULTY_LEVELS - 1) ) && _difficultyStartPoints[(int)difficulty + 1] != -1)
		{
			if((int)difficulty < (TOTAL_DIFFICULTY_LEVELS - 1))
			{
				endIndex = _difficultyStartPoints[(int)difficulty + 1];
			}
		}

		if (_featureSelector < _difficultyStartPoints[(int)difficulty] || _featureSelector >= endIndex)
		{
			_featureSelector = _difficultyStartPoints[(int)difficulty];
		}

		return _terrainFeatures[_featureSelector++];
	}

	/// <summary>
	/// Another feature is needed while the wave end is no more than one frame width ahead of the
	/// view origin.
	/// </summary>
	public bool CheckTerrainForAppending()
	{
		if(PosInViewSpace(wave.GetEndPoint()).x > _ViewFrameSize.x)
		{
			// End point is beyond the screen hence don't need to add another terrain belt
			return false;
		}
		return true;
	}

	/// <summary>
	/// Trim once the head is at least one frame width behind the view origin.
	/// </summary>
	private bool CheckTerrainForClipping()
	{
		if(PosInViewSpace(wave.GetHeadPoint()).x > -_ViewFrameSize.x)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// While true, HandleTerrainLoading appends nothing but still trims.
	/// </summary>
	[HideInInspector]
	public bool _overrideTerrainAppending;

	public void OverrideTerrainAppending(bool status)
	{
		_overrideTerrainAppending = status;
	}

	#region TerrainAppendingModes

	/// <summary>
	/// Word-collectable terrain takes priority when letters are ready. Otherwise the ratio table
	/// may pick a moving-obstacle terrain. A regular feature is the fallback. The shared
	/// probability head advances once per call, wrapping at 10.
	/// </summary>
	private TerrainFeature TerrainAppendMode_MostlyRandom()
	{
		TerrainFeature feature = null;

		if (RankAndMissionsHandler.IsReadyForLetterSpawning())
		{
			feature = GetTerrainWithWordCollectable(CurrentDifficulty);
		}
		else if (CheckMovingObstacleTerrainProbability(CurrentDifficulty))
		{
			feature = GetMovinObstacleFeature(CurrentDifficulty);
		}

		if (feature == null)
		{
			feature = GetTerrainFeature(CurrentDifficulty);
		}

		++_movingObstacleProbabilityHead;
		if (_movingObstacleProbabilityHead >= _MO_RATIO_BASE)
		{
			_movingObstacleProbabilityHead = 0;
		}
		return feature;
	}

	private TerrainFeature TerrainAppendMode_LoopablePlaylist()
	{
		TerrainFeature feature = GetNextTerrainFromPlaylist();
		return feature;
	}

	#endregion

	/// <summary>
	/// At most one feature is appended per call, so a wave far short of the frame fills over
	/// several frames.
	/// </summary>
	private void HandleTerrainLoading()
	{
		if (CheckTerrainForAppending() && !_overrideTerrainAppending)
		{
			// Append the terrain based on the terrain Append Mode
			var terrainFeatureHandler = _terrainAppendModeHandlers[(int)_activeTerrainAppendingMode];
			TerrainFeature feature = terrainFeatureHandler();
			AppendTerrain(feature);
		}

		if (CheckTerrainForClipping())
		{
			TrimTerrain();
		}
	}

	/// <summary>
	/// Appends the first feature in the list with the given name. A null list or no match appends
	/// nothing.
	/// </summary>
	public void ForceAppendTerrain(string terrainName, TerrainFeature[] list)
	{
		if (list == null)
		{
			return;
		}

		TerrainFeature feature = Array.Find(list, x=>
			{
				if(x._featureName == terrainName)
				{ 
					return true; 
				}
				return false;
			}
		);

		if(feature == null)
		{
			Debug.LogError("Tutorial Terrain feature not found");
			return;
		}

		AppendTerrain(feature);
	}

	public void ForceAppendTerrain(TerrainFeature feature)
	{
		if (feature == null)
		{
			return;
		}

		AppendTerrain(feature);
	}

	#region Load_Terrains_Control
	/// <summary>
	/// Ratio tables have 10 slots, and the configured ratio is given out of 100.
	/// </summary>
	private const int _MO_RATIO_BASE = 10;
	private const float _MO_PROB_RATIO_BASE = 100f;
	public MovingObstacleTerrainProbability[] _movingObstalceTerrainRatios;
	private Dictionary<DifficultyLevel, int[]> _movingTerrainProbArray;
	private int _movingObstacleProbabilityHead;

	/// <summary>
	/// For each difficulty (the first entry wins), builds 10 slots with Ratio/100*10 ones,
	/// truncated, then shuffles them. Example: ratio 35 gives 3.5, so 3 ones and 7 zeros.
	/// </summary>
	private void InitializeRatioHandlingForMovingObstacleTerrains()
	{
		_movingTerrainProbArray = new Dictionary<DifficultyLevel, int[]>();
		foreach (var mov in _movingObstalceTerrainRatios)
		{
			if (_movingTerrainProbArray.ContainsKey(mov._difficultyLevel))
			{
				continue;
			}

			int[] arr = new int[_MO_RATIO_BASE];
			int enables = (int)((mov._Ratio / _MO_PROB_RATIO_BASE) * _MO_RATIO_BASE);
			for (int i = 0; i < _MO_RATIO_BASE; i++)
			{
				arr[i] = 0;
				if (i < enables)
				{
					arr[i] = 1;
				}
			}
			arr.Shuffle();

			_movingTerrainProbArray.Add(mov._difficultyLevel, arr);
		}
		_movingObstacleProbabilityHead = 0;
	}

	/// <summary>
	/// Reads the slot at the shared head, which MostlyRandom advances per append. Over 10 appends
	/// at one level, exactly that level's quota of slots say yes.
	/// </summary>
	private bool CheckMovingObstacleTerrainProbability(DifficultyLevel level)
	{
		if(_movingTerrainProbArray == null) { return false; }

		if (!_movingTerrainProbArray.ContainsKey(level) || _movingTerrainProbArray[level] == null) { return false; }

		if (_movingTerrainProbArray[level][_movingObstacleProbabilityHead] == 0) { return false; }

		return true;
	}
	#endregion

	#region ShadowMeshHandling
	private const float featureVariationThreshold = 5f;
	/// <summary>
	/// Types listed here are mapped in `_spawnTypeActions`: trees to SpawnShadowTree and others to
	/// SpawnShadowOther. That action then chooses the next spawn type and gap.
	/// </summary>
	public SpawnableObjectType[] _TreeTypes;
	public SpawnableObjectType[] _OtherObjectTypes;
	public float _ShadowObjectSpawnInterval = 10f;
	public float _ShadowObjectSpawnProbability = 0.25f;
	public int _MaxTrees = 10;
	public int _MinTrees = 2;
	[Range(0f, 1f)]
	public float _TipVariation = 0.5f;
	public float _HeightVariation = 2f;
	public float _InterTreeMinDistance = 1f;
	public float _InterTreeMaxDistance = 2f;
	public float _InterObjectMinDistance = 10f;
	public float _InterObjectMaxDistance = 100f;
	private float _MicroSpawnInterval = 10f;
	private bool _startSceneShadowConfig;
	private float _lastSpawnDist;

	int _NumberoOfTrees;
	int _nextShadowObjectInd;
	SpawnableObjectType _nextShadowObject;
	Dictionary<SpawnableObjectType, Action<SpawnableObject>> _spawnTypeActions
		= new Dictionary<SpawnableObjectType, Action<SpawnableObject>>();

	/// <summary>
	/// Rebuilds the type-to-action map, shuffles the other types and starts a tree cluster. The
	/// flag makes the next UpdateShadowMesh place the preset start trees.
	/// </summary>
	private void InitializeShadowMesh()
	{
		_shadowMesh.InitializeMesh(false); 
		_NumberoOfTrees = 0;
		_MicroSpawnInterval = 10.0f;
		_nextShadowObjectInd = 0;
		_lastSpawnDist = 0;

		for(int i = 0; i < _TreeTypes.Length; i++)
		{
			_spawnTypeActions[_TreeTypes[i]] = SpawnShadowTree;
		}

		for(int i = 0; i < _OtherObjectTypes.Length; i++)
		{
			_spawnTypeActions[_OtherObjectTypes[i]] = SpawnShadowOther;
		}

		_OtherObjectTypes.Shuffle();
		StartTrees();

		_startSceneShadowConfig = true;
	}

	/// <summary>
	/// Places the first tree type at every vertex whose fraction of the mesh width lies between 0.3
	/// and 0.4. With 100 vertices that is indices 30 to 40. Each tree is lowered by up to
	/// `_HeightVariation` and tilted. The flag is then cleared, so this runs once per
	/// initialization.
	/// </summary>
	private void PopulateStartSceneShadowObjects()
	{
		float presetDist = 0;
		for(int i = _shadowMesh._NumberOfVertsX; i > 0; i--)
		{
			presetDist = 1.0f * i/_shadowMesh._NumberOfVertsX;
			if(presetDist > 0.4f){ continue; }
			if(presetDist < 0.3f){ continue; }

			SpawnableObject obj = SpawnObjectOnShadowMesh(_TreeTypes[0], i);
			Vector3 pos = obj.RawVirtualPosition;
			pos.y += UnityEngine.Random.Range(-_HeightVariation, 0);
			obj.RawVirtualPosition = pos;

			Vector3 up = obj.transform.up;
			up.x += UnityEngine.Random.Range(-_TipVariation, _TipVariation);
			obj.transform.up = up;
		}

		_startSceneShadowConfig = false;
	}

	/// <summary>
	/// Varies height and tilt, then decides the next spawn. The post-decrement means a cluster
	/// started with count N yields N+1 trees, spaced by the tree gap, before switching to another
	/// object type.
	/// </summary>
	private void SpawnShadowTree(SpawnableObject obj)
	{
		Vector3 pos = obj.RawVirtualPosition;
		pos.y += UnityEngine.Random.Range(-_HeightVariation, 0);
		obj.RawVirtualPosition = pos;

		Vector3 up = obj.transform.up;
		up.x += UnityEngine.Random.Range(-_TipVariation, _TipVariation);
		obj.transform.up = up;

		if (_NumberoOfTrees-- > 0)
		{
			_MicroSpawnInterval = UnityEngine.Random.Range(_InterTreeMinDistance, _InterTreeMaxDistance);
			_nextShadowObject = _TreeTypes[UnityEngine.Random.Range(0, _TreeTypes.Length)];
		}
		else
		{
			CreateNextSpawnType();
		}
	}

	/// <summary>
	/// Gives a long gap before the next non-tree object. The index is pre-incremented, so the pick
	/// after initialization is index 1. On wrapping it reshuffles and skips index 0 when that
	/// equals the current `_nextShadowObject`.
	/// </summary>
	private void CreateNextSpawnType()
	{
		_MicroSpawnInterval = UnityEngine.Random.Range(_InterObjectMinDistance, _InterObjectMaxDistance);

		_nextShadowObjectInd++;
		if (_nextShadowObjectInd >= _OtherObjectTypes.Length)
		{
			_OtherObjectTypes.Shuffle();
			_nextShadowObjectInd = 0;
			if (_OtherObjectTypes[_nextShadowObjectInd] == _nextShadowObject && _OtherObjectTypes.Length > 1)
			{
				_nextShadowObjectInd++;
			}
		}
		_nextShadowObject = _OtherObjectTypes[_nextShadowObjectInd];
	}

	/// <summary>
	/// After any non-tree object, a new tree cluster starts.
	/// </summary>
	private void SpawnShadowOther(SpawnableObject obj)
	{
		StartTrees();
	}

	private void StartTrees()
	{
		// The integer Random.Range excludes its maximum, so +1 makes `_MaxTrees` reachable.
		_NumberoOfTrees = UnityEngine.Random.Range(_MinTrees, _MaxTrees + 1);
		_nextShadowObject = _TreeTypes[UnityEngine.Random.Range(0, _TreeTypes.Length)];
	}

	/// <summary>
	/// Spawns at the rightmost shadow vertex whenever horizontal displacement since the last spawn
	/// exceeds the current gap. Example: last spawn at 100, gap 1.5, now 101.6, so it spawns. The
	/// action invoked sets the next type and gap.
	/// </summary>
	private void UpdateShadowMesh()
	{
		SetShadowPosition(_PlayerGameObject.GetComponent<PlayerController>()._VirtualSpacePosition - _Offset);
		_shadowMesh.UpdateMesh();
		if (_startSceneShadowConfig)
		{
			PopulateStartSceneShadowObjects();
		}

		float pos = GetDisplacementCovered().x;
		if (pos - _lastSpawnDist > _MicroSpawnInterval)
		{
			_spawnTypeActions[_nextShadowObject](SpawnObjectOnShadowMesh(_nextShadowObject, _shadowMesh._NumberOfVertsX));
			_lastSpawnDist = pos;
		}
	}

	public Vector3 _center = new Vector3();
	private void SetShadowPosition(Vector3 pos)
	{
		ShadowMeshCalculationUtil.RebuildShadowMesh(_terrainSections, _shadowPointOffset, _shadowOffset, _terrainMesh, _shadowMesh, wave, pos);
	}

	/// <summary>
	/// Inverse of VirtualShadowPosToViewPos: adds the shadow offset and then `_position`.
	/// </summary>
	public Vector3 ViewPosToVirtualShadowPos(Vector3 pos)
	{
		pos.x += _shadowOffset.x;
		pos.y += _shadowOffset.y;
		pos += _position;
		return pos;
	}

	public Vector3 VirtualShadowPosToViewPos(Vector3 pos)
	{
		pos -= _position;
		pos.y -= _shadowOffset.y;
		pos.x -= _shadowOffset.x;
		return pos;
	}

	/// <summary>
	/// Depth is fixed at 20. Scale is divided by `_shadowScale.x` and multiplied by the object's
	/// shadow scale. Objects that orient to the terrain face the perpendicular of the segment from
	/// vertex ind-1 to ind, so ind must be at least 1.
	/// </summary>
	private SpawnableObject SpawnObjectOnShadowMesh(SpawnableObjectType type, int ind)
	{
		Vector3 pos = _shadowMesh.GetMeshPoint(ind);
		pos = ViewPosToVirtualShadowPos(pos);
		pos.x += _shadowObjectOffset.x;
		pos.y += _shadowObjectOffset.y;
		pos.z = 20.0f;

		SpawnableObject obj = _spawnObjectHandler.AddSpawnableObjectForShadow(type, pos);
		obj.transform.localScale = obj.transform.localScale/_shadowScale.x*obj._ShadowScale;

		if (obj._OrientToTerrain)
		{
			Vector3 ppos = _shadowMesh.GetMeshPoint(ind - 1);
			ppos = ViewPosToVirtualShadowPos(ppos);
			ppos = pos - ppos;
			Vector2 norm = ((Vector2)ppos).RightPerpendicular();
			obj.transform.up = norm.normalized;
		}
		else
		{
			obj.transform.up = Vector3.up;
		}

		obj.SetOnShadowTerrain(true);
		return obj;
	}

	private enum FEATURE_TYPE {NONE, FLAT, SLANT}
	private FEATURE_TYPE DetermineShadowFeature()
	{
		int ind = _shadowMesh._NumberOfVertsX;
		int unit = 5;
		Vector3 pos = _shadowMesh.GetMeshPoint(ind);
		Vector3 cov = _shadowMesh.GetMeshPoint(ind - unit) - pos;
		if(cov.x > -1)
		{
			return FEATURE_TYPE.NONE;
		}

		Vector3 mainDir = cov.normalized;
		while(unit-- > 1)
		{
			Vector3 dir = _shadowMesh.GetMeshPoint(ind - unit) - pos;
			float err = Mathf.Abs(dir.x * mainDir.y - dir.y * mainDir.x);
			if(err > 5)
			{
				return FEATURE_TYPE.NONE;
			}
		}

		if(Mathf.Abs(cov.y / cov.x) < 0.5f)
		{
			return FEATURE_TYPE.FLAT;
		}

		return FEATURE_TYPE.SLANT;
	}
	#endregion

	#region Milestone_Handling
	/// <summary>
	/// Milestone distances, compared in order against distance covered.
	/// </summary>
	public int[] _Milestones;
	private int _currentMilestone;

	private void InitMilestone()
	{
		_currentMilestone = 0;
	}

	/// <summary>
	/// Once the next milestone distance is reached, it tries each frame to convert the next marker.
	/// The index advances only after a successful conversion.
	/// </summary>
	private void CheckForMilestone()
	{
		if (_Milestones.Length > 0 && _currentMilestone < _Milestones.Length)
		{
			if (_distCovered < _Milestones[_currentMilestone])
			{
				// Not in vicinity
				return;
			}

			if (SpawnMilestoneObject())
			{
				_currentMilestone++;
			}
		}
	}

	/// <summary>
	/// Replaces the next candidate marker with a Milestone object at the same virtual position and
	/// removes the old one. Returns false when no marker exists yet.
	/// </summary>
	private bool SpawnMilestoneObject()
	{
		SpawnableObject oldObj = _spawnObjectHandler.FindNextMilestoneMarker();

		if (oldObj == null)
			return false;


		// Potential object
		SpawnableObject milestoneObj = _spawnObjectHandler.AddSpawnableObject(SpawnableObjectType.Milestone, oldObj.GetVirtualPosition());
		oldObj.Remove();

		milestoneObj.IsPossibleMilestone = false;

		// Set the milestone distance;
		Milestone milestone = milestoneObj.GetComponentInChildren<Milestone>();
		if(milestone != null)
		{
			milestone.SetMilestoneDistance(_Milestones[_currentMilestone]);
		}

		return true;
	}

	/// <summary>
	/// Same condition CheckForMilestone uses. MilestoneSpawned advances the index for callers that
	/// place milestones themselves.
	/// </summary>
	public bool ShouldSpawnMilestone()
	{
		if (_Milestones.Length > 0 && _currentMilestone < _Milestones.Length && _distCovered >= _Milestones[_currentMilestone])
		{
			return true;
		}
		return false;
	}

	public void MilestoneSpawned()
	{
		if (_currentMilestone < _Milestones.Length)
		{
			_currentMilestone++;
		}
	}
	#endregion

	#region Edge Handling

	private struct Edge2DInfo
	{
		public Vector2 left;
		public Vector2 right;
		public SpawnableObjectType type;
	}

	/// <summary>
	/// Fixed capacity of 16, allocated once and reused across runs. Only the counters are reset
	/// here.
	/// </summary>
	private void InitializePlatformPhysicsSystems()
	{
		if (_edgesInPlay == null)
		{
			_edgesInPlay = new Edge2DInfo[16];
		}
		_currentEdge = -1;
		_nextEdgeSlot = 0;
	}

	/// <summary>
	/// Returns the slot used, or -1 when all 16 slots are taken.
	/// </summary>
	public int RegisterEdge(Vector2 start, Vector2 end, SpawnableObjectType type)
	{
		if (_nextEdgeSlot >= _edgesInPlay.Length)
		{
			return -1;
		}

		_edgesInPlay[_nextEdgeSlot].left = start;
		_edgesInPlay[_nextEdgeSlot].right = end;
		_edgesInPlay[_nextEdgeSlot].type = type;
		return _nextEdgeSlot++;
	}

	/// <summary>
	/// Swap-remove: the edge in the last used slot moves into `index`. An index held for that last
	/// edge then names a different slot.
	/// </summary>
	public void DeRegisterEdge(int index)
	{
		if (_nextEdgeSlot <= 0)
		{
			return;
		}

		_nextEdgeSlot--;
		_edgesInPlay[index] = _edgesInPlay[_nextEdgeSlot];
	}

	Edge2DInfo[] _edgesInPlay;
	int _currentEdge;
	int _nextEdgeSlot;

	/// <summary>
	/// Considers edges that start at or before the player's x and whose left end is at most 1 above
	/// the player. Among them it picks the one with the highest right-end y. An edge that ends
	/// behind the player is removed first.
	/// </summary>
	private void UpdateCurrentPlayerEdge(Vector3 playerPosition)
	{
		_currentEdge = -1;
		float ytop = Mathf.NegativeInfinity;
		for (int i = 0; i < _nextEdgeSlot; i++)
		{
			if (_edgesInPlay[i].right.x < playerPosition.x)
			{
				DeRegisterEdge(i);
			}

			if(_edgesInPlay[i].left.x > playerPosition.x)
			{
				continue;
			}

			if(_edgesInPlay[i].left.y > playerPosition.y + 1.0f)
			{
				continue;
			}

			if(_edgesInPlay[i].right.y > ytop)
			{
				ytop = _edgesInPlay[i].right.y;
				_currentEdge = i;
			}
		}
	}

	public SpawnableObjectType GetCurrentEdgeType()
	{
		if(_currentEdge < 0)
		{
			return SpawnableObjectType.None;
		}
		return _edgesInPlay[_currentEdge].type;
	}

	/// <summary>
	/// Projects `pos` onto the current edge. Example: left (0,0), right (4,2), x=1 gives y=0.5 and
	/// normal (-2,4) normalized. Vertical edges and x outside the span fail.
	/// </summary>
	private bool GetEdgeCollisionAndNormal(Vector3 pos, ref Vector3 collPos, ref Vector3 collNormal)
	{
		if(_currentEdge < 0)
		{
			return false;
		}

		Edge2DInfo info = _edgesInPlay[_currentEdge];
		Vector3 covector = info.right - info.left;

		if(covector.x == 0)
		{
			return false;
		}

		float ax = pos.x - info.left.x;

		if(ax < 0.0f || ax > covector.x)
		{
			return false;
		}

		float grad = covector.y/covector.x;
		collPos.x = pos.x;
		collPos.y = info.left.y + grad*ax;
		collPos.z = pos.z;

		collNormal.x = -covector.y;
		collNormal.y = covector.x;
		collNormal.z = 0.0f;
		collNormal.Normalize();

		return true;
	}
	#endregion

	#region Custom_Play_List

	/// <summary>
	/// Resolves every name through TerrainLoader, restarts the terrain from the start feature, then
	/// appends the playlist in order, looping. An empty or null list changes nothing.
	/// </summary>
	public void LoadTerrainsFromPlayList(string startTerrain, string[] playTerrains)
	{
		if(playTerrains == null || playTerrains.Length <= 0)
		{
			return;
		}

		_plPlayTerrains = null;
		_plStartTerrain = null;

		_plPlayTerrains = new TerrainFeature[playTerrains.Length];
		for (int i = 0; i < playTerrains.Length; i++)
		{
			_plPlayTerrains[i] = TerrainLoader.GetTerrainFeature(playTerrains[i]);
		}

		_plStartTerrain = TerrainLoader.GetTerrainFeature(startTerrain);

		ReInitializeWithTerrain(_plStartTerrain);

		_plHeadPosition = 0;

		if(_activeTerrainAppendingMode != TerrainAppendingMode.Loopable_Playlist)
		{
			SetTerrainAppendMode(TerrainAppendingMode.Loopable_Playlist);
		}
	}

	private TerrainFeature _plStartTerrain;
	private TerrainFeature[] _plPlayTerrains;
	private int _plHeadPosition;

	/// <summary>
	/// Wraps to the first entry after the last, so the playlist repeats.
	/// </summary>
	private TerrainFeature GetNextTerrainFromPlaylist()
	{
		if(_plHeadPosition >= _plPlayTerrains.Length)
		{
			_plHeadPosition = 0;
		}

		return _plPlayTerrains[_plHeadPosition++];
	}
	#endregion

	public void SetTerrainAppendMode(TerrainAppendingMode mode)
	{
		_activeTerrainAppendingMode = mode;
	}

	public Vector2 _FrameSizeMultiplier;

	/// <summary>
	/// When the debug flag is on, shows the current feature's name, its difficulty and the integer
	/// distance near the bottom-left.
	/// </summary>
	private void OnGUI()
	{
		if (!_ShowTerrainDebugInfo) { return; }

		if(_tFeatureInfo != null && _tFeatureInfo.Count > 0)
		{
			Rect rect = new Rect(5, (float)(CameraAssistant.GameCamera().pixelHeight - 60), 200.0f, 20.0f);
			GUI.color = Color.black;
			GUI.Label(rect, string.Empty + _tFeatureInfo[0]._feature._featureName);
			rect.y += 15.0f;
			GUI.Label(rect, string.Empty + _tFeatureInfo[0]._feature._diffLevel.ToString());
			rect.y += 15.0f;
			GUI.Label(rect, "Dist: " + ((int)_distCovered).ToString());
		}
	}

	public bool _ShowTerrainDebugInfo;

	/// <summary>
	/// The front of `_tFeatureInfo` is the feature the player is on, as kept by UpdateTInfo.
	/// </summary>
	public string CurrentTerrainName()
	{
		if (_tFeatureInfo != null && _tFeatureInfo.Count > 0)
		{
			return _tFeatureInfo[0]._feature._featureName;
		}
		return "unnamed_terrain";
	}
}
