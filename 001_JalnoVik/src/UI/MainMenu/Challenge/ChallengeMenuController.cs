/*
 * Runs the friends and challenge part of the main menu. It listens for button and text-field
 * messages on the Messenger, keeps the selection and search state, and sends friend and challenge
 * requests to the server as BSON documents. Server replies become UI updates and popups. Nearly
 * every handler ignores clicks unless AcceptInput is true, and each request that waits for a reply
 * turns input or main menu input off until its callback turns it back on. While the Friends or
 * Requests tab is open, Update reloads the friend list every five seconds, and the reply redraws
 * the active tab with the current search.
 */
using UnityEngine;
using System;

using CyroNix.UI;
using CyroNix.Utility;
using CyroNix.Networking;

using MongoDB.Bson;

using JalnoVik.Data;
using Assets.Script.JalnoVik;

namespace JalnoVik.UI.MainMenu.Challenge
{
    /// <summary>
    /// Depends on BaseMenuController for isInitialized, menuUIController, AcceptInput,
    /// ActivateInput and DeactivateInput. HttpNetwork callbacks read this instance's fields when
    /// the reply arrives, not when the request was sent. So fields such as currentSelectedFriend
    /// must still describe the friend the request was made for.
    /// </summary>
    public class ChallengeMenuController : BaseMenuController
    {
        /// <summary>
        /// Holds the same object as menuUIController, cast once in InitializeController. It stays
        /// null until that method has run.
        /// </summary>
        private ChallengeMenuUIController challengeMenuUIController;

        /// <summary>
        /// Set only when a profile is opened. The block, unblock and unfriend paths read it, so it
        /// is null until the first profile popup.
        /// </summary>
        private FriendGroup currentSelectedFriend;

        /// <summary>
        /// Stored on every text change but applied only by the search button and the periodic
        /// refresh. An empty string means no filter.
        /// </summary>
        private string searchFriendText = string.Empty;

        /// <summary>
        /// Name typed in the Add tab. It is sent only when it is not empty.
        /// </summary>
        private string addFriendText = string.Empty;
        /// <summary>
        /// Message carried from an accept or reject reply to the refresh that follows it. An empty
        /// string means no result is waiting to be shown.
        /// </summary>
        private string addFriendTextResult = string.Empty;

        /// <summary>
        /// Starts as Archery cast to its int value, so a challenge sent before any sport is picked
        /// uses that sport.
        /// </summary>
        private int currSelectedSportChallengeID = (int)Sport.Archery;
        
        // 0: Friends, 1: Requests, 2: Add
        private int currActiveTab;

        // Used to track intervals of friend list updates
        private float updateFriendListTimer;

        // If a friend update is still in progress
        private bool isUpdatingFriend;

