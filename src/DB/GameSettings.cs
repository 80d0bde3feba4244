/*
 * Loads the shared settings record from a REST database, fetches each user record into the game
 * manager, and registers new users by raising the stored user count. InstallationDB must run
 * first. Its reply fills userCount and versionGame and then starts GetAllUser. GetAllUser queues
 * one request per index from 0 to userCount-1 and appends a false flag to usersReady for each.
 * ReadyDB turns true once userCount is not -1 and that loop has queued its requests.
 */
using UnityEngine;
using Proyecto26;

namespace CymeRo.DB
{
    [global::System.Serializable]
    public class GameSettings
    {
        /// <summary>
        /// Must be assigned from outside before InstallationDB replies, since GetAllUser and
        /// NewUser write into its lists and flags.
        /// </summary>
        [HideInInspector]
        public GameManager gameManager;

        [Tooltip("Версия игры")]
        public string versionGame;

        [Tooltip("Кол-во игроков")]
        public int userCount;
        [HideInInspector]
        public bool isGetAllUsers;
        
        /// <summary>
        /// Проверка,что данные уже получены
        /// </summary>
        /// <returns></returns>
        public bool ReadyDB()
        {
            bool ready = false;
            if (userCount != -1 && isGetAllUsers)
            {
                ready = true;
            }
            return ready;
        }
        #region
        /// <summary>
        /// Настройка доступа к БД
        /// </summary>
        /// <param name="URL_DB"></param>
        public void InstallationDB(string URL_DB)
        {
            RestClient.Get<GameSettings>(URL_DB + "GameSettings/.json").Then(response =>
            {
                userCount = response.userCount;
                versionGame = response.versionGame;
                GetAllUser(URL_DB);
            });
        }
        #endregion

        #region Добавление нового пользователя
        void NewUser(string URL_DB, string userIdXsolla)
        {
            // The new id is the count before the increment: with 5 users stored as ids 0 to 4, the
            // new user gets "5" and the count becomes 6.
            string userId = string.Format("{0}", userCount);
            User user = new User();

            gameManager.newUser = true;
            gameManager.RegistrationUser(user, userId, userIdXsolla);
            userCount++;
            RestClient.Put(URL_DB + "GameSettings/.json", this);
        }
        #endregion

        private void GetAllUser(string URL_DB)
        {
            // Records are addressed by index, so stored ids run 0 to userCount-1.
            for (int a = 0; a < userCount; a++)
            {
                gameManager.usersReady.Add(false);
                // Replies are appended in the order they arrive, which need not match index order.
                RestClient.Get<User>(URL_DB + "Users/" + a + ".json").Then(response =>
                {
                    gameManager.users.Add(response);
                }).Catch(error =>
                {
                    // A record that can't be read takes its flag with it, so the counts still
                    // meet and the lookup runs on the records that came.
                    Debug.LogError(error.Message);
                    gameManager.usersReady.RemoveAt(gameManager.usersReady.Count - 1);
                });
            }


            isGetAllUsers = true;
        }

        public void AddNewUser(string URL_DB, string newUserIdXsolla)
        {
            NewUser(URL_DB, newUserIdXsolla);
        }
    }
}
