/*
 * Minimal mobile window contract with only open and close operations.
 */
namespace Assets.Scripts.UI.GUI.Mobile
{
	public interface IMobileWindow
	{
		void Open();
		void Close();
	}
}
