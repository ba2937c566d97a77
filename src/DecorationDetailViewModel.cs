/*
 * Backs the decoration purchase view with the decoration's data, its berry price, whether it
 * counts toward a pinned quest, and three callbacks supplied by the creator. The view asks
 * CanUserPurchase first and calls BuyButtonClick only when that returns true. BuyButtonClick may
 * show quest progress, then deducts the price and runs the buy callback. CancelButtonClick and
 * ShowNotEnoughCurrency only forward to their callbacks, and any null callback is skipped.
 */
using System;
using QuameVio.Smurfs;
using QuameVio.ToolTips;
using QuameVio.Windowing;
using UnityEngine;

public class DecorationDetailViewModel : BaseViewModel, IDecorationDetailViewModel
{
    private Action BuyButtonAction;

    private bool IsQuestObject { get; set; }

    private Action CancelButtonAction;

    private Action<Vector3> ShowNotEnoughCurrencyAction;

    public int NpcPrice { get; private set; }

    public DecorationData NpcData { get; private set; }

    public DecorationDetailViewModel(DecorationData _npcData, int _npcPrice, bool _isQuestObject, Action _buyButtonAction, Action _cancelButtonAction, Action<Vector3> _showNotEnoughCurrency)
    {

        NpcData = _npcData;
        NpcPrice = _npcPrice;
        IsQuestObject = _isQuestObject;
        BuyButtonAction = _buyButtonAction;
        CancelButtonAction = _cancelButtonAction;
        ShowNotEnoughCurrencyAction = _showNotEnoughCurrency;
    }

    public void BuyButtonClick()
    {
        // Check if the object is a quest object, and that the user is in its matching quest location
        var pinnedQuest = PinnedQuestsManager.GetActiveEvent();
        // Quest progress is shown only when all three hold: the decoration is a quest object, a
        // pinned quest is active, and the player's current collection location is that quest's
        // location.
        if (IsQuestObject && pinnedQuest != null)
        {
            if (SmurfsSaveService.Instance.playerData.CurrentCollectionLocationId == pinnedQuest.Value.LocationId)
            {
                var tooltip = ToolTipService.instance.GetToolTip<QuestProgressToolTip>("QuestProgressToolTip");
                var questProgress = (int)PinnedQuestsManager.GetProgressForQuest(pinnedQuest.Value);

                // The tooltip shows progress moving from the stored count to one more, for example
                // 3 to 4, and analytics receives the same incremented value.
                tooltip.InitData(new QuestProgressToolTipData(questProgress, questProgress + 1, pinnedQuest.Value.PinnedQuestAmount, pinnedQuest.Value.QuestTitleLocKey));
                ToolTipService.instance.Open(tooltip);

                Sony.Analytics.PinnedQuest_Event(PinnedQuestEffector.PROGRESS, pinnedQuest.Value, questProgress + 1);
            }
        }

        // The balance is not checked here, so this relies on CanUserPurchase having returned true.
        // The berries are deducted before the buy callback runs.
        SmurfInventory.RemoveBerries(NpcPrice, BerryEffector.DECORPURCHASE, NpcData.id);

        if (BuyButtonAction != null)
        {
            BuyButtonAction();
        }
    }

    public void CancelButtonClick()
    {
        if (CancelButtonAction != null)
        {
            CancelButtonAction();
        }
    }

    public void ShowNotEnoughCurrency(Vector3 position)
    {
        if (ShowNotEnoughCurrencyAction != null)
        {
            ShowNotEnoughCurrencyAction(position);
        }
    }

    public bool CanUserPurchase()
    {
        bool canPurchase = false;
        // An equal balance is enough: a balance of 50 against a price of 50 returns true. The
        // unadjusted berry count is compared.
        int berryBalance = SmurfsSaveService.Instance.playerData.GetUnadjustedSmurfBerries();

        if (berryBalance >= NpcPrice)
        {
            canPurchase = true;
        }

        return canPurchase;
    }
}
