/*
 * Wraps a System.IO.Ports.SerialPort behind ISerialDevice, building it once with 3000 ms read and
 * write timeouts and 230400 baud. Open must run before any read or write; it clears both buffers
 * after opening and treats an already-open port as success. Every read and write goes through
 * SerialPort.BaseStream in both blocking and async forms. Failures are logged through the shared
 * "Core" logger and then rethrown, so callers still see the original exception. Baud rate can only
 * be changed while the port is closed, while the timeouts can be changed at any time.
 */
using System.IO.Ports;
using EVLAZA.Util.Log;
using EVLAZA.Comms.Channels;

namespace EVLAZA.Comms.Devices.Serial
{
    public class SerialDevice : ISerialDevice
    {
        /// <summary>
        /// One logger instance is shared by every SerialDevice.
        /// </summary>
        protected static ILogger Logger = LogRepository.Instance["Core"];
        private SerialPort SerialPort { get; set; }
        private SerialPortBuilder Builder { get; set; }
        /// <summary>
        /// Returns the name held by the builder, which is the name passed to the constructor.
        /// </summary>
        public String Name 
        { 
            get 
            {
                return Builder.GetPortName();
            }
        }

        public bool IsOpen 
        {
            get
            {
                return SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Only configures the port; nothing is opened here, so IsOpen is false until Open is
        /// called.
        /// </summary>
        public SerialDevice(String portName)
        {
            Builder = new SerialPortBuilder();
            Builder.SetPortName(portName);
            Builder.SetReadTimeout(3000);
            Builder.SetWriteTimeout(3000);
            Builder.SetBaudRate(230400);

            // The port is built once, and later setting changes go straight to this SerialPort
            // rather than through the builder.
            SerialPort = Builder.GetSerialPort();
        }

        /// <summary>
        /// Dispose only closes the port, so an exception from Close, which is rethrown, also
        /// escapes Dispose.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// Closes this COM port
        /// </summary>
        public void Close()
        {
            try
            {
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Close)}:Closing serial port [{SerialPort.PortName}].");
                SerialPort.Close();
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Close)}:Closed serial port [{SerialPort.PortName}].");
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(SerialDevice)}:{nameof(Close)}:Error closing serial port [{SerialPort.PortName}]. Exception: {e.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Opens this COM port
        /// </summary>
        public void Open()
        {
            try
            {
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Open)}:Opening serial port [{SerialPort.PortName}].");
                SerialPort.Open();
                // Drops any bytes left in the driver buffers from before this open, so the first
                // read sees only data that arrives afterwards.
                SerialPort.DiscardInBuffer();
                SerialPort.DiscardOutBuffer();
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Open)}:Opened serial port [{SerialPort.PortName}].");
            }
            catch (System.InvalidOperationException)
            {
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Open)}:Serial port already open [{SerialPort.PortName}]. Nothing to do.");
            }
            catch (Exception e)
            {
                // Any other open failure, such as the port being in use or missing, is logged and
                // passed on to the caller.
                Logger.LogInfo($"{nameof(SerialDevice)}:{nameof(Open)}:Error opening serial port [{SerialPort.PortName}]. Exception: {e.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Reads a single byte from this COM port
        /// </summary>
        public int ReadByte()
        {
            // Returns the byte as a value from 0 to 255; a read that exceeds the read timeout
            // surfaces as the TimeoutException rethrown by Read.
            byte[] buffer = new byte[1];
            Read(buffer, 0, 1);
            return buffer[0];

        }

        /// <summary>
        /// Reads data from this COM port
        /// </summary>
        public int Read(byte[] buffer)
        {
            return Read(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Reads data from this COM port
        /// </summary>
        public int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                // Stream.Read may return fewer bytes than count, as soon as some data is
                // available, so callers needing an exact length must loop on the returned count.
                return SerialPort.BaseStream.Read(buffer, offset, count);
            }
            catch (TimeoutException)
            {
                Logger.LogError("SerialDevice:Read:Timeout.");
                throw;
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(SerialDevice)}:{nameof(Read)}:Exception:{e.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Reads a single byte from this COM port
        /// </summary>
        public async Task<int> ReadByteAsync(CancellationToken cancellationToken)
        {
            // Uses a new one-byte buffer on each call, so concurrent calls do not share storage.
            byte[] _oneByteBuffer = new byte[1];
            await ReadAsync(_oneByteBuffer, 0, 1, cancellationToken);
            return _oneByteBuffer[0];
        }

        /// <summary>
        /// Reads data from this COM port
        /// </summary>
        public async Task<int> ReadAsync(byte[] buffer, CancellationToken cancellationToken)
        {
            return await ReadAsync(buffer, 0, buffer.Length, cancellationToken);
        }

        /// <summary>
        /// Reads data from this COM port
        /// </summary>
        public async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {

            try
            {
                // The cancellation token is passed to BaseStream.ReadAsync, so cancelling ends the
                // wait with an exception that is logged and rethrown.
                return await SerialPort.BaseStream.ReadAsync(buffer, offset, count, cancellationToken);
            }
            catch (TimeoutException)
            {
                Logger.LogError("SerialDevice:ReadAsync:Timeout.");
                throw;
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(SerialDevice)}:{nameof(ReadAsync)}:Exception:{e.ToString()}");
                throw;
            }


        }


        /// <summary>
        /// Write bytes of data to this COM port
        /// </summary>
        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            try
            {
                // A blocking write that cannot finish within the 3000 ms write timeout throws, and
                // the exception is logged and rethrown.
                SerialPort.BaseStream.Write(buffer, offset, count);
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(SerialDevice)}:{nameof(Write)}:Exception:{e.ToString()}");
                throw;
            }
        }

        public async Task WriteAsync(byte[] bytes, CancellationToken cancellationToken)
        {
            await WriteAsync(bytes, 0, bytes.Length, cancellationToken);
        }

        public async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            try
            {
                // Cancellation is handled by BaseStream.WriteAsync through the token, and any
                // resulting exception goes through the same log-and-rethrow path.
                await SerialPort.BaseStream.WriteAsync(buffer, offset, count, cancellationToken);
            }
            catch (Exception e)
            {
                Logger.LogError($"{nameof(SerialDevice)}:{nameof(WriteAsync)}:Exception:{e.ToString()}");
                throw;
            }
        }

        /// <summary>
        /// Baud rate is only allowed to change while the port is closed; calling this on an open
        /// port throws InvalidOperationException and leaves the rate unchanged.
        /// </summary>
        public void SetBaudRate(int baudRate)
        {
            if (SerialPort.IsOpen)
            {
                throw new InvalidOperationException("Port already open");
            }
            SerialPort.BaudRate = baudRate;
        }

        /// <summary>
        /// Timeouts are in milliseconds and, unlike baud rate, are set with no open-state check.
        /// </summary>
        public void SetReadTimeout(int timeout)
        {
            SerialPort.ReadTimeout = timeout;
        }

        public void SetWriteTimeout(int timeout)
        {
            SerialPort.WriteTimeout = timeout;
        }
    }
}
