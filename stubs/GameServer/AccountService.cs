// Stand-in for the game's servers (application data server, account service and game API).
// This file is the Dalvevan account service under /accounts/API/: signup.php, login.php and
// forgot-password.php. It takes the form fields the framework's DalvevanLoginHandler posts and
// answers JSON with the Code values of CyroNix.ApplicationErrorCode (100 / 120 / 140 = success,
// 101-109, 121-128 and 141-143 = the failures the enum describes), plus DalvevanID and SessionID.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using MongoDB.Bson;

namespace GameServer
{
    /// <summary>
    /// Validates posted account forms and answers each with the code of the first check that fails,
    /// or with a success reply. Map sends the three POST paths through ReadForm, which reads form
    /// fields when the request has a form content type and otherwise parses the body as a URL query
    /// string; a missing field reads as empty. Email and nick are trimmed but the password is not.
    /// Sign-up and login check for empty fields first, then email format, then lengths and
    /// characters, so an empty field is reported ahead of a bad format. Account lookups, the store
    /// keyed by lowercased email, session issuing and reset records all run inside a lock on the
    /// shared ServerState's Sync object.
    /// </summary>
    public class AccountService
    {
        public const string Prefix = "/accounts/API";

        public const int SignUpOk = 100;
        public const int RegisterNullEmail = 101;
        public const int RegisterNullPassword = 102;
        public const int RegisterNullDisplayName = 103;
        public const int RegisterPasswordMinimum8Character = 104;
        public const int RegisterDisplayNameMinimum4Character = 105;
        public const int RegisterDisplayNameMaximum15Character = 106;
        public const int RegisterInvalidDisplayNameCharacter = 107;
        public const int RegisterInvalidEmailFormat = 108;
        public const int RegisterEmailRegistered = 109;

        public const int LoginOk = 120;
        public const int LoginNullEmail = 121;
        public const int LoginNullPassword = 122;
        public const int LoginPasswordMinimum8Character = 123;
        public const int LoginInvalidEmailFormat = 124;
        public const int LoginAccountNotFound = 125;
        public const int LoginAccountSuspended = 126;
        public const int LoginIncorrectPassword = 127;
        public const int InvalidMethod = 128;

        public const int ForgotPasswordOk = 140;
        public const int ForgotPasswordInvalidEmailFormat = 142;
        public const int ForgotPasswordEmailNotFound = 143;

        /// <summary>The Description texts of ApplicationErrorCode (and a text for the success codes).</summary>
        private static readonly Dictionary<int, string> Messages = new Dictionary<int, string>
        {
            { SignUpOk, "Sign up success" },
            { RegisterNullEmail, "Email cannot be empty" },
            { RegisterNullPassword, "Password cannot be empty" },
            { RegisterNullDisplayName, "Display name cannot be empty" },
            { RegisterPasswordMinimum8Character, "Password minimum 8 characters" },
            { RegisterDisplayNameMinimum4Character, "Display name minimum 4 characters" },
            { RegisterDisplayNameMaximum15Character, "Display name maximum 15 characters" },
            { RegisterInvalidDisplayNameCharacter, "Display name must be alphanumeric" },
            { RegisterInvalidEmailFormat, "Invalid email format" },
            { RegisterEmailRegistered, "Email already registered" },
            { LoginOk, "Login success" },
            { LoginNullEmail, "Email cannot be empty" },
            { LoginNullPassword, "Password cannot be empty" },
            { LoginPasswordMinimum8Character, "Password minimum 8 characters" },
            { LoginInvalidEmailFormat, "Invalid email format" },
            { LoginAccountNotFound, "Email not registered" },
            { LoginAccountSuspended, "Account has been suspended, please contact support" },
            { LoginIncorrectPassword, "Incorrect Password" },
            { InvalidMethod, "Login Error" },
            { ForgotPasswordOk, "Email to reset your password has been sent" },
            { ForgotPasswordInvalidEmailFormat, "Invalid email format" },
            { ForgotPasswordEmailNotFound, "Email not registered" }
        };

        private static readonly Regex EmailFormat = new Regex("^[^@\\s]+@[^@\\s]+\\.[^@\\s]+$");
        private static readonly Regex Alphanumeric = new Regex("^[A-Za-z0-9]+$");

        private readonly ServerState state;

