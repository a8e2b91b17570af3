/*
 * Keeps login state for reconnecting in a lazily created singleton. SetupRelogData creates it, and
 * the IsLogin, LoginMethod and Password properties read and write its fields, so they need
 * SetupRelogData to have run first. DalvevanID, LoginID and sessionID are plain static fields that
 * exist without the instance.
 */
using UnityEngine;

namespace JalnoVik.Data
{
    public class RelogData
    {
        #region PRIVATE

        private static RelogData instance;

        private bool isLogin;
        private string loginMethod;

        private string password;
        #endregion

        #region PUBLIC
        public static string DalvevanID;
        public static string LoginID;
        public static string sessionID;
        #endregion

        #region PUBLIC FUNCTION

        public RelogData()
        {
            
        }

        public static RelogData Instance
        {
            get { return instance; }
        }

        public static bool IsLogin
        {
            get{ return instance.isLogin;}
            set{ instance.isLogin = value;}
        }

        public static string LoginMethod
        {
            get{ return instance.loginMethod;}
            set{ instance.loginMethod = value;}
        }

        public static string Password
        {
            get { return instance.password; }
            set { instance.password = value; }
        }

        /// <summary>
        /// Calling it again keeps the existing instance and its values.
        /// </summary>
        public static void SetupRelogData()
        {
            if(instance == null)
            {
                instance = new RelogData();
            }
        }

        #endregion
    }
}
