/*
 * Menu view contract with open, close and a query for whether it is open.
 */
namespace Assets.Scripts.UI.GUI.Desktop.HeaderMenu
{
    public interface IMenuView
    {
        void Open();
        void Close();
        bool IsOpen();
    }
}
