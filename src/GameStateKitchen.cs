/*
 * Loads the kitchen scene on Begin, then polls each frame until an object tagged
 * "PositionInkitchen" appears, which marks the scene as ready. At that point it hands control to
 * the first activity for this state that has a non-zero level. The handoff builds that activity's
 * state class by reflection and queues it with GameStateManager. Once the tagged object is found,
 * the search never runs again for this instance.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;
using System;

public class GameStateKitchen : GameStateManager.GameState
{

    public enum PlayerState
    {
        Idle, RotateTowardsFood, WalkTowadsFood, RotateTowardsCamera, WalkTowadsInitialPos
    };

    private Vector3 InitialPlayerPosition;
    private Vector3 FinalPlayerPosition;
    public PlayerState playerState;

    private GameObject nearFoodPosition;

    private Quaternion neededRotation;

    private Quaternion earlierRotation;

    public GameStateKitchen()
    {
    }

    public override void Begin()
    {
        MonoBehaviourSingleton<GameStateManager>.Instance.LoadLevel("Kitchen");
    }

    public override void Update()
    {
        //Check if changed the scene
        if (nearFoodPosition == null)
        {
            // FindGameObjectWithTag returns null until the loaded scene contains the tagged
            // object, so this check repeats every frame until then.
            nearFoodPosition = GameObject.FindGameObjectWithTag("PositionInkitchen");

            if (nearFoodPosition != null)
            {
                //Search activities for that gameState
                List<ActivityDataModel> eatAndDrinkActivities = MonoBehaviourSingleton<ActivityManager>.Instance.FilteredActivityForGameState("GameStateKitchen");


                // Check which activity could be enabled
                for (int i = 0; i < eatAndDrinkActivities.Count; ++i)
                {

                    var activityToStart = eatAndDrinkActivities[i];
                    // The first unlocked activity in the list becomes the next state.
                    if (MonoBehaviourSingleton<ActivityManager>.Instance.GetActivityLevel(activityToStart.ItemId) == 0)
                        continue;
                    MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity = activityToStart;
                

                    Type classType = MonoBehaviourSingleton<ActivityManager>.Instance.CurrentActivity.GameStateClassType;
                    // The activity's state class is built with the activity as its only
                    // constructor argument, matching constructors such as
                    // GameStateJumpRope(ActivityDataModel).
                    GameStateManager.GameState stateObject = System.Activator.CreateInstance(classType, new object[] { activityToStart }) as GameStateManager.GameState;

                    // Only queues the change; the switch happens on the manager's next Update.
                    MonoBehaviourSingleton<GameStateManager>.Instance.ChangeGameState(stateObject);
                    break;
                }

                // Runs whether or not any activity was unlocked.
                MonoBehaviourSingleton<Player>.Instance.animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.EatandDrink);
            }
        }
    }

    public override void End()
    {
    }
}
