/*
 * Tests the skin window through GameHost: the skin carousel, buying a skin, skin parts, and skills
 * in a skin's slots. Boot writes the save as single-quoted JSON text. It turns each
 * space-separated name into an inventory entry, and skill entries also get a BonusInventoryItem
 * type and value 1, so they load as level-1 skills. The host is returned to the test rather than
 * kept in a field. View and CenteredSkill look up live scene objects; CenteredSkill is the grid
 * path of whichever skill the panel currently centers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The skin window's jobs, played from a save with the tutorial done: the skin carousel, buying a skin, a skin's
// parts, and the skills in a skin's slots (equip, take out, fuse, sell, buy a slot).
public class SkinsJobsTests
{
    const string Window = "Level/UIRoot/ChooseSkinWindow";
    const string Skins = Window + "/SkinShopPanel/ItemsScroll/Grid/";
    const string Skills = Window + "/BonusShopPanel/ItemsScroll/Grid/";
    const string Slot = Window + "/SkinInfo/BonusSlots/Grid/BonusSlotTemplate(Clone)";
    const string Parts = "Level/UIRoot/ChooseSkinModificationsWindow";

    // Boots into the main menu a save holding the skins, skills and default-skin parts named, 5000 gold, 100
    // crystals and the given PlayerInfo fields.
    static GameHost Boot(string skins, string skills = "", string parts = "", string player = "")
    {
        string data = Path.Combine(Path.GetTempPath(), "ninja-skins-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        // E.g. ("Bonuses", "IceBall Shield") gives two entries, Items.Bonuses.IceBall and
        // Items.Bonuses.Shield. Removing empty entries turns "" into an empty list.
        Func<string, string, string> items = (group, names) => string.Join(",", names.Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Select(n => "{" + (group == "Bonuses" ? "'$type':'BonusInventoryItem','Value':1," : "") + "'ItemName':'Items." + group + "." + n + "','Count':1}"));
        // player is spliced in raw after the crystals, so it must start with a comma, e.g.
        // ",'experience':299".
        File.WriteAllText(Path.Combine(data, "save.json"), "{'Nodes':{'Player.PlayerInfo':{'TutorialCompleted':true,'currency':{'currency':5000},'crystals':100" + player + "},"
            + "'Inventory.Inventory':{'InventoryItems':{'Skin':[" + items("Skins", skins) + "],'Bonus':[" + items("Bonuses", skills)
            + "],'SkinModification':[" + items("SkinModification.default", parts) + "]}}}}");
        // TextWriter.Null throws the host's text away.
        var host = new GameHost(TextWriter.Null);
        host.Boot(data);
        host.Wait(5);
        return host;
    }

    // The same, with the skin window opened from the main menu.
    static GameHost OpenSkinWindow(string skins, string skills = "", string parts = "")
    {
        GameHost host = Boot(skins, skills, parts);
        Assert.True(host.Tap("Level/UIRoot/MainMenuWindow/ChooseSkinButton"));
        host.Wait(2);
        return host;
    }

    static PlayerInfoModel Player { get { return PlayerController.Instance.PlayerInfo; } }

    static SkinData DefaultSkin { get { return CurrentGameState.Instance.GetModel<SkinModel>("Items.Skins.default").GetData(); } }

    static ChooseSkinView View { get { return UnityEngine.Object.FindObjectOfType<ChooseSkinView>(); } }

    /// <summary>
    /// Follows the panel's centered item, so the value changes after the panel scrolls.
    /// </summary>
    static string CenteredSkill { get { return Skills + View.bonusShopPanel.CurrentItemObj.name; } }

    [Fact]
    public void APartWithItsOwnSoundsGivesTheSkinItsSound()
    {
        // Owns the default and samurai skins plus the default skin's dragon body part.
        GameHost host = OpenSkinWindow("default samurai", "", "body_dragon");
        Assert.True(host.Tap(Skins + "default"));
        host.Wait(2);
        Assert.True(host.Tap(Parts + "/ModificationsPanel/ItemsScroll/Grid/body_dragon"));
        host.Wait(1);
        Assert.True(host.Tap(Parts + "/BackButton"));
        host.Wait(1);
        // Switching to samurai and back makes the default skin load again, now with the part on.
        host.Tap(Skins + "samurai");
        host.Wait(2);
        host.Tap(Skins + "default");
        host.Wait(1);
        // The dragon part's own sound must now be among the audio manager's sound objects.
        Assert.Contains(EngineHost.Find("AudioManager").GetComponentsInChildren<SoundObject>(), so => so.Sound.name == "skin_dragon");
    }

    [Fact]
    public void ChoosingAnOwnedSkinInTheCarouselRepaintsTheHeroAndItsShells()
    {
        GameHost host = OpenSkinWindow("default samurai");
        Assert.True(host.Tap(Skins + "samurai"));
        host.Wait(1);

        Assert.Equal("samurai", Player.CurrentSkinID);
        // Both the hero and its shells take the chosen skin.
        Assert.Equal("samurai", Ninja.Game.StandaloneInstance.gun.HeroSkiner.PathElement);
        Assert.Equal("samurai", Ninja.Game.StandaloneInstance.gun.ShellSkiner.PathElement);
        Assert.Contains(Window + "/SkinInfo/Description = \"Samurai\"", host.Show());
        Assert.True(host.Tap(Window + "/BackButton"));
        host.Wait(1);
        // Back returns to the main menu, and the choice stays.
        Assert.Contains(host.Show(), l => l.StartsWith("Level/UIRoot/MainMenuWindow/"));
        Assert.Equal("samurai", Player.CurrentSkinID);
    }

    [Fact]
    public void ALockedSkinTellsItsLevelOrIsBoughtWithCrystals()
    {
        GameHost host = OpenSkinWindow("default");
        host.Tap(Skins + "samurai");
        host.Wait(1);
        // Samurai is locked, so selecting it shows its level and leaves the current skin as it
        // was.
        Assert.Contains(Window + "/SkinInfo/LevelUnlock = \"Unlocks at level 3\"", host.Show());
        Assert.Equal("default", Player.CurrentSkinID);

        host.Tap(Skins + "ronin");
        host.Wait(1);
        Assert.Contains(Window + "/SkinInfo/BuyButton/Price = \"20\"", host.Show());
        Assert.True(host.Tap(Window + "/SkinInfo/BuyButton"));
        host.Wait(1);

        Assert.True(PlayerController.Instance.Inventory.IsSkinOpened("ronin"));
        // Ronin's 20-crystal price comes out of the starting 100.
        Assert.Equal(80, Player.Crystals);
        Assert.Equal("ronin", Player.CurrentSkinID);
        // Two skins owned out of three.
        Assert.Contains(Window + "/SkinShopPanel/Count = \"2 / 3\"", host.Show());
    }

    [Fact]
    public void TheLevelUpToASkinsLevelGivesTheSkin()
    {
        // 299 XP to start; one round with 10 points should lift the player to level 3, samurai's
        // level.
        GameHost host = Boot("default", "", "", ",'experience':299");
        Ninja.Game game = Ninja.Game.StandaloneInstance;
        Assert.True(host.Tap("Level/UIRoot/MainMenuWindow/StartNewGameButton"));
        // Aims as in the round tests until the score reaches 10, capped at 3000 steps.
        for (int i = 0; i < 3000 && game.ScoreCalculate.Score < 10; i++)
        {
            Enemy e = game.enemyGenerator.Enemies.Find(x => x is RegularEnemy && x.State == EnemyState.Running && ((RegularEnemy)x).IsOverDeathPoint);
            if (e != null && game.gun.Shells.Count == 0)
                host.Tap("Level/UIRoot/GameInterfaceWindow/Taps/" + (e.transform.position.x < 0 ? "Left" : "Right"));
            else
                host.Wait(0.05f);
        }
        // Seppuku ends the round at once.
        host.Tap("Level/UIRoot/GameInterfaceWindow/Top/SeppukuButton");
        host.Wait(8);
        host.Tap("Level/UIRoot/NewTopValueWindow");
        host.Tap("Level/UIRoot/NewTopValueWindow");
        host.Wait(3);
        Assert.Equal(3, Player.Level);
        // The skin is not given until the level-up window's Get button is tapped.
        Assert.False(PlayerController.Instance.Inventory.IsSkinOpened("samurai"));
        Assert.True(host.Tap("Level/UIRoot/GetNewLevelWindow/GetButton"));
        host.Wait(1);
        Assert.True(PlayerController.Instance.Inventory.IsSkinOpened("samurai"));
    }

    [Fact]
    public void SwitchingAPartOnTakesOffThePartItDisplacesAndTheDefaultPartTakesItOff()
    {
        GameHost host = OpenSkinWindow("default", "", "head_red head_mask");
        Assert.True(host.Tap(Skins + "default"));
        host.Wait(2);
        string grid = Parts + "/ModificationsPanel/ItemsScroll/Grid/";

        Assert.True(host.Tap(grid + "head_red"));
        host.Wait(1);
        Assert.Equal(new[] { "Items.SkinModification.default.head_red" }, DefaultSkin.UsedSkinModifications);
        // A part being worn hides its own card in the grid.
        Assert.False(EngineHost.Find(grid + "head_red").activeSelf);
        // The window's preview skeleton shows the part in the head slot.
        Assert.Equal("head_red", EngineHost.Find(Parts + "/SkinImage").GetComponent<UISpineWidget>().Skeleton.FindSlot("head_bone_slot").AttachmentName);

        host.Tap(grid + "head_mask");
        host.Wait(1);
        // Dragging the mask onto the preview puts it on in place of the red band, whose card comes
        // back.
        Assert.True(host.Drag(grid + "head_mask", Parts + "/SkinImage"));
        host.Wait(1);
        Assert.Equal(new[] { "Items.SkinModification.default.head_mask" }, DefaultSkin.UsedSkinModifications);
        Assert.True(EngineHost.Find(grid + "head_red").activeSelf);
        // The hero model in the round shows the new part too.
        Assert.Equal("head_mask", Ninja.Game.StandaloneInstance.gun.HeroSkiner.skinObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>(true).Skeleton.FindSlot("head_bone_slot").AttachmentName);

        host.Tap(grid + "head_default");
        host.Wait(1);
        host.Tap(grid + "head_default");
        host.Wait(1);
        // The default head part removes the worn part, leaving no parts in use.
        Assert.Empty(DefaultSkin.UsedSkinModifications);
        Assert.True(EngineHost.Find(grid + "head_mask").activeSelf);
    }

    [Fact]
    public void ASkillGoesIntoASlotByDragAndByTapAndComesBackOut()
    {
        GameHost host = OpenSkinWindow("default", "IceBall Shield");
        // A drag onto the slot equips the skill and takes it out of the inventory list.
        Assert.True(host.Drag(CenteredSkill, Slot + "/Container"));
        host.Wait(1);
        Assert.NotNull(DefaultSkin.Bonuses[0]);
        Assert.Single(PlayerController.Instance.Inventory.Bonuses);
        Assert.Contains(Slot + "/Level = \"LVL 1\"", host.Show());

        // A drag from the slot to the drop area gives the skill back to the inventory.
        Assert.True(host.Drag(Slot + "/Container/BonusSlotPanelItem", Window + "/DropArea"));
        host.Wait(1);
        Assert.Null(DefaultSkin.Bonuses[0]);
        Assert.Equal(2, PlayerController.Instance.Inventory.Bonuses.Count);

        // A tap on the centered skill also equips it.
        Assert.True(host.Tap(CenteredSkill));
        host.Wait(1);
        Assert.NotNull(DefaultSkin.Bonuses[0]);
        Assert.Single(PlayerController.Instance.Inventory.Bonuses);
    }

    [Fact]
    public void FusingASkillOntoAnEquippedOneRaisesItsLevelForGold()
    {
        GameHost host = OpenSkinWindow("default", "IceBall IceBall IceBall");
        // Equips one of the three ice balls, leaving two in the inventory.
        host.Tap(CenteredSkill);
        host.Wait(1);
        // Tapping the equipped skill opens the fuse tooltip.
        Assert.True(host.Tap(Slot + "/Container/BonusSlotPanelItem"));
        host.Wait(1);
        Assert.Contains(Window + "/FuseToolTip/Container/Title = \"Ice ball\"", host.Show());

        // Fusing costs 100 gold (5000 → 4900) and raises the level from 1 to 2, using up one more
        // ice ball.
        Assert.True(host.Drag(CenteredSkill, Window + "/FuseToolTip/Container/FuseArea"));
        host.Wait(1);
        Assert.Equal(4900, Player.Gold);
        Assert.Equal(2f, DefaultSkin.Bonuses[0].Value);
        Assert.Single(PlayerController.Instance.Inventory.Bonuses);
        Assert.Contains(Slot + "/Level = \"LVL 2\"", host.Show());
    }

    [Fact]
    public void SellingASkillPaysHalfAHundredGoldALevelValue()
    {
        GameHost host = OpenSkinWindow("default", "IceBall Shield");
        Assert.True(host.Drag(CenteredSkill, Window + "/BonusShopPanel/SellArea"));
        host.Wait(1);
        // Selling a level-1 skill pays 50 gold (5000 → 5050).
        Assert.Equal(5050, Player.Gold);
        Assert.Single(PlayerController.Instance.Inventory.Bonuses);
    }

    [Fact]
    public void TheSlotPlusOpensTheShopOnTheSkinsSlotAndBuyingItAddsASlot()
    {
        GameHost host = OpenSkinWindow("default");
        Assert.True(host.Tap(Window + "/SkinInfo/BonusSlots/Grid/Plus"));
        host.Wait(2);
        ShopPanel shop = UnityEngine.Object.FindObjectOfType<ShopWindowView>().shopPanel;
        // The shop opens centered on the default skin's slot offer.
        Assert.Equal("defaultSlot", shop.CurrentModel.SKU);
        Assert.True(host.Tap("Level/UIRoot/ShopWindow/ShopPanel/ItemsScroll/Grid/" + shop.CurrentItemObj.name + "/BuyButton"));
        host.Wait(2);

        // The slot costs 20 of the 100 crystals.
        Assert.Equal(80, Player.Crystals);
        Assert.Equal(2, DefaultSkin.Bonuses.Count);
        Assert.Equal(2, EngineHost.Find(Window + "/SkinInfo/BonusSlots/Grid").GetComponentsInChildren<SkinBonusSlotItem>().Length);
        // With the slot bought, the plus button is hidden and the shop window is gone.
        Assert.False(EngineHost.Find(Window + "/SkinInfo/BonusSlots/Grid/Plus").activeSelf);
        Assert.Null(UnityEngine.Object.FindObjectOfType<ShopWindowView>());
    }
}
