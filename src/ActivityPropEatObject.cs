/*
 * Attaches two hilt objects to the player's hands and finds a mouth bone, then passes items that
 * enter its trigger to the current eat-and-drink game state. Only one item is tracked at a time.
 * While a food, drink or powerup is held, new triggers are ignored until the tracked object
 * leaves. Drinks and powerups go to the left hilt, and food goes to the right hilt with its spoon
 * flag. The Is...Present queries tell callers which kind of item is held.
 */
using UnityEngine;


public class ActivityPropEatObject : ActivityProp {

	public	Vector3     RightHandPosition;
	public	Vector3		LeftHandPosition;
	public	GameObject  RightHilt;
	public	GameObject	LeftHilt;
	public	GameObject	target;
	private GameStateEatandDrink state;
	private GameObject foodItem;
	private GameObject drinkItem;
	private GameObject powerupItem;
	private Transform mouthBone;

	public	override void Awake() {
		base.Awake();

		Player player = Player.Instance;
		transform.position = player.transform.position;
		Transform rightHandTransform = null;
		if(player.TryGetBone(HumanBodyBones.RightHand, out rightHandTransform)) {
			RightHilt.transform.parent = rightHandTransform;
			RightHilt.transform.localPosition = RightHandPosition;
		}else{
			// On failure the hilt keeps its prefab placement under the prop, and only an error is
			// logged.
			Utils.DebugLog.Error("[ActivityPropEatObject] Can't get bone for RightHand");
		}
		Transform leftHandTransform = null;
		if(player.TryGetBone(HumanBodyBones.LeftHand, out leftHandTransform)) {
			LeftHilt.transform.parent = leftHandTransform;
			LeftHilt.transform.localPosition = LeftHandPosition;
		}else{
			Utils.DebugLog.Error("[ActivityPropEatObject] Can't get bone for LeftHand");
		}
		if(!player.TryGetBoneInHierarchy(player.transform, "MouthLocation", out mouthBone))
		{
			Utils.DebugLog.Error("[ActivityPropEatObject] Can't get bone for MouthLocation");
		}
		// The cast yields null when a different game state is active.
		state = GameStateManager.Instance.currentGameState as GameStateEatandDrink;
	}

	public	override void OnDestroy() {
		base.OnDestroy();

		// The hilts sit on the player's hand bones, outside this object, so they go with it here.
		Destroy(RightHilt);
		Destroy(LeftHilt);
	}

	public	void OnTriggerEnter(Collider collider) {
		// Any held item blocks new ones until OnTriggerExit clears all three slots.
		if ((foodItem != null) || (drinkItem != null) || (powerupItem != null))
		{
			return;
		}
		if(collider.gameObject.layer == LayerMask.NameToLayer("FoodItems")) {
			target = collider.gameObject;
			// The lookup key is the collider object's name, so it must match a prefab name known
			// to FoodItemsManager.
			var foodItemData = FoodItemsManager.Instance.GetFoodDetailsByPrefab(collider.gameObject.name);
			if( foodItemData.IsDrink)
			{
				drinkItem = target;
				// Drinks use the left hilt and never a spoon. The last argument is true only for
				// powerups.
				state.SetFood(LeftHilt, mouthBone, drinkItem, false, false);
			}
			else
			{
				foodItem = target;
				state.SetFood(RightHilt, mouthBone, foodItem, foodItemData.UseSpoon, false);
			}
		}
		else if(collider.gameObject.layer == LayerMask.NameToLayer("PowerupItems")) 
		{
			target = collider.gameObject;
			powerupItem = target;
			state.SetFood(LeftHilt, mouthBone, powerupItem, false, true);
		}
	}

	public	void OnTriggerExit(Collider collider) {
		// Only the tracked object leaving clears the slots; other colliders leaving are ignored.
		if(collider.gameObject == target) {
			target = null;
			foodItem = null;
			drinkItem = null;
			powerupItem = null;
		}
	}

	public bool IsFoodPresent()
	{
		return !(foodItem == null);
	}
	
	public bool IsDrinkPresent()
	{
		return !(drinkItem == null);
	}

	public bool IsPowerupPresent()
	{
		return !(powerupItem == null);
	}
}
