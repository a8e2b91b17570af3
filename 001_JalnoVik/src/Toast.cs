namespace JalnoVik
{
	/// <summary>
	/// A short message the device shows over the game for a moment. The device here is the
	/// console, so the message is printed there as "[toast] message".
	/// </summary>
	public static class Toast
	{
		/// <summary>
		/// isLong picks the device's long display time instead of the short one; a printed line
		/// has no display time, so it only matters on a real device.
		/// </summary>
		public static void Show(string message, bool isLong)
		{
			System.Console.WriteLine("[toast] " + message);
		}
	}
}
