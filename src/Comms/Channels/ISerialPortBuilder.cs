using System.IO.Ports;

namespace EVLAZA.Comms.Channels
{
    /// <summary>
    /// Fluent configuration for a SerialPort; every setter returns the builder so calls can be
    /// chained before GetSerialPort.
    /// </summary>
    interface ISerialPortBuilder
    {
        /// <summary>
        /// Sets the serial port name
        /// </summary>
        /// <param name="portName">The serial port name i.e. COM1</param>
        ISerialPortBuilder SetPortName(string portName);

        /// <summary>
        /// Sets the baud rate
        /// </summary>
        /// <param name="baudRate">The baud rate</param>
        ISerialPortBuilder SetBaudRate(int baudRate);

        /// <summary>
        /// sets the parity bits
        /// </summary>
        /// <param name="parity">The parity bits value</param>
        ISerialPortBuilder SetParity(Parity parity);

        /// <summary>
        /// Sets the number of data bits
        /// </summary>
        /// <param name="dataBits">The number of data bits</param>
        ISerialPortBuilder SetDataBits(int dataBits);

        /// <summary>
        /// Sets the number of stop bits
        /// </summary>
        /// <param name="stopBits">The number of stop bits</param>
        ISerialPortBuilder SetStopBits(StopBits stopBits);

        /// <summary>
        /// Sets the handshake mode
        /// </summary>
        /// <param name="handshake">The handshake mode</param>
        ISerialPortBuilder SetHandshake(Handshake handshake);

        /// <summary>
        /// Sets the read buffer size
        /// </summary>
        /// <param name="readBufferSize">The read buffer size in number of bytes</param>
        ISerialPortBuilder SetReadBufferSize(int readBufferSize);

        /// <summary>
        /// Sets the write buffer size 
        /// </summary>
        /// <param name="writeBufferSize">The write buffer size in number of bytes</param>
        ISerialPortBuilder SetWriteBufferSize(int writeBufferSize);

        /// <summary>
        /// Sets the read timeout
        /// </summary>
        /// <param name="readTimeout">The read timeout in milliseconds. If <c>-1</c>, the port blocks until read. If<c>0</c>
        /// the port works in non blocking mode and reads whatever is available</param>
        ISerialPortBuilder SetReadTimeout(int readTimeout);

        /// <summary>
        /// Sets the write timeout 
        /// </summary>
        /// <param name="writeTimeout">The write timeout in milliseconds. If <c>-1</c>, port blocks until it can write, if<c>0</c>
        /// port does not block and if no write is successfull it fails.</param>
        ISerialPortBuilder SetWriteTimeout(int writeTimeout);

        /// <summary>
        /// Sets the serial data received event handler.
        /// </summary>
        /// <remarks>
        /// <para>When a handler is set, the port is configured with the threshold given by
        /// <see cref="SetReceivedBytesThreshold"/> and the handler is attached as follows: <c>serialPort.DataReceived += handler;</c></para>
        /// </remarks>
        /// <param name="handler">The handler to attach</param>
        ISerialPortBuilder SetSerialDataReceived(SerialDataReceivedEventHandler handler);

        /// <summary>
        /// Sets the number of bytes necessary to fire. 
        /// </summary>
        /// <param name="receivedBytesThreshold">The number of bytes necessary to fire the handler. The default value is <c>1</c></param>
        ISerialPortBuilder SetReceivedBytesThreshold(int receivedBytesThreshold);

        int GetBaudRate();
        string GetPortName();
        /// <summary>
        /// Builds a new SerialPort from the current settings; the port is not opened.
        /// </summary>
        SerialPort GetSerialPort();
    }
}
