/*
 * Lets a menu item spawn a food or drink prefab, drag it with the mouse and drop it onto a fixed
 * placer. Only one item can exist at a time, because the static currentfoodObj is shared by every
 * instance. The plate counts as empty only while that field is null and the food placer has no
 * children. PlaceFood treats two calls within half a second as a double click, which spawns the
 * item and snaps it into place in one step.
 */
using UnityEngine;
using System.Collections;
using Utils;

public class GenerateFood : MonoBehaviour {

	GameObject foodPlacer;
	GameObject drinksPlacer;
	GameObject foodObj;

    int clickCount = 0;

    string propName;
    bool isPlateEmpty;

    ResourceRequest loadRequest;

	void OnEnable()
	{
		foodPlacer = GameObject.FindWithTag("FoodPlacer");
		drinksPlacer = GameObject.FindWithTag("DrinksPlacer");
	}

    /// <summary>
    /// Static, so an item spawned from any menu entry blocks every other entry until this is set
    /// back to null.
    /// </summary>
    public static GameObject currentfoodObj = null;
    public void CreateFoodObj()
    {

		propName = gameObject.name;

		// The prefab is looked up in Resources by this GameObject's own name.
		loadRequest = Resources.LoadAsync<GameObject>(propName);
		GameObject loadedPrefab = loadRequest.asset as GameObject;

		foodObj = Instantiate(loadedPrefab);
        foodObj.transform.parent = foodPlacer.transform;

		// Drinks get a taller non-uniform scale; every other item is shrunk evenly to 0.3.
		if (foodObj.tag == "DrinkingProp") {
			foodObj.transform.localScale = new Vector3(0.5f,0.7f,0.5f);
		} else {
			foodObj.transform.localScale = new Vector3(0.3f,0.3f,0.3f);
		}
        currentfoodObj = foodObj;
    }

    public void PlaceFood()
    {

        CheckPlate();

        clickCount++;
        // Each call starts a coroutine that zeroes the count 0.5 s later, so the second click must
        // come within that window. isPlateEmpty still holds the value from before CreateFoodObj,
        // and MouseUp relies on that to snap the new item.
        if (clickCount >= 2 && isPlateEmpty)
        {
            if (foodPlacer.transform.childCount < 1 && currentfoodObj == null)
            {
                CreateFoodObj();
            }
            MouseUp();
            clickCount = 0;
        }

        StartCoroutine(WaitNDisableClick());
    }

    IEnumerator WaitNDisableClick()
    {
        yield return new WaitForSeconds(0.5f);
        clickCount = 0;
    }

    public void MouseDown()
    {
        CheckPlate();
        if (isPlateEmpty)
        {
            OnMouseDrag();
        }
    }

    void OnMouseDrag()
    {   
        if (foodPlacer.transform.childCount < 1 && currentfoodObj == null)
        {            
            CreateFoodObj();
        }

        // The item follows whatever collider lies under the cursor; if the ray hits nothing, the
        // item stays where it was.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {
            foodObj.transform.position = hit.point;
        }
    }

    public void MouseUp()
    {
        if (isPlateEmpty)
        {
            if (foodObj != null)
            {
				DebugLog.Info(foodObj.name);
                // Food snaps to the food placer and drinks to the drinks placer, although both
                // stay parented under the food placer.
                if(foodObj.tag != "DrinkingProp") {
                
                	foodObj.transform.position = foodPlacer.transform.position;
                } else {
					foodObj.transform.position = drinksPlacer.transform.position;
                }
                foodObj.GetComponent<SimpleMove>().enabled = false;
            }
        }
    }

    void CheckPlate()
    {
        if (currentfoodObj == null && foodPlacer.transform.childCount <= 0)
        {
            isPlateEmpty = true;
        }
        else
        {
            isPlateEmpty = false;
        }
    }
}
