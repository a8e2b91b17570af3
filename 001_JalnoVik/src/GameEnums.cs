/*
 * Shared enumerations for unit and player ranks, resources, sports, book sizes, countries, gym
 * equipment and friend status. Readable labels are attached through System.ComponentModel
 * Description attributes or CustomDescription attributes. Sport, PlayerRank, CountryCode,
 * GymEquipment and FriendStatus pin explicit numbers, while UnitRank, ResourceType and BookSize
 * take their values from declaration order.
 */
using System.ComponentModel;
using CyroNix.Utility;



namespace JalnoVik
{
	/// <summary>
	/// Ranks take implicit values 0 to 7 from E to SSS, so inserting a member shifts every later
	/// value.
	/// </summary>
	public enum UnitRank
	{
		[Description("E")]
		E, 
		[Description("D")]
		D,
		[Description("C")]
		C,
		[Description("B")]
		B,
		[Description("A")]
		A,
		[Description("S")]
		S,
		[Description("SS")]
		SS,
		[Description("SSS")]
		SSS
	}

	public enum ResourceType
	{
		Energy,
		Money,
		Diamond
	}
		
	/// <summary>
	/// Games including Training Archery, Training Badminton, etc.
	/// </summary>
	public enum Sport
	{
		/// <summary>
		/// Null is 0 and each sport sits on a multiple of 10, leaving gaps between members.
		/// </summary>
		Null = 0,
		/// <summary>
		/// Each CustomDescription carries three strings: a readable name, then the sport name with
		/// Competition and Training suffixes, as in Archery, ArcheryCompetition and
		/// ArcheryTraining.
		/// </summary>
		[CustomDescription("Archery", "ArcheryCompetition", "ArcheryTraining")]		Archery = 10,
		[CustomDescription("Badminton", "BadmintonCompetition", "BadmintonTraining")]	Badminton = 20,
		[CustomDescription("Football", "FootballCompetition", "FootballTraining")]		Football = 30,
		[CustomDescription("Pencak Silat", "PencakSilatCompetition", "PencakSilatTraining")]		PencakSilat = 40,
		[CustomDescription("Pole Vault", "PoleVaultCompetition", "PoleVaultTraining")]		PoleVault = 50,
		[CustomDescription("Rowing", "RowingCompetition", "RowingTraining")]			Rowing = 60,
		/// <summary>
		/// The readable name is shortened to Sync Swimming, while the other two strings keep the
		/// full SynchronizeSwimming form.
		/// </summary>
		[CustomDescription("Sync Swimming", "SynchronizeSwimmingCompetition", "SynchronizeSwimmingTraining")]SynchronizeSwimming = 70,
		[CustomDescription("Trampoline", "TrampolineCompetition", "TrampolineTraining")]		Trampoline = 80
	}

	public enum BookSize
	{
		Small, Medium, Large
	}

	/// <summary>
	/// Ranks run from 1 to 22 with no zero member, so a default-initialized PlayerRank holds 0,
	/// which matches no named rank.
	/// </summary>
	public enum PlayerRank
	{
		[Description("Beginner 1")]		Beginner1 = 1,
		[Description("Beginner 2")]		Beginner2 = 2,
		[Description("Beginner 3")]		Beginner3 = 3,
		[Description("Rookie 1")]		Rookie1 = 4,
		[Description("Rookie 2")]		Rookie2 = 5,
		[Description("Rookie 3")]		Rookie3 = 6,
		[Description("Professional 1")]	Professional1 = 7,
		[Description("Professional 2")]	Professional2 = 8,
		[Description("Professional 3")]	Professional3 = 9,
		[Description("Professional 4")]	Professional4 = 10,
		[Description("Professional 5")]	Professional5 = 11,
		[Description("Elite 1")]		Elite1 = 12,
		[Description("Elite 2")]		Elite2 = 13,
		[Description("Elite 3")]		Elite3 = 14,
		[Description("Elite 4")]		Elite4 = 15,
		[Description("Elite 5")]		Elite5 = 16,
		[Description("Master 1")]		Master1 = 17,
		[Description("Master 2")]		Master2 = 18,
		[Description("Master 3")]		Master3 = 19,
		[Description("Master 4")]		Master4 = 20,
		[Description("Master 5")]		Master5 = 21,
		[Description("Legendary")]		Legendary = 22
	}

	/// <summary>
	/// Codes run from 0 to 44 without gaps, and a Description appears only where the readable name
	/// has spaces or differs from the identifier, as with DPRKorea.
	/// </summary>
	public enum CountryCode
	{
		[Description("The Maldives")]
		TheMaldives = 0,
		[Description("Timor Leste")]
		TimorLeste = 1,
		Bhutan = 2,
		Palestine = 3,
		Yemen = 4,
		Oman = 5,
		[Description("Brunei Darussalam")]
		BruneiDarussalam = 6,
		Syria = 7,
		Nepal = 8,
		Lebanon = 9,
		Afghanistan = 10,
		Laos = 11,
		Bangladesh = 12,
		Turkmenistan = 13,
		Jordan = 14,
		Kyrgyzstan = 15,
		Macau = 16,
		Cambodia = 17,
		[Description("Sri Lanka")]
		SriLanka = 18,
		[Description("United Arab Emirates")]
		UnitedArabEmirates = 19,
		Iraq = 20,
		Tajikistan = 21,
		Pakistan = 22,
		Philippines = 23,
		Vietnam = 24,
		Myanmar = 25,
		[Description("Saudi Arabia")]
		SaudiArabia = 26,
		Kuwait = 27,
		Indonesia = 28,
		Mongolia = 29,
		Singapore = 30,
		Malaysia = 31,
		[Description("Hong Kong")]
		HongKong = 32,
		Bahrain = 33,
		Uzbekistan = 34,
		Qatar = 35,
		[Description("Chinese Taipei")]
		ChineseTaipei = 36,
		India = 37,
		[Description("DPR Korea")]
		DPRKorea = 38,
		Thailand = 39,
		Iran = 40,
		Kazakhstan = 41,
		Japan = 42,
		[Description("Republic of Korea")]
		RepublicOfKorea = 43,
		China = 44
	}

	/// <summary>
	/// As in Sport, Null is 0 and equipment sits on multiples of 10, but each CustomDescription
	/// holds a single string.
	/// </summary>
	public enum GymEquipment
	{
		Null = 0,
		[CustomDescription("Dip Station")] DipStation = 10,
		[CustomDescription("Treadmill")] Treadmill = 20,
		[CustomDescription("Jump Rope")] JumpRope = 30,
		[CustomDescription("Punching Bag")] PunchingBag = 40,
		[CustomDescription("Dumbell")] Dumbell = 50,
		[CustomDescription("Mini Trampoline")] MiniTrampoline = 60,
		[CustomDescription("Grip Strengthener")] GripStrengthener = 70
	}

	/// <summary>
	/// FriendData.UserStatus values, in the order Friend.SortFriendList lists friends.
	/// </summary>
	public enum FriendStatus
	{
		/// <summary>
		/// ONLINE is 0, so a default FriendStatus value reads as online.
		/// </summary>
		ONLINE = 0,
		BUSY = 1,
		OFFLINE = 2
	}
}
