/*
 * Keeps a reusable set of inactive GameObjects for each PoolType, built from an inspector list in
 * Awake. Spawn hands out the oldest buffered instance, or a fresh instance once that list is
 * empty. Recycle deactivates an object, parents it under this manager and appends it to the list.
 * Awake must run before any other call, because it fills both dictionaries and sets the static
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    /// <summary>
    /// One inspector entry: buffer is how many copies of prefabObject Awake creates up front, and
    /// zero creates none but still registers the type.
    /// </summary>
    [System.Serializable]
    public class PoolData
    {
        public PoolManager.PoolType type;
        public GameObject prefabObject;
        public int buffer;
    }
    public enum PoolType
    {
        USER_SONG_DISPLAY = 0,
        DISPLAY_OBJECT_BUTTON,
        SONG_INFO_DISPLAY,
        HORIZONTAL_HEADER_DISPLAY,
        VERTICAL_HEADER_DISPLAY,
        SONG_REQUEST_DISPLAY,
        LESSON_BUTTON_DISPLAY,
        SHOW_MORE_OR_LESS_BUTTON,
        TOPIC_COLOR_BLOCK,
        TOPIC_PREFAB,
        STATS_SLIDER_BLOCK,
        DISPLAY_OBJECT_TEXT,
        CLASS_INFO_DISPLAY,
        TOPIC_DISPLAY_BUTTON,
        LANGUAGE_BUTTON,
        GENRE_DISPLAY_OBJECT_BUTTON,        
        GENRE_HORIZONTAL_HEADER_DISPLAY,
        ALBUM_BUTTON_DISPLAY,
        ALBUM_TRACK_DISPLAY,
        ALBUM_INFO_DISPLAY,
        ALBUM_HOME_DISPLAY,
        HORIZONTAL_HEADER_DISPLAY_LARGE,
        SONG_INFO_DISPLAY_LARGE,
        SUBSCRIPTION_PURCHASE_BUTTON,
        CLASS_PRODUCER_INFO_DISPLAY,
        PRODUCER_INFO,
        CLASS_TITLE,
        VIDEO,
    }

    /// <summary>
    /// Each Awake sets this, so with several managers the last one to wake is the one that instance
    /// returns.
    /// </summary>
    private static PoolManager _instance;

    public static PoolManager instance { get { return _instance; } }

    [SerializeField]
    private List<PoolData> _poolData;
    /// <summary>
    /// Both dictionaries get their keys together in Awake, so the ContainsKey checks on the buffer
    /// dictionary also guard lookups here. A PoolType listed twice in _poolData makes
    /// Dictionary.Add throw.
    /// </summary>
    private Dictionary<PoolType, PoolData> _dictPoolDataByPollType;
    private Dictionary<PoolType, List<GameObject>> _dictListOfBufferedObjectsByPollType;

    public void Awake()
    {
        _instance = this;

        _dictPoolDataByPollType = new Dictionary<PoolType, PoolData>();
        _dictListOfBufferedObjectsByPollType = new Dictionary<PoolType, List<GameObject>>();

        for (int i = 0; i < _poolData.Count; i++)
        {
            _dictPoolDataByPollType.Add(_poolData[i].type, _poolData[i]);            
            _dictListOfBufferedObjectsByPollType.Add(_poolData[i].type, new List<GameObject>());

            for (int j = 0; j < _poolData[i].buffer; j++)
            {
                Transform _transform = Instantiate(_poolData[i].prefabObject).transform;
                // Buffered copies are parked far away and deactivated before being parented under
                // the manager.
                _transform.localPosition = new Vector3(-1000f, -1000f, -1000f);
                _transform.localRotation = Quaternion.identity;
                _transform.gameObject.SetActive(false);                
                _transform.SetParent(transform);

                _dictListOfBufferedObjectsByPollType[_poolData[i].type].Add(_transform.gameObject);
            }
        }
    }

    public GameObject GetPrefab(PoolType p_poolType)
    {
        if (!_dictListOfBufferedObjectsByPollType.ContainsKey(p_poolType))
        {
            Debug.LogError("Pool Manager Does not Contain: " + p_poolType);
            return null;
        }

        return _dictPoolDataByPollType[p_poolType].prefabObject;
    }

    public GameObject Spawn(PoolType p_poolType)
    {
        GameObject _gameObject = null;

        if (!_dictListOfBufferedObjectsByPollType.ContainsKey(p_poolType))
        {
            Debug.LogError("Pool Manager Does not Contain: " + p_poolType);
            return null;
        }

        // Takes from the front, so objects come out in the order they were buffered or recycled.
        // SetParent(null) then moves the object to the scene root.
        if (_dictListOfBufferedObjectsByPollType[p_poolType].Count > 0)
        {
            _gameObject = _dictListOfBufferedObjectsByPollType[p_poolType][0];
            _dictListOfBufferedObjectsByPollType[p_poolType].RemoveAt(0);
            _gameObject.transform.SetParent(null);
            _gameObject.SetActive(true);
        }
        else
        {
            // An empty list is not an error: a new instance is made, and it joins this list only
            // if it is later passed to Recycle.
            _gameObject = GameObject.Instantiate(_dictPoolDataByPollType[p_poolType].prefabObject) as GameObject;
        }

        return _gameObject;
    }

    public void Recycle(PoolType p_poolType, GameObject p_gameObject)
    {
        if (!_dictListOfBufferedObjectsByPollType.ContainsKey(p_poolType))
        {
            Debug.LogError("Pool Manager Does not Contain: " + p_poolType);
            return;
        }

        _dictListOfBufferedObjectsByPollType[p_poolType].Add(p_gameObject);
        p_gameObject.transform.SetParent(transform);
        // Recycled objects sit at the manager's local origin, unlike the buffered ones from Awake
        // at -1000.
        p_gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
        p_gameObject.transform.localRotation = Quaternion.identity;
        p_gameObject.SetActive(false);
    }

    /// <summary>
    /// Grows a type's buffer by p_numberOfObjects. The type must come from _poolData, since this
    /// method does no ContainsKey check.
    /// </summary>
    public void AddObjectToPool(PoolType p_poolType, int p_numberOfObjects)
    {
        for (int j = 0; j < p_numberOfObjects; j++)
        {
            Transform _transform = Instantiate(_dictPoolDataByPollType[p_poolType].prefabObject).transform;
            _transform.SetParent(transform);
            _transform.localPosition = new Vector3(-1000f, -1000f, -1000f);
            _transform.localRotation = Quaternion.identity;
            _transform.gameObject.SetActive(false);

            _dictListOfBufferedObjectsByPollType[p_poolType].Add(_transform.gameObject);
        }
    }
}
