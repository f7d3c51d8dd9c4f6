/*
 * Drives one shop entry. SetButtons records the item type and price, builds the 3D model under
 * PropDummy, fills the name, price and offer labels, and sets the oscillation range. After that,
 * SetLocked, SetFoodLocked or SetWardrobeLocked pick the buy button's sprite and text from the
 * lock state, affordability and item type. The stored type and price (_type, _coins) steer every
 * later branch, so SetButtons must run before the lock setters and the event handlers. Show
 * subscribes to purchase, wardrobe-tab, resource and unlock events unless the entry is marked as
 * inventory, and Hide removes those same listeners. Each handler redraws the button against the
 * current coin count.
 */
using System;
using UI.Presenters;
using UI;
using UnityEngine;
using Utils;

/** @ingroup Presenters
 * @class ShopItemViewPresenter
 * Presenter from the ShopItemView.
 */
public class ShopItemViewPresenter : BaseViewPresenter
{
    [HideInInspector]
    public string Name;
    public UILabel ItemNameLabel;
    public UILabel OfferTagLabel;
    public UILabel CoinsLabel;
    public UISprite CoinsSprite;
    public ButtonViewPresenter ItemCoinsButton;
    public ButtonViewPresenter InfoButton;
    public UILabel LockLevelLabel;
    public GameObject PropDummy;
    /// <summary>
    /// Captured from PropDummy's local scale at the start of SetButtons.
    /// </summary>
    public Vector3 OriginalScale;
    /// <summary>
    /// Put on the model's materials while the item is locked, with _ColorFactor set to 0.025.
    /// shaderNormal replaces it on unlock.
    /// </summary>
    public Shader shaderGray;
    public Shader shaderNormal;

    /// <summary>
    /// Created by SetButtons and null until then. SetWardrobeLocked returns early while it is null.
    /// </summary>
    public GameObject ModelObject { get; set; }
    /// <summary>
    /// Last lock state given to a setter. The event handlers pass it back in, so a refresh keeps
    /// the lock unless an ItemsUnlocked event recomputes it.
    /// </summary>
    public bool IsLocked { get; set; }

    private Animator _animator;
    /// <summary>
    /// Price from SetButtons. Zero or below means free, and it is compared with the inventory's
    /// coins to decide affordability.
    /// </summary>
    private float _coins;
    /// <summary>
    /// Category string matched by literal comparisons throughout: "Wardrobe", "Food", "Coins" and
    /// "SpecialPack" each get their own branches.
    /// </summary>
    private string _type;

    private ShopItemDataModel _dataModel;
    private int _progressLevel;
    /// <summary>
    /// Level remembered by SetFoodLocked so that handlers can redraw the lock label with it. It
    /// stays 0 if SetFoodLocked was never called.
    /// </summary>
    private uint _playerLevel;

    /// <summary>
    /// First MeshRenderer under the model. SetFoodLocked recolors its materials only when one was
    /// found.
    /// </summary>
    private MeshRenderer _meshRenderObject;
    private SkinnedMeshRenderer _skinnedMeshRenderObject;
    private TweenRotation _propDummyRotation;
    /// <summary>
    /// Set once SetCurrency writes a price text. When true, SetLocked leaves the unaffordable
    /// state's sprite as it is.
    /// </summary>
    private bool _hasPrice;
    /// <summary>
    /// When true, Show and Hide skip the event subscriptions, so shop events never refresh this
    /// entry.
    /// </summary>
    private bool _isInventoryItem;
    /// <summary>
    /// Set only for wardrobe items with a prop name. The wardrobe shader swaps and Update's
    /// position reset act on it only when it is non-null.
    /// </summary>
    protected PlayerHUD _playerHUD;
    protected PlayerWardrobe _playerWardrobe;

    /// <summary>
    /// Needed before a non-inventory item is shown, because OnItemsUnlocked and
    /// OnShopTabWardrobeChanged read _dataModel.ItemId.
    /// </summary>
    public void SetDataModel(ShopItemDataModel dataModel)
    {
        _dataModel = dataModel;
    }

