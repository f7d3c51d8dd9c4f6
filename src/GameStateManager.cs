/*
 * Singleton that drives the active game state and scene loads. ChangeGameState only queues a state
 * and raises ChangeNewState; on the next Update the current state's End runs, it becomes
 * lastGameState, and the queued state's Begin runs. While nothing is queued, the current state's
 * Update runs each frame. A pending LoadLevel request then starts an async scene load wrapped in
 * fades, which calls LevelLoaded on the current state once the scene is in.
 */
using UI;
using UI.Controllers;
using Utils;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateManager : MonoBehaviourSingleton<GameStateManager>
{
	public GameState nextState { get; private set; }

	public GameState currentGameState { get; private set; }

	public GameState lastGameState { get; private set; }

	public DateTime LastChangeDate { get; private set; }

	/// <summary>
	/// Holds at most one pending scene; a second LoadLevel call before the next Update replaces the
	/// first.
	/// </summary>
	private string nextLevelName = null;
    /// <summary>
    /// True only if the current state's exact runtime type is one of the four gym states.
    /// </summary>
    public bool PlayerIsInGymActivity
    { 
        get 
        {
            return 
            this.IsInState<GameStateJumpRope>() ||
            this.IsInState<GameStateDumbbells>() ||
            this.IsInState<GameStateTreadmill>() ||
            this.IsInState<GameStateBoxing>();
        }
    }
    public bool PlayerWasInGymActivity
    { 
        get 
        {
            return 
            this.WasInState<GameStateJumpRope>() ||
            this.WasInState<GameStateDumbbells>() ||
            this.WasInState<GameStateTreadmill>() ||
            this.WasInState<GameStateBoxing>();
        }
    }


	public void Update()
	{
		// A frame that switches state neither updates the current state nor starts a pending load;
		// both wait for the next frame.
		if (this.nextState == null)
		{
			if (this.currentGameState != null)
			{
				this.currentGameState.Update();
			}

			if (nextLevelName != null && !string.IsNullOrEmpty(nextLevelName))
			{
				string nextLevel = nextLevelName;
				nextLevelName = null;	// relaxed loading so we can stack requests!
				StartCoroutine(LoadLevelAsynCoroutine(nextLevel));
			}
		}
		else
		{
			if (this.currentGameState != null)
			{
				this.currentGameState.End();
			}

			this.lastGameState = this.currentGameState;
			this.currentGameState = this.nextState;
			this.nextState = null;
			this.LastChangeDate = System.DateTime.Now;
			this.currentGameState.Begin();
		}
	}

	public bool LoadLevel(string levelName)
	{
        // NOTE: When the level is loaded, the current scene isn't loaded yet because it requires one frame. 
        //       Its a Unity limitation. Therefore, it doesn't use the new current scene but the last one.
        bool result = !SceneManager.GetSceneByName(levelName).isLoaded;

		// Returns false without queuing anything if a scene with that name is already loaded.
		if (result)
		{
			this.nextLevelName = levelName;
		}

		return result;
	}

	public void ChangeGameState(GameState newState)
	{
		DebugLog.Info("[GameStateManager] Going from state {0} to state {1}", this.currentGameState, newState);
		this.nextState = newState;

        //Evento criado para pegar a troca de estado feita para limpar os event listeners na mudanca de estado.
        GameEngine.Instance.EventManager.Raise(new GameEvents.ChangeNewState { newState = nextState });
    }

	IEnumerator LoadLevelAsynCoroutine (string levelName)
	{
		GUIManager.Instance.ShowFadeInOut(FadeState.FADE_IN, Color.black, 2.0f);
		yield return new WaitForSeconds(0.1f);
		var async = SceneManager.LoadSceneAsync(levelName);
		yield return async;
		// Runs on whichever state is current when loading finishes, which may not be the one that
		// asked for the load.
		this.currentGameState.LevelLoaded ();
		yield return new WaitForSeconds(0.1f);
		GUIManager.Instance.ShowFadeInOut(FadeState.FADE_OUT, Color.black, 2.0f);
	}
    //Verificadores de estado
    public bool IsInState<T>() {
        // Exact type comparison, so a subclass of T does not count.
        return (currentGameState != null && currentGameState.GetType().Equals(typeof(T)));
    }

    public bool WasInState<T>() {
        return (lastGameState != null) && (lastGameState.GetType().Equals(typeof(T)));
    }

	/// <summary>
	/// Contract for states: Begin runs once when the state becomes current, Update runs each frame
	/// while it is current and no switch is pending, and End runs once before it is replaced.
	/// </summary>
	public abstract class GameState
	{
		public abstract void Begin();

		public abstract void Update();

		public abstract void End();

        public System.Action BeginCallback { get; set; }

        public virtual void LevelLoaded ()
		{
		}

		public virtual void OnAnimationEvent(GameObject sender, string eventName)
		{
		}
	}
}
