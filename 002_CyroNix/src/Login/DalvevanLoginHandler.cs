/*
 * Sends sign-up, login and forgot-password form posts to the account server and turns each reply
 * into an ApplicationErrorCode plus the parsed response document. Each method is a coroutine: it
 * posts through WWWHelper, waits for it, and then calls its callback exactly once. A transport
 * failure passes the helper's error code with a null document. Otherwise the response's "Code"
 * field is compared with that request's success value.
 */
using System;
using System.Collections;
using UnityEngine;
using CyroNix.Networking;
using CyroNix.Utility;
using MongoDB.Bson;

namespace CyroNix.Login
{
    public class DalvevanLoginHandler
    {
        /// <summary>
        /// Shared by all three requests, so it holds the result of whichever request finished last.
        /// </summary>
        private ApplicationErrorCode errorCode;

        /// <summary>
        /// Read when the handler is constructed, so application data must already be loaded. The
        /// script names are appended directly, so the address has to end with a path separator to
        /// form a valid URL.
        /// </summary>
        private string dalvevanServerURL = ApplicationData.ApplicationConfigurationObject.applicationConfiguration.accountServerAddress;
        private string signUpURL = "signup.php";
        private string loginURL = "login.php";
        private string forgotPasswordURL = "forgot-password.php";

        public DalvevanLoginHandler()
        {
        }

        public IEnumerator SignUpDalvevanID(string email, string password, string username, Action<ApplicationErrorCode, BsonDocument> signUpCallback)
        {
            WWWForm formData = new WWWForm();
            formData.AddField("email", email);
            formData.AddField("password", password);
            formData.AddField("nick", username);

            WWWHelper signUpRequest = new WWWHelper(dalvevanServerURL + signUpURL, formData);
            yield return CoroutineHelper.StartQualetraCoroutine(signUpRequest);

            if (signUpRequest.IsError)
            {
                errorCode = signUpRequest.ErrorCode;
                signUpCallback(errorCode, null);
            }
            else
            {
                BsonDocument BSONResult = signUpRequest.BSONResult;

                // 100 means sign-up success. Any other value, for example 101, is cast directly to
                // ApplicationErrorCode. A reply with no "Code" key throws from the BsonDocument
                // indexer, and a non-integer value throws from AsInt32, in which case the callback
                // is never reached.
                if (BSONResult["Code"] != 100)
                {
                    errorCode = (ApplicationErrorCode)BSONResult["Code"].AsInt32;
                }
                else
                {
                    errorCode = ApplicationErrorCode.NoError;
                }

                signUpCallback(errorCode, BSONResult);
            }
        }

        public IEnumerator LoginDalvevanID(string email, string password, Action<ApplicationErrorCode, BsonDocument> loginCallback)
        {
            WWWForm formData = new WWWForm();
            // Only the login form carries this method field.
            formData.AddField("method", "dalvevan");
            formData.AddField("email", email);
            formData.AddField("password", password);

            WWWHelper loginRequest = new WWWHelper(dalvevanServerURL + loginURL, formData);
            yield return CoroutineHelper.StartQualetraCoroutine(loginRequest);

            if (loginRequest.IsError)
            {
                errorCode = loginRequest.ErrorCode;
                loginCallback(errorCode, null);
            }
            else
            {
                BsonDocument BSONResult = loginRequest.BSONResult;

                // Login success is 120. Otherwise the server's code becomes the error code, and
                // the full document is still passed to the callback.
                if (BSONResult["Code"] != 120)
                {
                    errorCode = (ApplicationErrorCode)BSONResult["Code"].AsInt32;
                }
                else
                {
                    errorCode = ApplicationErrorCode.NoError;
                }

                loginCallback(errorCode, BSONResult);
            }
        }

        public IEnumerator ForgotPassword(string email, Action<ApplicationErrorCode, BsonDocument> forgotPasswordCallback)
        {
            WWWForm formData = new WWWForm();
            formData.AddField("email", email);

            WWWHelper forgotPasswordRequest = new WWWHelper(dalvevanServerURL + forgotPasswordURL, formData);
            yield return CoroutineHelper.StartQualetraCoroutine(forgotPasswordRequest);

            if (forgotPasswordRequest.IsError)
            {
                errorCode = forgotPasswordRequest.ErrorCode;
                forgotPasswordCallback(errorCode, null);
            }
            else
            {
                BsonDocument BSONResult = forgotPasswordRequest.BSONResult;
                Debug.Log(forgotPasswordRequest.BSONResult);

                // Forgot-password success is 140, handled the same way as the other two requests.
                if (BSONResult["Code"] != 140)
                {
                    errorCode = (ApplicationErrorCode)BSONResult["Code"].AsInt32;
                }
                else
                {
                    errorCode = ApplicationErrorCode.NoError;
                }

                forgotPasswordCallback(errorCode, BSONResult);
            }
        }

    }
}