    public void SetCoinsSprite(bool active)
    {
        if (CoinsSprite != null)
        {
            CoinsSprite.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Replaces the numeric text written by SetButtons and marks the item as priced for SetLocked.
    /// </summary>
    public void SetCurrency(string currency)
    {
        _hasPrice = true;
        CoinsLabel.text = currency;
    }

    /// <summary>
    /// Re-applies the fat-pose blend, grays or restores the avatar shaders, then picks one of three
    /// button states. Equipped takes priority over locked.
    /// </summary>
    public void SetWardrobeLocked(bool isLocked, bool isNewEquipped, bool isEquipped)
    {
        if (ModelObject == null)
        {
            return;
        }

        // Fetched on each call. The equipped branch calls SetTrigger on it without a check, so
        // equipped wardrobe models need an Animator.
        _animator = ModelObject.GetComponentInChildren<Animator>();

        if (_animator)
        {
            // The FatPose layer weight follows the player's current FatBlend value.
            _animator.SetLayerWeight(_animator.GetLayerIndex(AnimationConstants.Layers.FatPose), MonoBehaviourSingleton<Player>.Instance.FatBlend);
        }

        if (_playerHUD != null)
        {
            if (isLocked)
            {
                _playerHUD.SetShader(shaderGray, "_ColorFactor", 0.025f);
            }
            else
            {
                _playerHUD.SetShader(shaderNormal, string.Empty, 0);
            }
        }

        if (_playerWardrobe != null)
        {
            if (isLocked)
            {
                _playerWardrobe.SetShader(shaderGray, "_ColorFactor", 0.025f);
            }
            else
            {
                _playerWardrobe.SetShader(shaderNormal, string.Empty, 0);
            }
        }

        // Because equipped is tested first, an equipped item shows the equipped text even when
        // isLocked is true; only the shaders then reflect the lock.
        if (isEquipped)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
            CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.wardrobe.equipped");
            CoinsLabel.alignment = NGUIText.Alignment.Center;
            CoinsLabel.pivot = UIWidget.Pivot.Center;
            // Centering the label and disabling the coin sprite turns the price button into a
            // text-only status button.
            CoinsLabel.transform.localPosition = Vector3.zero;
            CoinsSprite.enabled = false;
            if (isNewEquipped)
            {
                // A newly equipped item plays ChangeWardrobe; a refresh of an already equipped one
                // plays BuyWardrobe.
                _animator.SetTrigger(AnimationConstants.ShopWardrobe.ChangeWardrobe);
            }
            else
            {
                _animator.SetTrigger(AnimationConstants.ShopWardrobe.BuyWardrobe);
            }
        }
        else if (isLocked)
        {
            // The locked state shows a gray button and the lock label, and leaves the label layout
            // and coin sprite as they were.
            ItemCoinsButton.Button.normalSprite = "ic-button_gray";
            if (LockLevelLabel != null)
            {
                LockLevelLabel.gameObject.SetActive(true);
            }
            CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.wardrobe.equip");
        }
        else
        {
            if (LockLevelLabel != null)
            {
                LockLevelLabel.gameObject.SetActive(false);
            }
            ItemCoinsButton.Button.normalSprite = "ic-button_orange";
            CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.wardrobe.equip");
            CoinsLabel.alignment = NGUIText.Alignment.Center;
            CoinsLabel.pivot = UIWidget.Pivot.Center;
            CoinsLabel.transform.localPosition = Vector3.zero;
            CoinsSprite.enabled = false;
        }

        IsLocked = isLocked;
    }

    /// <summary>
    /// Green+ is the default. Purchased overrides it with yellow and the purchased text, while an
    /// unpurchased pack keeps its current label.
    /// </summary>
    public void SetSpecialPackPurchased(bool purchased)
    {
        ItemCoinsButton.Button.normalSprite = "ic-button_green+";
        if (purchased)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
            CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.specialpack.purchased");
        }
    }

