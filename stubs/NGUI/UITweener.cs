// Stand-in for NGUI: UITweener, runs a started tween from 0 to 1 over its duration (linear), then applies the end value and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		BounceIn,
		BounceOut,
	}

	public Method method;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float factor;
	private bool playing;

	public void AddOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Add(onFinished, del);
	}

	protected void Play()
	{
		factor = 0f;
		playing = true;
		enabled = true;
	}

	private void Update()
	{
		if (!playing)
			return;
		factor = duration > 0f ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
		Sample(factor);
		if (factor >= 1f)
		{
			playing = false;
			EventDelegate.Execute(onFinished);
		}
	}

	protected abstract void Sample(float t);
}
