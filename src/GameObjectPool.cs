/*
 * Lends out inactive copies of one reference object from a growable array and takes them back, so
 * objects are reused rather than re-instantiated. Slots 0 to _lastObjInd count as in use.
 * Releasing an object deactivates it, calls Swap with its index and _lastObjInd, then lowers that
 * boundary. Slots are instantiated only on first request.
 */
using UnityEngine;

public class GameObjectPool {
  const int DEFAULT_POOL_SIZE = 8;

  private GameObject[] _pool;
  private GameObject _refObject;
  /// <summary>
  /// The value -1 means nothing is lent out; GetGameObject increments first, so the first call
  /// takes slot 0.
  /// </summary>
  private int _lastObjInd = -1;

  public GameObjectPool(GameObject refObj, int poolSize = DEFAULT_POOL_SIZE) {
    _refObject = refObj;
    _pool = new GameObject[poolSize];
    _lastObjInd = -1;
  }

  private GameObject GetOrCreateAt(int i) {
    if (_pool[i] == null) {
      _pool[i] = MonoBehaviour.Instantiate(_refObject);
      _pool[i].SetActive(false);
    }
    return _pool[i];
  }

  public void ResetPool() {
    for (int i = 0; i < _pool.Length; i++) {
      if (_pool[i] != null) {
        _pool[i].SetActive(false);
      }
    }
    _lastObjInd = -1;
  }

  public void DisposePool() {
    if (_pool == null || _pool.Length <= 0) {
      return;
    }
    for (int i = 0; i < _pool.Length; i++) {
      ReleaseGameObject(_pool[i]);
      MonoBehaviour.Destroy(_pool[i]);
      _pool[i] = null;
    }
    _pool = null;
  }

  public GameObject GetGameObject() {
    _lastObjInd++;
    if (_lastObjInd >= _pool.Length) {
      _pool = IncreasePool();
    }
    GetOrCreateAt(_lastObjInd).SetActive(true);
    return GetOrCreateAt(_lastObjInd);
  }

  private GameObject[] IncreasePool() {
    // The array doubles, so a pool of 8 grows to 16 when a ninth object is requested.
    GameObject[] tmpList = new GameObject[_pool.Length * 2];
    for (int i = 0; i < _pool.Length; i++) {
      tmpList[i] = _pool[i];
    }
    return tmpList;
  }

  public void ReleaseGameObject(GameObject obj) {
    if (obj == null || !obj.activeSelf) {
      return;
    }

    int objInd = FindInPool(obj);
    if (objInd < 0) {
      return;
    }

    _pool[objInd].SetActive(false);
    _pool.Swap(objInd, _lastObjInd);
    _lastObjInd--;
  }

  private int FindInPool(GameObject obj) {
    for (int i = 0; i < _pool.Length; i++) {
      if (_pool[i] == obj) {
        return i;
      }
    }
    return -1;
  }
}
