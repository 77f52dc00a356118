/*
 * Drops edible items through child spawners in a fixed run of ten waves. StartWaves applies WAVE1
 * at once and arms a countdown. Update lowers the countdown by frame time; when it runs out,
 * Update applies the current wave, moves to the next and rearms until GetNextWave returns
 * UNDEFINED after WAVE10. Each drop picks a random spawner whose IsFree is true and a random
 * prefab of the requested category. With no free spawner the drop is skipped; with no matching
 * prefab, DropItem receives null. Awake sets the static Instance, so the last manager to wake is
 * the one referenced.
 */
using UnityEngine;
using System.Collections.Generic;

class SpawnManager : MonoBehaviour
{
	public enum WAVE_TYPE
	{
		UNDEFINED = -1,
		WAVE1 = 0,
		WAVE2 = 1,
		WAVE3 = 2,
		WAVE4 = 3,
		WAVE5 = 4,
		WAVE6 = 5,
		WAVE7 = 6,
		WAVE8 = 7,
		WAVE9 = 8,
		WAVE10 = 9,
		NB_WAVES = 10
	}
	
	public static SpawnManager Instance = null;

	/// <summary>
	/// This is the wave applied when the countdown next runs out. It becomes UNDEFINED once WAVE10
	/// has been applied.
	/// </summary>
	WAVE_TYPE m_currentWave;

	public EdibleItem cupNoodlePrefab;
	public List<EdibleItem> itemsPrefabList = new List<EdibleItem>();
	public float spawnInterval = 5.0f;

	/// <summary>
	/// Seconds left until the next wave. Update counts down only while the value is positive, so
	/// StopWaves halts the run by setting -1.
	/// </summary>
	float m_spawnCountdown = -1;
	List<EdibleItemSpawner> m_spawnersList = new List<EdibleItemSpawner> ();

	public void Awake()
	{
		Instance = this;
		// Spawners are gathered only here, so later children are not included.
		m_spawnersList.AddRange (GetComponentsInChildren<EdibleItemSpawner>());
	}

	public void Start () 
	{
	}

	public void StartWaves()
	{
		ApplyWave (WAVE_TYPE.WAVE1);
		// With spawnInterval 5, WAVE1 drops at the call, WAVE2 at about 5 s and WAVE10 at about 45
		// s.
		m_currentWave = GetNextWave (WAVE_TYPE.WAVE1);
		if (m_currentWave != WAVE_TYPE.UNDEFINED)
		{
			m_spawnCountdown = spawnInterval;
		}
	}

	public void StopWaves()
	{
		m_spawnCountdown = -1;
	}

	public void Update()
	{
		if (m_spawnCountdown > 0)
		{
			m_spawnCountdown -= Time.deltaTime;

			// One wave fires per expiry, and any overshoot on a long frame is dropped because the
			// countdown is reset to the full interval.
			if (m_spawnCountdown <= 0)
			{
				ApplyWave(m_currentWave);
				m_currentWave = GetNextWave(m_currentWave);

				if (m_currentWave != WAVE_TYPE.UNDEFINED)
				{
					m_spawnCountdown = spawnInterval;
				}
			}
		}
	}
	
