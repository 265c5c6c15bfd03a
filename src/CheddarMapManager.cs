/*
 * Tracks how much of the current scene's map has been revealed, storing one alpha per vertex of a
 * shared mesh in that mesh's vertex colours. SetUp picks the CheddarMapData whose build index
 * matches the active scene and loads its alphas. Each Update moves a player reference across the
 * map and writes its map-local position to the UI manager's static center. Update then either
 * finishes a running CheddarMapJob or, once m_delay has passed, starts a new one on native copies
 * of the arrays. On a scene change, the job is stopped, the old map's alphas are stored and its
 * markers hidden, and then SetUp runs again. Save and load copy the alphas and markers to and from
 * SaveManager.activeLevelData.
 */
using System.Collections.Generic;
using UnityEngine;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class CheddarMapManager : Singleton<CheddarMapManager>
{
    /// <summary>
    /// This stays null until an entry matches the active scene, and most methods return early while
    /// it is null.
    /// </summary>
    public CheddarMapData _currentMapData { get; private set; }

    [SerializeField] private List<CheddarMapData> m_mapData = new();

    [SerializeField] private Transform m_playerReference;
    [SerializeField] private Transform m_map;
    [SerializeField] private Mesh m_mesh;
    [SerializeField] private MeshRenderer m_mapRend;

    [SerializeField] private float m_delay = .2f;

	private Transform _player;

	/// <summary>
	/// These managed arrays hold the lasting state. The native arrays exist only from InitiateJob
	/// until FinishJob or Dispose.
	/// </summary>
	private VertsData[] _vertsData;
	private NativeArray<VertsData> _tempVertsData;

	private Color[] _vertexColors;
	private NativeArray<Color> _tempVertsColor;

    private int _vertsDataLength;
    private float _timeSinceLastCheck;
    private int _currentSceneIndex;

    private Vector2 _playerRefPos2D = new(0, 0);
	private Vector3 _relativePosAdjusted = new(0, 0, 0);

    private Vector2 _vertPos2D = new(0, 0);
    private Vector3 _vertWorldPos;

    private CheddarMapJob _job;
    private JobHandle _jobHandle;
    private bool _jobStarted;

	#region VertexData
	public struct VertsData
    {
        /// <summary>
        /// This alpha is written into the vertex colour's alpha by UpdateVariables and by the job.
        /// </summary>
        public float alpha { get; private set; }
        /// <summary>
        /// This is the vertex's world position, with world x in x and world z in y.
        /// </summary>
        public Vector2 pos { get; private set; }

        public VertsData(float vertAlpha, Vector2 vertPos)
        {
            alpha = vertAlpha;
            pos = vertPos;
        }
        
        /// <summary>
        /// This changes the struct in place, so callers that hold a copy have to store it back.
        /// </summary>
        public void UpdateVertAlpha(float val) => alpha = val;
	}
    #endregion

    #region Start, Awake and OnDestroy methods
    protected override void Awake()
    {
        base.Awake();
        // A duplicate instance returns here without subscribing to any event or running SetUp.
        if (Instance != this) return;

        SceneManager.activeSceneChanged += SceneChange;
        EventHandler.SaveMiscLevelInfo += SaveMap;
        EventHandler.LoadMiscLevelInfo += LoadMap;

        SetUp();
	}

	void Start()
	{
		_player = Singleton<Player>.Instance.transform;
        // Without a player or map data for this scene, the map is not centred.
        if (_player == null || _currentMapData == null) return;

        TranslatePlayerPosToMap();
        DefinePlayerMapPosAsMapCenter();

        CheddarMapUIManager.centralizing = true;
	}

	void SceneChange(Scene scene1, Scene scene2)
    {
        // The running job is completed and its arrays are disposed before the shared arrays are
        // reused for the next map.
        Dispose();

		// At this point _currentMapData still belongs to the previous scene, so its alphas are
		// stored and its markers hidden before SetUp replaces it.
		if (_currentMapData != null)
		{
			StoreMapAlphas();
			UpdateMarkers(false);
		}
		SetUp();

		// Build index 2 is excluded here, and also in Update.
		if (_player == null || _currentMapData == null || _currentSceneIndex == 2) return;

		TranslatePlayerPosToMap();
		DefinePlayerMapPosAsMapCenter();

		CheddarMapUIManager.centralizing = true;
	}

    void StoreMapAlphas()
    {
		for (int i = 0; i < _vertsDataLength; i++)
		{
			_currentMapData.SetAlphaVal(i, _vertsData[i].alpha);
		}
	}

	void SaveMap()
	{
		// When there is no map data, ?. yields null, which never equals an int, so nothing is
		// saved. Nothing is saved either when the data belongs to another scene.
		if (_currentMapData?.MapBuildIndex != _currentSceneIndex) return;

		StoreMapAlphas();
		// The array is cloned so that later reveal progress does not change the saved level data.
		SaveManager.activeLevelData.mapAlphas = (float[])_currentMapData.alphas.Clone();
		// Each marker is saved as x, y, the index of its first active type (-1 if none is active)
		// and the current map width, which Load uses to rescale the position.
		SaveManager.activeLevelData.mapMarkers = _currentMapData.PlacedMapMarkers.ConvertAll(m => (m.anchoredPosition.x, m.anchoredPosition.y,
			m.GetComponent<CheddarMapMarkerToggle>().MarkerTypes.FindIndex(t => t.activeSelf), CheddarMapUIManager.Instance.MapRawImage.sizeDelta.x));
	}

	void LoadMap()
	{
		LevelData level = SaveManager.activeLevelData;
		if (_currentMapData?.MapBuildIndex != _currentSceneIndex || level.mapAlphas == null) return;

		// The running job's results are thrown away here, so it cannot overwrite the loaded
		// alphas.
		Dispose();
		// CopyTo needs alphas to be allocated already and at least as long as the saved array.
		level.mapAlphas.CopyTo(_currentMapData.alphas, 0);
		UpdateVariables(true);

		// The current markers are destroyed and the list is cleared, so only the saved markers
		// remain.
		foreach (RectTransform marker in _currentMapData.PlacedMapMarkers) Destroy(marker.gameObject);
		_currentMapData.PlacedMapMarkers.Clear();
		foreach (var saved in level.mapMarkers)
		{
			RectTransform marker = Instantiate(CheddarMapUIManager.Instance.MarkerPrefab, CheddarMapUIManager.Instance.MapRawImage);
			marker.anchoredPosition = new Vector2(saved.x, saved.y);
			marker.GetComponent<CheddarMapMarkerToggle>().Load(saved.type, saved.mapSize);
			_currentMapData.AddNewMarker(marker);
		}
	}

    void SetUp()
    {
        if (m_mesh == null || m_mapRend == null) return;

		// The arrays are sized once from the mesh's vertex count and reused for every map, so
		// every map shares that count.
		if (_vertsData == null)
		{
			_vertsDataLength = m_mesh.vertices.Length;
			_vertsData = new VertsData[_vertsDataLength];
		}
		if (_vertexColors == null) _vertexColors = new Color[_vertsDataLength];

		_currentSceneIndex = SceneManager.GetActiveScene().buildIndex;

		foreach (CheddarMapData mapData in m_mapData)
		{
			if (mapData.MapBuildIndex == _currentSceneIndex)
			{
				_currentMapData = mapData;
				m_mapRend.sharedMaterial = _currentMapData.MapMaterial;

				UpdateMarkers(true);
				// On the first visit alphas is null, so UpdateVariables creates it filled with
				// zeros. On a later visit the stored alphas are used.
				UpdateVariables(mapData.alphas != null);
				break;
			}
		}
	}

	void UpdateMarkers(bool active)
	{
		if (_currentMapData.PlacedMapMarkers.Count > 0)
		{
			foreach (RectTransform marker in _currentMapData.PlacedMapMarkers)
			{
				marker.gameObject.SetActive(active);
			}
		}
	}

	/// <summary>
	/// Builds a new job that holds the current radius, then rebuilds each vertex's world x,z
	/// through m_map. For example, a vertex that maps to world (3, 0.5, -2) gets pos (3, -2).
	/// </summary>
	void UpdateVariables(bool hasalphas)
	{
		_job = new()
		{
			radius = _currentMapData.Radius
        };

        if (!hasalphas) _currentMapData.SetAlphaArray(_vertsDataLength);
		for (int i = 0; i < _vertsDataLength; i++)
		{
			_vertWorldPos = m_map.TransformPoint(m_mesh.vertices[i]);
			_vertPos2D.x = _vertWorldPos.x;
			_vertPos2D.y = _vertWorldPos.z;

            if (!hasalphas)
            {
				_vertsData[i] = new(0, _vertPos2D);
                _currentMapData.SetAlphaVal(i, 0);
            }
            else
            {
				_vertsData[i] = new(_currentMapData.alphas[i], _vertPos2D);
			}

			_vertexColors[i].a = _vertsData[i].alpha;
		}
		// The mesh colours are changed only by assigning the array, not by editing _vertexColors.
		m_mesh.colors = _vertexColors;
	}
	#endregion

    void Update()
    {
        if (_currentMapData == null || _currentSceneIndex == 2) return;

		TranslatePlayerPosToMap();
        DefinePlayerMapPosAsMapCenter();

        // I need to do this coz of possibly off sync jobs, done this way since it wont require checking lenght of array every tick.

        if (_jobStarted)
        {
            // While a job is running, no new job starts. FinishJob resets the timer, so the next
            // job begins at least m_delay later.
            if (_jobHandle.IsCompleted)
            {
                FinishJob();
            }
            return;
        }

        _timeSinceLastCheck += Time.deltaTime;
        if (_timeSinceLastCheck < m_delay || _vertsData == null) return;
        InitiateJob();
    }

    void TranslatePlayerPosToMap()
    {
		// This is how we prevent miss translations if the map is not flat, although it can be done if there was a way to get the mapreferences local position to normalized values or something with 1 as max and 0 as min.
		_relativePosAdjusted = (_player.position - _currentMapData.CenterPos) * .004f;
		// Only x and z follow the player, and the reference keeps its own local height. For
		// example, a player at (250, 10, -100) with the centre at the origin gives x = 1 and z =
		// -0.4.
		_relativePosAdjusted.y = m_playerReference.localPosition.y;
		m_playerReference.localPosition = _relativePosAdjusted;
	}

	void DefinePlayerMapPosAsMapCenter()
	{
		// _vertWorldPos is reused here as scratch space for the map-local position. Its y is
		// negated into center.y, and the UI manager later multiplies center by half the map size.
		_vertWorldPos = m_map.InverseTransformPoint(m_playerReference.position);
		CheddarMapUIManager.center.x = _vertWorldPos.x;
		CheddarMapUIManager.center.y = -_vertWorldPos.y;
	}

    void InitiateJob()
    {
		_playerRefPos2D.x = m_playerReference.position.x;
		_playerRefPos2D.y = m_playerReference.position.z;

		// TempJob arrays must be disposed. FinishJob does that after a job finishes, and Dispose
		// does it if a job is cut short.
		_tempVertsData = new(_vertsDataLength, Allocator.TempJob);
		_tempVertsColor = new(_vertsDataLength, Allocator.TempJob);
		_tempVertsData.CopyFrom(_vertsData);
		_tempVertsColor.CopyFrom(_vertexColors);

		_job.jobVertsData = _tempVertsData;
		_job.jobVertsColors = _tempVertsColor;
		_job.playerPos2D = _playerRefPos2D;

        // The batch size is 1, so each vertex is its own work item.
        _jobHandle = _job.Schedule(_vertsDataLength, 1);
        _jobStarted = true;
	}

    void FinishJob()
    {
        // Complete has to be called before the native arrays are read on the main thread.
        _jobHandle.Complete();
		_tempVertsData.CopyTo(_vertsData);
        _tempVertsData.Dispose();

		_tempVertsColor.CopyTo(_vertexColors);
		_tempVertsColor.Dispose();

		m_mesh.colors = _vertexColors;

        _timeSinceLastCheck = 0;
        _jobStarted = false;
	}

    void Dispose()
    {
		_jobHandle.Complete();
		// The IsCreated checks skip arrays that were never allocated or that FinishJob has already
		// disposed.
		if (_tempVertsData.IsCreated)
			_tempVertsData.Dispose();
		if (_tempVertsColor.IsCreated)
			_tempVertsColor.Dispose();
		_jobStarted = false;
    }

	void OnDisable()
	{
        Dispose();
	}

	protected override void OnDestroy()
    {
        // Removing a handler that was never added is harmless, which covers duplicate instances
        // that returned early in Awake.
        SceneManager.activeSceneChanged -= SceneChange;
        EventHandler.SaveMiscLevelInfo -= SaveMap;
        EventHandler.LoadMiscLevelInfo -= LoadMap;

		Dispose();

		base.OnDestroy();
	}
}
