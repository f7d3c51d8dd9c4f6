/*
 * Base for the HUD controllers. It loads a view prefab, places it in the NGUI hierarchy through
 * GUIManager and keeps the prefab's presenter in HudView. Show and Hide toggle that view and
 * register or unregister the controller with GUIManager.
 */
using UI.Presenters;
using UnityEngine;
using Utils;

namespace UI.Controllers
{
	public class HUDBaseController
	{
		public BaseViewPresenter HudView
		{
			get; set;
		}

		/// <summary>
		/// HudView is only assigned here, so a subclass must call this before any use of HudView.
		/// </summary>
		protected virtual void InstantiateHud(string path, GUIManager.CameraType cameraType = GUIManager.CameraType.HUDCamera)
		{
			GameObject instance = Resources.Load<GameObject>(path).BreakIfNull(path);
			instance = GUIManager.Instance.InstantiatePrefabInsideNGUIHierarchy(instance, cameraType, true);
			HudView = instance.GetComponent<BaseViewPresenter>().BreakIfNull();
		}

		public virtual void Show()
		{
			GUIManager.Instance.RegisterViewController(this);

			if (HudView.gameObject.activeSelf == false)
			{
				HudView.gameObject.SetActive(true);
			}

			HudView.Show();
		}

		public virtual void Hide()
		{
			// Deactivation waits for the presenter's hide transition to call back, while the
			// GUIManager unregistration below happens immediately.
			HudView.Hide(() => {
				HudView.gameObject.SetActive(false);
			});

			GUIManager.Instance.UnregisterViewController(this);
		}

		public virtual void ShowWithoutTransition()
		{
			GUIManager.Instance.RegisterViewController(this);

			if (HudView.gameObject.activeSelf == false)
			{
				HudView.gameObject.SetActive(true);
			}

			HudView.ShowWithoutTransition();
		}

		public virtual void HideWithoutTransition()
		{
			HudView.HideWithoutTransition();

			HudView.gameObject.SetActive(false);

			// Unlike Hide, this path also calls Uninitialize, so subclass event unsubscriptions
			// run here.
			Uninitialize();

			GUIManager.Instance.UnregisterViewController(this);
		}

		public virtual void Uninitialize()
		{
		}

		public virtual UnityEngine.GameObject GetButtonElement(UIButtonType type) {
			return null;
		}
	}
}
