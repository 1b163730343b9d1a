/*
 * Connects to a device over a serial port and plugs into the base channel class through overridden
 * open, close, initialize, read and write members. Open builds a new port from the builder under
 * the base class mutex. On a reconnect it reuses the last baud rate that carried a frame.
 * Initialize then probes the device with an info request; on a first connection it retries once at
 * the other baud rate before cancelling. Reads run on a worker thread until the full count arrives
 * or the token is cancelled, and writes are serialized by a lock. Channels compare equal by device
 * id, which is the port name.
 */
using EVLAZA.Comms.Messages.Sys;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace EVLAZA.Comms.Channels
{
    /// <summary>
    /// DeviceChannel implementation for Serial Ports
    /// </summary>
    public class SerialPortDeviceChannel : AbstractDeviceChannel
    {
        /// <summary>
        /// Holds the port settings; each Open that needs a port asks it for a new SerialPort
        /// instance.
        /// </summary>
        private ISerialPortBuilder Builder { get; set; }
        private SerialPort SerialPort { get; set; }

        /// <summary>
        /// These record that at least one frame has arrived and at which baud rate. Open uses them
        /// to reopen at a known working rate, and Initialize uses the flag to decide whether baud
        /// switching is still allowed.
        /// </summary>
        private bool PreviousConnected { get; set; }
        private int PreviousBaudRate { get; set; }

        private object ReadLock { get; set; } = new object();

        /// <summary>
        /// Serializes Write so the bytes of two frames sent from different threads do not
        /// interleave on the line.
        /// </summary>
        private object WriteLock { get; set; } = new object();


        /// <summary>
        /// Create a SerialPortDeviceChannel from portName
        /// </summary>
        /// <param name="portName"></param>
        public SerialPortDeviceChannel(String portName)
        {
            DeviceId = portName;
            Builder = new SerialPortBuilder();
            // A 350 ms read timeout makes each blocking read return regularly, so Read can check
            // for cancellation instead of waiting forever.
            Builder.SetReadTimeout(350);
            Builder.SetPortName(portName);
            // The channel starts at 230400; Initialize can fall back to 115200 if the device does
            // not answer.
            Builder.SetBaudRate(SerialPortBuilder.FAST_BAUD_RATE);
            DeviceStatus = DeviceStatus.UNKNOWN;
        }

        /// <summary>
        /// Toggles the rate on the given port: 230400 becomes 115200, and any other rate becomes
        /// 230400.
        /// </summary>
        private void SwitchBaudRate(SerialPort serialPort)
        {
            if (serialPort.BaudRate == SerialPortBuilder.FAST_BAUD_RATE)
            {
                serialPort.BaudRate = SerialPortBuilder.SLOW_BAUD_RATE;
            }
            else
            {
                serialPort.BaudRate = SerialPortBuilder.FAST_BAUD_RATE;
            }
        }

        /// <inherit-doc/>
        public override void Initialize(CancellationTokenSource tokenSource)
        {
            CancellationToken token = tokenSource.Token;

            Logger.LogInfo("{0}:{1}:Device channel opened [{2}]. Requesting data.",
                nameof(SerialPortDeviceChannel), nameof(Initialize), SerialPort.PortName);

            // Request ecu info to check connection

            var frame = SendMessage(new GetPDMInfoRequest());

            // The cancellation check after each step stops the probe with
            // OperationCanceledException as soon as the token source is cancelled.
            token.ThrowIfCancellationRequested();

            Logger.LogInfo("{0}:{1}:Device channel opened [{2}]. Info Request message sent.",
                nameof(SerialPortDeviceChannel), nameof(Initialize), SerialPort.PortName);

            // Waits up to 1000 ms. The result is then judged by frame.Response, which is still
            // null after a timeout and is also set to null when the reply does not match the
            // request.
            frame.AwaitResponse(1000);
            token.ThrowIfCancellationRequested();

            // Baud switching is tried only while no frame has ever been received. Once a working
            // rate is known, a missing reply is treated as a lost connection.
            if (!PreviousConnected)
            {
                if (frame.Response == null)
                {
                    Logger.LogInfo("{0}:{1}:First GetECUInfo request has no response.",
                     nameof(SerialPortDeviceChannel), nameof(Initialize));

                    // Wakes any thread waiting on the frame held in CurrentFrameToSend, so it
                    // stops waiting before the next request goes out.
                    CurrentFrameToSend?.WakeAll();

                    token.ThrowIfCancellationRequested();

                    Logger.LogInfo("{0}:{1}:Switching BaudRate.",
                        nameof(SerialPortDeviceChannel), nameof(Initialize));

                    // Changes the rate of the open port in place. For example, a port at 230400 is
                    // retried at 115200.
                    SwitchBaudRate(SerialPort);

                    Logger.LogInfo("{0}:{1}:BaudRate switched. Requesting data again.",
                        nameof(SerialPortDeviceChannel), nameof(Initialize));

                    frame = SendMessage(new GetPDMInfoRequest());

                    token.ThrowIfCancellationRequested();

                    frame.AwaitResponse(1000);
                    token.ThrowIfCancellationRequested();

                    if (frame.Response == null)
                    {
                        CurrentFrameToSend?.WakeAll();

                        token.ThrowIfCancellationRequested();

                        Logger.LogInfo("{0}:{1}:Second GetECUInfo request has no response.",
                            nameof(SerialPortDeviceChannel), nameof(Initialize));

                        // Cancelling the shared source lets every holder of its token see the
                        // failure. The following check then ends Initialize with
                        // OperationCanceledException.
                        tokenSource.Cancel();

                        token.ThrowIfCancellationRequested();
                    }
                }
            }
            else
            {
                // On a reconnect there is no baud retry: one unanswered info request cancels the
                // connection.
                if (frame.Response == null)
                {
                    CurrentFrameToSend?.WakeAll();

                    token.ThrowIfCancellationRequested();

                    Logger.LogInfo("{0}:{1}:GetECUInfo request has no response.",
                        nameof(SerialPortDeviceChannel), nameof(Initialize));

                    tokenSource.Cancel();

                    token.ThrowIfCancellationRequested();
                }
            }
        }

        /// <inherit-doc/>
        public override void Close()
        {
            try
            {
                MutexWait("Close");

                Logger.LogInfo("{0}:{1}:Closing serial port [{2}].",
                    nameof(SerialPortDeviceChannel), nameof(Close), Builder.GetPortName());

                SerialPort?.Close();

                Logger.LogInfo("{0}:{1}:Closed serial port [{2}].",
                    nameof(SerialPortDeviceChannel), nameof(Close), Builder.GetPortName());
            }
            catch (Exception e)
            {
                Logger.LogInfo("{0}:{1}:Error closing serial port [{2}]. {3}",
                    nameof(SerialPortDeviceChannel), nameof(Close), Builder.GetPortName(), e.ToString());
            }
            finally
            {
                // The mutex is released and the CLOSED status is raised in finally, so both happen
                // even when closing the port throws.
                MutexRelease("Close");
                OnDeviceChannelStatusChanged(DeviceStatus.CLOSED);
            }
        }

        /// <inherit-doc/>
        public override void Open()
        {
            try
            {
                MutexWait("Open");

                // A reconnect count of zero means a fresh connection. Forgetting the previous rate
                // makes the port start at the builder's 230400.
                if (ReconnectCount == 0)
                {
                    PreviousConnected = false;
                }

                // When the port is already open, Open does nothing beyond taking and releasing the
                // mutex.
                if (SerialPort == null || !SerialPort.IsOpen)
                {
                    Logger.LogInfo("{0}:{1}:Opening serial port [{2}].",
                        nameof(SerialPortDeviceChannel), nameof(Open), Builder.GetPortName());

                    SerialPort = Builder.GetSerialPort();

                    if (PreviousConnected)
                    {
                        // For example, if the device last answered at 115200, a reconnect opens
                        // directly at 115200 instead of 230400.
                        SerialPort.BaudRate = PreviousBaudRate;
                    }

                    try
                    {
                        SerialPort.Open();

                        // OPENED is raised only after the port actually opened.
                        OnDeviceChannelStatusChanged(DeviceStatus.OPENED);

                        // Discards leftover bytes in both directions so the first frame read or
                        // written starts clean.
                        SerialPort.DiscardOutBuffer();
                        SerialPort.DiscardInBuffer();
                    }
                    catch (Exception e)
                    {
                        // An open failure is logged and not rethrown. No OPENED status is raised,
                        // and SerialPort keeps the unopened port object.
                        AppLogger.LogInformation("Couldn't open serial port: " + e?.ToString());
                    }
                }
            }
            finally
            {
                MutexRelease("Open");
            }
        }



        protected override void OnMessageFrameReceived(ushort crc, Messages.MessageFrame frame)
        {
            // Every received frame records the current baud rate as the working one and raises
            // CONNECTED before the base class processes the frame.
            PreviousConnected = true;
            PreviousBaudRate = SerialPort.BaudRate; //Remember latest valid baudrate. 

            OnDeviceChannelStatusChanged(DeviceStatus.CONNECTED);

            base.OnMessageFrameReceived(crc, frame);
        }

        /// <summary>
        /// Blocks until exactly count bytes are stored at buffer[offset..]. For example, with count
        /// 10, a first read of 4 bytes leads to a second read of 6 bytes at offset + 4.
        /// </summary>
        private int Read(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            var n = 0;
            var offsetOut = 0;
            do
            {
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    n = SerialPort.Read(buffer, offset + offsetOut, count - offsetOut);

                    cancellationToken.ThrowIfCancellationRequested();

                    if (n > 0)
                    {
                        offsetOut += n;
                    }
                    else
                    {
                        // Mono returns 0 instead of waiting once the other end of the port is gone.
                        throw new IOException("Serial port closed by the device.");
                    }
                }
                catch (TimeoutException)
                {
                    // A read timeout is not an error here. After the cancellation check the loop
                    // reads again, so only cancellation, a zero-byte read or another exception
                    // ends the wait early.
                    cancellationToken.ThrowIfCancellationRequested();
                }
            } while (offsetOut != count);

            cancellationToken.ThrowIfCancellationRequested();

            // At loop exit offsetOut equals count, so count is the number of bytes read.
            return count;
        }

        /// <summary>
        /// Runs the blocking Read on a thread-pool thread. An exception is caught inside the task
        /// and thrown again after the await, so the caller gets the original exception, such as
        /// OperationCanceledException, instead of the -1 placeholder.
        /// </summary>
        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            Exception exception = null;

            var readTask = Task.Run(() =>
            {
                try
                {
                    return Read(buffer, offset, count, cancellationToken);
                }
                catch (Exception e)
                {
                    exception = e;
                }

                return -1;
            });

            int bytesRead = await readTask;
            if (exception != null)
            {
                throw exception;
            }

            return bytesRead;
        }

        public override async Task<byte> ReadByteAsync(CancellationToken cancellationToken)
        {
            // A new one-byte buffer is used on each call, so concurrent callers do not share
            // storage.
            byte[] _oneByteBuffer = new byte[1];
            await ReadAsync(_oneByteBuffer, 0, 1, cancellationToken);
            return _oneByteBuffer[0];
        }

        public override void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            lock (WriteLock)
            {
                try
                {
                    // When the port is closed, Write logs an error and returns without writing and
                    // without throwing.
                    if (SerialPort.IsOpen == true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        SerialPort.Write(buffer, offset, count);

                        cancellationToken.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        Logger.LogError("{0}:{1}:SerialPort is close write canceled.", nameof(SerialPortDeviceChannel), nameof(Write));
                    }
                }
                catch (Exception e)
                {
                    // Exceptions, including cancellation, are logged and then passed on to the
                    // caller.
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(SerialPortDeviceChannel), nameof(Write), Environment.NewLine, e.ToString());

                    throw e;
                }
            }
        }

        /// <summary>
        /// Query available port names and create a SerialPortDeviceChannel for each.
        /// </summary>
        /// <returns></returns>
        public static List<IDeviceChannel> GetDevices()
        {
            var devices = new List<IDeviceChannel>();
            // One channel is made per port name the system reports. The channels are not opened,
            // and each starts in UNKNOWN status.
            string[] ports = SerialPort.GetPortNames();

            foreach (string port in ports)
            {
                devices.Add(new SerialPortDeviceChannel(port));
            }

            return devices;
        }

        /// <summary>
        /// Hash code and Equals both use DeviceId, which the constructor sets to the port name, so
        /// two channels for COM1 are treated as the same channel.
        /// </summary>
        public override int GetHashCode()
        {
            return this.DeviceId.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            SerialPortDeviceChannel otherChannel = obj as SerialPortDeviceChannel;

            if (otherChannel == null)
                return false;

            return this.DeviceId.Equals(otherChannel.DeviceId);
        }
    }
}
