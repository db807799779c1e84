/*
 * Tests LootFactory spawns and the mystery box opening by advancing the engine frame by frame and
 * reading positions, velocities, HUD counters and active clones. The constructor builds the named
 * scene objects and the HUD that the code looks up, then loads progression and turns sound effects
 * on so sound checks can pass. Live counts only active clones of a prefab, so objects that go back
 * to the pool drop out of the count. Timings are counted in 0.02 s frames, so a changed animation
 * length shows up as a changed frame count in these tests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Loot (LootFactory) and the mystery box opening (MysteryBoxScript), in a scene holding what the
/// code finds: the maze camera, the UI effects camera, the HUD, the UI manager with its menu zone
/// and screen flash, the frame rate controller and an idle arena.
/// </summary>
public class LootTests : GameTest
{
    readonly InGameHudView _hud;
    readonly GameObject _cam, _fx, _arena, _menuZone, _flash;
    /// <summary>
    /// The spawn source sits at the world origin, so spawn positions can be compared with fixed
    /// vectors.
    /// </summary>
    readonly Transform _src = new GameObject("Source").transform;
    static LootFactory Loot { get { return LootFactory.Instance; } }

    public LootTests()
    {
        _cam = new GameObject("MazeCamera");
        _cam.AddComponent<Camera>();
        // The camera is at z -10; "towards the camera" and "in front" therefore mean negative z.
        _cam.transform.position = new Vector3(0, 4, -10);
        _fx = new GameObject("UIFXCamera");
        new GameObject("FrameRateController").AddComponent<FrameRateController>();
        _arena = new GameObject("Arena");
        _arena.AddComponent<ArenaScript>();
        // The arena exists but stays inactive unless a test turns it on.
        _arena.SetActive(false);
        var ui = new GameObject("UI").AddComponent<UIComponentManager>();
        _menuZone = new GameObject("PoppingTextMenuZone");
        ((RectTransform)_menuZone.transform).sizeDelta = new Vector2(800, 1200);
        ui.PoppingTextMenuZone = _menuZone;
        _flash = new GameObject("Flash");
        _flash.AddComponent<Image>();
        ui.AddFading = _flash.AddComponent<ScreenFading>();
        _hud = Object.Instantiate(Resources.Load<GameObject>("InGameHud")).GetComponent<InGameHudView>();
        ProgressionManager.Instance.LoadContent();
        UserSettings.Instance.CurrentSettings.SfxActive = true; // other tests may leave it off
    }

    static GameObject[] Live(string prefab)
    {
        // Matches only active objects named after the prefab with "(Clone)", so pooled objects
        // that are inactive are not counted.
        return Engine.Objects.Where(o => o.name == prefab + "(Clone)" && o.activeSelf).ToArray();
    }

    static bool Played(string sound)
    {
        // A sound counts as played only while an AudioSource under the SoundManager is still
        // playing its clip.
        return SoundManager.instance.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == "Sound/SoundFX/" + sound);
    }

    static Text Label(string text)
    {
        // Single makes the test fail when no label or more than one label shows the text.
        return Engine.Objects.Select(o => o.GetComponent<Text>()).Single(t => t != null && t.text == text);
    }

    static GameObject Child(MysteryBoxScript box, string name)
    {
        return box.transform.Find(name).gameObject;
    }

    [Fact]
    public void MysteryBoxDropsAreLaunchedAndCounted()
    {
        // A rare box lands 1.3 above the source with its cube scaled to 0.33. Its velocity is 20
        // straight up plus 5 toward the camera.
        GameObject rare = Loot.DropMysteryBox(LootFactory.MysteryBoxType.Rare, _src, towardsCam: true);
        Assert.True(Played("rare_crate_loot"));
        Assert.Equal("RareMysteryBox(Clone)", rare.name);
        Assert.Equal(new Vector3(0, 1.3f, 0), rare.transform.position);
        Assert.Equal(0.33f, rare.transform.Find("Cube").localScale.x);
        Vector3 towardsCam = (_cam.transform.position - rare.transform.position).normalized * 5;
        Assert.True(Vector3.Distance(new Vector3(0, 20, 0) + towardsCam, rare.GetComponent<Rigidbody>().velocity) < 1e-4f);

        GameObject common = Loot.DropMysteryBox(LootFactory.MysteryBoxType.Common, _src);
        Assert.Equal("MysteryBox(Clone)", common.name);
        // Without towardsCam the box gets the upward 20 only.
        Assert.Equal(new Vector3(0, 20, 0), common.GetComponent<Rigidbody>().velocity);
        Assert.Equal("AwesomeMysteryBox(Clone)", Loot.DropMysteryBox(LootFactory.MysteryBoxType.StarBox, _src).name);
        // The star box uses the AwesomeMysteryBox prefab and adds to neither HUD counter.
        Assert.Equal(1, _hud.RareMysteryBoxes);
        Assert.Equal(1, _hud.CommonMysteryBoxes);
    }

    [Fact]
    public void GoldFliesPopsItsLabelThenCreditsTheHud()
    {
        Loot.SpawnGold(200, _src);
        // 200 gold is split into 10 coin pieces, all launched upward.
        Assert.Equal(10, Live("SpinningCoin").Length);
        Assert.All(Live("SpinningCoin"), c => Assert.True(c.GetComponent<Rigidbody>().velocity.y > 0));
        Engine.Frames(6, 0.02f);
        Text label = Label("+200");
        Assert.Equal(new Color(1, 1, 0), label.color);
        // The yellow "+200" label is up after 6 frames, but the HUD is credited only after 50
        // more.
        Assert.Equal(0, _hud.Coins);
        Engine.Frames(50, 0.02f);
        Assert.Equal(200, _hud.Coins);

        // A zero amount adds nothing to the HUD, and ten coin pieces are still active afterwards.
        Loot.SpawnGold(0, _src);
        Engine.Frames(60, 0.02f);
        Assert.Equal(200, _hud.Coins);
        Assert.Equal(10, Live("SpinningCoin").Length);
    }

    [Theory]
    [InlineData(40, 5)]
    [InlineData(1000, 15)]
    public void GoldPiecesAreHeldBetweenFiveAndFifteen(int gold, int pieces)
    {
        Loot.SpawnGold(gold, _src);
        Assert.Equal(pieces, Live("SpinningCoin").Length);
    }

    [Fact]
    public void XpCrossingALevelShowsThePopupAndFireworks()
    {
        // 150 XP from a fresh start reaches level 2. The HUD and the PlayerLevelUp challenge
        // progress follow it, and the level-up popup opens.
        Loot.SpawnXP(150, _src);
        Assert.Equal(2, (int)ProgressionManager.Instance.PlayerProgression.XpLevel);
        Assert.Equal(2, _hud.Level);
        Assert.Equal(150, _hud.Xp);
        Assert.Equal(2, ProgressionManager.Instance.PlayerData.Challenges.Progress["PlayerLevelUp"]);
        Assert.Single(Engine.Objects, o => o.GetComponent<LevelUpPopup>() != null);
        Label("You have reached level 2.");
        Assert.Equal(7, Live("XPLoot").Length);
        // Fireworks come one at a time: one after the first frame, a second 16 frames later and a
        // third 15 frames after that, all under the UI effects camera on the UI_FX layer.
        Engine.Frame(0.01f);
        Assert.Single(Live("Firework2"));
        Engine.Frames(16, 0.02f);
        Assert.Equal(2, Live("Firework2").Length);
        Engine.Frames(15, 0.02f);
        GameObject[] fireworks = Live("Firework2");
        Assert.Equal(3, fireworks.Length);
        Assert.All(fireworks, f => Assert.Equal(_fx.transform, f.transform.parent));
        Assert.All(fireworks, f => Assert.Equal(LayerMask.NameToLayer("UI_FX"), f.layer));
        Assert.Equal(new Color(0, 1, 0), Label("+150").color);
    }

    [Theory]
    [InlineData(0, 10, false, 1, 1)]   // below a level; still one orb
    [InlineData(99, 1, true, 2, 1)]    // reaching the boundary crosses it
    [InlineData(0, 600, true, 4, 10)]  // several levels at once; orbs held to 10
    public void XpLevelsAndOrbs(int before, int xp, bool popup, int level, int orbs)
    {
        // The XP given before the spawn sets the starting point, so only the spawn itself can open
        // the popup.
        ProgressionManager.Instance.PlayerProgression.AddXp(before);
        Loot.SpawnXP(xp, _src);
        Assert.Equal(popup, Engine.Objects.Any(o => o.GetComponent<LevelUpPopup>() != null));
        Assert.Equal(level, (int)ProgressionManager.Instance.PlayerProgression.XpLevel);
        Assert.Equal(orbs, Live("XPLoot").Length);
    }

    [Fact]
    public void HpAndTorchesAreCredited()
    {
        // 50 HP is credited to the HUD at once and shown as 2 orbs, placed in front of the source
        // toward the camera.
        Loot.SpawnHP(50, _src, ensureFront: true);
        Assert.Equal(50, _hud.HpLeft);
        Assert.Equal(2, Live("HPLoot").Length);
        Assert.All(Live("HPLoot"), h => Assert.True(h.transform.position.z < 0));
        Loot.SpawnTorchs(3, _src);
        Assert.Equal(3, Live("TorchLoot").Length);
        // Torches reach the HUD after 16 frames, not after 14.
        Engine.Frames(14, 0.02f);
        Assert.Equal(0, _hud.TorchLeft);
        Engine.Frames(2, 0.02f);
        Assert.Equal(3, _hud.TorchLeft);
    }

    [Fact]
    public void HpInTheArenaIsNotCountedAndIsPushedAlongZ()
    {
        _arena.SetActive(true);
        // HP dropped from the player while the arena is active is not added to the HUD. The orb
        // ends within 0.5 of z 1.5.
        Loot.SpawnHP(20, _src, offsetY: 0, ensureFront: true, fromPlayer: true);
        Assert.Equal(0, _hud.HpLeft);
        Assert.True(Vector3.Distance(Live("HPLoot")[0].transform.position, new Vector3(0, 0, 1.5f)) <= 0.5f);
    }

    [Fact]
    public void ItemsRiseOrFlyToTheHud()
    {
        Loot.SpawnSpecial(_src, "sword");
        GameObject special = Live("SpecialItemLoot")[0];
        Assert.Equal("sword", special.GetComponent<SpecialItemLootScript>().ItemId);
        // After 26 frames the special item has risen to 5 above the source.
        Engine.Frames(26, 0.02f);
        Assert.Equal(new Vector3(0, 5, 0), special.transform.position);

        // An empty quest item id spawns nothing.
        Loot.DropQuestItem(_src, "");
        Assert.Empty(Live("QuestItemLoot"));
        Loot.DropQuestItem(_src, "key");
        // The quest item flies back toward the camera and reaches the HUD between 70 and 76
        // frames.
        Assert.True(Live("QuestItemLoot")[0].GetComponent<Rigidbody>().velocity.z < 0);
        Engine.Frames(70, 0.02f);
        Assert.Null(_hud.SpecialItem);
        Engine.Frames(6, 0.02f);
        Assert.Equal("key", _hud.SpecialItem);
    }

    [Fact]
    public void PopTextScalesRisesAndReturnsToThePool()
    {
        // With the HUD hidden, the text goes to the menu zone.
        _hud.gameObject.SetActive(false);
        Loot.PopText("+5", 0.8f, Color.red, _cam.transform.position + new Vector3(0, 0, 5));
        Text label = Label("+5");
        Assert.Equal(_menuZone.transform, label.transform.parent);
        Assert.Equal(Color.red, label.color);
        Engine.Frames(16, 0.02f);
        var rt = (RectTransform)label.transform;
        // The 0.8 scale grows to 3.2 by frame 16. The label stays active until the next 20 frames,
        // when it is back in the pool at y 346.6.
        Assert.Equal(3.2f, rt.localScale.x, 3);
        Assert.Equal(260f, rt.anchoredPosition.y, 2);
        Assert.True(label.gameObject.activeSelf);
        Engine.Frames(20, 0.02f);
        Assert.False(label.gameObject.activeSelf);
        Assert.Equal(346.6f, rt.anchoredPosition.y, 2);
    }

    [Fact]
    public void PopTextOverTheHudIsScaledOnce()
    {
        // Over the visible HUD the text is placed in the HUD's popping zone and reaches 1.6 at
        // frame 16, where the menu-zone case reaches 3.2.
        Loot.PopText("+5", 0.8f, Color.red, _cam.transform.position);
        Engine.Frames(16, 0.02f);
        Assert.Equal(_hud.PoppingTextZone.transform, Label("+5").transform.parent);
        Assert.Equal(1.6f, Label("+5").transform.localScale.x, 3);
    }

    MysteryBoxScript NewBox()
    {
        // A fresh instance of the opening prefab is made for each call.
        return Object.Instantiate(Resources.Load<GameObject>("MysteryBoxOpening")).GetComponent<MysteryBoxScript>();
    }

    [Fact]
    public void MysteryBoxOpensAndRevealsTheCard()
    {
        MysteryBoxScript box = NewBox();
        Engine.Frame(0.02f);
        // Before Open the card is hidden and only the box is visible.
        Assert.False(box.Card.gameObject.activeSelf);
        Assert.True(Child(box, "Box").activeSelf);
        var monster = new PlayerMonster { Id = "dragon" };
        // Configuring with true uses the rare box sprite.
        box.Configure(monster, true);
        Assert.Same(monster, box.Card.Monster);
        Assert.Equal("_rareSprite", Child(box, "Box").GetComponent<Image>().sprite.name);

        // Four frames in, the flash is white and the box is at full scale. Ten frames later the
        // box is gone, the card, halo and light are shown, the unveil sound plays and the flash
        // has faded to a transparent tint.
        box.Open(0.1f);
        Engine.Frames(4, 0.02f);
        Assert.Equal(Color.white, _flash.GetComponent<Image>().color);
        Assert.Equal(Vector3.one, Child(box, "Box").transform.localScale);
        Engine.Frames(10, 0.02f);
        Assert.False(Child(box, "Box").activeSelf);
        Assert.True(box.Card.gameObject.activeSelf && Child(box, "Halo").activeSelf && Child(box, "Light").activeSelf);
        Assert.True(Played("monster_unveil"));
        Assert.Equal(new Color(0.3f, 0.3f, 0f, 0f), _flash.GetComponent<Image>().color);
        Engine.Frames(10, 0.02f);
        Assert.False(Child(box, "Halo").activeSelf || Child(box, "Light").activeSelf);

        // The flash is reset to white to show that an Open with 0 leaves it unchanged for the
        // first three frames.
        _flash.GetComponent<Image>().color = Color.white;
        box.Open(0);
        Engine.Frames(3, 0.02f);
        Assert.Equal(Color.white, _flash.GetComponent<Image>().color);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CompleteAnimationJumpsEveryPhaseToItsEnd(bool beforeOpen)
    {
        MysteryBoxScript box = NewBox();
        // CompleteAnimation called before Open or one frame after it ends in the same state: box
        // hidden, card shown, halo and light off.
        if (beforeOpen)
            box.CompleteAnimation();
        else
            Engine.Frame(0.02f);
        box.Open(0);
        Engine.Frame(0.02f);
        if (!beforeOpen)
            box.CompleteAnimation();
        Assert.False(Child(box, "Box").activeSelf);
        Assert.True(box.Card.gameObject.activeSelf);
        Assert.False(Child(box, "Halo").activeSelf || Child(box, "Light").activeSelf);
    }
}
