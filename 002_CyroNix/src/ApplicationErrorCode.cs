/*
 * Numeric error codes grouped into ranges by area: 0 to 99 for app-wide states, 101 to 109 for
 * registration checks, 121 to 128 for login, 141 to 143 for password recovery, then connection,
 * HTTP-style server codes and purchasing. Each coded member carries a Description text readable
 * through System.ComponentModel.
 */
using System.ComponentModel;

namespace CyroNix
{
    public enum ApplicationErrorCode
    {
        [Description("No Error")] NoError = 0,
        [Description("Application out of date")] ApplicationOutOfDate = 1,
        [Description("Server Maintenance")] ServerMaintenance = 2,
        [Description("Invalid Language")] InvalidLanguage = 10,
        [Description("No internet connection")] NoInternetConnection = 99,
        /// <summary>
        /// Registration codes name limits of 8 characters for passwords and 4 to 15 for display
        /// names, but the enum itself enforces none of them.
        /// </summary>
        [Description("Email cannot be empty")] RegisterNullEmail = 101,
        [Description("Password cannot be empty")] RegisterNullPassword = 102,
        [Description("Display name cannot be empty")] RegisterNullDisplayName = 103,
        [Description("Password minimum 8 characters")] RegisterPasswordMininum8Character = 104,
        [Description("Display name minimum 4 characters")] RegisterDisplayNameMininum4Character = 105,
        [Description("Display name maximum 15 characters")] RegisterDisplayNameMaximum15Character = 106,
        [Description("Display name must be alphanumeric")] RegisterInvalidDisplayNameCharacter = 107,
        [Description("Invalid email format")] RegisterInvalidEmailFormat = 108,
        [Description("Email already registered")] RegisterEmailRegistered = 109,
        [Description("Email cannot be empty")] LoginNullEmail = 121,
        [Description("Password cannot be empty")] LoginNullPassword = 122,
        [Description("Password minimum 8 characters")] LoginPasswordMininum8Character = 123,
        [Description("Invalid email format")] LoginInvalidEmailFormat = 124,
        [Description("Email not registered")] LoginAccountNotFound = 125,
        [Description("Account has been suspended, please contact support")] LoginAccountSuspended = 126,
        [Description("Incorrect Password")] LoginIncorrectPassword = 127,
        [Description("Login Error")] InvalidMethod = 128,
        [Description("Facebook Error")] FacebookError = 128,
        /// <summary>
        /// The text for 141 and 143 matches that of 125, so a Description alone cannot tell these
        /// codes apart.
        /// </summary>
        [Description("Email not registered")] ForgotPasswordUsernameNotFound = 141,
        [Description("Invalid email format")] ForgotPasswordInvalidEmailFormat = 142,
        [Description("Email not registered")] ForgotPasswordEmailNotFound = 143,
        [Description("Cannot connect to server")] NoSocketConnection = 201,
        /// <summary>
        /// 404 and 500 reuse the HTTP status numbers with matching meanings.
        /// </summary>
        [Description("File not found")] FileNotFound = 404,
        [Description("Internal server error")] InternalServerError = 500,
        [Description("Error purchasing product")] ErrorPurchase = 1001,
        /// <summary>
        /// These are aliases of 0 with no Description. Each compares equal to NoError, and
        /// converting 0 back to a name gives only one of the four.
        /// </summary>
        None = NoError,
        Success = NoError,
        SUCCESS = NoError
    }
}
