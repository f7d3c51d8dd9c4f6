/*
 * Game state whose Begin starts a login through PlayFabManager; its Update and End do nothing.
 */
using UnityEngine;

public class GameStateLogin : GameStateManager.GameState
{
    public GameStateLogin()
    {

    }
    public override void Begin()
    {
        MonoBehaviourSingleton<PlayFabManager>.Instance.Login();
    }

    public override void Update()
    {

    }

    public override void End()
    {

    }
}
