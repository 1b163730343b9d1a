/*
 * Turns a byte device into a stream of decoded message frames and runs request/reply exchanges
 * over it. Open starts three background threads. BufferLoop copies raw device reads into
 * SerialBuffer, ReadLoop passes that buffer through the DoReading/DoProcessing state machine to
 * decode frames, and EventLoop raises MessageSent, MessageReceived and Timeout from a queue that
 * AddEvent fills. WriteMessage holds the read lock while it writes and reads the reply, so
 * ReadLoop cannot consume the response. Every loop runs while Device.IsOpen, and Close closes the
 * device before joining the threads; decoder state lives in fields, so a read cut short by a
 * timeout resumes where it stopped on the next call.
 */
using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Factory;
using EVLAZA.ExtensionMethods.Generic;
using EVLAZA.Util.Log;
using System;
using System.Linq;
using System.Threading;
using System.Collections.Generic;

namespace EVLAZA.Comms.Devices.Model
{
    public class DeviceModel : IDeviceModel
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];
        /// <summary>
        /// These are the two bytes that open every frame, the same values as
        /// MessageFrame.StartOfFrame, which ToArray writes.
        /// </summary>
        protected const byte SYNC_CH_0 = 0x4D;
        protected const byte SYNC_CH_1 = 0x45;
        /// <summary>
        /// Message of every TimeoutException that Read throws when SerialBuffer stays empty.
        /// </summary>
        protected static readonly string NO_BYTES_AVAILABLE = "No bytes available";
        protected static readonly MessageFactory MessageFactory = new MessageFactory();
        /// <summary>
        /// Tells WriteMessage whether a request expects a reply at all.
        /// </summary>
        protected static readonly MessageResponseInfoVisitor ResponseInfo = new MessageResponseInfoVisitor();

        /// <summary>Transitions the state of the decoding.</summary>
        private enum DecodingSate
        {
            /// <summary>Waits message start of frame</summary>
            READ_FRAME_START_CH0,
            /// <summary>
            /// Each READ_ state is handled by DoReading, and the PROCESS_ state after it by
            /// DoProcessing.
            /// </summary>
            PROCESS_FRAME_START_CH0,
            READ_FRAME_START_CH1,
            PROCESS_FRAME_START_CH1,
            READ_SIZE,
            PROCESS_SIZE,
            READ_TYPE,
            PROCESS_TYPE,
            READ_CLASS,
            PROCESS_CLASS,
            READ_COMMAND,
            PROCESS_COMMAND,
            READ_CONTENT,
            PROCESS_CONTENT,
            READ_CRC,
            PROCESS_CRC
        }

        /// <summary>
        /// One queued notification for EventLoop; Timeout entries carry a null frame.
        /// </summary>
        private class MessageEvent
        {
            public enum EventType
            {
                Sent,
                Received,
                Timeout
            }

            public EventType Type { get; private set; }
            public IMessageFrame MessageFrame { get; private set; }

            public MessageEvent(EventType type, IMessageFrame messageFrame)
            {
                Type = type;
                MessageFrame = messageFrame;
            }
        }

        /// <summary>
        /// _controlLock serializes Open, OpenForced, Close and the timeout setters; _readLock
        /// guards the decoder fields and is held by WriteMessage from write to reply; _writeLock
        /// makes concurrent writers queue.
        /// </summary>
        private readonly object _controlLock = new object();
        private readonly object _readLock = new object();
        private readonly object _writeLock = new object();

        private readonly object _serialBufferLock = new object();
        /// <summary>
        /// Bytes read from the device but not yet decoded; BufferLoop appends and Read removes,
        /// both under _serialBufferLock, whose Pulse wakes a Read waiting for data.
        /// </summary>
        private List<byte> SerialBuffer = new List<byte>();

        private readonly object _eventBufferLock = new object();
        private Queue<MessageEvent> EventBuffer = new Queue<MessageEvent>();

        /// <summary>
        /// decodeBuffer holds the bytes of the field now being read; frameBytesBuffer collects
        /// type, class, command and payload for MessageFactory and the CRC check;
        /// decodeBufferLength is the payload size taken from the size field.
        /// </summary>
        private List<byte> decodeBuffer = new List<byte>();
        private List<byte> frameBytesBuffer = new List<byte>();
        private DecodingSate decodingState;
        private ushort decodeBufferLength;

        /// <summary>
        /// Full wait used by ReadMessage and WriteMessage; readTimeoutForIdleMs is the short wait
        /// of ReadLoop, and ReadMessageInternal tells the two apart by comparing against it.
        /// </summary>
        private int readTimeoutMs = 500;
        private const int readTimeoutForIdleMs = 100;
        private int writeTimeoutMs = 500;

        private Thread bufferThread;
        private Thread readThread;
        private Thread eventThread;


        public event EventHandler<IMessageFrame> MessageReceived;
        public event EventHandler<IMessageFrame> MessageSent;
        public event EventHandler Timeout;

        public IDevice Device { get; private set; }
        public bool IsOpen { get { return Device.IsOpen; } }

        /// <summary>
        /// The default timeouts are handed to the device here; no thread starts before Open.
        /// </summary>
        public DeviceModel(IDevice device)
        {
            Device = device;
            Device.SetReadTimeout(readTimeoutMs);
            Device.SetWriteTimeout(writeTimeoutMs);
        }

        private void BufferLoop()
        {
            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(BufferLoop)}: Start.");

            // Each pass reads up to 512 bytes, and only the count the device reports as read is
            // appended.
            var deviceBuffer = new byte[512];
            int bytesRead = 0;

            do
            {
                try
                {
                    bytesRead = Device.Read(deviceBuffer, 0, 512);
                    lock (_serialBufferLock)
                    {
                        SerialBuffer.AddRange(deviceBuffer.Take(bytesRead));
                        Monitor.Pulse(_serialBufferLock);
                    }
                }
                catch (TimeoutException)
                {
                    // A device timeout only means no data yet; continue jumps to the IsOpen test,
                    // so the loop still ends once the device closes.
                    continue;
                }
                catch (Exception ex)
                {
                    // Other read errors are logged and reading goes on while the device is open.
                    Logger.LogError($"{nameof(DeviceModel)}:{nameof(BufferLoop)}" +
                        $":Failed to read from device [DecodingState = {decodingState}]. Exception: {ex.ToString()} ");
                }
            } while (Device.IsOpen);

            // Leftover bytes are dropped on stop, so a later Open does not decode stale data.
            lock (_serialBufferLock)
            {
                SerialBuffer.Clear();
            }

            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(BufferLoop)}: Stop.");
        }

        private void ReadLoop()
        {
            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(ReadLoop)}: Start.");
            do
            {
                try
                {
                    // Monitor is not fair: taking the read lock again at once after a read would
                    // starve a WriteMessage waiting for it (seen under Mono: the port probe's
                    // GetPDMInfo request never sent), so the lock is left free for a moment.
                    Thread.Sleep(readTimeoutForIdleMs);
                    // ReadMessageInternal queues the Received event itself, so the returned frame
                    // is not needed here.
                    ReadMessageInternal();
                }
                catch (TimeoutException)
                {
                    // Idle timeouts are the normal case while no frame is arriving.
                    continue;
                }
                catch (Exception ex)
                {
                    Logger.LogError($"{nameof(DeviceModel)}:{nameof(ReadLoop)}" +
                        $":Failed to read from device [DecodingState = {decodingState}]. Exception: {ex.ToString()} ");
                }
            } while (Device.IsOpen);

            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(ReadLoop)}: Stop.");
        }

        /// <summary>
        /// Events are raised with _eventBufferLock released, so a handler may send: WriteMessage
        /// waits for the read lock, whose holder may be waiting in AddEvent. What handlers queue is
        /// raised in the same drain.
        /// </summary>
        private void EventLoop()
        {
            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(EventLoop)}: Start.");
            do
            {
                lock (_eventBufferLock)
                {
                    while (EventBuffer.Count > 0)
                    {
                        MessageEvent messageEvent = EventBuffer.Dequeue();
                        // The lock taken by the lock statement is released for the handler call
                        // and retaken before the queue is checked again, which keeps the
                        // statement's own exit balanced.
                        Monitor.Exit(_eventBufferLock);

                        if (messageEvent.Type == MessageEvent.EventType.Sent)
                        {
                            this.InvokeSafe(MessageSent, this, messageEvent.MessageFrame);
                        }
                        else if (messageEvent.Type == MessageEvent.EventType.Received)
                        {
                            this.InvokeSafe(MessageReceived, this, messageEvent.MessageFrame);
                        }
                        else if (messageEvent.Type == MessageEvent.EventType.Timeout)
                        {
                            this.InvokeSafe(Timeout, this, EventArgs.Empty);
                        }

                        Monitor.Enter(_eventBufferLock);
                    }
                    // Close pulses this lock after the device is closed so the loop can leave the
                    // wait and see IsOpen false; a pulse given while a handler ran is missed, so a
                    // closed device is not waited on.
                    if (Device.IsOpen)
                    {
                        Monitor.Wait(_eventBufferLock);
                    }
                }
            } while (Device.IsOpen);
            Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(EventLoop)}: Stop.");
        }

        /// <summary>
        /// Queues an event and wakes EventLoop; ReadMessageInternal calls it from its finally block
        /// while still holding the read lock.
        /// </summary>
        private void AddEvent(MessageEvent.EventType type, IMessageFrame frame)
        {
            lock (_eventBufferLock)
            {
                EventBuffer.Enqueue(new MessageEvent(type, frame));
                Monitor.Pulse(_eventBufferLock);
            }
        }

        /// <summary>
        /// With the default timeout of zero, Read throws at once when SerialBuffer is empty.
        /// </summary>
        private int ReadByte(int timeout = 0)
        {
            byte[] array = new byte[1];
            Read(array, 0, 1, timeout);
            return array[0];
        }

        /// <summary>
        /// Takes bytes off SerialBuffer through the RemoveRange extension and returns how many it
        /// got, so callers keep only that many. A zero timeout throws at once on an empty buffer;
        /// otherwise it waits once, up to timeout ms, and throws if the buffer is still empty.
        /// </summary>
        private int Read(byte[] array, int offset, int count, int timeout = 0)
        {
            IEnumerable<byte> receivedBuffer;

            lock (_serialBufferLock)
            {
                if (SerialBuffer.Count == 0)
                {
                    if (timeout == 0)
                    {
                        throw new TimeoutException(NO_BYTES_AVAILABLE);
                    }

                    // Monitor.Wait frees _serialBufferLock so BufferLoop can append; it returns on
                    // a pulse or after the timeout, so the count is checked again.
                    Monitor.Wait(_serialBufferLock, timeout);

                    if (SerialBuffer.Count == 0)
                    {
                        throw new TimeoutException(NO_BYTES_AVAILABLE);
                    }
                }

                receivedBuffer = SerialBuffer.RemoveRange(count);
            }

            receivedBuffer.ToArray().CopyTo(array, offset);

            return receivedBuffer.Count();
        }

        /// <summary>
        /// Reads the bytes for the current READ_ state into decodeBuffer and moves to the matching
        /// PROCESS_ state; DoProcessing then consumes them and sets the next READ_ state, and
        /// ReadMessageInternal alternates the two until a frame is done. A state already at
        /// PROCESS_ matches no loop, so decodeBuffer comes back unchanged. If a read throws, the
        /// state and decodeBuffer keep what they hold, and the next call resumes the same field.
        /// </summary>
        protected virtual byte[] DoReading(int timeout)
        {
            while (decodingState == DecodingSate.READ_FRAME_START_CH0)
            {
                // Both buffers are cleared only while looking for a new frame start.
                decodeBuffer.Clear();
                frameBytesBuffer.Clear();

                decodeBuffer.Add((byte)ReadByte(timeout));
                decodingState = DecodingSate.PROCESS_FRAME_START_CH0;
            }

            while (decodingState == DecodingSate.READ_FRAME_START_CH1)
            {
                decodeBuffer.Add((byte)ReadByte(timeout));
                decodingState = DecodingSate.PROCESS_FRAME_START_CH1;
            }

            while (decodingState == DecodingSate.READ_SIZE)
            {
                // Filling up to a count, instead of reading twice, lets a size field split by a
                // timeout resume with the byte already held.
                while (decodeBuffer.Count < 2)
                {
                    decodeBuffer.Add((byte)ReadByte(timeout));
                }
                decodingState = DecodingSate.PROCESS_SIZE;
            }

            while (decodingState == DecodingSate.READ_TYPE)
            {
                decodeBuffer.Add((byte)ReadByte(timeout));
                decodingState = DecodingSate.PROCESS_TYPE;
            }

            while (decodingState == DecodingSate.READ_CLASS)
            {
                decodeBuffer.Add((byte)ReadByte(timeout));
                decodingState = DecodingSate.PROCESS_CLASS;
            }

            while (decodingState == DecodingSate.READ_COMMAND)
            {
                decodeBuffer.Add((byte)ReadByte(timeout));
                decodingState = DecodingSate.PROCESS_COMMAND;
            }

            while (decodingState == DecodingSate.READ_CONTENT)
            {
                if (decodeBufferLength > 0)
                {
                    // decodeBuffer is empty on entry, so remaining starts at the payload size and
                    // shrinks by the bytes already held. Example: with size 10, six bytes arrive
                    // and the read times out; the next call asks for the other four.
                    int remaining = decodeBufferLength - decodeBuffer.Count;

                    while (remaining > 0)
                    {
                        byte[] buffer = new byte[remaining];
                        int bytesRead = Read(buffer, 0, remaining, timeout);
                        decodeBuffer.AddRange(buffer.Take(bytesRead));
                        remaining = decodeBufferLength - decodeBuffer.Count;
                    }
                }

                // A size of zero skips reading and passes an empty payload on.
                decodingState = DecodingSate.PROCESS_CONTENT;
            }

            while (decodingState == DecodingSate.READ_CRC)
            {
                // The two CRC bytes are read in the same resumable way as the size.
                while (decodeBuffer.Count < 2)
                {
                    decodeBuffer.Add((byte)ReadByte(timeout));
                }

                decodingState = DecodingSate.PROCESS_CRC;
            }

            return decodeBuffer.ToArray();
        }

        /// <summary>
        /// Consumes what DoReading returned for the current PROCESS_ state and sets the next READ_
        /// state. A frame is returned only from PROCESS_CRC with a matching checksum; every other
        /// step, and a failed check, returns null.
        /// </summary>
        protected virtual MessageFrame DoProcessing(byte[] input)
        {
            MessageFrame result = null;

            switch (decodingState)
            {
                case DecodingSate.PROCESS_FRAME_START_CH0:
                    // A byte that is not the first sync byte is discarded and the next byte is
                    // tried.
                    if (input[0] == SYNC_CH_0)
                    {
                        decodeBuffer.Clear();
                        decodingState = DecodingSate.READ_FRAME_START_CH1;
                    }
                    else
                    {
                        decodeBuffer.Clear();
                        decodingState = DecodingSate.READ_FRAME_START_CH0;
                    }
                    break;

                case DecodingSate.PROCESS_FRAME_START_CH1:
                    if (input[0] == SYNC_CH_1)
                    {
                        decodeBuffer.Clear();
                        frameBytesBuffer.Clear();
                        decodingState = DecodingSate.READ_SIZE;
                    }
                    else
                    {
                        // decodeBuffer still holds the mismatched byte, so the next DoReading
                        // returns it unchanged and it is tested as a first sync byte. In 0x4D 0x4D
                        // 0x45, the second 0x4D fails as byte two but then starts the frame.
                        decodingState = DecodingSate.PROCESS_FRAME_START_CH0;
                    }
                    break;

                case DecodingSate.PROCESS_SIZE:
                    // Little-endian: the bytes 0x0A 0x00 give a 10-byte payload.
                    decodeBufferLength = (ushort)((input[0]) |
                                                    (input[1] << 8));

                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_TYPE;
                    break;

                case DecodingSate.PROCESS_TYPE:
                    // Type, class and command pile up in wire order, followed by the payload; this
                    // is the byte range MessageFrame.ComputeCrc covers.
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CLASS;
                    break;

                case DecodingSate.PROCESS_CLASS:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_COMMAND;
                    break;

                case DecodingSate.PROCESS_COMMAND:
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CONTENT;
                    break;

                case DecodingSate.PROCESS_CONTENT:
                    // The payload completes frameBytesBuffer; an empty payload adds nothing.
                    frameBytesBuffer.AddRange(input);
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_CRC;
                    break;

                case DecodingSate.PROCESS_CRC:
                    // The state is reset before the CRC check, so the next call looks for a new
                    // frame whether or not this one is accepted.
                    result = MessageFactory.createMessage(frameBytesBuffer.ToArray(), 0);

                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_FRAME_START_CH0;

                    Logger.LogInfo($"{nameof(DeviceModel)}:{nameof(DoProcessing)}" +
                                   $":Decoded Message [{result?.ToString()}]");

                    if (result != null)
                    {
                        // The received CRC is taken low byte first, matching ComputeCrc, which
                        // puts crcA low and crcB high.
                        ushort messageCrc = (ushort)((input[0]) | (input[1] << 8));
                        ushort computedCrc = result.ComputeCrc();

                        if (messageCrc != computedCrc)
                        {
                            Logger.LogError($"{nameof(DeviceModel)}:{nameof(DoProcessing)}" +
                                        $":Failed CRC for message [{result.ToString()}] " +
                                        $"([MessageType={(byte)result.Type}] " +
                                        $"[MessageClass={(byte)result.Class}] " +
                                        $"[MessageCommandId={result.Command}]). " +
                                        $"Received {messageCrc} expected {computedCrc}.");
                            // Dropping the frame leaves result null, so ReadMessageInternal keeps
                            // decoding the next frame.
                            result = null;
                        }
                    }
                    break;

                default:
                    // A READ_ state reaching here resets decoding to the frame start.
                    decodeBuffer.Clear();
                    decodingState = DecodingSate.READ_FRAME_START_CH0;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Blocks until a whole frame is decoded. When called with the idle timeout (ReadLoop), a
        /// miss between frames is rethrown with no report, so ReadLoop frees the read lock and
        /// calls again; only misses on the full wait raise Timeout.
        /// </summary>
        protected virtual IMessageFrame ReadMessageInternal(int timeout = readTimeoutForIdleMs)
        {
            MessageFrame result = null;

            try
            {
                // Monitor.Enter is reentrant, so WriteMessage, which already holds _readLock, can
                // call this method.
                Monitor.Enter(_readLock);

                do
                {
                    try
                    {
                        // One field per pass; result stays null until a whole frame passes its
                        // CRC.
                        result = DoProcessing(DoReading(timeout));
                    }
                    catch (TimeoutException)
                    {
                        if (timeout == readTimeoutForIdleMs)
                        {
                            // Part of a frame is in hand: release the read lock briefly and keep
                            // waiting for the rest while the device is open.
                            if (decodingState != DecodingSate.READ_FRAME_START_CH0 && Device.IsOpen)
                            {
                                Monitor.Wait(_readLock, readTimeoutForIdleMs);
                            }
                            else
                            {
                                throw; // Idle between frames, or closed: ReadLoop goes on or stops
                            }
                        }
                        else
                        {
                            Logger.LogError($"{nameof(DeviceModel)}:{nameof(ReadMessageInternal)}" +
                                        $":Timeout read during state [{decodingState}] ");

                            // Only full-wait misses are queued as Timeout events, then rethrown to
                            // ReadMessage or WriteMessage.
                            AddEvent(MessageEvent.EventType.Timeout, null);
                            throw;
                        }
                    }
                } while (result == null);
            }
            finally
            {
                if (result != null)
                {
                    // Queued before the read lock is released, so this Received event comes before
                    // the Sent event of a WriteMessage waiting for the lock.
                    AddEvent(MessageEvent.EventType.Received, result);
                }

                Monitor.Exit(_readLock);
            }

            return result;
        }

        /// <summary>
        /// A miss here raises Timeout and reaches the caller as a TimeoutException.
        /// </summary>
        public virtual IMessageFrame ReadMessage()
        {
            // use default readMessage timeout for reading
            return ReadMessageInternal(readTimeoutMs);
        }

        /// <summary>
        /// Holding _readLock from write to reply keeps ReadLoop from decoding the response;
        /// _writeLock is taken first. Returns null for a request with no expected reply; a timeout
        /// from ReadMessageInternal passes to the caller.
        /// </summary>
        public virtual IMessageFrame WriteMessage(IMessageFrame request)
        {
            IMessageFrame result = null;

            lock (_writeLock)
            {
                lock (_readLock)
                {
                    Device.Write(request.ToArray());
                    // Sent is queued right after the write and before the reply is read.
                    AddEvent(MessageEvent.EventType.Sent, request);

                    // if read response available read message from device
                    if (ResponseInfo.GetResponseInfo(request).HasResponse)
                    {
                        // if message response does not match request wait for 
                        // up to 3 reads to match, otherwise throw timeout exception
                        int attemptsLeft = 0;

                        // The counter counts reads made, and only class and command are compared.
                        // Non-matching frames are not returned but still raise MessageReceived; an
                        // unsolicited frame followed by the reply returns on the second read.
                        do
                        {
                            result = ReadMessageInternal(readTimeoutMs);
                            attemptsLeft++;
                        } while ((result.Class != request.Class || result.Command != request.Command) && attemptsLeft < 3);

                        if (result.Class != request.Class || result.Command != request.Command)
                        {
                            // Reached when all three reads returned a frame for another class or
                            // command.
                            throw new TimeoutException("Failed to receive response message.");
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Resends once after a TimeoutException; a second timeout reaches the caller, and other
        /// exceptions are not caught.
        /// </summary>
        public virtual IMessageFrame WriteMessageForced(IMessageFrame request)
        {
            IMessageFrame result = null;

            try
            {
                result = WriteMessage(request);
            }
            catch (TimeoutException)
            {
                Logger.LogError($"{nameof(DeviceModel)}:{nameof(WriteMessageForced)}" +
                                $":Timeout waiting for response. Force message, resending!");
                // The resend repeats the whole WriteMessage, its three-read matching included.
                result = WriteMessage(request);
            }

            return result;
        }

        public virtual void Open()
        {
            lock (_controlLock)
            {
                // Device.Open comes first because each loop is a do-while on Device.IsOpen and
                // would stop after one pass on a closed device.
                Device.Open();
                lock (_readLock)
                {
                    // Resetting here drops any frame cut off by an earlier close; the read lock
                    // keeps the reset from interleaving with a decode.
                    decodingState = DecodingSate.READ_FRAME_START_CH0;
                    decodeBuffer.Clear();
                    frameBytesBuffer.Clear();
                }

                // All three are background threads, so they do not keep the process alive.
                eventThread = new Thread(EventLoop) { IsBackground = true };
                eventThread.Start();

                bufferThread = new Thread(BufferLoop) { IsBackground = true };
                bufferThread.Start();

                readThread = new Thread(ReadLoop) { IsBackground = true };
                readThread.Start();
            }
        }

        /// <summary>
        /// On failure Open is run once more, so the retry also resets the decoder and starts the
        /// worker threads; a second failure reaches the caller.
        /// </summary>
        public virtual void OpenForced()
        {
            // _controlLock is reentrant, so the Open calls inside still take it, and the lock is
            // held through the 200 ms pause.
            const int tryAgainTimeMs = 200;
            lock (_controlLock)
            {
                try
                {
                    Open();
                }
                catch (Exception)
                {
                    Logger.LogError($"{nameof(DeviceModel)}:{nameof(OpenForced)}" +
                                    $":Error trying to open device. " +
                                    $"Waiting for {tryAgainTimeMs} milliseconds and trying to open again!");

                    Thread.Sleep(tryAgainTimeMs);
                    Open();
                }
            }
        }

        public virtual void Close()
        {
            lock (_controlLock)
            {
                // Closing the device first is what makes every loop see IsOpen false. The read and
                // buffer threads are joined, and only then does the pulse wake EventLoop from its
                // wait so it can end before the last join.
                Device.Close();

                readThread?.Join();
                bufferThread?.Join();

                lock (_eventBufferLock)
                {
                    Monitor.Pulse(_eventBufferLock);
                }

                eventThread?.Join();
            }
        }

        /// <summary>
        /// Must exceed the idle timeout, or ReadMessageInternal would take a full read for an idle
        /// one and never report its timeout.
        /// </summary>
        public virtual void SetReadTimeout(int timeout)
        {
            lock (_controlLock)
            {
                if (timeout > readTimeoutForIdleMs)
                {
                    readTimeoutMs = timeout;
                    Device.SetReadTimeout(timeout);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Timeout must be greater than {readTimeoutForIdleMs}");
                }
            }
        }

        public virtual void SetWriteTimeout(int timeout)
        {
            lock (_controlLock)
            {
                // Any positive value is stored and passed on to the device.
                if (timeout > 0)
                {
                    writeTimeoutMs = timeout;
                    Device.SetWriteTimeout(timeout);
                }
                else
                {
                    throw new ArgumentOutOfRangeException($"Timeout must be greater than {0}");
                }
            }
        }
    }
}
