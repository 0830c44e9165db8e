/*
 * Binds a button to one dive computer: Init stores the computer and labels the button with its
 * friendly or model name, and ToggleActive shows or hides a background highlight.
 */
using Assets.Scripts.ManifestParser.Utility;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

public class DCConnectButton : MonoBehaviour
{
    public Button button;
    public DiveComputer dc_info;
    
    public GameObject backgroundImage;

    public void Init(DiveComputer dive_computer)
    {
        dc_info = dive_computer;

        button = GetComponent<Button>();
        var buttonText = GetComponent<MaterialButton>();
        buttonText.textText = dive_computer.FriendlyNameOrModelName();
    }

    public void ToggleActive(bool active)
    {
        backgroundImage.SetActive(active);
    }
}