	public void ApplyWave(WAVE_TYPE wave)
	{
		Debug.Log ("ApplyWave " + wave);

		EdibleItemSpawner spawner = null;
		switch (wave)
		{
		// Each drop first looks for a free spawner. The category selects the prefab pool, and
		// UNDEFINED matches only prefabs whose category is UNDEFINED.
		case WAVE_TYPE.WAVE1:
			spawner = _GetRandomFreeSpawner();
			if (null!= spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
			}
			break;
		case WAVE_TYPE.WAVE2:
			spawner = _GetRandomFreeSpawner();
			if (null!= spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.UNDEFINED));
			}
			break;
		case WAVE_TYPE.WAVE3:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			break;
		case WAVE_TYPE.WAVE4:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			spawner = _GetRandomFreeSpawner();
			if (null!= spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
			}
			break;
		case WAVE_TYPE.WAVE5:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.UNDEFINED));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
			}
			break;
		case WAVE_TYPE.WAVE6:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.UNDEFINED));
			}
			break;
		case WAVE_TYPE.WAVE7:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			break;
		case WAVE_TYPE.WAVE8:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			break;
		case WAVE_TYPE.WAVE9:
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.STARCHY_FOOD));
			}
			spawner = _GetRandomFreeSpawner();
			if (null != spawner)
			{
				spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.UNDEFINED));
			}
			break;
		case WAVE_TYPE.WAVE10:
			// The cup noodle is dropped at the origin directly, not through a spawner. After that,
			// one vegetable drop is tried for each registered spawner, each against the spawners
			// free at that moment.
			var item = Instantiate (cupNoodlePrefab);
			item.Drop (Vector2.zero);
			for (int i = 0; i < m_spawnersList.Count; ++i)
			{
				spawner = _GetRandomFreeSpawner();
				if (null!= spawner)
				{
					spawner.DropItem(_CreateItem(EdibleItem.CATEGORY.VEGETABLE));
				}
			}
			break;
		}
	}

	/// <summary>
	/// Maps each wave to the one after it; WAVE10 and any other value fall through to UNDEFINED,
	/// which ends the run.
	/// </summary>
	public WAVE_TYPE GetNextWave(WAVE_TYPE waveType)
	{
		switch (waveType)
		{
		case WAVE_TYPE.WAVE1 :
				return WAVE_TYPE.WAVE2;
		case WAVE_TYPE.WAVE2 :
				return WAVE_TYPE.WAVE3;
		case WAVE_TYPE.WAVE3 :
				return WAVE_TYPE.WAVE4;
		case WAVE_TYPE.WAVE4 :
				return WAVE_TYPE.WAVE5;
		case WAVE_TYPE.WAVE5 :
				return WAVE_TYPE.WAVE6;
		case WAVE_TYPE.WAVE6 :
				return WAVE_TYPE.WAVE7;
		case WAVE_TYPE.WAVE7 :
				return WAVE_TYPE.WAVE8;
		case WAVE_TYPE.WAVE8 :
				return WAVE_TYPE.WAVE9;
		case WAVE_TYPE.WAVE9 :
				return WAVE_TYPE.WAVE10;
		}
		return WAVE_TYPE.UNDEFINED;
	}

	/// <summary>
	/// Picks a prefab of any category and places the copy at this manager's position; returns null
	/// when no prefabs are listed.
	/// </summary>
	EdibleItem _CreateItem()
	{
		if (itemsPrefabList.Count == 0)
		{
			return null;
		}

		EdibleItem prefab = itemsPrefabList[Random.Range (0, itemsPrefabList.Count)];
		EdibleItem item = Instantiate(prefab);
		item.transform.position = transform.position;
		return item;
	}
	
	EdibleItem _CreateItem(EdibleItem.CATEGORY category)
	{
		// Filters itemsPrefabList down to the category first; an empty match returns null without
		// instantiating anything.
		List<EdibleItem> itemsCategoryList = _GetItemsByCategory (category);
		
		if (itemsCategoryList.Count == 0)
		{
			return null;
		}
		
		EdibleItem prefab = itemsCategoryList[Random.Range (0, itemsCategoryList.Count)];
		EdibleItem item = Instantiate(prefab);
		
		item.transform.position = transform.position;
		
		return item;
	}
	
	List<EdibleItem> _GetItemsByCategory(EdibleItem.CATEGORY category)
	{
		List<EdibleItem> itemsByCategoryList = new List<EdibleItem> ();
		foreach (EdibleItem item in itemsPrefabList)
		{
			if (item.category == category)
			{
				itemsByCategoryList.Add(item);
			}
		}
		return itemsByCategoryList;
	}
	
	EdibleItemSpawner _GetRandomFreeSpawner()
	{
		// The free list is rebuilt on every call, so each pick sees the current IsFree state. The
		// int overload of Random.Range excludes its maximum, so the index runs from 0 to Count-1.
		List<EdibleItemSpawner> freeSpawnersList = _GetFreeSpawners ();
		if (freeSpawnersList.Count == 0)
		{
			return null;
		}
		return freeSpawnersList[Random.Range (0, freeSpawnersList.Count)];
	}
	
	List<EdibleItemSpawner> _GetFreeSpawners()
	{
		List<EdibleItemSpawner> freeSpawnersList = new List<EdibleItemSpawner> ();
		foreach (EdibleItemSpawner spawner in m_spawnersList)
		{
			if (spawner.IsFree())
			{
				freeSpawnersList.Add(spawner);
			}
		}
		return freeSpawnersList;
	}
}
