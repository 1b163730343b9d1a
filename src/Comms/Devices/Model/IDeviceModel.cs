using EVLAZA.Comms.Messages;

namespace EVLAZA.Comms.Devices.Model
{
    /// <summary>
    /// IDeviceModel interface defines methods to communication to a physical device via a IDevice interface
    /// </summary>
    public interface IDeviceModel
    {
        /// <summary>
        /// Returns true if communication with device is open.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Opens the communication to the device.
        /// </summary>
        void Open();

        /// <summary>
        /// Opens the communication to the device without checking device model identifier.
        /// </summary>
        void OpenForced();

        /// <summary>
        /// Closes the communication with the device.
        /// </summary>
        void Close();

        /// <summary>
        /// Reads a message from the device.
        /// </summary>
        /// <returns>A IMessageFrame received as response to a write request message</returns>
        IMessageFrame ReadMessage();

        /// <summary>
        /// Sends a IMessageFrame request to the device. A response may be expected. 
        /// To read the response invoke <see cref="IDeviceModel.ReadMessage()"/> method. 
        /// </summary>
        /// <param name="request">The Message request to be send to the device </param>
        /// <returns>A IMessageFrame received as response to a write request message</returns>
        IMessageFrame WriteMessage(IMessageFrame request);

        /// <summary>
        /// Sends a IMessageFrame request to the device without checking device model identifier. A response may be expected. 
        /// To read the response invoke <see cref="IDeviceModel.ReadMessage()"/> method. 
        /// </summary>
        /// <param name="request">The Message request to be send to the device </param>
        /// <returns>A IMessageFrame received as response to a write request message</returns>
        IMessageFrame WriteMessageForced(IMessageFrame request);

        /// <summary>
        ///  Sets the time limit for a read operation from device.
        /// </summary>
        /// <param name="timeout">The time limit in milliseconds</param>
        void SetReadTimeout(int timeout);

        /// <summary>
        /// Sets the time limit for a write operation to device.
        /// </summary>
        /// <param name="timeout">The time limit in milliseconds</param>
        void SetWriteTimeout(int timeout);
    }
}
