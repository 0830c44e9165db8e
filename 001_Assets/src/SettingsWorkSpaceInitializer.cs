/*
 * Calls Settings.Initialize from Awake, when this component's object is first activated.
 */
using UnityEngine;

public class SettingsWorkSpaceInitializer : MonoBehaviour
{
    private void Awake()
    {
        Settings.Initialize();
    }
}
