/*
 * Collects the relative paths of the game server's HTTP API, grouped by feature, and resolves any
 * of them into a full URL. Callers pass one of these constants to GetUrl and post to the result,
 * as QRSceneScript does with CheckQRCard and RegisterQRCard. Every path here starts with /api, so
 * resolution keeps only the scheme, host and port of the configured server address and replaces
 * whatever path that address has.
 */
using System;

namespace Assets.Script.JalnoVik
{
	/// <summary>
	/// These are compile-time constants, so referencing code embeds their values, and changing a
	/// path needs the calling assemblies rebuilt.
	/// </summary>
	public static class ServerUrls
	{
		#region Account
		public const string RegisterUser = "/api/account/register";

		public const string Login = "/api/account/login";

		public const string LinkAccount = "/api/account/link";

		public const string MergeAccount = "/api/account/merge";

		public const string SearchPlayer = "/api/player/search";
		#endregion Account

		#region Conquest
		public const string ConquestData = "/api/conquest/data";

		public const string ParticipateConquest = "/api/conquest/participate";

		public const string ParticipateConquestAuto = "/api/conquest/participate-auto";

		public const string GetBestParticipant = "/api/conquest/best-participant";

		public const string CompleteConquest = "/api/conquest/complete-conquest";

		public const string ClaimConquestReward = "/api/conquest/claim-reward";
		#endregion Conquest

		#region Tournament
		public const string TournamentData = "/api/tournament/data";

		public const string TournamentRoomData = "/api/tournament/room-data";

		public const string JoinTournament = "/api/tournament/join";

		public const string ParticipateTournament = "/api/tournament/participate";

		public const string CompleteTournament = "/api/tournament/complete";

		public const string TournamentResult = "/api/tournament/result";
		#endregion Tournament

		#region Training
		public const string ParticipateTraining = "/api/training/participate";

		public const string CompleteTraining = "/api/training/complete";

		public const string ParticipateTrainingAuto = "/api/training/participate-auto";
		#endregion Training

		#region Friend
		/// <summary>
		/// Despite its name, this constant points at the friend list path.
		/// </summary>
		public const string UpdateFriend = "/api/friend/list";

		public const string AddFriend = "/api/friend/add";

		public const string ConfirmFriend = "/api/friend/confirm";

		public const string RejectFriend = "/api/friend/reject";

		public const string BlockFriend = "/api/friend/block";

		public const string UnblockFriend = "/api/friend/unblock";

		public const string RemoveFriend = "/api/friend/remove";
		#endregion Friend

		#region Challenge
		public const string Challenge = "/api/challenge/send";

		public const string CancelChallenge = "/api/challenge/cancel";

		public const string AcceptChallenge = "/api/challenge/accept";

		public const string RejectChallenge = "/api/challenge/reject";

		public const string SubmitChallengeScore = "/api/challenge/submit-score";

		public const string CheckChallenge = "/api/challenge/check";

		public const string CheckChallengeStatus = "/api/challenge/check-status";

		public const string CheckChallengeScore = "/api/challenge/check-score";
		#endregion Challenge

		#region Avatar
		/// <summary>
		/// A bare resource path with no action segment, unlike the other paths here.
		/// </summary>
		public const string AvatarManage = "/api/avatar";
		#endregion Avatar

		#region Store
		public const string ResourceStoreData = "/api/store/resource-data";

		public const string AvatarStoreData = "/api/store/avatar-data";

		public const string BuyAvatar = "/api/store/buy-avatar";

		public const string BuyAvatarSet = "/api/store/buy-avatar-set";

		public const string BuyMoney = "/api/store/buy-money";

		public const string BuyDiamond = "/api/store/buy-diamond";

		public const string BuyEnergy = "/api/store/buy-energy";

		public const string Gacha = "/api/store/gacha";

		public const string DailyGacha = "/api/store/daily-gacha";
		#endregion Store

		#region Unit
		public const string AssignUnit = "/api/unit/assign";

		public const string PromoteUnit = "/api/unit/promote";

		public const string RetireUnit = "/api/unit/retire";

		public const string UseExpBook = "/api/unit/use-exp-book";
		#endregion Unit

		#region DailyLogin
		/// <summary>
		/// The claim path below extends this one with /claim.
		/// </summary>
		public const string DailyLoginData = "/api/daily-login";

		public const string ClaimDailyLoginReward = "/api/daily-login/claim";
		#endregion DailyLogin

		#region Gym
		public const string UpgradeGym = "/api/gym/upgrade";

		public const string TrainGym = "/api/gym/train";

		public const string CompleteTrainGym = "/api/gym/train-complete";

		public const string ForceCompleteTrainGym = "/api/gym/train-complete-force";
		#endregion Gym

		#region Mail
		public const string CheckMail = "/api/mail/check";

		public const string ClaimMail = "/api/mail/claim";

		public const string ClaimAllMail = "/api/mail/claim-all";
		#endregion Mail

		#region QRCard
		public const string CheckQRCard = "/api/qr-card/check";

		public const string RegisterQRCard = "/api/qr-card/register";
		#endregion QRCard

		#region Leaderboard
		/// <summary>
		/// Both leaderboard paths sit under the tournament segment rather than a leaderboard
		/// segment of their own.
		/// </summary>
		public const string GetLeaderboard = "/api/tournament/leaderboard";

		public const string GetTORMENEXLeaderboard = "/api/tournament/leaderboard/tormenex";
		#endregion Leaderboard

		#region Trophy
		public const string ClaimTrophy = "/api/trophy/claim";

		public const string EquipTrophy = "/api/trophy/equip";
		#endregion

		public const string GetNews = "/api/news";

		public const string UseItem = "/api/item/use";

		/// <summary>
		/// Builds the absolute URL by System.Uri resolution, with gameServerAddress as the base and
		/// command as the relative part. Because each constant here begins with a slash, a base
		/// whose path is /game/ still yields the host followed by /api/news for GetNews. The Uri
		/// constructor throws if the address is null or not an absolute URI, so gameServerAddress
		/// must hold one whenever this runs.
		/// </summary>
		public static string GetUrl(string command)
		{
			return new Uri(new Uri(CyroNix.ApplicationData.ApplicationConfigurationObject.applicationConfiguration.gameServerAddress), command).ToString();
		}
	}
}
