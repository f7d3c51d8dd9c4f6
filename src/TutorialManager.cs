using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using Utils;

/// <summary>
/// The tutorials of the Tutorials title data, identified by their TutorialId. A tutorial shows its
/// steps one after the other (each after its StartDelay, as an alert the player closes); when the
/// last one is closed the tutorial is completed, and the first completion applies its Stats as a
/// reward. Completed ids are kept in user data ("CompletedTutorials"). An id with no tutorial
/// counts as completed. The first-session tutorial starts the first time the bedroom is shown.
/// A step with HasArrow points an arrow at the HUD element its ButtonType names while it shows.
/// </summary>
public class TutorialManager : DataManagerSingleton<TutorialManager, TutorialDataModel>, ManagerInterface
{
	public const int TutorialGymTreadmill = 1;
	public const int TutorialGymJumpRope = 2;
	public const int TutorialGymBoxing = 3;
	public const int TutorialYoga = 4;
	private const int TutorialSleep = 5;
	private const string CompletedKey = "CompletedTutorials";

	private bool ready;
	private bool initialized;
	private HashSet<int> completed;
	private HashSet<int> replaying = new HashSet<int>();
	private int stepIndex;
	private Action onFinished;
	private GameObject arrow;

	public TutorialDataModel CurrentTutorial { get; private set; }

	public override void Awake()
	{
		GameEngine.Instance.AddManager(this);
		base.Awake();
	}

	public override void SetData(string data)
	{
		base.SetData(data);
		ready = true;
	}

	public bool Ready()
	{
		return ready;
	}

	public void Initialize()
	{
		string ids = UserDataManager.Instance.GetUserData<string>(CompletedKey, string.Empty);
		completed = new HashSet<int>(ids.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
	}

	public void PostInitialize()
	{
		initialized = true;
	}

	public void Update()
	{
		if (initialized && CurrentTutorial == null && !IsMainTutorialFinished() && GameStateManager.Instance.IsInState<GameStateBedroom>())
		{
			StartTutorial(FirstSessionTutorial.TutorialId, null);
		}
	}

	public bool IsTutorialValid(int index)
	{
		TutorialDataModel tutorial = GetTutorial(index);
		return tutorial != null && tutorial.Steps.Count > 0;
	}

	public bool IsTutorialCompleted(int index)
	{
		return !IsTutorialValid(index) || (Completed.Contains(index) && !replaying.Contains(index));
	}

	public bool IsMainTutorialFinished()
	{
		TutorialDataModel firstSession = FirstSessionTutorial;
		return firstSession == null || IsTutorialCompleted(firstSession.TutorialId);
	}

	public bool IsSleepTutorialFinished()
	{
		return IsTutorialCompleted(TutorialSleep);
	}

	/// <summary>
	/// An unfinished sleep tutorial is shown (show) or only marked as done.
	/// </summary>
	public void CheckAndApplySleepTutorial(bool show)
	{
		if (IsSleepTutorialFinished())
		{
			return;
		}

		if (show)
		{
			StartTutorial(TutorialSleep, null);
		}
		else
		{
			Complete(GetTutorial(TutorialSleep));
		}
	}

	/// <summary>
	/// Lets a completed tutorial be played again; it counts as not completed until it ends.
	/// </summary>
	public void ResetTutorial(int index)
	{
		replaying.Add(index);
	}

	public void StartTutorial(int index, Action onFinished)
	{
		if (!IsTutorialValid(index))
		{
			DebugLog.Warning("[TutorialManager] no tutorial {0}", index);
			if (onFinished != null)
			{
				onFinished();
			}
			return;
		}

		DebugLog.Info("[TutorialManager] starting tutorial {0}", index);
		CurrentTutorial = GetTutorial(index);
		this.onFinished = onFinished;
		stepIndex = -1;
		NextStep();
	}

	private HashSet<int> Completed
	{
		get
		{
			if (completed == null)
			{
				Initialize();
			}
			return completed;
		}
	}

	private TutorialDataModel FirstSessionTutorial
	{
		get { return itemList.Find(t => t.ETutorialType == TutorialDataModel.EnumTutorialType.FirstSession && t.Steps.Count > 0); }
	}

	private TutorialDataModel GetTutorial(int index)
	{
		return itemList.Find(t => t.TutorialId == index);
	}

	private void NextStep()
	{
		if (arrow != null)
		{
			arrow.SetActive(false);
		}
		stepIndex++;
		if (stepIndex < CurrentTutorial.Steps.Count)
		{
			StartCoroutine(ShowStep(CurrentTutorial.Steps[stepIndex]));
			return;
		}

		TutorialDataModel tutorial = CurrentTutorial;
		Action finished = onFinished;
		CurrentTutorial = null;
		onFinished = null;
		Complete(tutorial);
		if (finished != null)
		{
			finished();
		}
	}

	private IEnumerator ShowStep(TutorialDataModel step)
	{
		yield return new WaitForSeconds(step.StartDelay);
		GameObject element = step.HasArrow ? GUIManager.Instance.GetButtonElement(step.ButtonType.ToEnum<UIButtonType>()) : null;
		if (element != null)
		{
			PointArrow(element, step);
		}
		GUIManager.Instance.ShowAlert(false, LocalizationManager.Instance.GetLocalizedEntry(step.Text), null, NextStep);
	}

	private void PointArrow(GameObject element, TutorialDataModel step)
	{
		if (arrow == null)
		{
			arrow = new GameObject("TutorialArrow");
			arrow.AddComponent<UISprite>();
			arrow.transform.parent = GUIManager.Instance.transform;
		}
		arrow.transform.position = element.transform.position;
		arrow.transform.localPosition += new Vector3(step.ArrowOffsetPosition.x, step.ArrowOffsetPosition.y, 0f);
		arrow.transform.localRotation = Quaternion.Euler(0f, 0f, step.ArrowRotation);
		arrow.SetActive(true);
		DebugLog.Info("[TutorialManager] arrow on {0}", element.name);
	}

	private void Complete(TutorialDataModel tutorial)
	{
		replaying.Remove(tutorial.TutorialId);
		if (Completed.Add(tutorial.TutorialId))
		{
			UserDataManager.Instance.SetUserData<string>(CompletedKey, string.Join(",", Completed));
			tutorial.ApplyStats();
			GameEngine.Instance.SaveSettings();
		}
		DebugLog.Info("[TutorialManager] tutorial {0} completed", tutorial.TutorialId);
	}
}
