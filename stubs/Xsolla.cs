// Stand-in for the Xsolla SDK's login and demo-menu parts (Xsolla.Demo, Xsolla.Login): no account
// server and no stored passwords; the sign-in answers from the username alone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xsolla.Demo;

namespace Xsolla.Demo
{
    /// <summary>The menu states the game names; buttons pass them as numbers.</summary>
    public enum MenuState
    {
        Authorization = 0,
        Main = 1,
        UpdateGame = 2,
        GameMenu = 20
    }

    /// <summary>Shows one menu object at a time: the prefab registered for the current state.</summary>
    public class MenuStateMachine : MonoBehaviour
    {
        public MenuState _state;
        public Transform canvas;
        public GameObject shown;
        public Dictionary<MenuState, GameObject> prefabs = new Dictionary<MenuState, GameObject>();

        public void SetState(MenuState state)
        {
            if (shown != null)
                Destroy(shown);
            shown = Instantiate(prefabs[state], canvas);
            shown.SetActive(true);
            _state = state;
        }
    }

    public class SimpleButton : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>Passes a new nickname to the sign-in, as the SDK's profile update does.</summary>
    public class UserProfileEntryInputFieldEditor : MonoBehaviour
    {
        public void OnEndEdit(string value)
        {
            GameObject login = GameObject.Find("XsollaLogin");
            if (login)
                login.GetComponent<Xsolla.Login.XsollaLogin>().SetNickname(value);
        }
    }
}

namespace Xsolla.Login
{
    /// <summary>Sign-in stand-in: the same 36-character id for the same username every time.</summary>
    public class XsollaLogin : MonoBehaviour
    {
        public TMP_Text messageText;
        public MenuStateMachine menuStateMachine;
        public UnityEvent<string> onNickname = new UnityEvent<string>();
        public UnityEvent<string> onUserData = new UnityEvent<string>();

        /// <summary>The account server's nicknames, kept in this file (username to nickname).</summary>
        public string nicknamesFile;
        string username;
        GameObject profileShown;

        public void SignIn(string name, string password)
        {
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
            {
                messageText.text = "Enter username and password";
                return;
            }
            messageText.text = "";
            username = name;
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(name));
            string id = new Guid(hash).ToString();
            menuStateMachine.SetState(MenuState.Main);
            profileShown = menuStateMachine.shown;
            onNickname.Invoke(Nickname());
            onUserData.Invoke("{\"id\":\"" + id + "\",\"username\":\"" + name + "\"}");
        }

        /// <summary>Each main menu that opens while signed in gets the account's nickname.</summary>
        private void Update()
        {
            if (username != null && menuStateMachine._state == MenuState.Main && menuStateMachine.shown != profileShown)
            {
                profileShown = menuStateMachine.shown;
                onNickname.Invoke(Nickname());
            }
        }

        Dictionary<string, string> Nicknames()
        {
            return File.Exists(nicknamesFile)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(nicknamesFile))
                : new Dictionary<string, string>();
        }

        string Nickname()
        {
            return Nicknames().TryGetValue(username, out string nick) ? nick : username;
        }

        public void SetNickname(string nickname)
        {
            Dictionary<string, string> nicknames = Nicknames();
            nicknames[username] = nickname;
            File.WriteAllText(nicknamesFile, JsonConvert.SerializeObject(nicknames));
            onNickname.Invoke(nickname);
        }

        public void SignOut()
        {
            username = null;
            menuStateMachine.SetState(MenuState.Authorization);
        }
    }
}
