/*
 * Exercises the shop: offer cards, the offer popup that spends currency, purchase confirmation,
 * and news displays that link into menus. The constructor resets the progression, popup, menu and
 * loading singletons, loads progression content, marks the test AppStore reachable and writes a
 * small offer.png under Content, so every offer has an image file to load. MakeOffer builds a
 * single-item offer, Card instantiates a card and runs a frame, Show opens the offer popup
 * directly, and Field reads private fields by reflection to check inner texts and images. Store
 * purchases come back unpaid unless AppStore.PayNextPurchase is called first, and several tests
 * compare both outcomes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Shop: offer cards, the offer popup, purchase confirmation and news.
/// </summary>
public class ShopTests : GameTest
{
    public ShopTests()
    {
        Fresh(typeof(ProgressionManager), typeof(PopUpManager), typeof(MenuManager), typeof(LoadingManager));
        ProgressionManager.Instance.LoadContent();
        AppStore.Reachable = true;
        Directory.CreateDirectory(Path.Combine(DataPath, "Content"));
        File.WriteAllBytes(Path.Combine(DataPath, "Content", "offer.png"), new byte[] { 1, 2, 3 });
    }

    static PlayerProgression Player { get { return ProgressionManager.Instance.PlayerProgression; } }
    static PlayerData Data { get { return ProgressionManager.Instance.PlayerData; } }
    static string L(string key) { return LocalizationManager.Instance.Localize(key); }
    /// <summary>
    /// Fails with a null reference if no message popup is open.
    /// </summary>
    static string Message { get { return Find<MessagePopUp>().Title.text; } }
    /// <summary>
    /// Reads the clip of the single non-looping source, the one sound effects play on.
    /// </summary>
    static string LastSound { get { return SoundManager.instance.GetComponentsInChildren<AudioSource>().Single(s => !s.loop).clip.name; } }

    static Offer MakeOffer(PriceType type, long price, ValuableType item, long amount, int vip = 0)
    {
        // The Id is built from the price type, which is why log lines name test_Diamond or
        // test_Gold; every offer shares the test_product store id and the offer.png image.
        return new Offer { Id = "test_" + type, PriceType = type, Price = price, InAppIdGooglePlay = "test_product", Items = { new Valuable(item, amount) }, VIPPoints = vip, ImagePath = "offer.png" };
    }

    static T Field<T>(object o, string name)
    {
        // Only non-public instance fields declared on the runtime type are searched, so a missing
        // name makes GetField return null and GetValue throw.
        return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
    }

    /// <summary>The host's part: a card made by the shop, then a frame.</summary>
    static OfferCard Card(Offer offer)
    {
        var card = OfferCard.Instantiate(offer, "Main");
        Engine.Frame(0.02f);
        return card;
    }

    static void Tap(OfferCard card)
    {
        card.GetComponent<Button>().onClick.Invoke();
    }

    static OfferPopUp Show(Offer offer)
    {
        // Opens with the ScaleUp animation, no delay and the Main shop tag that appears in the log
        // lines.
        return PopUpManager.Instance.ShowOffer(offer, PopUpManager.EPopUpAnimation.ScaleUp, 0f, "Main");
    }

    [Fact]
    public void OfferCardShowsItsOfferAndOpensThePopupOnTap()
    {
        // A 50-diamond offer of 1000 gold with 3 VIP points, plus a promotion with an annotation,
        // a red tab and a tag text.
        var offer = MakeOffer(PriceType.Diamond, 50, ValuableType.Gold, 1000, 3);
        offer.Promotion = new PromotionPeriod { annotation = "_offer_wasprice", tagImage = "red", tagText = "offer_bestvalue" };
        var card = Card(offer);

        Assert.Equal(50, card.Price);
        Assert.Equal("_diamondSprite", Field<Image>(card, "_currencyIcon").sprite.name);
        Assert.Equal("1000 gold", card.Label.text);
        Assert.True(card.VIPTag.activeSelf);
        Assert.Equal("3", card.VIPText.text);
        Assert.Equal("Was 800", card.AnnotationText.text);
        // Compare the gold offer below, whose annotation lacks the leading underscore and shows no
        // strikethrough.
        Assert.True(card.AnnotationStrikethrough.activeSelf);
        Assert.Equal("Best value", card.OfferText.text);
        // The red tagImage selects the card's RedTab sprite.
        Assert.Same(card.RedTab, card.OfferImage.sprite);

        Tap(card);
        Assert.Same(offer, Find<OfferPopUp>().Offer);
        // The tap logs the offer id with the Main shop tag.
        Assert.Contains("ClickOfferCard Offer,test_Diamond,ShopTag,Main", Log.ToString());
    }

    [Fact]
    public void CardTapsFollowPriceTypeStoreStateAndSlotCap()
    {
        var gold = MakeOffer(PriceType.Gold, 700, ValuableType.GoldKey, 1);
        gold.Promotion = new PromotionPeriod { annotation = "offer_wasprice", tagImage = "gold" };
        var card = Card(gold);
        // A gold price uses the gold icon, and with no VIP points the VIP tag stays hidden.
        Assert.Equal("_goldSprite", Field<Image>(card, "_currencyIcon").sprite.name);
        Assert.False(card.VIPTag.activeSelf);
        Assert.False(card.AnnotationStrikethrough.activeSelf);

        // In-app without popup buys at once: the store answers unpaid, so nothing is credited.
        AppStore.SetPrice("test_product", "$1.99");
        var inApp = MakeOffer(PriceType.InAppPurchase, 0, ValuableType.Diamond, 100);
        card = Card(inApp);
        // An in-app card shows the store's price text and hides the currency icon.
        Assert.Equal("$1.99", Field<Text>(card, "_price").text);
        Assert.False(Field<Image>(card, "_currencyIcon").gameObject.activeSelf);
        int proceeded = 0;
        card.OfferProceeded += o => proceeded++;
        Tap(card);
        Assert.Equal(0, proceeded);
        Assert.Equal(0L, (long)Player.Gems);
        Assert.Null(Find<PurchaseConfirmationPopUp>());
        // Once the store pays, the same tap credits the 100 diamonds and raises OfferProceeded
        // once.
        AppStore.PayNextPurchase();
        Tap(card);
        Assert.Equal(1, proceeded);
        Assert.Equal(100L, (long)Player.Gems);

        // With ShowPopUp set, the tap checks the store first: unreachable gives a message,
        // reachable opens the offer popup.
        inApp.ShowPopUp = true;
        AppStore.Reachable = false;
        Tap(card);
        Assert.Equal(L("inapp_storenotreached_title"), Message);
        AppStore.Reachable = true;
        Tap(card);
        Assert.Same(inApp, Find<OfferPopUp>().Offer);
        // QuitAction closes the popup before the next tap.
        Find<OfferPopUp>().QuitAction();

        var registry = UpdateManager.GetLocalRegistry();
        // Turning IAPEnabled off in the saved registry makes the next tap show the
        // purchase-disabled message.
        registry.ServerBootData.version.IAPEnabled = false;
        FileManager.Instance.SaveJSONObject("ConfigRegistry.json", registry);
        Tap(card);
        Assert.Equal(L("shoppopup_purchasedisabled_title"), Message);

        // 16 bought + 5 offered is past the maximum of 20; 15 + 5 is not.
        Data.PurchasedMonsterSlot = 16;
        card = Card(MakeOffer(PriceType.Diamond, 50, ValuableType.MonsterBoxSlot, 5));
        Tap(card);
        Assert.Equal(L("monsterbox_exceedcapacity_title"), Message);
        // The body is formatted with the cap of 20.
        Assert.Equal(string.Format(L("monsterbox_exceedcapacity_body"), 20), Find<MessagePopUp>().Body.text);
        Assert.Null(Find<OfferPopUp>());
        // At 15 owned slots the offer popup opens as usual.
        Data.PurchasedMonsterSlot = 15;
        Tap(card);
        Assert.NotNull(Find<OfferPopUp>());
    }

    [Fact]
    public void VideoCountsUpWithinADayAndLocksTheCardAtTheCap()
    {
        // Dates are kept as dd/MM/yyyy text; starting from yesterday with 3 seen, the first video
        // today counts as 1, not 4.
        string today = DateTime.Today.ToString("dd/MM/yyyy");
        Data.VideoLastDate = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");
        Data.VideoSeen = 3;
        var card = Card(MakeOffer(PriceType.Video, 0, ValuableType.Gold, 200));
        var price = Field<Text>(card, "_price");
        Assert.Equal(L("Video"), price.text);

        for (int seen = 1; seen <= 3; seen++)
        {
            Tap(card);
            // The popup's ValidateButton is found by its child name; each click credits 200 coins
            // and opens a purchase confirmation.
            Find<OfferPopUp>().transform.Find("ValidateButton").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(seen, (int)Data.VideoSeen);
            Assert.Equal(today, Data.VideoLastDate);
            Assert.Equal(200L * seen, (long)Player.Coins);
            Assert.NotNull(Find<PurchaseConfirmationPopUp>());
        }
        // The saved progression file holds the count under CompressedData, so it was written to
        // disk.
        var saved = FileManager.Instance.GetJSONObject<PlayerProgression>("PlayerProgression.json", false);
        Assert.Equal(3, (int)saved.CompressedData.VideoSeen);
        // After the third video of the day the card's button is no longer interactable.
        Assert.False(card.GetComponent<Button>().interactable);

        // Invoking onClick bypasses interactable, so the tap still runs, but it opens no popup and
        // plays card_swap.
        Tap(card);
        Assert.Null(Find<OfferPopUp>());
        Assert.Equal("Sound/SoundFX/card_swap", LastSound);
        Assert.False(card.GetComponent<Button>().interactable);
        Engine.Frame(0.02f);
        // After a frame the locked card's price no longer reads Video.
        Assert.NotEqual(L("Video"), price.text);

        // Moving the last date back to yesterday unlocks the card on the next frame.
        Data.VideoLastDate = DateTime.Today.AddDays(-1).ToString("dd/MM/yyyy");
        Engine.Frame(0.02f);
        Assert.True(card.GetComponent<Button>().interactable);
        Assert.Equal(L("Video"), price.text);
    }

    [Fact]
    public void OfferPopUpSpendsDiamondsCreditsAndShowsVipLevelUp()
    {
        // 80 gems less the 50 price leaves 30, and the 1000 gold is credited.
        Player.Gems = 80;
        var popup = Show(MakeOffer(PriceType.Diamond, 50, ValuableType.Gold, 1000, 10));
        Assert.Equal("50", Field<Text>(popup, "_price").text);
        Assert.Equal("10", Field<Text>(popup, "_vipText").text);
        // Ten points use the plural name; the single point in the next test uses the singular.
        Assert.Equal(L("vippopup_vippoint_plural"), Field<LocalizedTextField>(popup, "_vipPointName").text);
        int validated = 0;
        popup.PopUpValidated += s => validated++;

        popup.ValidateAction();
        Assert.Equal(30L, (long)Player.Gems);
        Assert.Equal(1000L, (long)Player.Coins);
        Assert.Equal(1, validated);
        Assert.Null(Find<OfferPopUp>());
        // The 10 VIP points raise the level from 0 to 1, and the level-up popup shows both values.
        Assert.Equal(1, Data.CurrentVIPLevel);
        Assert.Equal(string.Format(L("vippopup_levelup"), 0, 1), Find<VIPLevelUpPopup>().Level.text);
    }

    [Fact]
    public void OfferPopUpStockAndVipLinesAndQuit()
    {
        Player.Gems = 7;
        Player.Coins = 8;
        Data.SpecialItems["GoldKey"] = 2;
        Data.SpecialItems["Torch"] = 4;
        Data.MonstersInventory.Add(new PlayerMonster());
        // Each case pairs an item with how many the player owns: 7 gems, 8 coins, 2 gold keys, 4
        // torches.
        var cases = new[] {
            (new Valuable(ValuableType.Diamond, 1), 7L), (new Valuable(ValuableType.Gold, 1), 8L),
            (new Valuable(ValuableType.GoldKey, 1), 2L), (new Valuable(ValuableType.SpecialItem, 1, "Torch"), 4L) };
        foreach (var (item, owned) in cases)
        {
            var offer = MakeOffer(PriceType.Gold, 1, item.ItemType, 1, 1);
            // Items[0] is replaced so the Torch name of the special item is kept, which MakeOffer
            // cannot set.
            offer.Items[0] = item;
            var popup = Show(offer);
            Assert.Equal(string.Format(L("offer_instockindicator"), owned), Field<Text>(popup, "_stock").text);
            Assert.Equal(L("vippopup_vippoint"), Field<LocalizedTextField>(popup, "_vipPointName").text);
            popup.QuitAction();
        }
        var slots = Show(MakeOffer(PriceType.Gold, 1, ValuableType.MonsterBoxSlot, 1));
        // A slot offer shows a total-slots line with 1 and 30 instead of stock, and no VIP tag
        // since it has 0 points.
        Assert.Equal(string.Format(L("offer_totalnumberslot"), 1, 30), Field<Text>(slots, "_stock").text);
        Assert.False(Field<GameObject>(slots, "_vipTag").activeSelf);
        // With a second item added, configuring again hides the stock line.
        slots.Offer.Items.Add(new Valuable(ValuableType.Gold, 1));
        int declined = 0;
        slots.PopUpDeclined += s => declined++;
        slots.Configure(slots.Offer, "Main");
        Assert.False(Field<Text>(slots, "_stock").gameObject.activeSelf);

        slots.QuitAction();
        Assert.Equal(1, declined);
        Assert.Null(Find<OfferPopUp>());
        // Four quits in the loop plus this one give five cancellation lines; Split yields one more
        // piece than matches, hence the minus one.
        Assert.Equal(5, Log.ToString().Split("ShopOfferCancelled Offer,test_Gold,ShopTag,Main").Length - 1);

        // With no offer display assigned there is no image to wait for.
        Fresh(typeof(LoadingManager));
        var bare = (OfferPopUp)PopUpManager.Instance.PushPopup("OfferPopUp");
        // The _display field is nulled by reflection; Configure must then start no loading.
        typeof(OfferPopUp).GetField("_display", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bare, null);
        bare.Configure(MakeOffer(PriceType.Gold, 1, ValuableType.Gold, 1), "Main");
        Assert.False(LoadingManager.Instance.IsLoading);
    }

    [Fact]
    public void MissingCurrencyIsRequestedAndSpentOnlyOnceBought()
    {
        // 20 gems are short of the 50 price, so validating asks to buy diamonds.
        Player.Gems = 20;
        var offer = MakeOffer(PriceType.Diamond, 50, ValuableType.Gold, 1000);
        var popup = Show(offer);
        int declined = 0;
        popup.PopUpDeclined += s => declined++;
        popup.ValidateAction();
        Assert.Equal(L("shoppopup_notenoughdiamond_title"), Find<QuestionPopUp>().Title.text);
        Find<QuestionPopUp>().YesButton.onClick.Invoke();
        var pack = Find<OfferPopUp>();
        // Accepting opens the diamonds_small pack offer.
        Assert.Equal("diamonds_small", (string)pack.Offer.Id);
        pack.ValidateAction(); // the store answers unpaid: the pack popup and the offer popup close
        Assert.Equal(1, declined);
        Assert.Null(Find<OfferPopUp>());
        Assert.Equal(20L, (long)Player.Gems);
        Assert.Equal(0L, (long)Player.Coins);

        // This time the store pays: 20 gems plus the pack less the 50 price leaves 70, so the pack
        // added 100 and the offer then went through.
        Show(offer).ValidateAction();
        Find<QuestionPopUp>().YesButton.onClick.Invoke();
        AppStore.PayNextPurchase();
        Find<OfferPopUp>().ValidateAction();
        Assert.Null(Find<OfferPopUp>());
        Assert.Equal(70L, (long)Player.Gems);
        Assert.Equal(1000L, (long)Player.Coins);

        Player.Coins = 0;
        Show(MakeOffer(PriceType.Gold, 5000, ValuableType.GoldKey, 1)).ValidateAction();
        Assert.Equal(L("shoppopup_notenoughgold_title"), Find<QuestionPopUp>().Title.text);
        // Declining the gold request closes the offer popup and buys nothing.
        Find<QuestionPopUp>().NoButton.onClick.Invoke();
        Assert.Null(Find<OfferPopUp>());
        Assert.Equal(0L, Data.GetSpecialItemCount("GoldKey"));
    }

    [Fact]
    public void PurchaseConfirmationShowsTheOfferAndCloses()
    {
        var popup = (PurchaseConfirmationPopUp)PopUpManager.Instance.PushPopup("ConfirmationOfPurchase");
        popup.Configure(MakeOffer(PriceType.Video, 0, ValuableType.Gold, 200, 2));
        Assert.Equal("200 gold", Field<OfferDisplay>(popup, "_display").Label.text);
        Assert.Equal("2", Field<Text>(popup, "_vipText").text);
        // Configure starts loading the offer image, and loading has ended after one frame.
        Assert.True(LoadingManager.Instance.IsLoading);
        Engine.Frame(0.02f);
        Assert.False(LoadingManager.Instance.IsLoading);
        popup.ValidateAction();
        Assert.Null(Find<PurchaseConfirmationPopUp>());

        // A paid store purchase shows its confirmation.
        AppStore.PayNextPurchase();
        Tap(Card(MakeOffer(PriceType.InAppPurchase, 0, ValuableType.Diamond, 100)));
        popup = Find<PurchaseConfirmationPopUp>();
        Assert.Equal("100 diamonds", Field<OfferDisplay>(popup, "_display").Label.text);
        popup.ValidateAction();
        Assert.Null(Find<PurchaseConfirmationPopUp>());
        // Closing the confirmation plays sell_item.
        Assert.Equal("Sound/SoundFX/sell_item", LastSound);
    }

    static NewsDisplay News(NewsModel model, Utils.CallbackHandler ready = null)
    {
        // The ready callback, if given, is passed to SetModel; the first news test shows it fires
        // only after frames have run.
        var news = Utils.InstantiatePrefab("ScreenPrefabs/NewsDisplay").GetComponent<NewsDisplay>();
        news.SetModel(model, ready);
        return news;
    }

    [Fact]
    public void NewsShowsPricedCaptionAndFollowsItsLinkOnTap()
    {
        AppStore.SetPrice("diamonds_big", "$9.99");
        int ready = 0;
        var news = News(new NewsModel { Title = "news_gotoshop", Caption = "news_diamondpack_caption", link = "ShopMenu/diamonds_big", CoverTexturePath = "offer.png", captionStrokeColor = "#FF0000" }, s => ready++);
        // The caption is filled with the store price set above for diamonds_big, the product named
        // in the link.
        Assert.Equal("1000 diamonds for only $9.99!", Field<LocalizedTextField>(news, "_caption").text);
        // With no callToAction the button stays hidden.
        Assert.False(news.CallToActionButton.gameObject.activeSelf);
        Assert.Equal(0, ready);
        Engine.Frames(2);
        Assert.Equal(1, ready);

        news = News(new NewsModel { id = "n2", Caption = "news_gotoshop", link = "CampaignMenu/Events", callToAction = "news_gotoshop", CoverTexturePath = "offer.png", captionStrokeColor = "#000000" });
        Engine.Frame(0.02f);
        Assert.True(news.CallToActionButton.gameObject.activeSelf);
        int clicked = 0;
        news.OnCallToActionClicked += (s, e) => clicked++;
        news.CallToActionButton.onClick.Invoke();
        // Events are locked before the tutorial ends, so the link shows a message, opens no menu
        // and does not raise OnCallToActionClicked.
        Assert.Equal(L("campaignmenu_eventlocked_title"), Message);
        Assert.Null(MenuManager.Instance.CurrentMenu);
        Assert.Equal(0, clicked);

        Player.TutorialState = TutorialStep.TutorialComplete;
        news.CallToActionButton.onClick.Invoke();
        // Once the tutorial is complete, the click logs the news id, opens the campaign menu and
        // raises the event.
        Assert.Contains("FollowDailyNews id,n2", Log.ToString());
        Assert.StartsWith("CampaignMenu", MenuManager.Instance.CurrentMenu.name);
        Assert.Equal(1, clicked);

        // An offer link lands in the shop menu, with a card for each offer.
        news = News(new NewsModel { Caption = "news_gotoshop", link = "ShopMenu/diamonds_big", callToAction = "news_gotoshop", CoverTexturePath = "offer.png", captionStrokeColor = "#000000" });
        Engine.Frame(0.02f);
        news.CallToActionButton.onClick.Invoke();
        Assert.Equal("ShopMenu(Clone)", MenuManager.Instance.CurrentMenu.name);
        // The shop shows one card per offer, in the order OfferManager returns them.
        Assert.Equal(OfferManager.Instance.GetOffers().Select(o => (string)o.Id), MenuManager.Instance.CurrentMenu.GetComponentsInChildren<OfferCard>().Select(c => (string)c.Offer.Id));
    }

    [Fact]
    public void NewsCaptionStacksDailyPromotionsGachaFirstAndTimerNeedsAnEnd()
    {
        // Builds a one-period JSON array running from start days from now to two days after that,
        // with its DailyNews flag; -1 is running now, 1 has not begun.
        string Period(int start, bool daily)
        {
            return $"[{{\"Start\":\"{DateTime.Now.AddDays(start):o}\",\"End\":\"{DateTime.Now.AddDays(start + 2):o}\",\"DailyNews\":{(daily ? "true" : "false")}}}]";
        }
        File.WriteAllText(Path.Combine(DataPath, "Content", "GachaPromotions.json"), "[{\"Periods\":{\"a\":" + Period(-1, true) + ",\"c\":" + Period(-1, false) + "}}]");
        File.WriteAllText(Path.Combine(DataPath, "Content", "OfferPromotions.json"), "[{\"Periods\":{\"b\":" + Period(-1, true) + ",\"c\":" + Period(-1, true) + ",\"d\":" + Period(1, true) + "}}]");
        // Ids are split on commas, semicolons and spaces; a and b are running daily promotions, d
        // has not started and x is unknown. c is daily among offer promotions but not among gacha
        // ones, and it is left out because the gacha list is checked first.
        var model = new NewsModel { PromoId = "a, b;c d x", showTimer = true, CoverTexturePath = "none.png", captionStrokeColor = "#000000" };
        var news = News(model);
        Assert.Equal("a_news\nb_news", Field<LocalizedTextField>(news, "_caption").text);
        // The timer stays hidden because the model has no EndDate.
        Assert.False(Field<TimerText>(news, "_timer").gameObject.activeSelf);

        model.PromoId = "d";
        model.EndDate = DateTime.Now.AddHours(2);
        news = News(model);
        // d has not started, so the caption is empty.
        Assert.Equal("", Field<LocalizedTextField>(news, "_caption").text);
        var timer = Field<TimerText>(news, "_timer");
        Assert.True(timer.gameObject.activeSelf);
        Engine.Frame(0.02f);
        // An end two hours away, less the time already passed, reads 1 hour 59 minutes.
        Assert.StartsWith("1" + L("time_hours") + " 59" + L("time_minutes"), timer.text);
    }
}
