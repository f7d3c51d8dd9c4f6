/*
 * Fans game events out to an array of BaseInProgress entries and calls back once per event when
 * any entry reports a change. Initialize can be called again to swap the array and callback:
 * event-bus listeners are registered only on the first call, but they read the fields when an
 * event arrives, so later calls redirect them. Update must be called each frame to pass the
 * frame's delta time.
 */
using System;
using UnityEngine;

/// <summary>
/// Hands the game events that challenges count to every challenge in progress, and calls back
/// whenever one of them took a new value.
/// </summary>
public class CounterListener
{
	public delegate void Callback();

	private BaseInProgress[] inProgress;
	private Callback callback;

	public void Initialize(BaseInProgress[] inProgress, Callback callback)
	{
		// This is checked before the fields are overwritten, because an array already stored means
		// the listeners exist and must not be added twice.
		bool listening = this.inProgress != null;
		this.inProgress = inProgress;
		this.callback = callback;
		if (listening)
		{
			return;
		}
		Listen<GameEvents.ResourcesEvent>((p, e) => p.OnResourceEvent(e));
		Listen<GameEvents.ActivityLevel>((p, e) => p.OnActivityLevelEvent(e));
		Listen<GameEvents.WeightUpdateEvent>((p, e) => p.OnWeightUpdateEvent(e));
		Listen<GameEvents.FoodEaten>((p, e) => p.OnFoodEatenEvent(e));
		Listen<GameEvents.SleepTimeUpdate>((p, e) => p.OnSleepTimeUpdateEvent(e));
		Listen<GameEvents.RopeSkipped>((p, e) => p.OnRopesSkippedUpdateEvent(e));
		Listen<GameEvents.DumbbelsRepMade>((p, e) => p.OnDumbbellsRepMadeUpdateEvent(e));
		Listen<GameEvents.BoxingPunchUpdate>((p, e) => p.OnBoxingPunchUpdateEvent(e));
		Listen<GameEvents.BoxingStreakUpdate>((p, e) => p.OnBoxingStreakUpdateEvent(e));
		Listen<GameEvents.IncentiveGiftUpdate>((p, e) => p.OnIncentiveGiftUpdateEvent(e));
		Listen<GameEvents.DistanceWalked>((p, e) => p.OnDistanceWalkedEvent(e));
		Listen<GameEvents.RunDepleteStaminaWithoutFailing>((p, e) => p.OnRunDepleteStaminaWithoutFailingEvent(e));
	}

	public void Update()
	{
		Dispatch(p => p.OnUpdateEvent(Time.deltaTime));
	}

	private void Listen<T>(Func<BaseInProgress, T, bool> handler)
	{
		MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<T>(e => Dispatch(p => handler(p, e)));
	}

	private void Dispatch(Func<BaseInProgress, bool> handler)
	{
		if (inProgress == null)
		{
			return;
		}
		bool changed = false;
		foreach (BaseInProgress progress in inProgress)
		{
			if (progress != null && handler(progress))
			{
				changed = true;
			}
		}
		// The callback runs at most once per dispatch, however many entries changed; null entries
		// are skipped.
		if (changed)
		{
			callback();
		}
	}
}
