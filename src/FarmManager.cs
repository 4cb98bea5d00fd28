/*
 * Spawns and recycles the arena's foods and portals inside GameManager's areaRangeX (x) and
 * areaRangeY (z) bounds. Initialize creates everything once and then, every 1.5 s, CheckFoods
 * moves each inactive food to a random spot and reactivates it, so foods are reused instead of
 * created again. Each player gets its own pool of inactive XpFood objects in myXpFoods, and
 * ChangePortalPositions scatters the existing portals again.
 */
using System.Collections.Generic;
using UnityEngine;

public class FarmManager : MonoBehaviour
{
    public static FarmManager instance;
    /// <summary>
    /// Prevents a second spawn when Initialize runs again.
    /// </summary>
    private bool isFoodsSpawned;

    [SerializeField]
    private GameObject foodPrefab;

    [SerializeField]
    private XpFood xpFoodPrefab;

	[SerializeField]
	private GameObject portalPrefab;
	public int foodCount,xpFoodCount,portalCount;

    public List<GameObject> foods = new List<GameObject>();
	public List<GameObject> portals = new List<GameObject>();

	/// <summary>
	/// The first instance created is kept in instance; later ones leave it unchanged.
	/// </summary>
	public FarmManager()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void SpawnFoods()
    {
        for (int i = 0; i < foodCount; ++i)
        {
            Vector3 spawnPosition = new Vector3(Random.Range(GameManager.instance.areaRangeX[0], GameManager.instance.areaRangeX[1]), 0, Random.Range(GameManager.instance.areaRangeY[0], GameManager.instance.areaRangeY[1]));

            GameObject newFood = Instantiate(foodPrefab, spawnPosition, Quaternion.identity, transform);
            MeshRenderer meshRenderer = newFood.GetComponentInChildren<MeshRenderer>();
            newFood.name = "Food";
            // Random.Range with int arguments excludes the upper bound, so any material index from
            // 0 to Count - 1 can be chosen.
            meshRenderer.material = GameManager.instance.inGameFoodMaterials[Random.Range(0, GameManager.instance.inGameFoodMaterials.Count)];
            foods.Add(newFood);
        }

        // Pools are built only for players already in playerList at this point. Each pool holds
        // xpFoodCount inactive objects placed at the origin.
        for(int i = 0; i < GameManager.instance.playerList.Count; i++)
        {
            for(int ii = 0; ii < xpFoodCount; ii++)
            {
                XpFood newXpFood = Instantiate(xpFoodPrefab, Vector3.zero, Quaternion.identity, transform);
                MeshRenderer meshRenderer = newXpFood.GetComponentInChildren<MeshRenderer>();
                newXpFood.name = "XpFood";
                meshRenderer.material = GameManager.instance.inGameFoodMaterials[Random.Range(0, GameManager.instance.inGameFoodMaterials.Count)];
				
				GameManager.instance.playerList[i].myXpFoods.Add(newXpFood);
				newXpFood.gameObject.SetActive(false);
            }
        }

        isFoodsSpawned = true;
    }
	
	private void SpawnPortals()
    {
        for (int i = 0; i < portalCount; ++i)
        {
            // Portals stay 1 unit inside each border.
            Vector3 spawnPosition = new Vector3(Random.Range(GameManager.instance.areaRangeX[0]+1f, GameManager.instance.areaRangeX[1]-1f), 0, Random.Range(GameManager.instance.areaRangeY[0]+1f, GameManager.instance.areaRangeY[1]-1f));

            GameObject newPortal = Instantiate(portalPrefab, spawnPosition, Quaternion.identity, transform);
            newPortal.name = "Portal";
            portals.Add(newPortal);
        }
    }
	
	private void CheckFoods()
    {
        for (int i = 0; i < foods.Count; ++i)
        {
            if (!foods[i].activeInHierarchy)
            {
                Vector3 spawnPosition = new Vector3(Random.Range(GameManager.instance.areaRangeX[0], GameManager.instance.areaRangeX[1]), 0, Random.Range(GameManager.instance.areaRangeY[0], GameManager.instance.areaRangeY[1]));
                

                foods[i].transform.position = spawnPosition;
                foods[i].SetActive(true);
            }
        }
    }

    public void Initialize()
    {
        if (!isFoodsSpawned)
        {
            SpawnFoods();
			SpawnPortals();
        }
        // Starts on every Initialize call, even when spawning was skipped.
        InvokeRepeating("CheckFoods", 1.5f, 1.5f);
    }

	public void ChangePortalPositions()
    {        
        for (int i = 0; i < portals.Count; ++i)
        {
			Vector3 spawnPosition = new Vector3(Random.Range(GameManager.instance.areaRangeX[0]+1f, GameManager.instance.areaRangeX[1]-1f), 0, Random.Range(GameManager.instance.areaRangeY[0]+1f, GameManager.instance.areaRangeY[1]-1f));

            portals[i].transform.position = spawnPosition;
        }
    }
}
