/*
 * Collects serial port settings through chained setters and turns them into a configured
 * SerialPort on demand. The constructor fills every setting with a default, each Set method
 * overwrites one value and returns the builder so calls can be chained, and GetSerialPort copies
 * the current values onto a new port object. Settings can still be changed after a port is built;
 * they only affect ports built later.
 */
using System.IO.Ports;

namespace EVLAZA.Comms.Channels
{
    class SerialPortBuilder : ISerialPortBuilder
    {
        /// <summary>
        /// The two baud rates a serial channel can switch between. The default baud rate equals the
        /// slower one.
        /// </summary>
        public const int SLOW_BAUD_RATE = 115200;
        public const int FAST_BAUD_RATE = 230400;
        /// <summary>
        /// A timeout of -1 makes SerialPort reads and writes block until they complete.
        /// </summary>
        public const int DEFAULT_READ_TIMEOUT_MS = -1;
        public const int DEFAULT_WRITE_TIMEOUT_MS = -1;
        public const int DEFAULT_BAUD_RATE = 115200;
        /// <summary>
        /// Driver buffer sizes in bytes, applied to each port that GetSerialPort creates.
        /// </summary>
        public const int DEFAULT_READ_BUFFER_SIZE = 10000;
        public const int DEFAULT_WRITE_BUFFER_SIZE = 10000;
        public const int DEFAULT_DATA_BITS = 8;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        /// <summary>
        /// With the value 1, the DataReceived handler fires as soon as a single byte is waiting.
        /// </summary>
        public const int DEFAULT_RECEIVED_BYTES_THRESHOLD = 1;
        public SerialDataReceivedEventHandler DEFAULT_DATA_RECEIVED_HANDLER;

        string PortName { get; set; }
        int BaudRate { get; set; }
        Parity Parity { get; set; }
        int DataBits { get; set; }
        StopBits StopBits { get; set; }
        Handshake Handshake { get; set; }
        int ReadBufferSize { get; set; }
        int WriteBufferSize { get; set; }
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        int ReceivedBytesThreshold { get; set; }
        SerialDataReceivedEventHandler SerialDataReceivedEventHandler { get; set; }

        /// <summary>
        /// Every setting gets a default here, so a caller that only sets a port name still gets a
        /// fully configured port.
        /// </summary>
        public SerialPortBuilder()
        {
            // An empty port name makes GetSerialPort use the parameterless SerialPort constructor
            // and keep its default port name.
            PortName = "";
            ReadTimeout = DEFAULT_READ_TIMEOUT_MS;
            WriteTimeout = DEFAULT_WRITE_TIMEOUT_MS;
            BaudRate = DEFAULT_BAUD_RATE;
            Parity = DEFAULT_PARITY;
            StopBits = DEFAULT_STOP_BITS;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = DEFAULT_HANDSHAKE;
            ReadBufferSize = DEFAULT_READ_BUFFER_SIZE;
            WriteBufferSize = DEFAULT_WRITE_BUFFER_SIZE;
            ReceivedBytesThreshold = DEFAULT_RECEIVED_BYTES_THRESHOLD;
            SerialDataReceivedEventHandler = DEFAULT_DATA_RECEIVED_HANDLER;
        }

        public ISerialPortBuilder SetPortName(string portName)
        {
            PortName = portName;
            return this;
        }

        public ISerialPortBuilder SetBaudRate(int baudRate)
        {
            BaudRate = baudRate;
            return this;
        }

        public ISerialPortBuilder SetParity(Parity parity)
        {
            Parity = parity;
            return this;
        }

        public ISerialPortBuilder SetDataBits(int dataBits)
        {
            DataBits = dataBits;
            return this;
        }

        public ISerialPortBuilder SetStopBits(StopBits stopBits)
        {
            StopBits = stopBits;
            return this;
        }

        public ISerialPortBuilder SetHandshake(Handshake handshake)
        {
            Handshake = handshake;
            return this;
        }

        public ISerialPortBuilder SetReadBufferSize(int readBufferSize)
        {
            ReadBufferSize = readBufferSize;
            return this;
        }

        public ISerialPortBuilder SetWriteBufferSize(int writeBufferSize)
        {
            WriteBufferSize = writeBufferSize;
            return this;
        }

        public ISerialPortBuilder SetWriteTimeout(int writeTimeout)
        {
            WriteTimeout = writeTimeout;
            return this;
        }

        public ISerialPortBuilder SetReadTimeout(int readTimeout)
        {
            ReadTimeout = readTimeout;
            return this;
        }

        public ISerialPortBuilder SetSerialDataReceived(SerialDataReceivedEventHandler handler)
        {
            SerialDataReceivedEventHandler = handler;
            return this;
        }

        public ISerialPortBuilder SetReceivedBytesThreshold(int receivedBytesThreshold)
        {
            ReceivedBytesThreshold = receivedBytesThreshold;
            return this;
        }

        public int GetBaudRate()
        {
            return BaudRate;
        }

        public string GetPortName()
        {
            return PortName;
        }

        /// <summary>
        /// Returns a new, unopened SerialPort on every call; the caller owns it and must open and
        /// close it.
        /// </summary>
        public SerialPort GetSerialPort()
        {
            // A null or empty name both take the parameterless constructor.
            var serialPort = string.IsNullOrEmpty(PortName) ? new SerialPort() : new SerialPort(PortName);
            serialPort.ReadTimeout = ReadTimeout;
            serialPort.WriteTimeout = WriteTimeout;
            serialPort.BaudRate = BaudRate;
            serialPort.Parity = Parity;
            serialPort.StopBits = StopBits;
            serialPort.DataBits = DataBits;
            serialPort.Handshake = Handshake;
            serialPort.ReadBufferSize = ReadBufferSize;
            serialPort.WriteBufferSize = WriteBufferSize;
            // The byte threshold is applied only when a handler is attached, because without a
            // handler it has no effect.
            if (SerialDataReceivedEventHandler != null)
            {
                serialPort.ReceivedBytesThreshold = ReceivedBytesThreshold;
                serialPort.DataReceived += SerialDataReceivedEventHandler;
            }

            return serialPort;
        }
    }
}
