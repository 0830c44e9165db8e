using UnityEngine;

/// <summary>
/// The id is the device identifier followed directly by the username, with no separator.
/// </summary>
public class awsTester : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    private void Awake()
    {
    }

    // Update is called once per frame
    void Update () {
		
	}

    private string getDeviceId(string username)
    {
        return Settings.DeviceUniqueIdentifier + username;
    }
}