        // Initialize challenge menu controller
        public override void InitializeController()
        {
            // Guards against a second call, which would register every handler again and run each
            // one twice per message.
            if (!isInitialized)
            {
                // Call base initialize
                base.InitializeController();

                // The as cast yields null if the base controller holds another UI type, and the
                // next line would then throw.
                challengeMenuUIController = menuUIController as ChallengeMenuUIController;

                // Initialize UI effects
                challengeMenuUIController.Initialize();

                #region Subscribe to messages
                // Each subscription here has a matching RemoveListener in OnDestroy with the same
                // name and generic arguments. A change to one side must be copied to the other, or
                // the listener stays registered after this object is destroyed.
                Messenger.AddListener<ButtonHandler, ButtonState>("FriendButtonEvent", FriendButtonEventHandler);
                Messenger.AddListener<TextFieldHandler>("FriendTextField", FriendTextFieldEventHandler);                
                Messenger.AddListener<ButtonHandler, ButtonState, FriendGroup>("FriendSelectEvent", FriendSelectEventHandler);                
                Messenger.AddListener<ButtonHandler, ButtonState, FriendGroup>("FriendProfileButtonEvent", ProfileButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("FriendProfilePopupButtonEvent", FriendProfilePopupButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("FriendSearchButtonEvent", FriendSearchButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, FriendGroup>("AcceptRequestButtonEvent", AcceptRequestButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, FriendGroup>("RejectRequestButtonEvent", RejectRequestButtonEventHandler);
                Messenger.AddListener<TextFieldHandler>("AddFriendTextFieldEvent", AddFriendTextFieldEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("AddFriendSearchButtonEvent", AddFriendSearchButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, FriendGroup>("AddFriendButtonEvent", AddFriendButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState, SportGroup>("ChallengeSportButtonEvent", ChallengeSportButtonEventHandler);
                Messenger.AddListener<ButtonHandler, ButtonState>("ChallengeButtonEvent", ChallengeButtonEventHandler);
                #endregion
            }
        }

        private void OnDestroy()
        {
            #region Unsubscribe from messages
            // Removes all thirteen subscriptions made in InitializeController, in the same order
            // and with the same signatures.
            Messenger.RemoveListener<ButtonHandler, ButtonState>("FriendButtonEvent", FriendButtonEventHandler);
            Messenger.RemoveListener<TextFieldHandler>("FriendTextField", FriendTextFieldEventHandler);            
            Messenger.RemoveListener<ButtonHandler, ButtonState, FriendGroup>("FriendSelectEvent", FriendSelectEventHandler);                        
            Messenger.RemoveListener<ButtonHandler, ButtonState, FriendGroup>("FriendProfileButtonEvent", ProfileButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("FriendProfilePopupButtonEvent", FriendProfilePopupButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("FriendSearchButtonEvent", FriendSearchButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, FriendGroup>("AcceptRequestButtonEvent", AcceptRequestButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, FriendGroup>("RejectRequestButtonEvent", RejectRequestButtonEventHandler);
            Messenger.RemoveListener<TextFieldHandler>("AddFriendTextFieldEvent", AddFriendTextFieldEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("AddFriendSearchButtonEvent", AddFriendSearchButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, FriendGroup>("AddFriendButtonEvent", AddFriendButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState, SportGroup>("ChallengeSportButtonEvent", ChallengeSportButtonEventHandler);
            Messenger.RemoveListener<ButtonHandler, ButtonState>("ChallengeButtonEvent", ChallengeButtonEventHandler);
            #endregion
        }

        // Show challenge menu
        public override void ShowMenu()
        {
            // Base behaviour runs first. The add-friend error is cleared on every show, so a
            // message from an earlier search does not reappear.
            base.ShowMenu();

            // Hide add friend error text
            challengeMenuUIController.SetAddFriendErrorText(string.Empty);
        }

        // Handler for friend button event
        private void FriendButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // The button's GameObject name picks the tab, and a name not listed below is ignored.
            // The tab numbers here are the ones Update and UpdateFriendCallback check.
            if (AcceptInput)
            {
                if (buttonObject.name == "FriendButton")
                {
                    // The tab shows the whole list with an empty search box, so the refresh
                    // stops filtering by the earlier search too.
                    searchFriendText = string.Empty;
                    // Index 0 is the Friends tab. Only this tab and the Requests tab are refreshed
                    // by the timer.
                    challengeMenuUIController.SetFriendTab(0);
                    currActiveTab = 0;
                }                    
                else if (buttonObject.name == "RequestButton")
                {
                    // Index 1 is the Requests tab. Accept and reject result popups appear only
                    // while this tab is active.
                    challengeMenuUIController.SetFriendTab(1);
                    currActiveTab = 1;
                }
                else if (buttonObject.name == "AddButton")
                {
                    // Clears the error before the Add tab is shown, so an old "Name Not Found" is
                    // not visible. Index 2 gets no periodic refresh.
                    challengeMenuUIController.SetAddFriendErrorText(string.Empty);
                    challengeMenuUIController.SetFriendTab(2);
                    currActiveTab = 2;
                }
            }
        }

        // Handler for friend select event
        private void FriendSelectEventHandler(ButtonHandler buttonObject, ButtonState buttonState, FriendGroup friendGroup)
        {
            // Changes only the UI selection. ChallengeButtonEventHandler later reads the chosen
            // friend back as currSelectedFriendID on the UI controller.
            if (AcceptInput)
            {
                challengeMenuUIController.SetSelectedFriend(friendGroup);
            }
        }

        // Handler for friend text field change
        private void FriendTextFieldEventHandler(TextFieldHandler textField)
        {
            if (AcceptInput)
            {
                // Only the text is stored; nothing is filtered until the search button is pressed
                // or the next refresh arrives.
                searchFriendText = textField.Text;
            }
        }

        // Handler for friend search button event
        private void FriendSearchButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // An empty box shows the whole list instead of a search for an empty name. The
                // button passes true to the UI calls, while the periodic refresh passes false for
                // the same lists.
                if(searchFriendText == string.Empty)
                {
                    challengeMenuUIController.SetFriendList(true);
                }
                else
                {
                    challengeMenuUIController.SetSearchFriendList(searchFriendText, true);
                }
            }
        }

        // Handler for profile button event
        private void ProfileButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, FriendGroup friendGroup)
        {
            if (AcceptInput)
            {
                // The popup has an empty message. Its close callback turns main menu input back
                // on, which pairs with the deactivate broadcast at the end of this handler.
                PopupDetail popupDetail = new PopupDetail();

                popupDetail.SetPopupDetail(string.Empty, null,
                    () =>
                    {
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    },
                    PopupEffect.Elastic, PopupEffect.Elastic);

                // The profile shows the record looked up in PlayerData by UserID, not the row's
                // own FriendGroup fields.
                challengeMenuUIController.ShowFriendProfilePopup(popupDetail, PlayerData.GetFriendData(friendGroup.UserID));

                // Remembered so the Block, Unblock and Unfriend buttons inside the popup, and
                // their server callbacks, know which friend they act on.
                currentSelectedFriend = friendGroup;

                // Block main menu input
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            }
        }

        // Handler for friend profile popup button event
        private void FriendProfilePopupButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            // Unlike the other handlers, this one acts only when AcceptInput is false. The profile
            // handler broadcasts DeactivateMainMenuInput as it opens the popup whose buttons raise
            // this event.
            if (!AcceptInput)
            {
                // Handle block button event
                if (buttonObject.name == "BlockButton")
                {
                    // If friend is not blocked, send block friend to server
                    if (!currentSelectedFriend.IsBlocked)
                    {
                        // A request goes out only after the user confirms, through
                        // BlockFriendCallback. The IsBlocked check ignores Block on a friend who
                        // is already blocked.
                        challengeMenuUIController.ShowConfirmation("You are going to block " + currentSelectedFriend.Username + ". Proceed?", "Block", BlockFriendCallback);
                    }
                }
                // Handle unblock button event
                else if (buttonObject.name == "UnblockButton")
                {
                    // If friend is blocked, send unblock friend to server
                    if (currentSelectedFriend.IsBlocked)
                    {
                        // Mirrors the block case: Unblock is ignored unless the friend is
                        // currently blocked, and confirming runs UnblockFriendCallback.
                        challengeMenuUIController.ShowConfirmation("You are going to unblock " + currentSelectedFriend.Username + ". Proceed?", "Unblock", UnblockFriendCallback);
                    }
                }
                // Handle unfriend button event
                else if (buttonObject.name == "UnfriendButton")
                {
                    // Unfriend has no state check and is offered for both blocked and unblocked
                    // friends.
                    challengeMenuUIController.ShowConfirmation("You are going to unfriend " + currentSelectedFriend.Username + ". Proceed?", "Unfriend", RemoveFriendCallback);
                }
            }
        }

        // Block friend callback
        private void BlockFriendCallback()
        {
            // Send block friend request to server
            BsonDocument blockFriendData = new BsonDocument();
            // The request body carries only the friend's UserID. The reply is handled by
            // BlockFriendDataCallback, which hides the loading message shown below.
            blockFriendData["UserID"] = currentSelectedFriend.UserID;
            // The loading broadcast comes after the post, but nothing is shown to the user until
            // the reply arrives, so the order has no visible effect.
            HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/block"), blockFriendData, BlockFriendDataCallback);

            // Show blocking friend loading message
            Messenger.Broadcast<string>("ShowLoadingEvent","Blocking friend...");
        }

        // Unblock friend callback
        private void UnblockFriendCallback()
        {
            // Send unblock friend request to server
            BsonDocument unblockFriendData = new BsonDocument();
            // Same shape as the block request, sent to the unblock endpoint and answered by
            // UnblockFriendDataCallback.
            unblockFriendData["UserID"] = currentSelectedFriend.UserID;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/unblock"), unblockFriendData, UnblockFriendDataCallback);

            // Show unblocking friend loading message
            Messenger.Broadcast<string>("ShowLoadingEvent", "Unblocking friend...");
        }

        // Remove friend callback
        private void RemoveFriendCallback()
        {
            // Send remove friend request to server
            BsonDocument removeFriendData = new BsonDocument();
            // Same shape as the block request, sent to the remove endpoint and answered by
            // RemoveFriendDataCallback.
            removeFriendData["UserID"] = currentSelectedFriend.UserID;
            HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/remove"), removeFriendData, RemoveFriendDataCallback);

            // Show removing friend loading message
            Messenger.Broadcast<string>("ShowLoadingEvent", "Removing friend...");
        }

        // Block friend data response from server
        private void BlockFriendDataCallback(BsonDocument data)
        {
            // If success, mark friend status to blocked and update UI
            if (data["Result"].AsBoolean)
            {
                // Updates both the stored PlayerData record and the remembered FriendGroup. The
                // popup's Block and Unblock checks read IsBlocked from the latter, so a second
                // Block press is then ignored.
                PlayerData.ChangeFriendBlockStatus(currentSelectedFriend.UserID, true);
                currentSelectedFriend.IsBlocked = true;
                // Switches the open popup to its blocked state without closing it, so main menu
                // input stays off until the popup closes.
                challengeMenuUIController.ChangeBlockFriendProfilePopup(true);
            }
            // Failed
            else
            {
                // Every reply is expected to carry a boolean Result field. On failure, the
                // server's ErrorMessage is shown if present, and otherwise the fixed text "Network
                // Error".
                string errorMessage = string.Empty;

                // Get error message if possible
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                // Else, network error
                else
                {
                    errorMessage = "Network Error";
                }

                // Open popup error dialog
                PopupDetail popupDetail = new PopupDetail();

                // Closing the error popup turns main menu input back on, so input is not left
                // blocked after a failed request.
                popupDetail.SetPopupDetail(errorMessage, null, 
                    () =>
                    {
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    }, 
                    PopupEffect.Elastic, PopupEffect.Elastic);

                // The loading message is hidden below in both branches, so it never outlives the
                // reply.
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            // Hide loading message
            Messenger.Broadcast("HideLoadingEvent");
        }

        // Unblock friend data response from server
        private void UnblockFriendDataCallback(BsonDocument data)
        {
            // If success, mark friend status to unblocked and update UI
            if (data["Result"].AsBoolean)
            {
                // The reverse of the block success path: the PlayerData record and the remembered
                // FriendGroup both go back to unblocked, and the popup switches back.
                PlayerData.ChangeFriendBlockStatus(currentSelectedFriend.UserID, false);
                currentSelectedFriend.IsBlocked = false;
                challengeMenuUIController.ChangeBlockFriendProfilePopup(false);
            }            
            // Failed
            else
            {
                // The same error handling as the block reply: the server's ErrorMessage if
                // present, otherwise "Network Error".
                string errorMessage = string.Empty;

                // Get error message if possible
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                // Else, network error
                else
                {
                    errorMessage = "Network Error";
                }

                // Open popup error dialog
                PopupDetail popupDetail = new PopupDetail();

                // The close callback turns main menu input back on, as in the other failure
                // popups.
                popupDetail.SetPopupDetail(errorMessage, null,
                    () =>
                    {
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    },
                    PopupEffect.Elastic, PopupEffect.Elastic);

                // The loading message is hidden right after this in both branches.
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            // Hide loading message
            Messenger.Broadcast("HideLoadingEvent");
        }

        // Remove friend data response from server
        private void RemoveFriendDataCallback(BsonDocument data)
        {
            // If success, hide profile popup and reactivate main menu input
            if (data["Result"].AsBoolean)
            {
                // On success the profile popup is closed here directly, so main menu input has to
                // be turned back on in the next line.
                challengeMenuUIController.HideFriendProfilePopup();
                Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
            }
            // Failed
            else
            {
                // Failure leaves the profile popup open. The error popup's close callback turns
                // main menu input back on.
                string errorMessage = string.Empty;

                // Get error message if possible
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                // Else, network error
                else
                {
                    errorMessage = "Network Error";
                }

                // Open popup error dialog
                PopupDetail popupDetail = new PopupDetail();

                // The same error popup as the block and unblock replies, differing only in the
                // message text.
                popupDetail.SetPopupDetail(errorMessage, null,
                    () =>
                    {
                        Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput");
                    },
                    PopupEffect.Elastic, PopupEffect.Elastic);

                // The loading message is hidden right after this in both branches.
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            // Hide loading message
            Messenger.Broadcast("HideLoadingEvent");
        }

        // Handler for accept request button event
        private void AcceptRequestButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, FriendGroup friendGroup)
        {
            if (AcceptInput)
            {
                // Send accept friend request
                BsonDocument acceptFriendData = new BsonDocument();
                // The request is keyed by the UserID of the request row that was pressed, not by
                // currentSelectedFriend.
                acceptFriendData["UserID"] = friendGroup.UserID;
                // Input stays off until ConfirmFriendCallback runs, so a second click cannot send
                // the same request twice.
                HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/confirm"), acceptFriendData, ConfirmFriendCallback);

                // Broadcast acceptance
                Messenger.Broadcast<string>("ShowLoadingEvent", "Accepting friend request");

                // ConfirmFriendCallback turns input back on when the reply arrives.
                DeactivateInput();
            }
        }

        // Confirm friend callback
        private void ConfirmFriendCallback(BsonDocument data)
        {
            // Acceptance success
            if (data["Result"].AsBoolean)
            {
                // The result is not shown here. It waits in addFriendTextResult until the list
                // refresh started below returns, and UpdateFriendCallback shows it if the Requests
                // tab is active.
                addFriendTextResult = "Friend request accepted";
            }
            // Failed
            else
            {
                // On failure the error text takes the place of the success message and follows the
                // same deferred path.
                addFriendTextResult = data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error";
            }

            // Update friend data from server
            UpdateFriend();

            // Input comes back as soon as the refresh request is sent, before its reply arrives.
            ActivateInput();
        }

        // Handler for reject request button event
        private void RejectRequestButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, FriendGroup friendGroup)
        {
            if (AcceptInput)
            {
                // Send reject friend request
                BsonDocument rejectFriendData = new BsonDocument();
                // Mirrors the accept request: same body, sent to the reject endpoint and answered
                // by RejectFriendCallback.
                rejectFriendData["UserID"] = friendGroup.UserID;
                HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/reject"), rejectFriendData, RejectFriendCallback);

                // Broadcast rejection
                Messenger.Broadcast<string>("ShowLoadingEvent", "Rejecting friend request");

                // RejectFriendCallback turns input back on.
                DeactivateInput();
            }
        }

        // Reject friend callback
        private void RejectFriendCallback(BsonDocument data)
        {
            // Rejection success
            if (data["Result"].AsBoolean)
            {
                // Held for UpdateFriendCallback, like the accept result, and shown only after the
                // refreshed list arrives.
                addFriendTextResult = "Friend request rejected";
            }            
            // Failed
            else
            {
                // The failure text follows the same deferred path as the success message.
                addFriendTextResult = data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error";
            }

            // Update friend data from server
            UpdateFriend();

            // As in the accept path, input returns before the refresh reply arrives.
            ActivateInput();
        }

        // Update friend
        private void UpdateFriend()
        {
            // Get friend from server
            isUpdatingFriend = true;
            // The flag set just before this request makes Update skip its timed refresh until the
            // reply clears it, so at most one list request is open from the timer.
            HttpNetwork.Get(ServerUrls.GetUrl("/api/friend/list"), UpdateFriendCallback);
        }

        // Update friend callback
        private void UpdateFriendCallback(BsonDocument data)
        {
            // If success, setup friend data and update UI
            if (data["Result"].AsBoolean)
            {
                // The flag is cleared only on success. On failure it stays set until the error
                // popup is closed, so the timer cannot start a new request behind the popup.
                isUpdatingFriend = false;

                // PlayerData is refilled before the UI is redrawn, because both list setters read
                // from it.
                PlayerData.SetupFriendData(data);

                // Update current tab
                if (currActiveTab == 0)
                {
                    // Update friend list UI
                    if (searchFriendText == string.Empty)
                    {
                        // A search typed earlier stays applied across refreshes, since
                        // searchFriendText keeps its value until the Friends tab button clears it.
                        challengeMenuUIController.SetFriendList(false);
                    }
                    else
                    {
                        challengeMenuUIController.SetSearchFriendList(searchFriendText, false);
                    }
                }
                else if (currActiveTab == 1)
                {
                    // Hide loading message
                    if (addFriendTextResult != string.Empty)
                    {
                        // The loading message from an accept or reject is hidden here, once the
                        // refreshed list is in. A timed refresh leaves addFriendTextResult empty
                        // and skips this block.
                        Messenger.Broadcast("HideLoadingEvent");

                        // Show add friend result in popup
                        PopupDetail popupDetail = new PopupDetail();

                        // This popup has no close callback, unlike the profile-related popups,
                        // because this path never turned off main menu input.
                        popupDetail.SetPopupDetail(addFriendTextResult, null, null, PopupEffect.Elastic, PopupEffect.Elastic);

                        // The text is cleared right after this, so the result is shown only once.
                        Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);

                        // Reset add friend text result
                        addFriendTextResult = string.Empty;
                    }

                    // Update friend request UI for add friend tab
                    challengeMenuUIController.SetFriendRequestList();
                }
            }
            // Failed
            else
            {
                // Show error message
                PopupDetail popupDetail = new PopupDetail();

                // The error popup's close callback clears the in-progress flag and hides the whole
                // menu. A failed list load therefore closes the menu rather than showing stale
                // data.
                popupDetail.SetPopupDetail(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error", null,
                    () =>
                    {
                        isUpdatingFriend = false;
                        challengeMenuUIController.HideMenu();
                    }, 
                    PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        // Handler for add friend text field change
        private void AddFriendTextFieldEventHandler(TextFieldHandler textField)
        {
            if (AcceptInput)
            {
                // Only stored; AddFriendSearchButtonEventHandler sends it.
                addFriendText = textField.Text;
            }
        }

        // Handler for add friend search button event
        private void AddFriendSearchButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Search if search friend text has content
                if (addFriendText != string.Empty)
                {
                    // The name is escaped with Uri.EscapeDataString and added as a path segment.
                    // For example, "a b" becomes "a%20b", so spaces or slashes cannot change the
                    // route. Pressing search with an empty name does nothing.
                    HttpNetwork.Get(ServerUrls.GetUrl("/api/player/search") + "/" + Uri.EscapeDataString(addFriendText), AddFriendSearchCallback);

                    // Input stays off until AddFriendSearchCallback runs.
                    DeactivateInput();
                }
            }
        }

        // Add friend search callback
        private void AddFriendSearchCallback(BsonDocument data)
        {
            // Succcess
            if (data["Result"].AsBoolean)
            {                
                // On success the response is expected to hold a PlayerList array. An empty array
                // leaves an empty list and shows "Name Not Found", and any match clears that text.
                challengeMenuUIController.SetAddFriendList(data);

                // Show name not found text
                BsonArray playerList = data["PlayerList"].AsBsonArray;
                if(playerList.Count == 0)
                {
                    challengeMenuUIController.SetAddFriendErrorText("Name Not Found");
                }
                else
                {
                    challengeMenuUIController.SetAddFriendErrorText(string.Empty);
                }
            }
            // Failed
            else
            {
                string errorMessage = string.Empty;

                // If got error message
                if(data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                // Else, network error
                else
                {
                    errorMessage = "Network Error";
                }

                // The failed response is still passed to SetAddFriendList before the error text is
                // set.
                challengeMenuUIController.SetAddFriendList(data);
                challengeMenuUIController.SetAddFriendErrorText(errorMessage);
            }

            // Runs in both branches, so input always returns after a search reply.
            ActivateInput();
        }

        // Handler for add friend button event
        private void AddFriendButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, FriendGroup friendGroup)
        {
            if (AcceptInput)
            {
                // Send add friend request
                BsonDocument addFriendData = new BsonDocument();
                // Sends the UserID of the search-result row that was pressed. No list refresh
                // follows; only a popup reports the outcome.
                addFriendData["UserID"] = friendGroup.UserID;
                HttpNetwork.Post(ServerUrls.GetUrl("/api/friend/add"), addFriendData, AddFriendCallback);

                DeactivateInput();
            }
        }

        // Add friend callback
        private void AddFriendCallback(BsonDocument data)
        {
            // If success
            if (data["Result"].AsBoolean)
            {
                PopupDetail popupDetail = new PopupDetail();

                // A popup with no close callback, as this path turns off only this menu's input
                // and ActivateInput restores it below.
                popupDetail.SetPopupDetail("Friend request sent", null, null, PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
            // Failed
            else
            {
                string errorMessage = string.Empty;

                // If got error message
                if (data.Contains("ErrorMessage"))
                {
                    errorMessage = data["ErrorMessage"].AsString;
                }
                // Else, network error
                else
                {
                    errorMessage = "Network Error";
                }

                PopupDetail popupDetail = new PopupDetail();

                // The error text is the server's ErrorMessage if present, otherwise "Network
                // Error".
                popupDetail.SetPopupDetail(errorMessage, null, null, PopupEffect.Elastic, PopupEffect.Elastic);

                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }

            ActivateInput();
        }

        // Handler for challenge sport button event
        private void ChallengeSportButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState, SportGroup sportGroup)
        {
            if (AcceptInput)
            {                
                // Stores the sport's ID for ChallengeButtonEventHandler and marks the pressed
                // button as selected in the UI.
                currSelectedSportChallengeID = sportGroup.SportID;
                challengeMenuUIController.SetSelectedSport(buttonObject.gameObject);
            }
        }

        // Handler for challenge button event
        private void ChallengeButtonEventHandler(ButtonHandler buttonObject, ButtonState buttonState)
        {
            if (AcceptInput)
            {
                // Send challenge friend request
                BsonDocument challengeFriendRequestData = new BsonDocument();
                // The target is the friend highlighted through FriendSelectEventHandler, read back
                // from the UI controller. The sport is currSelectedSportChallengeID, which is
                // still Archery if no sport button was pressed.
                challengeFriendRequestData["TargetID"] = challengeMenuUIController.currSelectedFriendID;
                challengeFriendRequestData["SportID"] = currSelectedSportChallengeID;
                // Unlike the friend requests, this one turns off main menu input instead of
                // calling DeactivateInput.
                HttpNetwork.Post(ServerUrls.GetUrl("/api/challenge/send"), challengeFriendRequestData, ChallengeFriendRequestCallback);

                // Block main menu input
                Messenger.Broadcast<string>("MainMenuEvent", "DeactivateMainMenuInput");
            }
        }

        // Challenge friend request callback
        private void ChallengeFriendRequestCallback(BsonDocument data)
        {
            // Success
            if (data["Result"].AsBoolean)
            {
                // Show wait for opponent panel
                PopupDetail popupDetail = new PopupDetail();
                // The wait panel's close callback turns main menu input back on.
                popupDetail.SetPopupDetail(string.Empty, null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                // The server's ChallengeID is required in a successful reply. It is read as an
                // Int32 both here and for the broadcast below.
                challengeMenuUIController.ShowWaitOpponentPanel(popupDetail, data["ChallengeID"].AsInt32, challengeMenuUIController.currSelectedFriendID);

                // Broadcast challenge data
                BsonDocument challengeData = new BsonDocument();
                // Other listeners receive the challenge through the ChallengeEvent message as a
                // new BsonDocument. It holds the ID, the sport and the username looked up in
                // PlayerData for the target friend.
                challengeData["ChallengeID"] = data["ChallengeID"].AsInt32;
                challengeData["SportID"] = currSelectedSportChallengeID;
                challengeData["ChallengerName"] = PlayerData.GetFriendData(challengeMenuUIController.currSelectedFriendID).Username;
                Messenger.Broadcast<string, BsonDocument>("ChallengeEvent", "Challenge", challengeData);
            }
            // Failed
            else
            {
                // Failure calls ActivateInput at once. The error popup's close callback also turns
                // main menu input back on.
                ActivateInput();

                PopupDetail popupDetail = new PopupDetail();
                popupDetail.SetPopupDetail(data.Contains("ErrorMessage") ? data["ErrorMessage"].AsString : "Network Error", null, () => { Messenger.Broadcast<string>("MainMenuEvent", "ActivateMainMenuInput"); }, PopupEffect.Elastic, PopupEffect.Elastic);
                Messenger.Broadcast<PopupDetail>("ShowPopupEvent", popupDetail);
            }
        }

        // Hide wait opponent panel
        public void HideWaitOpponentPanel()
        {
            // Public pass-through so other code can close the wait panel shown after a challenge
            // is sent.
            challengeMenuUIController.HideWaitOpponentPanel();
        }

        // Update is called once per frame
        void Update()
        {
            if(Input.GetKeyDown(KeyCode.Space))
            {
                Debug.Log(EnumHelper.GetDescriptionValue((PlayerRank)PlayerData.Rank));
            }

            // Update friend if in friend tab, while the menu takes input: a refresh refills the
            // rows in a new order, so an open profile's row would turn into another friend.
            if((currActiveTab == 0 || currActiveTab == 1) && AcceptInput)
            {
                // Time.deltaTime adds up only while the Friends or Requests tab is active and
                // input is accepted. At 60 frames per second that is about 0.0167 per frame, so
                // roughly 300 frames reach the 5 second mark.
                updateFriendListTimer += Time.deltaTime;

                // Time to update friend list
                if(updateFriendListTimer >= 5.0f)
                {
                    // Reset timer
                    updateFriendListTimer = 0.0f;

                    // The timer resets even when a refresh is still running. A tick that finds
                    // isUpdatingFriend set is skipped, and the next attempt comes five seconds
                    // later.
                    if (!isUpdatingFriend)
                    {
                        UpdateFriend();
                    }
                }
            }
        }
    }
}
