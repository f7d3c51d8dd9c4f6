/*
 * Sleep activity prop that adds only a private sleep game state field.
 */
using UnityEngine;
using PicoGames.QuickRopes;

public class ActivityPropSleep : ActivityProp {
	
	private GameStateSleep state;
}
