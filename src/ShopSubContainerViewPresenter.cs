/*
 * Runs one horizontal shop carousel. ShowItems adds each item presenter to the scroll list, puts
 * their models on the ShopHUD layer, recenters, and shows the container. Show and Hide pass down
 * to the arrow buttons, and on hide also to every presenter inside the list. The arrow handlers
 * scroll by a step read from settings. Update grays an arrow near its scroll limit and copies the
 * centered item's name, localized, into the container label.
 */
using UnityEngine;
using System.Collections.Generic;
using UI.Presenters;
using UI;
using System;

/** @ingroup Presenters
 * @class ShopSubContainerViewPresenter
 * Presenter from the ShopSubContainerView.
 */
public class ShopSubContainerViewPresenter : BaseViewPresenter
{

    public ButtonViewPresenter ArrowLeftButton;
    public ButtonViewPresenter ArrowRightButton;
    public UILabel ContainerLabel;
    public List<GameObject> OtherObjects;

    public ScrollListViewPresenter ItemsScrollView;
    public UIScrollView UIScrollView;
    /// <summary>
    /// Holds the list last passed to ShowItems.
    /// </summary>
    public List<ShopItemViewPresenter> ItemsViews;

    public override void Show(Action endAnimationCallback)
    {
        base.Show(endAnimationCallback);
        // An arrow is shown only if its GameObject is already active, so a deactivated arrow stays
        // hidden.
        if (ArrowLeftButton != null && ArrowLeftButton.gameObject.activeSelf)
        {
            ArrowLeftButton.Show(null);
        }
        if (ArrowRightButton != null && ArrowRightButton.gameObject.activeSelf)
        {
            ArrowRightButton.Show(null);
        }
        ItemsScrollView.ShowWithoutTransition();
    }

    public override void Hide(Action endAnimationCallback)
    {
        base.Hide(endAnimationCallback);
        if (ArrowLeftButton != null && ArrowLeftButton.gameObject.activeSelf)
        {
            ArrowLeftButton.Hide(null);
        }
        if (ArrowRightButton != null && ArrowRightButton.gameObject.activeSelf)
        {
            ArrowRightButton.Hide(null);
        }
        if (ArrowRightButton != null)
        {
            ArrowRightButton.Hide(null);
        }

        // Every presenter under the list, including the items added by ShowItems, is hidden at
        // once without transitions.
        foreach (BaseViewPresenter child in ItemsScrollView.gameObject.GetComponentsInChildren<BaseViewPresenter>())
        {
            child.HideWithoutTransition();
        }
    }

    /// <summary>
    /// The food arrows scroll by the FoodArrowMovement Time setting, positive for left and negative
    /// for right. The wardrobe handlers use WardobeArrowMovement with the signs swapped.
    /// </summary>
    public void OnArrowLeftButtonButtonClicked()
    {
        UIScrollView.Scroll(MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FoodArrowMovement").GetProperty<float>("Time"));
    }

    public void OnArrowRightButtonButtonClicked()
    {
        UIScrollView.Scroll(-MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("FoodArrowMovement").GetProperty<float>("Time"));
    }

    public void OnArrowWardrobeLeftButtonButtonClicked()
    {
        UIScrollView.Scroll(-MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("WardobeArrowMovement").GetProperty<float>("Time"));
    }

    public void OnArrowWardrobeRightButtonButtonClicked()
    {
        UIScrollView.Scroll(MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("WardobeArrowMovement").GetProperty<float>("Time"));
    }

    /// <summary>
    /// Undoes HideItemsView's zero scale by setting every child of the list back to unit scale.
    /// </summary>
    public void ResscaleItems()
    {
        foreach (Transform itemView in ItemsScrollView.transform)
        {
            itemView.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The child leaves the list first, and the layout is rebuilt only once the hide callback runs.
    /// </summary>
    public void RemoveItem(ShopItemViewPresenter itemView)
    {
        ItemsScrollView.RemoveChild(itemView);
        HideObject(itemView.gameObject, () =>
        {
            ItemsScrollView.Relayout();
        });
    }

    /// <summary>
    /// Scales are reset before adding, so a list collapsed by HideItemsView becomes visible again.
    /// A null list still recenters and shows the container.
    /// </summary>
    public void ShowItems(List<ShopItemViewPresenter> itemsViews, bool shopCamera = false)
    {
        ItemsViews = itemsViews;
        ResscaleItems();

        if (itemsViews != null)
        {
            for (int index = 0, length = itemsViews.Count; index < length; index++)
            {
                ShopItemViewPresenter itemView = itemsViews[index];
                {
                    ItemsScrollView.AddChild(itemView);
                    // Items without a model are still added to the list; only the layer change is
                    // skipped for them.
                    if (itemView.ModelObject == null)
                        continue;
                    itemView.ModelObject.SetLayerRecursively(LayerMask.NameToLayer("ShopHUD"));
                }
            }
        }

        if (UIScrollView.centerOnChild != null)
        {
            UIScrollView.centerOnChild.Recenter();
        }

        ShowWithoutTransition();
    }

    private void ResetScrollElements(bool active)
    {
        ItemsScrollView.enabled = active;
    }

    /// <summary>
    /// Disables the list and collapses every child to zero scale. ResscaleItems restores the scale.
    /// </summary>
    public void HideItemsView()
    {
        ItemsScrollView.enabled = false;
        foreach (Transform itemView in ItemsScrollView.transform)
        {
            itemView.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Skipped while the user drags, so arrow tints and the label update only when no drag is in
    /// progress.
    /// </summary>
    private void Update()
    {
        if (UIScrollView.isDragging)
        {
            return;
        }
        if (ArrowLeftButton != null && ArrowLeftButton.gameObject.activeSelf)
        {
            // Each arrow turns gray when the list is near its limit on that arrow's side, and
            // white otherwise.
            bool isNear = ItemsScrollView.isNearToMaxHorizontalScroll(false);
            ArrowLeftButton.Button.defaultColor = isNear ? Color.gray : Color.white;
        }

        if (ArrowRightButton != null && ArrowRightButton.gameObject.activeSelf)
        {
            bool isNear = ItemsScrollView.isNearToMaxHorizontalScroll(true);
            ArrowRightButton.Button.defaultColor = isNear ? Color.gray : Color.white;
        }

        SetContainerLabel();
    }

    /// <summary>
    /// Runs only with a center-on-child helper, a label and a centered object. The displayed item
    /// name becomes the key, so a name of Cake looks up $Cake.
    /// </summary>
    private void SetContainerLabel()
    {
        if (UIScrollView.centerOnChild != null && ContainerLabel != null && UIScrollView.centerOnChild.centeredObject != null)
        {
            ShopItemViewPresenter itemViewPresenter = UIScrollView.centerOnChild.centeredObject.GetComponent<ShopItemViewPresenter>();

            if (itemViewPresenter != null)
            {
                ContainerLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry(string.Format("${0}", itemViewPresenter.ItemNameLabel.text));
            }
        }
    }
}
