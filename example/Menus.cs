// Scene 1's menu side: the GameManager object, the menu machine with a prefab per state, the
// sign-in objects and the menus' prefabs.
using System.Collections.Generic;
using CymeRo;
using CymeRo.Menu;
using CymeRo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xsolla.Demo;
using Xsolla.Login;

namespace Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Builder for scene 1, registered in StartGame. It creates the GameManager, the menu
        /// machine, the sign-in object and the battle side inactive, fills their fields, then
        /// activates them in a set order at the end, so each one wakes with its references in
        /// place.
        /// </summary>
        static void BuildMain(string url, string gameVersion, string nicknamesFile)
        {
            // Stays inactive until the end, so GameManager and MenuStateMachine wake only after
            // every field below is set.
            GameObject managerObject = Child(null, "GameManager", false);
            GameManager manager = managerObject.AddComponent<GameManager>();
            MenuStateMachine machine = managerObject.AddComponent<MenuStateMachine>();
            // The Canvas is created active. NameOf drops it, and the menu under it, from screen
            // names.
            Transform canvas = Child(null, "Canvas").transform;
            // These fields aren't public, so Set writes them by reflection. Each name must match a
            // field exactly or Set throws.
            Set(manager, "versionGame", gameVersion);
            Set(manager, "URL_DB", url);
            Set(manager, "adminName", adminName);
            Set(manager, "demoUserName", demoName);
            Set(manager, "demoUserPassword", demoPassword);
            manager.canvasTransform = canvas;
            // The loading text is a Label, so it follows the chosen language.
            manager.waitingProgress = Label(canvas, "waitingProgress", "Loading...", "Загрузка...").gameObject;
            manager.cameraMenu = Child(null, "MenuCamera");
            manager.cameraMenu.AddComponent<Camera>();
            manager.menuStateMachine = machine;

            machine.canvas = canvas;
            // One prefab per menu state, registered before any of them is shown.
            machine.prefabs[MenuState.Authorization] = BuildAuthorization();
            machine.prefabs[MenuState.Main] = BuildMainMenu();
            // UpdateGame holds only a label and no buttons, so its wire list stays empty.
            GameObject update = Root("UpdateGame", true);
            Label(update.transform, "message", "A new version is out: please update the game", "Вышла новая версия: обновите игру");
            machine.prefabs[MenuState.UpdateGame] = update;
            machine.prefabs[MenuState.GameMenu] = BuildGameMenu();
            // The shown object starts as a LoadScene under the Canvas and stays inactive until the
            // end of this method.
            machine.shown = Child(canvas, "LoadScene", false);
            // Fill gives each unset UI field of LoadScene a child object of its own.
            Fill(machine.shown.AddComponent<LoadScene>());

            // The sign-in object also stays inactive until the end, after its machine and
            // listeners are set.
            GameObject loginObject = Child(null, "XsollaLogin", false);
            XsollaLogin login = loginObject.AddComponent<XsollaLogin>();
            login.messageText = Text(loginObject.transform, "message");
            login.menuStateMachine = machine;
            login.nicknamesFile = nicknamesFile;
            // A nickname goes to GameManager.SetUserName, and user data goes to
            // GameManager.SortDataXsollaAuth.
            login.onNickname.AddListener(manager.SetUserName);
            login.onUserData.AddListener(manager.SortDataXsollaAuth);
            // Created active, with no components.
            Child(null, "DemoController");

            // The battle side is built before the manager wakes, so manager.sceneManager is
            // already set at that point.
            manager.sceneManager = BuildBattle(manager, url);
            BuildRenderObject();
            // Activation order: the manager first, then the shown LoadScene, then the sign-in
            // object.
            managerObject.SetActive(true);
            machine.shown.SetActive(true);
            loginObject.SetActive(true);
        }

        /// <summary>
        /// The sign-in menu prefab: two input fields and three wired buttons.
        /// </summary>
        static GameObject BuildAuthorization()
        {
            GameObject root = Root("Authorization", true);
            Transform t = root.transform;
            Label(t, "title", "Sign in", "Вход");
            Add<TMP_InputField>(t, "username");
            Add<TMP_InputField>(t, "password");
            // The action receives the menu copy as menu. At therefore reads the copy's username
            // and password fields at click time, not the prefab's.
            Click(t, "signIn", menu => Login.SignIn(At(menu, "username").GetComponent<TMP_InputField>().text, At(menu, "password").GetComponent<TMP_InputField>().text));
            Click(t, "demo", menu =>
            {
                // Sets up the demo user first, then signs in with the two values GetDataDemoUser
                // returns for false and for true.
                Manager.OnSetupDemoUser();
                Login.SignIn(Manager.GetDataDemoUser(false), Manager.GetDataDemoUser(true));
            });
            // UIMainButton is added after this button. That works because the action looks it up
            // on the copy only when the button is clicked.
            Click(t, "resetPassword", menu => menu.GetComponent<UIMainButton>().OnResetPasworldWEB());
            root.AddComponent<UIMainButton>();
            return root;
        }

        /// <summary>The five settings panels in the window, set on the menu's fields of their names.</summary>
        static void SettingsWindow(Component menu, GameObject window)
        {
            // Each name must match a field on the given menu (MainMenu or UIManager), or Set
            // throws. Every panel gets a maxValue and a factorValue of 100.
            foreach (string name in new[] { "graphicsSetting", "volumeGameSetting", "cameraSensitivityAxisX", "cameraSensitivityAxisY", "cameraScroll" })
            {
                SettingsPanel panel = Fill(Add<SettingsPanel>(window.transform, name));
                panel.maxValue = 100f;
                panel.factorValue = 100f;
                Set(menu, name, panel);
            }
        }

        /// <summary>
        /// The main menu prefab: bottom buttons, account, nickname and settings windows, race and
        /// unit bars, ability learning and the stats window.
        /// </summary>
        static GameObject BuildMainMenu()
        {
            GameObject root = Root("Main", true);
            Transform t = root.transform;
            MainMenu menu = root.AddComponent<MainMenu>();
            UIMainButton main = root.AddComponent<UIMainButton>();

            // Bottom buttons, hidden until the user is ready.
            GameObject buttons = Child(t, "buttons");
            menu.buttonsUI = new List<GameObject> { buttons };
            // palyButtons holds the wired play button first and an unwired playInactive button
            // second.
            menu.palyButtons = new[] { Click(buttons.transform, "play", m => m.GetComponent<UIMainButton>().OnNextScene((int)MenuState.GameMenu)), Add<Button>(buttons.transform, "playInactive").gameObject };
            // The string "RewardedVideo" is passed to OnShowAds as given.
            menu.buttonAds = Click(buttons.transform, "ads", m => m.GetComponent<MainMenu>().OnShowAds("RewardedVideo"));
            Label(menu.buttonAds.transform, "label", "Watch an ad: weaker enemy, x5 experience", "Реклама: слабее враг, опыт x5");
            Click(buttons.transform, "rename", m => m.GetComponent<MainMenu>().OnRenameUser());
            Click(buttons.transform, "settings", m => m.GetComponent<MainMenu>().OnOpenSettingWindow());
            // Language indexes 0 and 1 match the English-then-Russian order that Label stores.
            Click(buttons.transform, "english", m => m.GetComponent<UIMainButton>().OnChangeLanguage(0));
            Click(buttons.transform, "russian", m => m.GetComponent<UIMainButton>().OnChangeLanguage(1));
            Click(buttons.transform, "logout", m => m.GetComponent<MainMenu>().OnLogoutWindow(true));
            Click(buttons.transform, "exit", m => m.GetComponent<MainMenu>().OnExitWindow(true));
            // The wipe button starts inactive and is set by reflection, since that field isn't
            // public.
            Set(menu, "wipeButton", Add<Button>(buttons.transform, "wipe", false));
            // The play label is added afterwards. At finds the button by its path under the root.
            Label(At(buttons, "play").transform, "label", "Play", "Играть");

            // Account windows: logging out saves and signs out; exiting also quits.
            menu.logoutWindow = Child(t, "logoutWindow", false);
            // Yes saves through the menu's logoutButton with false, then invokes its hidden
            // signOut button, whose own wire signs out.
            GameObject logoutYes = Click(menu.logoutWindow.transform, "yes", m =>
            {
                UIMainButton logout = m.GetComponent<MainMenu>().logoutButton;
                logout.OnSaveUser(false);
                logout.simpleButton.onClick.Invoke();
            });
            Click(menu.logoutWindow.transform, "no", m => m.GetComponent<MainMenu>().OnLogoutWindow(false));
            // logoutButton is the UIMainButton on the yes button itself, reached through MainMenu
            // when the button is clicked.
            menu.logoutButton = logoutYes.AddComponent<UIMainButton>();
            // signOut is an inactive SimpleButton. Wiring attaches its action through
            // SimpleButton.onClick under the path logoutWindow/yes/signOut.
            menu.logoutButton.simpleButton = Add<SimpleButton>(logoutYes.transform, "signOut", false);
            On(menu.logoutButton.simpleButton.gameObject, m => Login.SignOut());
            menu.exitGameWindow = Child(t, "exitGameWindow", false);
            // Exiting saves with true, where logging out passes false.
            Click(menu.exitGameWindow.transform, "yes", m => m.GetComponent<MainMenu>().logoutButton.OnSaveUser(true));
            Click(menu.exitGameWindow.transform, "no", m => m.GetComponent<MainMenu>().OnExitWindow(false));

            // Nickname window.
            menu.enteringNewUserNickName = Child(t, "enteringNewUserNickName", false);
            menu.inputFieldNickName = Add<TMP_InputField>(menu.enteringNewUserNickName.transform, "inputFieldNickName");
            menu.nameEditors = new List<UserProfileEntryInputFieldEditor> { menu.enteringNewUserNickName.AddComponent<UserProfileEntryInputFieldEditor>() };
            // OK is plain text, not a Label, so it doesn't change with the language.
            Click(menu.enteringNewUserNickName.transform, "ok", m => m.GetComponent<MainMenu>().OnEnteringNickName(), "OK");

            // Settings window.
            menu.settingsWindow = Child(t, "settingsWindow", false);
            SettingsWindow(menu, menu.settingsWindow);
            Click(menu.settingsWindow.transform, "save", m => m.GetComponent<MainMenu>().ChangeSettings(), "Save");

            // Races, units and ability learning.
            GameObject races = Child(t, "races");
            GameObject units = Child(t, "units");
            menu.buttonsRace = new List<UIButton>();
            menu.buttonsUnit = new List<UIButton>();
            // Five passes: passes 0 to 3 add race buttons, and passes 0 to 4 add unit buttons.
            for (int i = 0; i < 5; i++)
            {
                // Takes a copy on each pass so each action keeps its own index. Capturing i itself
                // would give every action 5 once the loop ends.
                int number = i;
                if (i < 4)
                    menu.buttonsRace.Add(Fill(Click(races.transform, "race" + i, m => m.GetComponent<MainMenu>().OnChangeUnitRace(number)).AddComponent<UIButton>(), null, "experienceCountText", "experienceProgressBar"));
                menu.buttonsUnit.Add(Fill(Click(units.transform, "unit" + i, m => m.GetComponent<MainMenu>().OnSelectDummy(number)).AddComponent<UIButton>(), null, "experienceCountText", "experienceProgressBar", "levelUpIcon"));
            }
            menu.abilityLearningPanel = Child(t, "abilityLearningPanel", false);
            // Two learning slots, each a wired button with a name text as its child.
            menu.abilityLearningName = new TMP_Text[2];
            menu.abilityLearningButtons = new UIButton[2];
            for (int i = 0; i < 2; i++)
            {
                int number = i;
                GameObject learn = Click(menu.abilityLearningPanel.transform, "learn" + i, m => m.GetComponent<MainMenu>().OnLearningAbility(number));
                menu.abilityLearningButtons[i] = learn.AddComponent<UIButton>();
                menu.abilityLearningName[i] = Text(learn.transform, "name");
            }

            // Unit stats window.
            WindowStats stats = root.AddComponent<WindowStats>();
            stats.mainMenu = menu;
            stats.barUnitSelect = units;
            stats.lowButtons = buttons;
            stats.panelStats = Child(t, "panelStats", false);
            Fill(stats, stats.panelStats.transform);
            Click(stats.panelStats.transform, "close", m => m.GetComponent<WindowStats>().OnCloseStatWindow(), "Close");

            // Only these three MainMenu fields are filled here, as children of the root.
            Fill(menu, t, "versionGame", "usernameText", "supplyCountText");
            Label(t, "supplyLabel", "Supply:", "Провиант:");
            return root;
        }

        /// <summary>
        /// A wired purchase button with four texts and a busy child. Busy shows red and free shows
        /// white, for both the button and its text.
        /// </summary>
        static UIButton BuyButton(Transform parent, string name, System.Action<GameObject> onClick)
        {
            UIButton button = Fill(Click(parent, name, onClick).AddComponent<UIButton>(), null, "textButton", "textPriceGold", "textPriceFood", "textPurchase");
            button.buttonBusy = Fill(Add<UIButtonBusy>(button.transform, "buttonBusy"));
            button.buttonBusy.busy = Color.red;
            button.buttonBusy.free = Color.white;
            button.buttonBusy.textBusy = Color.red;
            button.buttonBusy.textFree = Color.white;
            return button;
        }

        /// <summary>
        /// The battle menu prefab: top and bottom panels, a settings window, a reward panel and a
        /// return button. UIManager is left disabled.
        /// </summary>
        static GameObject BuildGameMenu()
        {
            GameObject root = Root("GameMenu", true);
            Transform t = root.transform;
            UIManager ui = root.AddComponent<UIManager>();
            ui.enabled = false;

            // Top panel: gold, units, health, income, pause and settings.
            UIEnter top = Add<UIEnter>(t, "top");
            // Only these five UIManager fields are filled, as children of the top panel.
            Fill(ui, top.transform, "textGold", "textUnitCount", "textBaseHealth", "iconIncom", "pausedButton");
            Click(top.transform, "settings", m => m.GetComponent<UIManager>().OnOpenSettingWindow());
            ui.pausedWindow = Child(t, "pausedWindow", false);
            Label(ui.pausedWindow.transform, "label", "Pause", "Пауза");

            // Bottom panel: the enemy base, purchases and the upgrade.
            UIEnter bottom = Add<UIEnter>(t, "bottom");
            Fill(ui, bottom.transform, "barName", "HP_text", "HP_bar");
            ui.buttonUnits = new List<UIButton>();
            for (int i = 0; i < 5; i++)
            {
                int number = i;
                // buyUnit0 to buyUnit4 each call OnBuyUnit with their own index.
                ui.buttonUnits.Add(BuyButton(bottom.transform, "buyUnit" + i, m => m.GetComponent<UIManager>().OnBuyUnit(number)));
            }
            // The upgrade button always passes 1 to OnUpdateBase.
            ui.buttonBuilding = BuyButton(bottom.transform, "upgrade", m => m.GetComponent<UIManager>().OnUpdateBase(1));
            Click(bottom.transform, "cancel", m => m.GetComponent<UIManager>().OnCancelQueueUnits(), "Cancel");

            // Settings window.
            ui.settingsWindow = Child(t, "settingsWindow", false);
            // The settings window's UIEnter is also the third entry of uIEnter, after top and
            // bottom.
            ui.uIEnterSettingsWindow = ui.settingsWindow.AddComponent<UIEnter>();
            SettingsWindow(ui, ui.settingsWindow);
            Click(ui.settingsWindow.transform, "save", m => m.GetComponent<UIManager>().ChangeSettings(), "Save");
            ui.panelsUI = new List<GameObject> { top.gameObject, bottom.gameObject };
            ui.uIEnter = new[] { top, bottom, ui.uIEnterSettingsWindow };

            // Reward panel and the way back to the main menu.
            ui.rewardPanel = Child(t, "rewardPanel", false);
            ui.victory = Child(ui.rewardPanel.transform, "victory", false);
            Label(ui.victory.transform, "label", "Victory!", "Победа!");
            ui.defeat = Child(ui.rewardPanel.transform, "defeat", false);
            Label(ui.defeat.transform, "label", "Defeat", "Поражение");
            Fill(ui, ui.rewardPanel.transform, "rewardName", "rewardBaseName", "rewardBaseExp", "rewardUnitsName", "rewardUnitsExp");
            // The return button sits at the root and starts hidden. Its action reaches the
            // UIMainButton that is added to the root below.
            ui.mainMenuButton = Click(t, "mainMenuButton", m => m.GetComponent<UIMainButton>().OnNextScene((int)MenuState.Main));
            ui.mainMenuButton.SetActive(false);
            Label(ui.mainMenuButton.transform, "label", "Main menu", "Главное меню");
            root.AddComponent<UIMainButton>();
            return root;
        }
    }
}
