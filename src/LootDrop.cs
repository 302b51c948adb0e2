using UnityEngine;

public class LootDrop : MonoBehaviour
{

	public GameObject lootPrefab;
	private GameObject enteredUnit;
	private float timer=0.0f;
	private float timerLimit=2.0f;
	
	void Update()
	{
		if(enteredUnit!=null){
			timer+=Time.deltaTime;
			if(timer>=timerLimit){
				timer=0.0f;
				enteredUnit=null;
			}
		}
		
	}
	
	void OnTriggerEnter(Collider other)
	{
		GameObject collidedObject=other.gameObject;
		if(collidedObject.layer == Globals.layerPlayerUnit){
			if(enteredUnit==null || enteredUnit!=collidedObject){
				enteredUnit=collidedObject;
			}else if(enteredUnit==collidedObject){
				return;
			}
			int lootIndex = 0;
			LootStats stats=null;
			if(lootPrefab==null){  //if there is no loot prefab, generate random loot from the level manager's availableLoot array
				//level manager will always have one loottype per level
				lootIndex= Random.Range( 0 , LevelManager.availableLoot.Length);
				stats = LevelManager.availableLoot[lootIndex].GetComponent<LootStats>();
			}else{
				stats=lootPrefab.GetComponent<LootStats>();
			}
			Messenger<LootStats,GameObject,GameObject>.Broadcast("hud_loot_pickup",stats,this.gameObject,collidedObject);
		}
	}
}
