using System;
using System.Threading;
using System.Threading.Tasks;

namespace EVLAZA.Comms.Devices
{
    /// <summary>
    /// IDevice interface repreents the comunications channel to connect to a physical device
    /// </summary>
    public interface IDevice
    {
        /// <summary>
        /// Gets the device name
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets if the device is Open
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Closes the device
        /// </summary>
        void Close();

        /// <summary>
        /// Opens the device
        /// </summary>
        void Open();

        /// <summary>
        /// Reads one byte from the device's byte buffer, blocking until a byte is available.
        /// </summary>
        /// <returns>
        /// Byte read from the device's buffer.
        /// </returns>
        /// <exception cref="T:System.IO.IOException">
        /// An I/O error has occurred.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The port is closed.
        /// </exception>
        /// <exception cref="T:System.TimeoutException">
        /// The operation did not complete before the timeout period has expired. -or-
        /// No byte was read. 
        /// </exception>
        int ReadByte();
        
        /// <summary>
        /// Reads a number of bytes from the device's buffer, blocking until bytes are available.
        /// </summary>
        /// <param name="buffer">Buffer where bytes are out.</param>
        /// <param name="offset">Offset in the buffer where writing starts.</param>
        /// <param name="count">Number of bytes to read.</param>
        /// <returns>
        /// The number of bytes read.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// The buffer is <see langword="null" />.
        /// </exception>
        /// <exception cref="T:System.IO.IOException">
        /// An I/O error has occurred.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The port is closed.
        /// </exception>
        /// <exception cref="T:System.TimeoutException">
        /// The operation did not complete before the timeout period has expired. -or-
        /// No byte was read. 
        /// </exception>
        int Read(byte[] buffer, int offset, int count);

        /// <summary>
        /// Reads a number of bytes from the device's buffer, blocking until bytes are available.
        /// </summary>
        /// <param name="buffer">Buffer where read bytes are out.</param>
        /// <returns>
        /// The number of bytes read.
        /// </returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// The buffer is <see langword="null" />.
        /// </exception>
        /// <exception cref="T:System.IO.IOException">
        /// An I/O error has occurred.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The port is closed.
        /// </exception>
        /// <exception cref="T:System.TimeoutException">
        /// The operation did not complete before the timeout period has expired. -or-
        /// No byte was read by if buffer.length > 0. 
        /// </exception>
        int Read(byte[] buffer);


        /// <summary>
        /// Asynchronous counterparts of ReadByte and Read; the token cancels the pending read.
        /// </summary>
        Task<int> ReadByteAsync(CancellationToken cancellationToken);
        Task<int> ReadAsync(byte[] buffer, CancellationToken cancellationToken);
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        /// <summary>
        /// Writes bytes to device.
        /// </summary>
        /// <param name="bytes">bytes to write to device</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The buffer is <see langword="null" />.
        /// </exception>
        /// <exception cref="T:System.IO.IOException">
        /// An I/O error has occurred.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The port is closed.
        /// </exception>
        void Write(byte[] bytes);

        /// <summary>
        /// Writes bytes[offset: offset + lenght - 1] to device
        /// </summary>
        /// <param name="bytes">bytes to write to device</param>
        /// <param name="offset">Offset of the first byte to write</param>
        /// <param name="length">Number of bytes to write</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// The buffer is <see langword="null" />.
        /// </exception>
        /// <exception cref="T:System.IO.IOException">
        /// An I/O error has occurred.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The port is closed.
        /// </exception>
        void Write(byte[] bytes, int offset, int length);

        /// <summary>
        /// Writes bytes to device.
        /// </summary>
        /// <param name="bytes">bytes to write to device</param>
        /// <param name="cancellationToken">Token to cancel the write</param>
        Task WriteAsync(byte[] bytes, CancellationToken cancellationToken);
        /// <summary>
        /// Writes bytes[offset .. offset + length - 1] without blocking the caller.
        /// </summary>
        Task WriteAsync(byte[] bytes, int offset, int length, CancellationToken cancellationToken);

        /// <summary>
        /// Sets the read timeout of this device
        /// </summary>
        /// <param name="timeout">The timout value in milliseconds</param>
        void SetReadTimeout(int timeout);

        /// <summary>
        /// Sets the write timeout of this device
        /// </summary>
        /// <param name="timeout">The timout value in milliseconds</param>
        void SetWriteTimeout(int timeout);

    }
}
