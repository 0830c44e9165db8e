namespace TELRELOR_Console
{
    /// <summary>
    /// Plain record; nothing here limits ConnectionType or DeviceId values.
    /// </summary>
    class ConnectedComputer
    {
        public int ConnectionType { get; set; } // Tipo de conexão: 0 - TCP, 1 - Bluetooth
        public string DeviceId { get; set; } // ID do dispositivo conectado (IP:Porta)
    }
}
