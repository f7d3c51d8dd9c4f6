/*
 * Tracks whether a view is shown and times its hide transition through one coroutine handle,
 * _hiding, which both show methods and HideWithoutTransition cancel. Derived presenters also get
 * helpers that load prefab models under a parent and that turn child objects on at once or off
 * after the same delay.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// Base of every view presenter. Showing is immediate; hiding runs a short transition and then
	/// calls the callback. A Hide during a running hide is ignored, so the callback runs once.
	/// </summary>
	public class BaseViewPresenter : MonoBehaviour
	{
		/// <summary>
		/// Delay in seconds used by both the hide transition and HideObject; WaitForSeconds counts
		/// scaled time, so a zero time scale stalls both.
		/// </summary>
		private const float TransitionTime = 0.25f;

		/// <summary>
		/// Non-null only while a hide transition is pending.
		/// </summary>
		private Coroutine _hiding;

		public bool IsShown { get; private set; }

		public virtual void Show(Action endAnimationCallback = null)
		{
			// Cancelling a pending hide means its callback never runs, so a quick hide then show
			// leaves the view shown with no callback.
			StopHiding();
			IsShown = true;
			if (endAnimationCallback != null)
			{
				endAnimationCallback();
			}
		}

		public virtual void Hide(Action endAnimationCallback = null)
		{
			if (_hiding != null)
			{
				return;
			}

			IsShown = false;
			// A coroutine cannot start on an inactive object, so an inactive view skips the delay
			// and runs the callback at once.
			if (gameObject.activeInHierarchy)
			{
				_hiding = StartCoroutine(EndTransition(endAnimationCallback));
			}
			else if (endAnimationCallback != null)
			{
				endAnimationCallback();
			}
		}

		public void ShowWithoutTransition()
		{
			StopHiding();
			IsShown = true;
		}

		public void HideWithoutTransition()
		{
			// A pending hide is dropped without its callback running.
			StopHiding();
			IsShown = false;
		}

		/// <summary>
		/// Loads a model from Resources under parent. Unless keepPrefabTransform, the model sits at
		/// the parent's origin with unit scale.
		/// </summary>
		protected GameObject Create3dModel(string prefabPath, GameObject parent, bool keepPrefabTransform, bool active)
		{
			GameObject prefab = Resources.Load<GameObject>(prefabPath);
			if (prefab == null)
			{
				Utils.DebugLog.Error("[BaseViewPresenter] No model at {0}", prefabPath);
				return null;
			}

			GameObject model = Instantiate<GameObject>(prefab);
			model.name = prefab.name;
			// Assigning parent this way keeps the world transform, which is why the local values
			// are reset below unless keepPrefabTransform.
			model.transform.parent = parent.transform;
			if (!keepPrefabTransform)
			{
				model.transform.localPosition = Vector3.zero;
				model.transform.localRotation = Quaternion.identity;
				model.transform.localScale = Vector3.one;
			}
			model.SetActive(active);
			return model;
		}

		protected GameObject CreateClip3dModel(string prefabPath, GameObject parent)
		{
			return Create3dModel(prefabPath, parent, false, true);
		}

		protected void ShowObject(GameObject obj)
		{
			if (obj != null)
			{
				obj.SetActive(true);
				obj.transform.localScale = Vector3.one;
			}
		}

		protected void HideObject(GameObject obj, Action onHidden)
		{
			// Nothing tracks this coroutine, so StopHiding cannot cancel it and repeated calls
			// each run their own delay.
			StartCoroutine(HideObjectAfterTransition(obj, onHidden));
		}

		private void StopHiding()
		{
			if (_hiding != null)
			{
				StopCoroutine(_hiding);
				_hiding = null;
			}
		}

		private IEnumerator EndTransition(Action endAnimationCallback)
		{
			yield return new WaitForSeconds(TransitionTime);
			// Cleared before the callback, so a Hide called from inside the callback starts a new
			// transition instead of being ignored.
			_hiding = null;
			if (endAnimationCallback != null)
			{
				endAnimationCallback();
			}
		}

		private IEnumerator HideObjectAfterTransition(GameObject obj, Action onHidden)
		{
			yield return new WaitForSeconds(TransitionTime);
			if (obj != null)
			{
				obj.transform.localScale = Vector3.zero;
				obj.SetActive(false);
			}
			if (onHidden != null)
			{
				onHidden();
			}
		}
	}
}
