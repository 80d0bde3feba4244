// The rules the jobs rest on, related cases grouped; game objects are built small on the engine
// stand-in, or the example's scene is used where that is simpler.
using System.Collections.Generic;
using System.Linq;
using CymeRo.DB;
using CymeRo.Menu;
using CymeRo.System;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Checks the single rules the jobs rest on, with related cases grouped into facts and
    /// theories. Pure rules are exercised on objects made directly: fresh User levels, or a base,
    /// tower and target built as bare game objects after Host.Reset. Rules that need the full menus
    /// or a running battle go through the Game harness with typed commands. Theories list their
    /// inputs and expected results as InlineData rows.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Unit levels need 250 times the current level, so 249 stays at level 1 and 250 reaches 2
        /// with nothing left. Base levels need 1000 times the level, so 3500 is 1000 + 2000 to
        /// level 3, with 500 left. A huge amount stops at level 10, keeping 2250.
        /// </summary>
        [Theory]
        [InlineData(249, true, 1, 249)]
        [InlineData(250, true, 2, 0)]
        [InlineData(3500, false, 3, 500)]
        [InlineData(100000, true, 10, 2250)]
        public void Levels_CarryOverExperienceAndStopAtTen(int exp, bool isUnit, int level, int rest)
        {
            // Both kinds of row use the same unit-level object; the flag alone chooses the
            // threshold scale.
            User_LevelUnitType unit = new User().GetLevelRace(0).GetLevelCurrentUnit(0);
            unit.AddExperienceUnit(exp, isUnit);
            Assert.Equal(level, unit.currentLevel);
            Assert.Equal(rest, unit.GetExperience());
        }

        [Fact]
        public void AbilitySlots_OpenAtLevelsTwoFiveAndEight()
        {
            User_LevelUnitType unit = new User().GetLevelRace(0).GetLevelCurrentUnit(0);
            // At level 1 no slot is open, so the ability is ignored and access stays off.
            unit.AddNewAbility(7);
            Assert.False(unit.accessAbility);
            Assert.Equal(new[] { 0, 0, 0 }, unit.GetNumbersAbility());

            // Level 2 opens one slot: 7 fills it, and 8 is ignored because the slot is used.
            unit.AddExperienceUnit(250, true);
            Assert.True(unit.accessAbility);
            unit.AddNewAbility(7);
            unit.AddNewAbility(8);
            Assert.Equal(new[] { 7, 0, 0 }, unit.GetNumbersAbility());

            // 250 × (2 + 3 + 4) = 2250 lifts level 2 to 5, which opens the second slot. 8 fills
            // it, and access closes again.
            unit.AddExperienceUnit(250 * (2 + 3 + 4), true);
            unit.AddNewAbility(8);
            Assert.Equal(5, unit.currentLevel);
            Assert.False(unit.accessAbility);
            // 250 × (5 + 6 + 7) = 4500 lifts level 5 to 8 and opens the third slot, which 9 fills.
            unit.AddExperienceUnit(250 * (5 + 6 + 7), true);
            unit.AddNewAbility(9);
            Assert.Equal(new[] { 7, 8, 9 }, unit.GetNumbersAbility());
            Assert.Equal(3, unit.exploredAbilityCount);
        }

        [Fact]
        public void AIPurchase_BuysEachProcedureEntryInTurnWhenItHasItsPrice()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click play", "wait 0.5", "click upgrade");
            List<int> procedure = game.EnemyBase.curAIBehavior.procedurePurchasingUnits;
            HashSet<Unit> seen = new HashSet<Unit>();
            List<int> spawned = new List<int>();
            // Runs for up to 150 × 60 frames and stops after eight units or at the end of the
            // battle. Each frame records enemy units that have finished building, in spawn order.
            // The set keeps a unit from being recorded twice.
            for (int i = 0; i < 150 * 60 && spawned.Count < 8 && !game.Scene.endGame; i++)
            {
                game.Frame();
                foreach (GameObject obj in Host.sceneObjects)
                    if (obj.GetComponent<Unit>() is Unit unit && unit.myBase == game.EnemyBase && !unit.iAmBuilding && seen.Add(unit))
                        spawned.Add(unit.numberUnitType);
            }
            // The index moves before each purchase, so the first unit is the procedure's second.
            Assert.Equal(Enumerable.Range(1, 8).Select(k => procedure[k % procedure.Count]), spawned);
        }

        /// <summary>
        /// The tower deals 100. An AI base with bonus -0.1 deals 90. Armor 30 takes off 30, and
        /// armor 120, being above the damage, leaves 0 instead of healing. Dodge 99 voids the hit,
        /// while -1 lets it land in full.
        /// </summary>
        [Theory]
        [InlineData(false, 0f, 0f, -1f, 100f)]
        [InlineData(true, -0.1f, 0f, -1f, 90f)]
        [InlineData(false, 0f, 30f, -1f, 70f)]
        [InlineData(false, 0f, 120f, -1f, 0f)]
        [InlineData(false, 0f, 0f, 99f, 0f)]
        public void Strike_ArmourDodgeAndAIScale(bool aI, float bonusAI, float armor, float dodge, float loss)
        {
            // Clears the scene's objects so that the three built here are the only ones.
            Host.Reset();
            Base myBase = new GameObject("Base").AddComponent<Base>();
            myBase.aI = aI;
            myBase.bonusAI = bonusAI;
            BaseAttackPoint tower = new GameObject("tower").AddComponent<BaseAttackPoint>();
            tower.myBase = myBase;
            tower.damage = 100f;
            tower.distanceAttack = 10f;
            Unit target = new GameObject("target").AddComponent<Unit>();
            target.health = 1000f;
            target.armor = armor;
            target.dodgeMelee = dodge;
            // The target is fixed directly and Damage is called once, so the loss is a single
            // strike.
            tower.FixedTarget(target.transform);

            tower.Damage();
            Assert.Equal(loss, 1000f - target.health, 3);
            // Only the player's side earns experience for the damage.
            Assert.Equal(aI ? 0f : loss, myBase.totalExperienceBase, 3);
        }

        [Fact]
        public void VersionText_DropsOnlyThePartAfterTheLastDash()
        {
            using Game game = new Game("2.0-rc-1");
            // The stored version is set to the build's own string so that sign-in is not sent to
            // the update menu. Only the trailing "-1" of "2.0-rc-1" is dropped.
            game.Put("GameSettings", new JObject { { "versionGame", "2.0-rc-1" }, { "userCount", 0 } });
            game.SignIn("Alice");
            Assert.Contains("text versionGame: alpha - 2.0-rc", game.Show());
        }

        [Fact]
        public void Nickname_DuplicateIsCleared()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click logout", "click logoutWindow/yes", "wait 0.5");
            game.SignIn("Bob");
            // Typing the name of an existing account empties the field; the newline in the check
            // proves the field is empty.
            game.Run("click rename", "type inputFieldNickName Alice");
            Assert.Contains("input enteringNewUserNickName/inputFieldNickName: \n", game.Show());
        }

        [Fact]
        public void Settings_TypedValueFollowsTheFactorAndAboveMaximumIsCapped()
        {
            // A panel of factor 10 reads "5" as 0.5 while it is typed.
            Host.Reset();
            GameObject panelObject = new GameObject("panel");
            panelObject.SetActive(false);
            // The panel is filled and given its factor while inactive, then activated. Typing "5"
            // then reads as 5 / 10 = 0.5 on both the value and the slider.
            SettingsPanel panel = Scenes.Fill(panelObject.AddComponent<SettingsPanel>());
            panel.maxValue = panel.factorValue = 10f;
            panelObject.SetActive(true);
            panel.valueText.text = "5";
            Assert.Equal(0.5f, panel.valueSetting);
            Assert.Equal(0.5f, panel.slider.value);

            using Game game = new Game();
            game.SignIn("Alice");
            // 150 is above the volume's maximum, so the field shows 100, the slider 1, and the
            // saved value is 1.
            game.Run("click buttons/settings", "type volumeGameSetting/valueText 150");
            string screen = game.Show();
            Assert.Contains("input settingsWindow/volumeGameSetting/valueText: 100\n", screen);
            Assert.Contains("slider settingsWindow/volumeGameSetting/slider: 1\n", screen);
            game.Run("click save");
            Assert.Equal(1f, game.User.GetVolumeGameValue());
        }

        [Fact]
        public void BattleQueue_MarksBusyButtonsRefusesWithoutGoldAndCancelRefunds()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Three footmen cost 3 × 30 = 90 and leave 10 gold. The archer at 35 is refused, so
            // its button never turns busy, while the footman button counts 3 queued.
            game.Run("click play", "wait 0.5", "click buyUnit0", "click buyUnit0", "click buyUnit0", "click buyUnit1", "wait 0.4");
            string screen = game.Show();
            Assert.Contains("text top/textGold: 10\n", screen);
            Assert.Contains("text bottom/buyUnit0/buttonBusy/text: 3\n", screen);
            Assert.Matches(@"bar bottom/buyUnit0/buttonBusy/iconTimer: 0\.[67]", screen);
            Assert.DoesNotContain("bottom/buyUnit1/buttonBusy", screen);

            // Cancel refunds all 90 queued gold and clears every busy marker.
            game.Run("click cancel", "wait 0.1");
            screen = game.Show();
            Assert.Contains("text top/textGold: 100\n", screen);
            Assert.DoesNotContain("buttonBusy", screen);
            // The cancelled build's time goes with it: a knight takes its own four seconds.
            game.Run("click buyUnit2", "wait 2");
            // Two seconds after ordering, the knight is still not out, because its build time
            // started fresh.
            Assert.Contains("text top/textUnitCount: 0/10", game.Show());
        }

        [Fact]
        public void BaseUpgrade_CostsGoldAndTimeThenRaisesLookHealthAndUnitCap()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click play", "wait 0.5", "click upgrade", "wait 0.1");
            string screen = game.Show();
            // The free first build brings the base to level 1's full health.
            Assert.Contains("text top/textBaseHealth: 1500", screen);
            Assert.Equal(1500f, game.PlayerBase.maxHealth);
            // The next upgrade is priced at 150 gold and takes 10 seconds.
            Assert.Contains("text bottom/upgrade/textPriceGold: 150", screen);
            Assert.Contains("text bottom/upgrade/textPurchase: 10 s.", screen);

            // A second click while the upgrade runs buys nothing; a cancelled upgrade gives its
            // gold back and builds nothing.
            game.Run("wait 10.5");
            // The chained assignment gives the base 1000 gold and keeps the same number for the
            // checks.
            int gold = game.PlayerBase.gold = 1000;
            // Two quick clicks charge 150 only once.
            game.Run("click upgrade", "click upgrade");
            Assert.Equal(gold - 150, game.PlayerBase.gold);
            // Cancelling refunds the 150. After the upgrade's full time has passed, the base is
            // still level 1.
            game.PlayerBase.CancelQueueBase();
            Assert.Equal(gold, game.PlayerBase.gold);
            game.Run("wait 10.5");
            Assert.Equal(1, game.PlayerBase.realLvlBase);

            // A completed upgrade reaches level 2, with 2500 health and a unit cap of 15. The next
            // price rises to 300, and a level 2 model is added under the base.
            game.Run("click upgrade", "wait 10");
            screen = game.Show();
            Assert.Equal(2, game.PlayerBase.realLvlBase);
            Assert.Equal(2500f, game.PlayerBase.maxHealth);
            Assert.Contains("text top/textUnitCount: 0/15", screen);
            Assert.Contains("text bottom/upgrade/textPriceGold: 300", screen);
            Assert.NotNull(game.PlayerBase.transform.Find("BaseLevel2(Clone)"));
        }

        [Fact]
        public void Battle_PauseStopsTimeAndAPanelUnderThePointerHoldsTheCamera()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Three paused seconds leave the gold at 100, and two running seconds then add 10.
            game.Run("click play", "wait 0.5", "click top/pausedButton", "wait 3");
            Assert.Contains("text pausedWindow/label: Pause", game.Show());
            Assert.Contains("text top/textGold: 100\n", game.Show());
            game.Run("click top/pausedButton", "wait 2");
            Assert.DoesNotContain("pausedWindow", game.Show());
            Assert.Contains("text top/textGold: 110\n", game.Show());

            Transform camera = game.Scene.cameraObjects[game.Scene.playerNumber].transform;
            Quaternion rotation = camera.rotation;
            // With the pointer over the top panel, mouse motion leaves the camera alone. After
            // leaving it, the same motion during the wait turns the camera.
            game.Run("hover top", "mouse 10 10 0", "wait 0.1");
            Assert.Equal(rotation, camera.rotation);
            game.Run("leave top", "wait 0.1", "mouse 0 0 0");
            Assert.NotEqual(rotation, camera.rotation);
        }

        [Fact]
        public void DemoUser_ProgressIsNotSavedAndItsLogoutLeavesTheNextAccountItsOwnRecord()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click russian", "click logout", "click logoutWindow/yes", "wait 0.5");
            // The demo user spends supply in memory, going from 10 to 9, while its record at
            // Users/1 keeps 10 both during and after the battle.
            game.Run("wait 1", "click demo", "wait 2", "click play", "wait 0.5");
            Assert.Equal(9, game.User.GetSupply());
            Assert.Equal(10, (int)game.Db("Users/1")["supply"]);
            game.PlayToEnd();
            game.Run("click mainMenuButton", "wait 0.5", "click logout", "click logoutWindow/yes", "wait 0.5");
            Assert.Equal(10, (int)game.Db("Users/1")["supply"]);

            // The next account gets its own record 0 back, along with the Russian language saved
            // at its logout.
            game.SignIn("Alice");
            Assert.Equal("0", game.User.GetUserID());
            Assert.Contains("text buttons/play/label: Играть", game.Show());
        }

        [Fact]
        public void FreeVideo_EnteringABattleRequestsItOnce()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click play", "wait 0.5");
            // Entering the first battle logs exactly one plain video ad, and entering the second
            // adds no other.
            Assert.Single(game.Log.Split('\n'), line => line.Trim() == "Ad shown: Video");
            game.PlayToEnd();
            game.Run("click mainMenuButton", "wait 0.5", "click play", "wait 0.5");
            Assert.Single(game.Log.Split('\n'), line => line.Trim() == "Ad shown: Video");
        }

        [Fact]
        public void LearnedPriceBonus_AppliesAtPurchase()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.User.GetLevelRace(0).GetLevelCurrentUnit(0).AddExperienceUnit(250, true);
            // 250 × (1 + 2 + 3 + 4) = 2500 lifts the knight from level 1 to 5, which opens two
            // slots; both are then filled with learn0.
            game.User.GetLevelRace(0).GetLevelCurrentUnit(2).AddExperienceUnit(250 * (1 + 2 + 3 + 4), true);
            game.Run("click units/unit0", "wait 0.1", "click learn1", "wait 0.1", "click close");
            // The knight's own abilities hold other numbers than the footman's price bonus.
            game.Run("click units/unit2", "wait 0.1", "click learn0", "wait 0.1", "click learn0", "wait 0.1",
                "click units/unit2", "wait 0.1");
            Assert.Contains("text panelStats/goldCount: 60", game.Show());
            game.Run("click close", "click play", "wait 0.5");
            // The footman's learned -5 lowers its price from 30 to 25, and the knight stays at 60.
            Assert.Contains("text bottom/buyUnit0/textPriceGold: 25", game.Show());
            Assert.Contains("text bottom/buyUnit2/textPriceGold: 60", game.Show());
            game.Run("click buyUnit0", "wait 0.1");
            // Buying costs the reduced 25, leaving 75, and cancelling refunds those 25.
            Assert.Contains("text top/textGold: 75", game.Show());
            game.Run("click cancel", "wait 0.1");
            Assert.Contains("text top/textGold: 100", game.Show());
        }

        [Fact]
        public void BattleEnd_WithoutBuildingTheBase_ReturnsToMenuWithoutErrors()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click play", "wait 0.5");
            game.PlayToEnd(false);
            Assert.Contains("button mainMenuButton", game.Show());
            // Exceptions are counted before and after returning to the menu; equal counts mean the
            // return logged none.
            int errors = game.Log.Split("Exception").Length;
            game.Run("click mainMenuButton", "wait 1");
            Assert.Equal(errors, game.Log.Split("Exception").Length);
            Assert.Contains("menu: Main", game.Show());
        }

        [Fact]
        public void Graphics_SetsQualityForTheNextUserSignedIn()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click logout", "click logoutWindow/yes", "wait 0.5");
            game.SignIn("Bob");
            game.Run("click buttons/settings", "type graphicsSetting/valueText 20", "click save");
            // Graphics 20 saved by the second account sets quality level 1, while Job08 shows that
            // 100 sets level 5.
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }
    }
}
