using UnityEngine;

namespace Assets.Scripts.DeviceCommunication.Connection.Android
{
    /// <summary>
    /// The Java connector's GATT callback interface, implemented in C# and handed to ConnectBTLE.
    /// </summary>
    public class BluetoothGattCallback : AndroidJavaProxy
    {
        public BluetoothGattCallback() : base("com.tordefen.telrelor.connection.BluetoothGattCallback")
        {
        }
    }
}
