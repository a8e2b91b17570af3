/*
 * Static entry point for account sign-up, login, password reset and Facebook login. The account
 * calls start DalvevanLoginHandler coroutines through CoroutineHelper, while the Facebook calls go
 * to SocialMediaManager. Results reach callers only through the callbacks they pass in.
 */
using System;
using System.Collections;
using MongoDB.Bson;
using CyroNix.Utility;
using CyroNix.SocialMedia;

namespace CyroNix.Login
{
    public class LoginManager : Manager<LoginManager>
    {
        public LoginManager()
        {
        }

        private DalvevanLoginHandler dalvevanLoginHandler;

        /// <summary>
        /// Creates the handler on first use rather than with the manager, so its constructor reads
        /// the configuration only after initialization has run. It dereferences instance, so it
        /// depends on the instance guard in the callers.
        /// </summary>
        private static DalvevanLoginHandler DalvevanLoginHandler
        {
            get
            {
                if (instance.dalvevanLoginHandler == null)
                {
                    instance.dalvevanLoginHandler = new DalvevanLoginHandler();
                }

                return instance.dalvevanLoginHandler;
            }
        }

        public static LoginManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LoginManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Has no work that can fail, so the login step of ApplicationManager succeeds once
        /// Instance has been created.
        /// </summary>
        public IEnumerator InitializeLoginManager()
        {
            initialized = true;
            yield return null;
        }

        public static void SignUpQualetra(string email, string password, string username, Action<ApplicationErrorCode, BsonDocument> signUpCallback)
        {
            // If Instance was never accessed, the request is silently dropped and the callback is
            // never called.
            if (instance != null)
            {
                CoroutineHelper.StartQualetraCoroutine(DalvevanLoginHandler.SignUpDalvevanID(email, password, username, signUpCallback));
            }
        }

        public static void LoginQualetra(string email, string password, Action<ApplicationErrorCode, BsonDocument> loginCallback)
        {
            if (instance != null)
            {
                CoroutineHelper.StartQualetraCoroutine(DalvevanLoginHandler.LoginDalvevanID(email, password, loginCallback));
            }
        }

        public static void ForgotPasswordQualetra(string email, Action<ApplicationErrorCode, BsonDocument> forgotPasswordCallback)
        {
            if (instance != null)
            {
                CoroutineHelper.StartQualetraCoroutine(DalvevanLoginHandler.ForgotPassword(email, forgotPasswordCallback));
            }
        }

        /// <summary>
        /// Forwards directly without the instance check used by the account methods.
        /// </summary>
        public static void LoginFacebook(Action<ApplicationErrorCode, BsonDocument> callback)
        {
            SocialMediaManager.LoginFacebook(callback);
        }

        public static void LogoutFacebook()
        {
            SocialMediaManager.LogoutFacebook();
        }
    }
}
