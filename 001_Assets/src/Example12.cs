using UnityEngine;
using UnityEngine.UI;
using MaterialUI;

public class Example12 : MonoBehaviour
{
    private readonly Color[] m_BarColors = new Color[3] { MaterialColor.teal500, Color.white, MaterialColor.grey800 };

    [SerializeField]
    private MaterialAppBar m_MaterialAppBar;  // Reference to the app bar in the scene

    // Changes the color of the app bar and its icons/text
    public void ChangeBarColor(int i)
    {
        // If the button's index is the same as the amount of bar colours in the array
        // then make the bar color transparent. Otherwise set the bar color to its corresponding bar color in the array
        Color newBarColor = i < m_BarColors.Length ? m_BarColors[i] : m_MaterialAppBar.panelGraphic.color.WithAlpha(0f);

        // Change the app bar's color
        m_MaterialAppBar.SetPanelColor(newBarColor, animate: true);

        // Set the color of the icons and text of the app bar based on the color of the bar
        m_MaterialAppBar.SetButtonsGraphicColors(newBarColor.LightOrDarkElements() ? MaterialColor.iconLight : MaterialColor.iconDark, MaterialAppBar.ButtonElement.Icon, animate: true);
        m_MaterialAppBar.SetTitleTextColor(newBarColor.LightOrDarkElements() ? MaterialColor.textLight : MaterialColor.textDark, animate: true);
    }
}
