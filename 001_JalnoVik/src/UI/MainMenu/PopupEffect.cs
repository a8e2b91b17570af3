/*
 * Main menu popup effects: None, the default value, or Elastic.
 */
namespace JalnoVik.UI.MainMenu
{
	public enum PopupEffect
	{
		None,
		Elastic
	}
}
