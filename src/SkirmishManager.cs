/*
 * Runs an endless skirmish. Whenever the live wave count reaches zero, it raises the difficulty
 * and spawns a new wave of pooled prefabs through SkirmishSpawnSystem. Each unit is buffed and
 * placed, and it starts attacking half a second later. Every wave also drops one loot crate. Each
 * frame it then deactivates dead enemies and decrements currentWavePopulation, so the next wave
 * begins once all of them are down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SkirmishManager : MonoBehaviour
{
	public GameObject[] level1UnitPrefabs;
	public GameObject[] level2UnitPrefabs;
	public GameObject[] level3UnitPrefabs;
	public GameObject[] level4UnitPrefabs;
	public GameObject[] level5UnitPrefabs;
	public GameObject[] level6UnitPrefabs;
	
	public GameObject lootCratePrefab;
	public Transform[] lootSpawnNodes;
	
	public Transform[] spawnNodes;
	public Transform[] vehicleSpawnNodes;
	
	public List<UnitManager> currentEnemies;
	
	private int waveNumber = 0;
	private int currentWavePopulation = 0;
	private int currentDifficultyLevel = 0;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (currentWavePopulation == 0)
		{
			//start new wave
			currentEnemies.Clear();
			
			// This simply increments the difficulty, which starts at 1 for the first wave.
			currentDifficultyLevel = ++currentDifficultyLevel;
			
			// The integer upper bound is exclusive. At difficulty 1 this is Range(2,3), giving
			// exactly 2 units, and at difficulty 3 it gives 2 or 3 units. From difficulty 5 onward
			// the cap of 7 allows at most 6 units.
			int newWavePopulation = Random.Range(2, Mathf.Min(2+currentDifficultyLevel, 7));
			
			int vehiclesSpawned = 0;

			//spawn new uits here
			while(newWavePopulation > 0)
			{
				GameObject newUnit;

				//work backwards for random selection 
				if (((currentDifficultyLevel/2) > 5) && Random.value >= 0.5f)
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level6UnitPrefabs[Random.Range(0, level6UnitPrefabs.Length)], true);
				}
				else if (((currentDifficultyLevel/2) > 4) && Random.value >= 0.5f)
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level5UnitPrefabs[Random.Range(0, level5UnitPrefabs.Length)], true);
				} 
				else if (((currentDifficultyLevel/2) > 3) && Random.value >= 0.5f)
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level4UnitPrefabs[Random.Range(0, level4UnitPrefabs.Length)], true);
				} 
				else if (((currentDifficultyLevel/2) > 2) && Random.value >= 0.5f)
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level3UnitPrefabs[Random.Range(0, level3UnitPrefabs.Length)], true);
				} 
				else if (((currentDifficultyLevel/2) > 1) && Random.value >= 0.5f)
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level2UnitPrefabs[Random.Range(0, level2UnitPrefabs.Length)], true);
				}
				else
				{
					newUnit = SkirmishSpawnSystem.GetNextObject(level1UnitPrefabs[Random.Range(0, level1UnitPrefabs.Length)], true);
				}

				UnitManager newUS = newUnit.GetComponent<UnitManager>();

				// A pooled object may come back dead from an earlier wave, so it is reset before
				// reuse.
				if (!newUS.NotDeadYet())
				{
					//fully heal it
					newUnit.SendMessage("ResetStats", SendMessageOptions.DontRequireReceiver);
				}

				AnimatorPlaceholder animPH = newUnit.GetComponentInChildren<AnimatorPlaceholder>();

				if (animPH != null)
				{
					//turn on visible turret components
					animPH.UnitRevealed();
				}

				//buff enemies as we go
				CarryingCapacity carryingCap = newUnit.GetComponent<CarryingCapacity>();
				bool isVehicle = carryingCap != null;

				//single out vehicles, at most two per wave
				if (isVehicle)
				{
					// Only two vehicles are counted per wave. A third vehicle pick skips the rest
					// of the loop without decrementing newWavePopulation, so another pick is made.
					if (vehiclesSpawned < 2)
					{
						vehiclesSpawned++;
					} else {
						newUnit.SetActive(false);
						continue;
					}
				} else {
					// The division is already integer, so for example difficulty 8 adds 2 to both
					// melee and ranged attack.
					newUS.thisUnitStats.attackMelee += Mathf.FloorToInt(currentDifficultyLevel / 4);
					newUS.thisUnitStats.attackRanged += Mathf.FloorToInt(currentDifficultyLevel / 4);
				}

				// Hit points grow by 5 per difficulty level, so difficulty 3 adds 15.
				newUS.thisUnitStats.MaxHitPoints += (currentDifficultyLevel * 5);

				newWavePopulation--;

				NavMeshAgent navScript = newUnit.GetComponent<NavMeshAgent>();

				//make sure the NavMeshAgent gets moved
				navScript.enabled = false;

				newUnit.SendMessage("OrderRevive", true);

				if (isVehicle)
				{
					// Vehicles use node 0, then node 1, so vehicleSpawnNodes needs at least two
					// entries.
					newUnit.transform.position = vehicleSpawnNodes[vehiclesSpawned-1].position;
				} else {

					//valid spawn node
					newUnit.transform.position = spawnNodes[Random.Range(0,spawnNodes.Length)].position;
				}

				navScript.enabled = true;

				currentWavePopulation++;
				currentEnemies.Add(newUnit.GetComponent<UnitManager>());

				StartCoroutine(StartAttack(newUnit));
			}

			//add a loot crate each wave
			GameObject newLoot = SkirmishSpawnSystem.GetNextObject(lootCratePrefab, true);
			newLoot.SendMessage("OrderRevive", true);
			int lootNode = Random.Range(0, lootSpawnNodes.Length);
			newLoot.transform.position = lootSpawnNodes[lootNode].position;
		}

		//set current enemies inactive
		foreach(UnitManager enemyUM in currentEnemies)
		{
			// The activeSelf check ensures each dead unit decrements the population only once
			// before it is hidden.
			if (!enemyUM.NotDeadYet() && enemyUM.gameObject.activeSelf)
			{
				currentWavePopulation--;

				enemyUM.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// After half a second, this orders the unit to attack the first player unit that is alive and
	/// not being carried, then announces the new contact to the HUD. If no player unit qualifies,
	/// the loop ends with targetID on the last index, and that unit is targeted anyway.
	/// </summary>
	IEnumerator StartAttack(GameObject unit)
	{
		yield return new WaitForSeconds(0.5f);

		int targetID = 0;

		//quick fix to avoid attacking carried ai units
		for (int i = 0; i < LevelManager.currentPlayerUnits.size; i++)
		{
			targetID = i;

			BaseManager targetManager = LevelManager.currentPlayerUnits[targetID].GetComponent<BaseManager>();

			if (targetManager != null)
			{
				if(targetManager.NotDeadYet() && targetManager.CurrentUnitOrder() != UnitOrderTypes.Carried)
				{
					break;
				}
			}
		}
		
		unit.SendMessage("OrderRangedAttack", LevelManager.currentPlayerUnits[targetID].transform, SendMessageOptions.DontRequireReceiver);
		Messenger<Transform>.Broadcast("hud_new_contact", unit.transform);
	}
}