        public AccountService(ServerState state)
        {
            this.state = state;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapPost(Prefix + "/signup.php", async (HttpContext context) => await Wire.WriteJson(context, SignUp(await ReadForm(context))));
            routes.MapPost(Prefix + "/login.php", async (HttpContext context) => await Wire.WriteJson(context, Login(await ReadForm(context))));
            routes.MapPost(Prefix + "/forgot-password.php", async (HttpContext context) => await Wire.WriteJson(context, ForgotPassword(await ReadForm(context))));
        }

        /// <summary>The posted form (URL-encoded or multipart, as WWWForm may send either) as name to value.</summary>
        private static async Task<Dictionary<string, string>> ReadForm(HttpContext context)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>(StringComparer.Ordinal);
            if (context.Request.HasFormContentType)
            {
                IFormCollection form = await context.Request.ReadFormAsync();
                foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in form)
                {
                    fields[field.Key] = field.Value.ToString();
                }
                return fields;
            }
            string body;
            using (StreamReader reader = new StreamReader(context.Request.Body, Encoding.UTF8))
            {
                body = await reader.ReadToEndAsync();
            }
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> field in QueryHelpers.ParseQuery(body))
            {
                fields[field.Key] = field.Value.ToString();
            }
            return fields;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        private static BsonDocument Reply(int code)
        {
            return new BsonDocument { { "Code", code }, { "Message", Messages[code] } };
        }

        /// <summary>signup.php: email, password, nick.</summary>
        public BsonDocument SignUp(Dictionary<string, string> form)
        {
            string email = Field(form, "email").Trim();
            string password = Field(form, "password");
            string nick = Field(form, "nick").Trim();

            if (email.Length == 0) return Reply(RegisterNullEmail);
            if (password.Length == 0) return Reply(RegisterNullPassword);
            if (nick.Length == 0) return Reply(RegisterNullDisplayName);
            if (!EmailFormat.IsMatch(email)) return Reply(RegisterInvalidEmailFormat);
            if (password.Length < 8) return Reply(RegisterPasswordMinimum8Character);
            if (nick.Length < 4) return Reply(RegisterDisplayNameMinimum4Character);
            if (nick.Length > 15) return Reply(RegisterDisplayNameMaximum15Character);
            if (!Alphanumeric.IsMatch(nick)) return Reply(RegisterInvalidDisplayNameCharacter);

            lock (state.Sync)
            {
                if (state.FindAccountByEmail(email) != null)
                {
                    return Reply(RegisterEmailRegistered);
                }
                Account account = new Account
                {
                    DalvevanID = state.NewDalvevanID(nick),
                    Email = email,
                    Password = password,
                    Nick = nick,
                    CreatedUtc = state.Now
                };
                state.Accounts[email.ToLowerInvariant()] = account;

                BsonDocument reply = Reply(SignUpOk);
                reply["DalvevanID"] = account.DalvevanID;
                reply["SessionID"] = state.IssueSession(account);
                return reply;
            }
        }

        /// <summary>login.php: method ("dalvevan"), email, password.</summary>
        public BsonDocument Login(Dictionary<string, string> form)
        {
            string method = Field(form, "method");
            string email = Field(form, "email").Trim();
            string password = Field(form, "password");

            if (method != "dalvevan") return Reply(InvalidMethod);
            if (email.Length == 0) return Reply(LoginNullEmail);
            if (password.Length == 0) return Reply(LoginNullPassword);
            if (!EmailFormat.IsMatch(email)) return Reply(LoginInvalidEmailFormat);
            if (password.Length < 8) return Reply(LoginPasswordMinimum8Character);

            lock (state.Sync)
            {
                Account account = state.FindAccountByEmail(email);
                if (account == null) return Reply(LoginAccountNotFound);
                if (account.Suspended) return Reply(LoginAccountSuspended);
                if (account.Password != password) return Reply(LoginIncorrectPassword);

                BsonDocument reply = Reply(LoginOk);
                reply["DalvevanID"] = account.DalvevanID;
                reply["SessionID"] = state.IssueSession(account);
                return reply;
            }
        }

        /// <summary>forgot-password.php: email. Records the request; no mail is sent.</summary>
        public BsonDocument ForgotPassword(Dictionary<string, string> form)
        {
            string email = Field(form, "email").Trim();
            if (!EmailFormat.IsMatch(email)) return Reply(ForgotPasswordInvalidEmailFormat);

            lock (state.Sync)
            {
                Account account = state.FindAccountByEmail(email);
                if (account == null) return Reply(ForgotPasswordEmailNotFound);
                state.PasswordResets.Add(new PasswordResetRequest { Email = account.Email, RequestedUtc = state.Now });
                return Reply(ForgotPasswordOk);
            }
        }
    }
}
