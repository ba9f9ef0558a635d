/*
 * Sells coins for real money: a click on the attached button asks the store to buy itemId, and the
 * store's purchase event later credits the coins, turns off advertisements and tells the UI
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Soomla.Store;

public class DonateMoney : MonoBehaviour 
{
    static string coinColorText = "<color=\"#FFD952\">{0}</color>";
    static string dollarColorText = "<color=\"#6AD65C\">{0}$</color>";

    [SerializeField]
    private int moneyForAdd;
    [SerializeField]
    private string itemId;
    [SerializeField]
    private float purchaseCostInDollars;
    [SerializeField]
    private UIManager manager;

    private Button button;
    private Text text;

    public void UpdateText()
    {
        // Fills the localized template with the coin amount in gold and the price in green with a
        // dollar sign.
        text.text = string.Format(Lang.GetString("donate_coins"), string.Format(coinColorText, moneyForAdd), string.Format(dollarColorText, purchaseCostInDollars));
    }

	void Awake () 
    {
        text = gameObject.GetComponentInChildren<Text>();
        button = GetComponent<Button>();
        button.onClick.AddListener(Button_Click);
        StoreEvents.OnItemPurchased += onItemPurchased;
    }

    void Button_Click()
    {
        StoreInventory.BuyItem(itemId);
    }

    public void onItemPurchased(PurchasableVirtualItem pvi, string payload)
    {
        // Each instance subscribes in Awake, so every instance hears every purchase; only the one
        // with the matching itemId grants its reward.
        if (pvi.ItemId == itemId)
        {
            Statistic.statistic.CoinsCount += moneyForAdd;
            Statistic.statistic.IsAdvertisementDisabled = true;
            manager.DonationIsMade();
        }
    }
}
