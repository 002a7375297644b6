/*
 * Drives the game's store, title-screen carousel and trial flows end to end through UI clicks and
 * checks laddoo balances, ownership, selection and the character used in a run. Each test starts
 * from Start, which loads the title screen and fixes the laddoo total, and most then reach a
 * character through StoreAt before clicking buy, try or billing buttons. Real-money purchases
 * succeed only while StoreBilling.PaidForTest approves the SKU. Each test that sets PaidForTest,
 * DEVICE_ONLINE or TryMe._CanShowTryMe clears it in a finally block, because these are static or
 * process-wide and would otherwise carry into later tests.
 */
using System;
using System.Linq;
using Billing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class StoreTests : Scene
{
    // A returning player on the title screen, with exactly this many laddoos.
    static void Start(int laddoos)
    {
        ReturningPlayer();
        MainScene.Load();
        RunFor(1f);
        // The total is reset before adding, so the balance is exactly the argument whatever was
        // saved earlier.
        LaddooController.ResetLadoos();
        LaddooController.AddLaddoosToTotal(laddoos, "test");
    }

    // Opens the store from the title screen's store button and turns the character carousel to pc.
    static void StoreAt(PlayableCharacter pc)
    {
        Click("Mall");
        RunFor(0.5f);
        CarouselCharacterHandler carousel = Object.FindObjectOfType<StoreScreenCharacterCarouselController>()._CarouselCharacterHandler;
        // At most ten clicks, so a character missing from the carousel cannot loop forever; the
        // assertion after the loop then fails instead.
        for (int i = 0; i < 10 && carousel._CurrentCharacterInCenter != pc; i++)
        {
            Click("CharacterCarouselRight");
            RunFor(0.5f);
        }
        Assert.Equal(pc, carousel._CurrentCharacterInCenter);
    }

    static PlayableCharacter CharacterOnPlayer()
    {
        // The animator's name must match an enum member exactly, or Enum.Parse throws and the test
        // fails here.
        return (PlayableCharacter)Enum.Parse(typeof(PlayableCharacter), CharacterSwitcher.Instance.GetCharacterAnimator().name);
    }

    [Fact]
    public void BuyingACharacterSpendsItsCostSelectsItAndTheNextRunUsesIt()
    {
        Start(2000);
        StoreAt(PlayableCharacter.JAGGU);
        Click("StoreBuyButton");
        // 2000 minus the remaining 500 means Jaggu costs 1500, the same price the title carousel
        // and the pack test expect.
        Assert.Equal(500, LaddooController.GetTotalLaddoos());
        Assert.True(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.JAGGU));
        Assert.Equal(PlayableCharacter.JAGGU, NewStoreManager.GetSelectedPlayableCharacter());
        Assert.True(Active("StoreSelectedButton"));

        // The run is started from the title screen, so the selection must carry over from the
        // store to gameplay.
        Click("StoreHomeButton");
        RunFor(1f);
        Click("PlayButton");
        RunFor(2f);
        Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);
        Assert.Equal(PlayableCharacter.JAGGU, CharacterOnPlayer());
    }

    [Fact]
    public void WithTooFewLaddoosTheNotEnoughPanelShowsAndNothingIsSpent()
    {
        // 100 is below the 1500 price, so the purchase takes the not-enough branch.
        Start(100);
        StoreAt(PlayableCharacter.JAGGU);
        Click("StoreBuyButton");
        Assert.True(Active("NotEnoughLaddoosPopup"));
        Assert.Equal(100, LaddooController.GetTotalLaddoos());
        // The failed buy still marks Jaggu as pending, while the selection stays on Barfila Bheem.
        Assert.True(NewStoreManager.IsPlayableCharacterPendingPurchase(PlayableCharacter.JAGGU));
        Assert.Equal(PlayableCharacter.BARFILA_BHEEM, NewStoreManager.GetSelectedPlayableCharacter());
        Click("NotEnoughCloseButton");
        Assert.False(Active("NotEnoughLaddoosPopup"));
        Assert.True(Active("StoreBuyButton"));
    }

    [Fact]
    public void ABoughtShieldSpendsItsCostAndIsTheDogsUpgradeAfterARestartAndAnOldMagnetBecomesIt()
    {
        // An older version saved the rickshaw's magnet.
        ZPlayerPrefs.SetInt("MOUNT_UPGRADE_LEVEL_" + (int)MountType.Rickshaw, (int)MountUpgradeType.Magnet);
        Start(2000);
        // Start alone must turn the saved magnet level into the shield level, before the store is
        // opened.
        Assert.Equal((int)MountUpgradeType.Shield, MountsHandler.GetUnlockedUpgradeLevel(MountType.Rickshaw));
        // The dog is owned and a rank-up has put its shield on sale: the store's next item after the dog.
        MountsHandler.UnlockMount(MountType.Dog);
        // Without this the dog's shield would not be on sale, and the carousel's next item would
        // differ.
        MountsHandler.UnlockMountUpgradeInStore(MountType.Dog, MountUpgradeType.Shield);
        Click("Mall");
        Click("StoreMountsTab");
        RunFor(0.5f);
        Click("MountsCarouselRight");
        RunFor(0.5f);
        CarouselMountsHandler carousel = Object.FindObjectOfType<CarouselMountsHandler>();
        Assert.Equal((MountType.Dog, MountUpgradeType.Shield), (carousel._CurrentMountTypeInCenter, carousel._CurrentMountUpgradeTypeInCenter));
        // The cost is read from the handler, so the expected balance follows whatever price it
        // returns.
        int cost = Object.FindObjectOfType<MountsHandler>().GetCostForMount(MountType.Dog, MountUpgradeType.Shield);
        Click("StoreBuyMountButton");
        Assert.Equal(2000 - cost, LaddooController.GetTotalLaddoos());
        Assert.True(Active("StoreMountUnlockedButton"));
        Assert.False(Active("StoreBuyMountButton"));

        // After a restart and reload, the dog's level must come from saved data rather than from
        // objects still in memory.
        Restart();
        MainScene.Load();
        RunFor(1f);
        Assert.Equal((int)MountUpgradeType.Shield, MountsHandler.GetUnlockedUpgradeLevel(MountType.Dog));
    }

    [Fact]
    public void AMountTriedAfterACharacterTrialRunsOnThePlayersOwnCharacter()
    {
        Start(500);
        StoreAt(PlayableCharacter.JAGGU);
        Click("StoreTryButton");
        RunFor(2f);
        // The store's try button starts a run with Jaggu before he is owned.
        Assert.Equal(PlayableCharacter.JAGGU, CharacterOnPlayer());
        // The run may end on the next-letter card before the game-over screen.
        RunUntil(() => Active("GameOverScreen") || Active("LCCloseButton"), 120f);
        // The card appears only on some runs, so it is closed only when it is showing.
        if (Active("LCCloseButton"))
            Click("LCCloseButton");
        RunUntil(() => Active("GameOverScreen"), 5f);

        Click("GameOverShopButton");
        Click("StoreMountsTab");
        RunFor(0.5f);
        Click("StoreTryMountButton");
        RunFor(2f);
        Assert.True(GameManager.IsMountTrialModeActive());
        // The mount trial must not keep the character from the earlier trial.
        Assert.Equal(PlayableCharacter.BARFILA_BHEEM, CharacterOnPlayer());
    }

    // Opens the coin bank from the store and buys the smallest laddoo pack.
    static CoinBankPack BuySmallestPack()
    {
        Click("Mall");
        Click("StoreCoinBankButton");
        Click("CoinBankPack0");
        RunFor(1f);
        // The first pack is the one clicked as CoinBankPack0, so its _Laddoo gives the expected
        // gain.
        return Object.FindObjectOfType<CoinBank>()._Packs[0];
    }

    [Fact]
    public void ALaddooPackIsRefusedByBillingAndGrantsNothing()
    {
        Start(100);
        // PaidForTest is left null, so billing refuses, and neither balance nor screen changes.
        BuySmallestPack();
        Assert.Equal(100, LaddooController.GetTotalLaddoos());
        Assert.True(Active("CoinBankScreen"));
    }

    [Fact]
    public void ALaddooPackThatBillingSaysIsPaidAddsItsLaddoosOnce()
    {
        Start(100);
        // Only SKUs starting with laddoo_pack are approved.
        StoreBilling.PaidForTest = sku => sku.StartsWith("laddoo_pack");
        try
        {
            CoinBankPack pack = BuySmallestPack();
            Assert.Equal(100 + pack._Laddoo, LaddooController.GetTotalLaddoos());
            // The on-screen figure must match the stored total after the single grant.
            Assert.Equal((100 + pack._Laddoo).ToString(), GameObject.Find("CoinBankLaddoos").GetComponent<Text>().text);
        }
        finally
        {
            StoreBilling.PaidForTest = null;
        }
    }

    // Offline the store is not asked, so even a pack that billing would pay for is not bought.
    [Fact]
    public void OfflineALaddooPackEndsInTheNoInternetBranch()
    {
        // The variable is set before Start, so the scene loads already offline.
        Environment.SetEnvironmentVariable("DEVICE_ONLINE", "0");
        // Billing would approve any SKU, so an unchanged balance shows the offline branch never
        // reached it.
        StoreBilling.PaidForTest = sku => true;
        try
        {
            Start(100);
            BuySmallestPack();
            Assert.Equal(100, LaddooController.GetTotalLaddoos());
        }
        finally
        {
            StoreBilling.PaidForTest = null;
            Environment.SetEnvironmentVariable("DEVICE_ONLINE", null);
        }
    }

    [Fact]
    public void ACharacterTriedAfterTheTrialOfferPlaysOneRunAndStaysLocked()
    {
        Start(500);
        // The flag is forced on so the try-me offer can appear during the run.
        TryMe._CanShowTryMe = true;
        try
        {
            Click("PlayButton");
            RunUntil(() => Active("TryMePopup"), 120f);
            // Either button may be shown; both are expected to start the same trial.
            Click(Active("TryMePlayTrailerButton") ? "TryMePlayTrailerButton" : "TryMeLaddoosButton");
            RunFor(2f);
            Assert.True(GameManager.IsTrialModeActive());
            Assert.Equal(PlayableCharacter.JAGGU, CharacterOnPlayer());
            Assert.Equal(GameState.IN_PLAY, GameManager.Instance._GameState);

            // Cleared before the run ends, so the replay below begins without the offer.
            TryMe._CanShowTryMe = false;
            // The run may end on the next-letter card before the game-over screen.
            RunUntil(() => Active("GameOverScreen") || Active("LCCloseButton"), 120f);
            if (Active("LCCloseButton"))
                Click("LCCloseButton");
            RunUntil(() => Active("GameOverScreen"), 5f);
            Assert.False(GameManager.IsTrialModeActive());
            // After the trial Jaggu is still not owned, only pending purchase.
            Assert.True(NewStoreManager.IsPlayableCharacterPendingPurchase(PlayableCharacter.JAGGU));
            Click("PlayAgainButton");
            RunFor(2f);
            // Play again uses the player's own character, not the trial one.
            Assert.Equal(PlayableCharacter.BARFILA_BHEEM, CharacterOnPlayer());
        }
        finally
        {
            TryMe._CanShowTryMe = false;
        }
    }

    [Fact]
    public void ACharacterSoldForMoneyIsOwnedOnlyWhenBillingSaysPaid()
    {
        Start(5000);
        StoreAt(PlayableCharacter.SHANDAAR_RAJU);
        // Exact text, including case, of the store's price label.
        Assert.Equal("RS. 49", GameObject.Find("StoreIAPBuyButtonText").GetComponent<Text>().text);
        Click("StoreIAPBuyButton");
        // Without PaidForTest the first click gives neither ownership nor the success popup.
        Assert.False(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.SHANDAAR_RAJU));
        Assert.False(Active("PurchaseSuccessfulPopup"));

        // Only this exact SKU is approved, so an approval for any other product would leave the
        // character unowned.
        StoreBilling.PaidForTest = sku => sku == "character_shandaar_raju";
        try
        {
            Click("StoreIAPBuyButton");
        }
        finally
        {
            StoreBilling.PaidForTest = null;
        }
        // Paid with money, so the laddoo balance of 5000 is untouched.
        Assert.Equal(5000, LaddooController.GetTotalLaddoos());
        Assert.Equal(PlayableCharacter.SHANDAAR_RAJU, NewStoreManager.GetSelectedPlayableCharacter());
        Assert.True(Active("PurchaseSuccessfulPopup"));
        Assert.True(Active("StoreSelectedButton"));
    }

    [Fact]
    public void BuyingThePackOfferedWhenShortCompletesThePurchase()
    {
        Start(100);
        StoreAt(PlayableCharacter.JAGGU);
        Click("StoreBuyButton");
        // The smallest pack that covers the cost is offered.
        Assert.Equal("5000", GameObject.Find("NotEnoughPackLaddoos").GetComponent<Text>().text);
        StoreBilling.PaidForTest = sku => true;
        try
        {
            Click("NotEnoughBuyButton");
        }
        finally
        {
            StoreBilling.PaidForTest = null;
        }
        Assert.False(Active("NotEnoughLaddoosPopup"));
        // 100 + 5000 − 1500 = 3600: the pack is credited and the pending purchase is then charged.
        Assert.Equal(100 + 5000 - 1500, LaddooController.GetTotalLaddoos());
        Assert.Equal(PlayableCharacter.JAGGU, NewStoreManager.GetSelectedPlayableCharacter());
    }

    [Fact]
    public void TheTitleCarouselOffersEachCharacterItsOwnButton()
    {
        Start(1000);
        StartScreenHandler title = Object.FindObjectOfType<StartScreenHandler>();
        string[] buttons = { "PlayButton", "TitleBuyButton", "TitleTryButton", "TitleIAPButton", "TitleFBButton", "TitleBobbleButton" };
        // Single throws unless exactly one listed button is active, so every check also proves the
        // others are hidden.
        Func<string> shown = () => buttons.Single(Active);
        // The first check waits until the title screen's play holder is up.
        RunUntil(() => Active("PlayButtonHolder"), 10f);
        Assert.Equal("PlayButton", shown());
        Click("TitleCarouselRight");
        RunFor(0.5f);
        // A rank-up character is locked until its rank.
        Assert.Equal("TitleTryButton", shown());
        // The label shows the rank needed, here Level 3.
        Assert.Equal("Level 3", GameObject.Find("TitleTryButtonText").GetComponent<Text>().text);
        Click("TitleCarouselRight");
        RunFor(0.5f);
        // One on sale for more laddoos than held can only be tried.
        Assert.Equal(PlayableCharacter.JAGGU, title._CarouselCharacterHandler._CurrentCharacterInCenter);
        // 1000 held is below Jaggu's 1500, so only trying is offered.
        Assert.Equal("TitleTryButton", shown());
        LaddooController.AddLaddoosToTotal(500, "test");
        RunFor(0.1f);
        // After adding 500 the balance equals the price, and the buy button replaces try without
        // turning the carousel.
        Assert.Equal("TitleBuyButton", shown());
        Assert.Equal("1500", GameObject.Find("TitleBuyButtonText").GetComponent<Text>().text);
        Click("TitleCarouselRight");
        RunFor(0.5f);
        Assert.Equal("TitleIAPButton", shown());
        // The title label reads Rs. 49, cased differently from the store's label.
        Assert.Equal("Rs. 49", GameObject.Find("TitleIAPButtonText").GetComponent<Text>().text);
        Click("TitleCarouselRight");
        RunFor(0.5f);
        // The next character is offered through the FB button.
        Assert.Equal("TitleFBButton", shown());
    }

    [Fact]
    public void ABoughtCharacterIsStillOwnedAndSelectedWhenTheSceneLoadsAgain()
    {
        Start(2000);
        StoreAt(PlayableCharacter.JAGGU);
        Click("StoreBuyButton");
        // The engine loop is reset, not restarted, before the reload.
        EngineLoop.Reset();
        MainScene.Load();
        RunFor(1f);
        Assert.True(NewStoreManager.IsPlayableCharacterPurchased(PlayableCharacter.JAGGU));
        // Buying Jaggu leaves other characters, such as Sweet Chutki, locked.
        Assert.True(NewStoreManager.IsPlayableCharacterLocked(PlayableCharacter.SWEET_CHUTKI));
        Assert.Equal(PlayableCharacter.JAGGU, NewStoreManager.GetSelectedPlayableCharacter());
        // The title carousel opens centred on the saved selection.
        Assert.Equal(PlayableCharacter.JAGGU, Object.FindObjectOfType<StartScreenHandler>()._CarouselCharacterHandler._CurrentCharacterInCenter);
    }
}
