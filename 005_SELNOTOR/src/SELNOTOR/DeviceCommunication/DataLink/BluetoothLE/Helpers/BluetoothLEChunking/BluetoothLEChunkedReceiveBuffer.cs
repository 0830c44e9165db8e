using System.Collections.Generic;

namespace SELNOTOR.DeviceCommunication.DataLink.BluetoothLE.Helpers.BluetoothLEChunking
{
    /// <summary>
    /// Joins packets whose first byte is the total frame count and second the frame number, as
    /// BluetoothLeChunker writes them; Data is empty until Complete is set.
    /// </summary>
    public class BluetoothLEChunkedReceiveBuffer
    {
        public const int HEADER_FRAMES_LENGTH = 2;
        public bool Complete { get; private set; }
        private List<byte> _bt_receiveDataBuffer = new List<byte>();
        public byte[] Data => Complete ? _bt_receiveDataBuffer.ToArray() : new byte[] { };

        public void OnData(byte[] data)
        {
            // Packets shorter than the two header bytes are ignored without changing state.
            if (data == null || data.Length < HEADER_FRAMES_LENGTH)
            {
                return;
            }

            var totalFrames = data[0];
            var thisFrame = data[1];
            var content = new byte[data.Length - 2];
            System.Array.Copy(data, 2, content, 0, data.Length - 2);
            // Frame 0 starts a new message; a single-frame message is complete below.
            if (thisFrame == 0)
            {
                // Discard old buffer
                _bt_receiveDataBuffer = new List<byte>();
                foreach (var content_byte in content)
                {
                    _bt_receiveDataBuffer.Add(content_byte);
                }
            }
            else
            {
                // Later frames are appended in arrival order; nothing checks for gaps, duplicates
                // or reordering.
                if (_bt_receiveDataBuffer != null)
                {
                    foreach (var content_byte in content)
                    {
                        _bt_receiveDataBuffer.Add(content_byte);
                    }
                }
            }

            if (totalFrames == thisFrame + 1)
            {
                Complete = true;
            }
        }
    }
}
