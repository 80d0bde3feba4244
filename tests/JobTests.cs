// One test per job of DESIGN.md: the game started through the example, played by typed commands,
// checked on the screen and in the database.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using AmbientSounds;
using CymeRo.DB;
using CymeRo.System;
using CymeRo.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drives the whole game through the Game harness, one fact per player-facing job: boot and
    /// sign-in, the main menu, settings, language, ads, battles and account actions. Each fact
    /// builds its own Game in a using block and signs in. It then issues typed commands through Run
    /// and moves time on with waits or Frame. Results are checked on the rendered screen text from
    /// Show, in stored records from Db, or on live objects reached through Manager, User, Scene and
    /// the two bases. Restart reloads the game while earlier records stay stored, which is how
    /// facts check that records persist and are found again.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void Job01_Boot_ShowsLoadProgressThenAuthorization()
        {
            using Game game = new Game();
            string screen = game.Show();
            // The loading screen is polled for up to a hundred frames until the progress text
            // shows a nonzero first digit. Every frame before that must still show the loading
            // menu, so authorization cannot appear before loading has made progress.
            for (int i = 0; i < 100 && !Regex.IsMatch(screen, "progressText: [1-9]"); i++)
            {
                Assert.Contains("menu: loading", screen);
                game.Frame();
                screen = game.Show();
            }
            // Bar and text are matched as one block: a bar fraction such as 0.3 must sit directly
            // above its percentage line, here 30%.
            Assert.Matches(@"bar LoadScene/progressBar: 0\.[1-9]\d*\ntext LoadScene/progressText: [1-9]0%", screen);
            // One more second replaces the loading menu with authorization, which must show all
            // six fields and buttons listed below.
            game.Run("wait 1");
            screen = game.Show();
            foreach (string line in new[] { "menu: Authorization", "input username: ", "input password: ", "button signIn", "button demo", "button resetPassword" })
                Assert.Contains(line, screen);
        }

        [Fact]
        public void Job02_SignIn_RegistersNewRecordAndFindsItNextTime()
        {
            using Game game = new Game();
            // A first sign-in creates record Users/0, raises userCount to 1, starts supply at 10
            // and stores the account id the manager holds.
            game.SignIn("Alice");
            string screen = game.Show();
            Assert.Contains("menu: Main", screen);
            Assert.Contains("text usernameText: Alice", screen);
            Assert.Contains("text supplyCountText: 10", screen);
            Assert.Contains("text versionGame: alpha - 1.0.0", screen);
            Assert.Equal(1, (int)game.Db("GameSettings")["userCount"]);
            Assert.Equal("Alice", (string)game.Db("Users/0")["userName"]);
            Assert.Equal(game.Manager.userXsollaId, (string)game.Db("Users/0")["xsollaId"]);

            // The demo button signs in as the demo user, a second record.
            game.Restart();
            // The demo button needs no typed credentials; its record goes to Users/1 and the count
            // rises to 2.
            game.Run("wait 1", "click demo", "wait 2");
            Assert.Contains("text usernameText: demo", game.Show());
            Assert.Equal(2, (int)game.Db("GameSettings")["userCount"]);
            Assert.Equal("demo", (string)game.Db("Users/1")["userName"]);

            // Alice's record is found again, not registered twice.
            game.Restart();
            // Signing in again with the same name resolves to id "0" and leaves the count at 2, so
            // the existing record is matched instead of a new one being appended.
            game.SignIn("Alice");
            Assert.Contains("text usernameText: Alice", game.Show());
            Assert.Equal("0", game.User.GetUserID());
            Assert.Equal(2, (int)game.Db("GameSettings")["userCount"]);

            // The id is read whole wherever it stands in the account's data.
            string id = game.Manager.userXsollaId;
            game.Restart();
            game.Run("wait 1");
            // In this JSON the username comes before the id, so the id cannot be read from a fixed
            // position; the user must still resolve to record 0.
            game.Manager.SortDataXsollaAuth("{\"username\": \"Alice\", \"id\": \"" + id + "\"}");
            game.Run("wait 1");
            Assert.Equal("0", game.User.GetUserID());
        }

        [Fact]
        public void Job03_VersionCheck_OtherVersionOpensUpdateGame()
        {
            using Game game = new Game("0.9.0-alpha");
            // The build version is 0.9.0-alpha, while the version shown after a normal sign-in in
            // Job02 is 1.0.0. The mismatch stops sign-in at the update menu, and no play button is
            // offered.
            game.SignIn("Alice");
            string screen = game.Show();
            Assert.Contains("menu: UpdateGame", screen);
            Assert.Contains("text message: A new version is out: please update the game", screen);
            Assert.DoesNotContain("button buttons/play", screen);
        }

        [Fact]
        public void Job04_Nickname_RecordWithoutNameOpensWindowAndTakesName()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // The stored name is blanked and the game restarted, so that the next sign-in meets a
            // record without a name.
            var record = game.Db("Users/0");
            record["userName"] = "";
            game.Put("Users/0", record);
            game.Restart();
            game.SignIn("Alice");
            string screen = game.Show();
            Assert.Contains("input enteringNewUserNickName/inputFieldNickName: ", screen);
            Assert.DoesNotContain("button buttons/play", screen);

            // Typing "Bob !?1" keeps only "Bob1": the space and the punctuation are dropped, while
            // letters and digits stay.
            game.Run("type inputFieldNickName Bob !?1", "click ok", "wait 0.2");
            screen = game.Show();
            Assert.Contains("text usernameText: Bob1", screen);
            Assert.Contains("button buttons/play", screen);
            // The record is read after the logout confirmation; the test expects the new name to
            // be stored by then.
            game.Run("click logout", "click logoutWindow/yes", "wait 0.5");
            Assert.Equal("Bob1", (string)game.Db("Users/0")["userName"]);

            // The account keeps its nickname across restarts.
            game.Restart();
            game.SignIn("Alice");
            Assert.Contains("text usernameText: Bob1", game.Show());
        }

        [Fact]
        public void Job05_MainMenu_ShowsLevelsSupplyAndCyclesPreview()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Base level: 1500 experience is 1000 to reach level 2, leaving 500 of the 2000 needed
            // next, so the bar reads 500/2000 = 0.25. Unit 2: 300 is 250 to reach level 2, leaving
            // 50 of 500. Race 0 is untouched and stays at 0/1000.
            User_LevelUnitRace race = game.User.GetLevelRace(1);
            race.GetBaseLevel().AddExperienceUnit(1500, false);
            race.GetLevelCurrentUnit(2).AddExperienceUnit(300, true);
            // Ten spends use up the starting supply of 10. Play is then replaced by the inactive
            // button, and the newline in the check below tells "play" apart from "playInactive".
            for (int i = 0; i < 10; i++)
                game.User.SpendSupply();
            game.Run("click race1", "wait 0.1");
            string screen = game.Show();
            Assert.Contains("text races/race1/experienceCountText: 500/2000 (Lvl: 2)", screen);
            Assert.Contains("bar races/race1/experienceProgressBar: 0.25", screen);
            Assert.Contains("text races/race0/experienceCountText: 0/1000 (Lvl: 1)", screen);
            Assert.Contains("text units/unit2/experienceCountText: 50/500 (Lvl: 2)", screen);
            Assert.Contains("text supplyCountText: 0", screen);
            Assert.Contains("button buttons/playInactive", screen);
            Assert.DoesNotContain("button buttons/play\n", screen);
            // Clicking race1 also stores it as the user's selected race.
            Assert.Equal(1, game.User.GetSelectRace());

            // After about five seconds the preview dummy steps to the next of five unit types,
            // wrapping so that type 4 goes to 0. It shows the selected race 1.
            Unit dummy = GameObject.Find("RenderObject").GetComponent<UIRotateRenderObject>().unitDummy;
            int type = dummy.numberUnitType;
            game.Run("wait 5.2");
            Assert.Equal((type + 1) % 5, dummy.numberUnitType);
            Assert.Equal(1, dummy.numberUnitRace);
        }

        [Fact]
        public void Job06_UnitStats_ShowsPickedUnitAndCloseResumesCycling()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Picking the archer hides the unit buttons and play behind its stats panel.
            game.Run("click units/unit1", "wait 0.1");
            string screen = game.Show();
            foreach (string line in new[] { "nameWindow: Archer (lvl: 1)", "healthCount: 70", "attackCount: 12", "armorCount: 0", "dodgeMeleeCount: 10.00%", "goldCount: 35", "timeCount: 2.50" })
                Assert.Contains("text panelStats/" + line, screen);
            Assert.DoesNotContain("button buttons/play", screen);
            Assert.DoesNotContain("button units/unit0", screen);

            // Closing brings the menu back. The preview restarts from the picked type 1, and after
            // one more cycle it shows type 2.
            game.Run("click close", "wait 5.2");
            screen = game.Show();
            Assert.DoesNotContain("panelStats", screen);
            Assert.Contains("button buttons/play", screen);
            Assert.Contains("button units/unit0", screen);
            Assert.Equal(2, GameObject.Find("RenderObject").GetComponent<UIRotateRenderObject>().unitDummy.numberUnitType);
        }

        [Fact]
        public void Job07_AbilityLearning_StoresAbilityAndItsBonusShowsAndApplies()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // 250 experience lifts the footman to level 2, which opens its first ability slot, so
            // the learning panel offers two choices.
            game.User.GetLevelRace(0).GetLevelCurrentUnit(0).AddExperienceUnit(250, true);
            game.Run("click units/unit0", "wait 0.1");
            string screen = game.Show();
            Assert.Contains("text abilityLearningPanel/learn0/name: +20 health", screen);
            Assert.Contains("text abilityLearningPanel/learn1/name: -5 gold price", screen);

            // Learning closes the panel. The stats shown afterwards include the +20 health bonus,
            // giving 130.
            game.Run("click learn0", "wait 0.1");
            Assert.DoesNotContain("abilityLearningPanel", game.Show());
            game.Run("click units/unit0", "wait 0.1");
            Assert.Contains("text panelStats/healthCount: 130", game.Show());

            // The battle saves the slot and spawns the Footman with the bonus.
            game.Run("click close", "click play", "wait 0.5", "click buyUnit0", "wait 2.2");
            // The first slot stores ability number 1 and the other two stay 0; the footman spawned
            // in battle carries the boosted 130 health.
            Assert.Equal(new[] { 1, 0, 0 }, game.Db("Users/0")["levelRaces"][0]["unitLevels"][0]["abilities"].Select(a => (int)a));
            Assert.Equal(130f, game.PlayerBase.unitGroup.Single().health);
        }

        [Fact]
        public void Job08_Settings_SavedOnUserAndAppliedToQualityAmbienceAndCamera()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Typed values map onto stored ones: graphics 100 gives quality level 5, volume 30
            // gives 0.3 and sensitivity 20 gives 0.2. Save applies the quality level at once and
            // closes the window.
            game.Run("click buttons/settings", "type graphicsSetting/valueText 100", "type volumeGameSetting/valueText 30", "type cameraSensitivityAxisX/valueText 20", "click save");
            Assert.Equal(5, QualitySettings.GetQualityLevel());
            Assert.DoesNotContain("settingsWindow", game.Show());

            game.Run("click play", "wait 0.5");
            var record = game.Db("Users/0");
            Assert.Equal(5, (int)record["graphicsValue"]);
            Assert.Equal(0.3f, (float)record["volumeGameValue"], 3);
            Assert.Equal(0.2f, (float)record["cameraSensitivity"]["x"], 3);
            // playerNumber picks the player's own camera from the scene's camera list.
            GameObject camera = game.Scene.cameraObjects[game.Scene.playerNumber];
            Assert.Equal(0.3f, camera.GetComponent<AmbienceManager>().m_volume, 3);
            // One frame of horizontal mouse input 10 at sensitivity 0.2 turns the camera by 2
            // degrees. Adding 360 before the modulo keeps the difference positive when the yaw
            // wraps past 0.
            float yaw = camera.transform.eulerAngles.y;
            game.Run("mouse 10 0 0");
            game.Frame();
            game.Run("mouse 0 0 0");
            Assert.Equal(2f, (camera.transform.eulerAngles.y - yaw + 360f) % 360f, 2);

            // The battle's own window: scroll 80 moves the camera 0.8 along its view per notch.
            game.Run("click top/settings", "type cameraScroll/valueText 80", "click save");
            Assert.Equal(0.8f, game.User.GetCameraScroll(), 3);
            // One scroll notch should move the camera 0.8 units in a straight line, matching the
            // saved scroll value.
            Vector3 position = camera.transform.position;
            game.Run("mouse 0 0 1");
            game.Frame();
            game.Run("mouse 0 0 0");
            Assert.Equal(0.8f, Vector3.Distance(position, camera.transform.position), 3);
        }

        [Fact]
        public void Job09_Language_RussianChangesTextsNamesAndRewardTitle()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.User.GetLevelRace(0).GetLevelCurrentUnit(0).AddExperienceUnit(250, true);
            // Switching to Russian relabels the menu and the version prefix at once.
            game.Run("click russian", "wait 0.1");
            string screen = game.Show();
            Assert.Contains("text buttons/play/label: Играть", screen);
            Assert.Contains("text versionGame: альфа - 1.0.0", screen);
            game.Run("click units/unit0", "wait 0.1");
            screen = game.Show();
            // The footman's Russian name comes with its level 2, which the experience added above
            // gave it.
            Assert.Contains("text panelStats/nameWindow: Пехотинец (lvl: 2)", screen);
            Assert.Contains("text abilityLearningPanel/learn0/name: +20 к здоровью", screen);

            game.Run("click close", "click play", "wait 0.5");
            Assert.Contains("text bottom/buyUnit0/textButton: Пехотинец", game.Show());
            // After the battle ends, the reward panel's title and unit names are also in Russian.
            game.PlayToEnd();
            screen = game.Show();
            Assert.Contains("text rewardPanel/rewardName: Награда:", screen);
            Assert.Contains("text rewardPanel/rewardUnitsName0: Пехотинец", screen);
            game.Run("click mainMenuButton", "wait 0.5", "click english", "wait 0.1");
            Assert.Contains("text buttons/play/label: Play", game.Show());
            // The menus left behind hold no handler of the game manager or the user.
            Assert.DoesNotContain(Handlers(game.Manager).Concat(Handlers(game.User)), target => target is UnityEngine.Object obj && !obj);
        }

        /// <summary>
        /// Reads every non-public instance field of source and keeps those that hold a delegate.
        /// Multicast delegates are expanded into their invocation lists, and each handler's target
        /// is returned. A destroyed UnityEngine.Object converts to false, so the check in Job09
        /// fails if any handler still points at an object destroyed with a menu. Static handlers
        /// have a null target, which the type test skips.
        /// </summary>
        static IEnumerable<object> Handlers(object source) => source.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
            .Select(field => field.GetValue(source)).OfType<global::System.Delegate>().SelectMany(handler => handler.GetInvocationList()).Select(handler => handler.Target);

        [Fact]
        public void Job10_RewardedAd_WeakensAIAndMultipliesExperience()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Three wins are recorded directly, which is what lets the ad's weakening be told
            // apart from the random one.
            for (int i = 0; i < 3; i++)
                game.User.AddBattleCount(true);
            game.Run("click ads", "wait 0.1");
            // The rewarded video is logged and its button disappears, so it cannot be taken twice.
            Assert.Contains("Ad shown: RewardedVideo", game.Log);
            Assert.DoesNotContain("button buttons/ads", game.Show());

            game.Run("click play", "wait 0.5");
            // With three wins the AI is weakened only by the ad (otherwise at random).
            Assert.True(game.Scene.rewardAds);
            Assert.Equal(-0.1f, game.EnemyBase.bonusAI);
            float[] exp = game.PlayToEnd();
            string screen = game.Show();
            // The ad multiplies rewards by 5 on top of the victory factor 1 or the defeat factor
            // 0.5. For example, base experience 37 on a defeat shows floor(37 × 2.5) = 92.
            float factor = (screen.Contains("rewardPanel/victory") ? 1f : 0.5f) * 5f;
            Assert.Contains("text rewardPanel/rewardName: Reward (x5):", screen);
            Assert.Contains("text rewardPanel/rewardBaseExp: +" + Mathf.FloorToInt(exp[0] * factor), screen);
            // Once the rewarded ad has been taken, entering the battle does not also log the plain
            // video ad.
            Assert.DoesNotContain("Ad shown: Video", game.Log);
        }

        [Fact]
        public void Job11_Battle_SpendsSupplyPaysIncomeAndBothSidesBuildArmies()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Entering a battle spends one supply, so the stored 10 becomes 9.
            game.Run("click play", "wait 0.5");
            Assert.Contains("menu: GameMenu", game.Show());
            Assert.Equal(9, (int)game.Db("Users/0")["supply"]);
            Assert.False(game.PlayerBase.aI);
            Assert.True(game.EnemyBase.aI);
            // playerNumber is 0 or 1, so 1 - playerNumber picks the other side's camera, which
            // must stay off.
            Assert.True(game.Scene.cameraObjects[game.Scene.playerNumber].activeSelf);
            Assert.False(game.Scene.cameraObjects[1 - game.Scene.playerNumber].activeSelf);
            Assert.Contains("text top/textGold: 100", game.Show());

            // A footman costs 30 gold, taking 100 to 70, and its button shows a build timer while
            // it is queued.
            game.Run("click buyUnit0", "wait 0.1");
            Assert.Contains("text top/textGold: 70", game.Show());
            Assert.Contains("bar bottom/buyUnit0/buttonBusy/iconTimer", game.Show());
            // Two seconds later the footman is out, and income has added 10 gold in the meantime.
            game.Run("wait 2");
            string screen = game.Show();
            Assert.Contains("text top/textGold: 80", screen);
            Assert.Contains("text top/textUnitCount: 1/10", screen);
            Assert.DoesNotContain("buyUnit0/buttonBusy/iconTimer", screen);

            // The footman walks to the enemy; the AI buys its own units.
            Transform footman = game.PlayerBase.unitGroup[0].transform;
            // Over five seconds the footman must come more than 5 units closer to the enemy base.
            float distance = Vector3.Distance(footman.position, game.EnemyBase.transform.position);
            game.Run("wait 5");
            Assert.True(Vector3.Distance(footman.position, game.EnemyBase.transform.position) < distance - 5f);
            // At least one unit in the scene must belong to the enemy base, which means the AI has
            // bought.
            Assert.Contains(Host.sceneObjects, o => o.GetComponent<Unit>() is Unit unit && unit.myBase == game.EnemyBase);
        }

        [Fact]
        public void Job12_BattleEnd_ShowsRewardSavesExperienceAndClearsScene()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            game.Run("click play", "wait 0.5");
            // exp[0] is the base's experience and exp[1] to exp[5] belong to the five unit types.
            // A defeat halves each value, and the result is floored, so 45 on a defeat shows +22.
            float[] exp = game.PlayToEnd();
            string screen = game.Show();
            bool victory = screen.Contains("text rewardPanel/victory/label: Victory!");
            Assert.True(victory || screen.Contains("text rewardPanel/defeat/label: Defeat"));
            float factor = victory ? 1f : 0.5f;
            int baseExp = Mathf.FloorToInt(exp[0] * factor);
            Assert.Contains("text rewardPanel/rewardBaseExp: +" + baseExp, screen);
            for (int i = 0; i < 5; i++)
                Assert.Contains("text rewardPanel/rewardUnitsExp" + i + ": +" + Mathf.FloorToInt(exp[i + 1] * factor), screen);

            game.Run("click mainMenuButton", "wait 2");
            Assert.Contains("menu: Main", game.Show());
            var record = game.Db("Users/0");
            Assert.Equal(1, (int)record["battleCount"]);
            Assert.Equal(victory ? 1 : 0, (int)record["battleWinCount"]);
            // The expected level and leftover come from applying the same reward to a fresh user's
            // base level, so the check follows the level rule instead of fixed numbers.
            User_LevelUnitType expected = new User().GetLevelRace(0).GetBaseLevel();
            expected.AddExperienceUnit(baseExp, false);
            Assert.Equal(expected.currentLevel, (int)record["levelRaces"][0]["baseLevel"]["level"]);
            Assert.Equal(expected.GetExperience(), (int)record["levelRaces"][0]["baseLevel"]["experience"]);
            // Returning to the menu stops the battle, empties both armies and turns off both
            // cameras.
            Assert.False(game.Scene.startGame);
            Assert.All(game.Scene.bases, b => Assert.Empty(b.unitGroup));
            // No unit of the battle is left in the scene.
            Assert.DoesNotContain(Host.sceneObjects, o => o.name == "Unit(Clone)");
            Assert.All(game.Scene.cameraObjects, c => Assert.False(c.activeSelf));
        }

        [Fact]
        public void Job13_Account_LogoutSavesExitQuitsResetOpensPage()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // Logging out while in Russian keeps the Russian title, clears the user's name and
            // stores language 1.
            game.Run("click russian", "click logout", "click logoutWindow/yes", "wait 0.5");
            string screen = game.Show();
            Assert.Contains("menu: Authorization", screen);
            Assert.Contains("text title: Вход", screen);
            Assert.Equal("", game.User.GetUserName());
            Assert.Equal(1, (int)game.Db("Users/0")["language"]);

            game.SignIn("Alice");
            // Exiting in English requests a quit and stores language 0, so exit saves the record
            // too.
            game.Run("click english", "click exit", "click exitGameWindow/yes", "wait 1");
            Assert.True(Application.quitRequested);
            Assert.Equal(0, (int)game.Db("Users/0")["language"]);

            // The test account is logged out a second after its menu is ready, as the logout
            // window's yes does, so the next account finds its own record.
            game.Restart();
            game.SignIn("testeGamer");
            Assert.Contains("menu: Authorization", game.Show());
            game.SignIn("Zed");
            game.Run("click logout", "click logoutWindow/yes", "wait 0.5");
            // The automatic logout leaves the test account's record at Users/1, and the next
            // account gets its own record at Users/2.
            Assert.Equal("testeGamer", (string)game.Db("Users/1")["userName"]);
            Assert.Equal("Zed", (string)game.Db("Users/2")["userName"]);

            game.Restart();
            // Reset password only logs the page it opens; the authorization menu stays on screen.
            game.Run("wait 1", "click resetPassword");
            Assert.Contains("OpenURL: https://xl-widget.xsolla.com/reset-password?projectId=YOUR_PROJECT_ID", game.Log);
            Assert.Contains("menu: Authorization", game.Show());
        }

        [Fact]
        public void Job14_AdminWipe_ResetsLoadedUsersProgress()
        {
            using Game game = new Game();
            game.SignIn("Alice");
            // 1500 base experience is level 2 with 500 left, which the check after logout reads
            // back.
            game.User.GetLevelRace(0).GetBaseLevel().AddExperienceUnit(1500, false);
            game.User.AddBattleCount(true);
            game.User.SpendSupply();
            // An ordinary account is offered no wipe control.
            Assert.DoesNotContain("wipe", game.Show());
            game.Run("click logout", "click logoutWindow/yes", "wait 0.5");
            Assert.Equal(2, (int)game.Db("Users/0")["levelRaces"][0]["baseLevel"]["level"]);

            game.SignIn("admin");
            // The wipe, run by the admin account, keeps the first record's name. It resets level,
            // experience, battles and supply to the starting 1, 0, 0 and 10.
            game.Run("click wipe", "wait 0.1");
            var record = game.Db("Users/0");
            Assert.Equal("Alice", (string)record["userName"]);
            Assert.Equal(1, (int)record["levelRaces"][0]["baseLevel"]["level"]);
            Assert.Equal(0, (int)record["levelRaces"][0]["baseLevel"]["experience"]);
            Assert.Equal(0, (int)record["battleCount"]);
            Assert.Equal(10, (int)record["supply"]);
        }
    }
}
