namespace EVLAZA.Comms.Messages.Factory
{
    /// <summary>
    /// Builds message frames from raw bytes received from the device.
    /// </summary>
    public interface IMessageFactory
    {
        /// <summary>
        /// Creates <see cref="T:MessageFrame"/> object with sorted parameters.
        /// </summary>
        /// <param name="bytes">Array of bytes.</param>
        /// <param name="index">Index in Array of bytes to start reading from.</param>
        /// <returns><see cref="T:MessageFrame"/></returns>
        MessageFrame createMessage(byte[] bytes, int index);
    }
}
