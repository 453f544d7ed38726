/*
 * Victory screen that completes the level as it opens, sometimes offers the no-ads purchase, waits
 * until that popup closes before fading in, and loads the current level after hiding.
 */
using UnityEngine;

public class VictoryScreen : ScreenManager
{
    [Header("Connections")]
    public CanvasGroup blur;

    public AudioComponent winnerSound;

    public int offerNoAdsPeriod = 3;

    int showCounter;

    protected override void BeforeShow()
    {
        blur.alpha = 1;
        LevelController.Instance.CompleteLevel();
        ShopManager.Instance.DefineCoinsButtons();
        if (InAppController.Instance.IsInitialized && !InAppController.Instance.IsPurchasedNoAds)
        {
            // The counter advances only when the offer can apply; with the default period of 3 the
            // popup shows on every third such victory.
            if (++showCounter % offerNoAdsPeriod == 0)
            {
                PopupOfferNoAds.Instance.Show();
            }
        }
    }

    protected override bool ReadyToShow()
    {
        // Showing waits until the offer popup is closed.
        return base.ReadyToShow() && !PopupOfferNoAds.Instance.IsActive;
    }

    protected override void AfterShow()
    {
        winnerSound.Execute();
    }

    protected override void BeforeHide()
    {
    }

    protected override void AfterHide()
    {
        LevelController.Instance.LoadCurrentLevel();
    }
}