    /// <summary>
    /// Remembers playerLevel for later event refreshes, recolors every material of the model's
    /// first MeshRenderer, then hands the button state to SetLocked.
    /// </summary>
    public void SetFoodLocked(bool isLocked, bool hasCoins, uint playerLevel)
    {
        _playerLevel = playerLevel;

        if (_meshRenderObject != null)
        {
            for (int i = 0; i < _meshRenderObject.materials.Length; i++)
            {
                if (isLocked)
                {
                    // The shader is reassigned only when it differs, but _ColorFactor is written
                    // on every locked call.
                    if (shaderGray != _meshRenderObject.materials[i].shader)
                        _meshRenderObject.materials[i].shader = shaderGray;
                    _meshRenderObject.materials[i].SetFloat("_ColorFactor", 0.025f);
                }
                else
                {
                    if (shaderNormal != _meshRenderObject.materials[i].shader)
                        _meshRenderObject.materials[i].shader = shaderNormal;
                }
            }
        }

        SetLocked(isLocked, hasCoins, playerLevel);
    }

    /// <summary>
    /// Records the level that the coin and purchase handlers replay.
    /// </summary>
    public void SetFoodProgressLevel(int level, int maxXp)
    {
        _progressLevel = level;
    }

    /// <summary>
    /// Chooses the button state in priority order: locked, then affordable, then unaffordable. A
    /// Coins item with _coins 0 and hasCoins true gets the free-coins sprite; a Food item priced 50
    /// with hasCoins true gets green+. The same Food item with hasCoins false and no SetCurrency
    /// call gets red.
    /// </summary>
    public void SetLocked(bool isLocked, bool hasCoins, uint playerLevel = 1)
    {
        if (isLocked)
        {
            ItemCoinsButton.Button.normalSprite = "ic-button_gray";
            if (LockLevelLabel != null)
            {
                LockLevelLabel.gameObject.SetActive(true);
                // playerLevel is 1 when callers omit it.
                LockLevelLabel.text = playerLevel.ToString();
            }
        }
        else if (hasCoins)
        {
            // The item price is 0 so it must be set the proper free coins button sprite and the free coins text
            if (_coins <= 0)
            {
                if (_type == "Coins")
                {
                    ItemCoinsButton.Button.normalSprite = "bt-free_coins";
                    if (CoinsLabel != null)
                    {
                        CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.coins.free");
                    }
                }
                else
                {
                    ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
                    //In Items like Food which have lock functionality, must set alignment to center in order to show the center text
                    if (CoinsLabel != null)
                    {
                        CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.coins.free");
                        CoinsLabel.alignment = NGUIText.Alignment.Center;
                        CoinsLabel.pivot = UIWidget.Pivot.Center;
                        CoinsLabel.transform.localPosition = Vector3.zero;
                    }
                }
            }
            else
            {
                // For a priced, affordable item, Food and SpecialPack use the green+ sprite and
                // every other type uses the buy-coins sprite.
                ItemCoinsButton.Button.normalSprite = _type == "Food" || _type == "SpecialPack" ? "ic-button_green+" : "bt-buy_coins";
                if (LockLevelLabel != null)
                {
                    LockLevelLabel.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // Unaffordable items priced through SetCurrency keep their sprite. Others show red for
            // Food or the no-coins sprite otherwise.
            if (!_hasPrice)
            {
                ItemCoinsButton.Button.normalSprite = _type == "Food" ? "ic-button_red" : "bt-buy_no_coins";
                if (LockLevelLabel != null)
                {
                    LockLevelLabel.gameObject.SetActive(false);
                }
            }
        }

        IsLocked = isLocked;
    }

    /// <summary>
    /// Acts only when hidePlate is set and a model exists. The model must then contain a child
    /// named plate.
    /// </summary>
    public void SetFood(bool hidePlate)
    {
        // Look for the plate in the created 3D model and disable it if needed.
        if (hidePlate && ModelObject != null)
        {
            Transform plate = ModelObject.FindChild("plate");
            plate.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Requires InfoButton to carry a UIDragScrollView.
    /// </summary>
    public void SetContainer(ShopContainerViewPresenter containerViewPresenter)
    {
        // Adds the carrousel as scroll parent to the information button to make it responsive on drag.
        UIDragScrollView dragScrollView = InfoButton.GetComponent<UIDragScrollView>();
        dragScrollView.scrollView = containerViewPresenter.ScrollListView.ScrollView;
    }

    /// <summary>
    /// Wardrobe items instantiate Player_HUD and dress it with propName. Every other type loads
    /// Shop/{type}/{propName}, so type Food with prop Cake loads Shop/Food/Cake.
    /// </summary>
    public virtual void SetButtons(string type, string displayName, string propName, float amount, string offerTag, string freeCoins = "")
    {
        OriginalScale = PropDummy.transform.localScale;
        _coins = amount;
        _type = type;

        if (type == "Wardrobe")
        {
            ModelObject = Create3dModel("Player_HUD", PropDummy, false, true);

            if (!String.IsNullOrEmpty(propName))
            {
                _playerHUD = ModelObject.GetComponent<PlayerHUD>();
                _playerHUD.SetWardrobe(propName);
            }

            // ShowItems sets this same layer again on every item model.
            ModelObject.SetLayerRecursively(LayerMask.NameToLayer("ShopHUD"));
        }
        else
        {
            ModelObject = CreateClip3dModel(String.Format("Shop/{0}/{1}", type, propName), PropDummy);
        }

        ShowObject(ModelObject);
        ItemNameLabel.text = displayName;
        // The raw price is shown, so 50 prints as 50. Later setters may replace it with localized
        // text.
        CoinsLabel.text = amount.ToString();

        if (!string.IsNullOrEmpty(offerTag))
        {
            // The offer tag becomes a localization key with a $ prefix, so the tag sale looks up
            // $sale.
            OfferTagLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$" + offerTag);
            OfferTagLabel.gameObject.SetActive(true);
        }

        // SetFoodLocked's recoloring depends on this lookup. Models without a MeshRenderer leave
        // it null.
        _meshRenderObject = ModelObject.GetComponentInChildren<MeshRenderer>();
        _propDummyRotation = PropDummy.GetComponent<TweenRotation>();

        // One settings entry holds both oscillation angles, under the keys Wearable and Food.
        SettingsGlobalsDataModel settings = MonoBehaviourSingleton<SettingsGlobalsManager>.Instance.GetSettings("ShopOscilationAngle");

        if (type == "Wardrobe")
        {
            // A free wardrobe item shows the equip text on a yellow button instead of its price.
            if (_coins <= 0)
            {
                ItemCoinsButton.Button.normalSprite = "ic-button_yellow";
                CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.wardrobe.equip");
            }

            // The swing is centered on a yaw of 180: an angle of 20 tweens Y between 160 and 200.
            float angle = settings.GetProperty<float>("Wearable");
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, 180 - angle, _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, 180 + angle, _propDummyRotation.from.z);
        }
        else
        {
            if (type == "Coins" && _coins <= 0)
            {
                ItemCoinsButton.Button.normalSprite = "bt-free_coins";
                CoinsLabel.text = MonoBehaviourSingleton<LocalizationManager>.Instance.GetLocalizedEntry("$shop.coins.free");
                // Free coin packs show the freeCoins text in place of the display name.
                ItemNameLabel.text = freeCoins;
            }

            // Every non-wardrobe type swings around 0 using the Food angle: an angle of 15 gives
            // -15 to 15.
            float angle = settings.GetProperty<float>("Food");
            _propDummyRotation.from = new Vector3(_propDummyRotation.from.x, -angle, _propDummyRotation.from.z);
            _propDummyRotation.to = new Vector3(_propDummyRotation.from.x, angle, _propDummyRotation.from.z);
        }
    }

    /// <summary>
    /// Set this before Show. Show and Hide both check the flag, and changing it between the two
    /// calls would leave the listeners unbalanced.
    /// </summary>
    public void IsInventoryItem(bool isInventoryItem)
    {
        _isInventoryItem = isInventoryItem;
    }


    public override void Show(Action endAnimationCallback)
    {
        base.Show(endAnimationCallback);
        ItemCoinsButton.Show(null);
        if (InfoButton != null)
        {
            InfoButton.Show(null);
        }

        if (!_isInventoryItem)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopItemBougth>(OnShopItemBought);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ShopTabWardrobeChanged>(OnShopTabWardrobeChanged);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ResourcesEvent>(OnCoinsUpdated);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.AddListener<GameEvents.ItemsUnlocked>(OnItemsUnlocked);
        }
    }

    /// <summary>
    /// Mirrors Show, removing the same four listeners under the same condition.
    /// </summary>
    public override void Hide(Action endAnimationCallback)
    {
        base.Hide(endAnimationCallback);
        ItemCoinsButton.Hide(null);
        if (InfoButton != null)
        {
            InfoButton.Hide(null);
        }

        if (!_isInventoryItem)
        {
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopItemBougth>(OnShopItemBought);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ShopTabWardrobeChanged>(OnShopTabWardrobeChanged);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ResourcesEvent>(OnCoinsUpdated);
            MonoBehaviourSingleton<GameEngine>.Instance.EventManager.RemoveListener<GameEvents.ItemsUnlocked>(OnItemsUnlocked);
        }
    }

    /// <summary>
    /// Wardrobe entries ignore purchases. Others recompute affordability as price &lt;= coins, so a
    /// price of 100 with 100 coins counts as affordable.
    /// </summary>
    private void OnShopItemBought(GameEvents.ShopItemBougth e)
    {
        if (_type != "Wardrobe")
        {
            SetLocked(IsLocked, _coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, _playerLevel);
            if (_type == "Food")
            {
                SetFoodProgressLevel(_progressLevel, (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));
            }
        }

    }

    /// <summary>
    /// Acts only when the event lists this item's id. Only unlockable models recompute the lock;
    /// otherwise the stored IsLocked is redrawn.
    /// </summary>
    private void OnItemsUnlocked(GameEvents.ItemsUnlocked e)
    {
        if (e.ItemIds.Contains(_dataModel.ItemId))
        {
            UnlockableShopItemDataModel unlockableModel = _dataModel as UnlockableShopItemDataModel;
            if (unlockableModel != null)
            {
                IsLocked = !unlockableModel.Unlocked();
            }

            if (_type == "Food")
            {
                SetFoodLocked(IsLocked, _coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, _playerLevel);
            }
            else
            {
                SetLocked(IsLocked, _coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, _playerLevel);
            }

            DebugLog.Info("[ShopItemViewPresenter] item {0} unlocked by event", _dataModel.ItemId);
        }
    }

    /// <summary>
    /// Passes isNewEquipped as false, so an entry that turns out to be the worn item plays
    /// BuyWardrobe.
    /// </summary>
    private void OnShopTabWardrobeChanged(GameEvents.ShopTabWardrobeChanged e)
    {
        if (_type == "Wardrobe")
        {
            bool isEquipped = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe.ItemId.Equals(_dataModel.ItemId);
            SetWardrobeLocked(IsLocked, false, isEquipped);
        }
    }

    /// <summary>
    /// Only coin changes trigger a refresh; other resource types are ignored.
    /// </summary>
    private void OnCoinsUpdated(GameEvents.ResourcesEvent e)
    {
        if (e.ResourceType == Resource.ResourceType.COINS)
        {
            if (_type != "Wardrobe")
            {
                SetLocked(IsLocked, _coins <= MonoBehaviourSingleton<InventoryManager>.Instance.Coins, _playerLevel);
                if (_type == "Food")
                {
                    SetFoodProgressLevel(_progressLevel, (int)MonoBehaviourSingleton<StatsManager>.Instance.GetMaxResourceStorage(StatDataModel.EnumStatsType.FOOD));
                }
            }
        }
    }

    /// <summary>
    /// While shown, snaps the avatar animator back to the origin whenever its local Y is non-zero.
    /// Offsets in X or Z alone are not reset.
    /// </summary>
    void Update()
    {
        if (!IsShown)
        {
            return;
        }

        if (_playerHUD != null)
        {
            if (_playerHUD.animator.transform.localPosition.y != 0)
            {
                _playerHUD.animator.transform.localPosition = Vector3.zero;
            }
        }
    }
}
