namespace EVLAZA.Comms.Devices.Serial
{
    /// <summary>
    /// ISerialDevice interface repreents the comunications channel to connect to serial physical device
    /// </summary>
    public interface ISerialDevice : IDevice
    {
        /// <summary>
        /// Sets the serial device baud rate
        /// </summary>
        /// <param name="baudRate">The baud rate value</param>
        void SetBaudRate(int baudRate);
    }
}
