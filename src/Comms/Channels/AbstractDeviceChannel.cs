using EVLAZA.Comms.Messages;
using EVLAZA.Comms.Messages.Factory;
using EVLAZA.ExtensionMethods.Generic;
using EVLAZA.Util.Log;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVLAZA.Comms.Channels
{
    /// <summary>
    /// Common part of the device channels: a connection thread that opens the channel, checks the
    /// device with Initialize and reconnects after the link is lost, a read thread that decodes
    /// frames, a send thread that writes queued requests one at a time, and an event thread that
    /// raises the channel's events so handlers never run on the reading thread.
    /// </summary>
    public abstract class AbstractDeviceChannel : IDeviceChannel
    {
        protected static ILogger Logger = LogRepository.Instance["Core"];
        protected static readonly MessageFactory MessageFactory = new MessageFactory();

        /// <summary>
        /// Wait in milliseconds between two connection attempts.
        /// </summary>
        protected int ReconnectDelay { get; set; } = 1000;

        /// <summary>
        /// With the timeout enabled, a connected channel that receives no frame for this many
        /// milliseconds is taken as lost and reconnected.
        /// </summary>
        protected int ResponseTimeout { get; set; } = 3000;

        /// <summary>
        /// Step in milliseconds at which the connection thread checks the receive timeout.
        /// </summary>
        protected int TimeSlice { get; set; } = 100;

        public event EventHandler<DeviceStatus> DeviceStatusChanged;
        public event EventHandler<MessageFrame> MessageFrameSent;
        public event EventHandler<MessageFrame> MessageFrameReceived;

        public DeviceStatus DeviceStatus { get; protected set; } = DeviceStatus.UNKNOWN;
        public String DeviceId { get; set; }
        public int SentMessageCount { get; set; }
        public int ReceivedMessageCount { get; set; }

        /// <summary>
        /// Number of attempts made since Connect; 0 during the first one.
        /// </summary>
        protected int ReconnectCount { get; private set; }

        /// <summary>
        /// The request last written to the device; frames received are checked against it.
        /// </summary>
        protected MessageFrameWrapper CurrentFrameToSend { get; private set; }

        private readonly Mutex ChannelMutex = new Mutex();
        private readonly object ConnectionLock = new object();
        private readonly object EventLock = new object();
        private BlockingCollection<MessageFrameWrapper> SendQueue = new BlockingCollection<MessageFrameWrapper>();
        private BlockingCollection<Action> EventQueue = new BlockingCollection<Action>();
        private Thread ConnectionThread;
        private Thread EventThread;
        private CancellationTokenSource StopTokenSource;
        private volatile bool ReconnectEnabled;
        private volatile bool TimeoutEnabled;
        private DateTime LastReceived;

        /// <inherit-doc/>
        public abstract void Initialize(CancellationTokenSource cancellationTokenSource);

        /// <inherit-doc/>
        public abstract void Open();

        /// <inherit-doc/>
        public abstract void Close();

        public abstract void Write(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        public abstract Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        public abstract Task<byte> ReadByteAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Starts the connection thread, which keeps trying until Disconnect or StopReconnect. A
        /// call while it runs does nothing.
        /// </summary>
        public void Connect()
        {
            lock (ConnectionLock)
            {
                if (ConnectionThread != null && ConnectionThread.IsAlive)
                {
                    return;
                }

                ReconnectCount = 0;
                ReconnectEnabled = true;
                StopTokenSource = new CancellationTokenSource();

                var token = StopTokenSource.Token;
                ConnectionThread = new Thread(() => ConnectionLoop(token)) { IsBackground = true, Name = "Channel " + DeviceId };
                ConnectionThread.Start();
            }
        }

        /// <summary>
        /// Ends the connection, closing the channel if it is open, and waits for the connection
        /// thread to stop.
        /// </summary>
        public void Disconnect()
        {
            Thread thread;

            lock (ConnectionLock)
            {
                ReconnectEnabled = false;
                StopTokenSource?.Cancel();
                CurrentFrameToSend?.WakeAll();
                thread = ConnectionThread;
            }

            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }

        /// <summary>
        /// The present connection is kept, but once it is lost no new attempt is made.
        /// </summary>
        public void StopReconnect()
        {
            ReconnectEnabled = false;
        }

        public void EnableTimeout()
        {
            LastReceived = DateTime.Now;
            TimeoutEnabled = true;
        }

        public void DisableTimeout()
        {
            TimeoutEnabled = false;
        }

        private void ConnectionLoop(CancellationToken stopToken)
        {
            Logger.LogInfo("{0}:{1}:Start [{2}].", nameof(AbstractDeviceChannel), nameof(ConnectionLoop), DeviceId);

            while (!stopToken.IsCancellationRequested && ReconnectEnabled)
            {
                Open();

                // Open reports OPENED only when the channel really opened.
                if (DeviceStatus == DeviceStatus.OPENED)
                {
                    try
                    {
                        RunConnection(stopToken);
                    }
                    finally
                    {
                        Close();
                    }
                }

                if (stopToken.IsCancellationRequested || !ReconnectEnabled)
                {
                    break;
                }

                ReconnectCount++;
                OnDeviceChannelStatusChanged(DeviceStatus.WAITING_TO_RECONNECT);
                stopToken.WaitHandle.WaitOne(ReconnectDelay);
            }

            Logger.LogInfo("{0}:{1}:Stop [{2}].", nameof(AbstractDeviceChannel), nameof(ConnectionLoop), DeviceId);
        }

        /// <summary>
        /// Runs the read and send threads on an open channel until the device does not answer
        /// Initialize, the link fails, the receive timeout runs out or a stop is asked for.
        /// </summary>
        private void RunConnection(CancellationToken stopToken)
        {
            using (var connection = CancellationTokenSource.CreateLinkedTokenSource(stopToken))
            {
                CancelQueued();

                var readThread = new Thread(() => ReadLoop(connection)) { IsBackground = true };
                var sendThread = new Thread(() => SendLoop(connection.Token)) { IsBackground = true };
                readThread.Start();
                sendThread.Start();

                try
                {
                    OnDeviceChannelStatusChanged(DeviceStatus.INITIALIZING);

                    using (var initialize = CancellationTokenSource.CreateLinkedTokenSource(connection.Token))
                    {
                        Initialize(initialize);
                    }

                    LastReceived = DateTime.Now;

                    while (!connection.Token.WaitHandle.WaitOne(TimeSlice))
                    {
                        if (TimeoutEnabled && (DateTime.Now - LastReceived).TotalMilliseconds > ResponseTimeout)
                        {
                            Logger.LogError("{0}:{1}:No frame received for {2} ms [{3}].",
                                nameof(AbstractDeviceChannel), nameof(RunConnection), ResponseTimeout, DeviceId);
                            break;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    Logger.LogInfo("{0}:{1}:Connection ended [{2}].", nameof(AbstractDeviceChannel), nameof(RunConnection), DeviceId);
                }
                catch (Exception e)
                {
                    Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(AbstractDeviceChannel), nameof(RunConnection), Environment.NewLine, e.ToString());
                }

                connection.Cancel();
                CurrentFrameToSend?.WakeAll();

                readThread.Join();
                sendThread.Join();

                CancelQueued();
            }
        }

        /// <summary>
        /// Requests left unsent are cancelled so their callers stop waiting, and none is sent
        /// late on the next connection.
        /// </summary>
        private void CancelQueued()
        {
            while (SendQueue.TryTake(out var wrapper))
            {
                wrapper.CancellationTokenSource.Cancel();
            }
        }

        private void ReadLoop(CancellationTokenSource connection)
        {
            var token = connection.Token;

            try
            {
                while (!token.IsCancellationRequested)
                {
                    var message = ReadMessageAsync(token).GetAwaiter().GetResult();

                    if (message.Item2 != null)
                    {
                        OnMessageFrameReceived(message.Item1, message.Item2);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // A failing read means the link is gone.
                Logger.LogError("{0}:{1}:Exception:{2}{3}", nameof(AbstractDeviceChannel), nameof(ReadLoop), Environment.NewLine, e.ToString());
                connection.Cancel();
            }
        }

        /// <summary>
        /// Writes one request at a time, and waits for its response (or for WakeAll) before the
        /// next one, so a response always belongs to CurrentFrameToSend.
        /// </summary>
        private void SendLoop(CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var wrapper = SendQueue.Take(token);

                    if (wrapper.CancellationTokenSource.IsCancellationRequested)
                    {
                        continue;
                    }

                    CurrentFrameToSend = wrapper;
                    var bytes = wrapper.Request.ToArray();

                    try
                    {
                        Write(bytes, 0, bytes.Length, wrapper.CancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        continue;
                    }
                    catch (Exception)
                    {
                        // Write has logged it; the read thread finds the broken link.
                        wrapper.CancellationTokenSource.Cancel();
                        continue;
                    }

                    SentMessageCount++;
                    var handler = MessageFrameSent;
                    AddEvent(() => this.InvokeSafe(handler, this, wrapper.Request));

                    wrapper.AwaitSend();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Reads one frame: start bytes, little-endian payload length, type, class, command,
        /// payload and little-endian CRC. The frame is null when the CRC fails or the factory
        /// cannot decode it.
        /// </summary>
        public virtual async Task<Tuple<ushort, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken)
        {
            byte value = await ReadByteAsync(cancellationToken);

            while (true)
            {
                if (value == MessageFrame.StartOfFrame[0])
                {
                    // A byte that is not the second start byte is checked again as a first one.
                    value = await ReadByteAsync(cancellationToken);
                    if (value == MessageFrame.StartOfFrame[1])
                    {
                        break;
                    }
                }
                else
                {
                    value = await ReadByteAsync(cancellationToken);
                }
            }

            byte[] size = new byte[2];
            await ReadAsync(size, 0, size.Length, cancellationToken);

            // Type, class and command, then the payload.
            byte[] body = new byte[3 + BitConverter.ToUInt16(size, 0)];
            await ReadAsync(body, 0, body.Length, cancellationToken);

            byte[] crcBytes = new byte[2];
            await ReadAsync(crcBytes, 0, crcBytes.Length, cancellationToken);
            ushort crc = BitConverter.ToUInt16(crcBytes, 0);

            MessageFrame frame = null;
            ushort computedCrc = MessageFrame.ComputeCrc(body);

            if (crc == computedCrc)
            {
                frame = MessageFactory.createMessage(body, 0);
            }
            else
            {
                Logger.LogError("{0}:{1}:Failed CRC ([MessageType={2}] [MessageClass={3}] [MessageCommandId={4}]). Received {5} expected {6}.",
                    nameof(AbstractDeviceChannel), nameof(ReadMessageAsync), body[0], body[1], body[2], crc, computedCrc);
            }

            return Tuple.Create(crc, frame);
        }

        /// <summary>
        /// Settles the outstanding request with the frame, then raises MessageFrameReceived.
        /// </summary>
        protected virtual void OnMessageFrameReceived(ushort crc, MessageFrame frame)
        {
            LastReceived = DateTime.Now;
            ReceivedMessageCount++;

            CurrentFrameToSend?.CheckMessageFrame(frame);

            var handler = MessageFrameReceived;
            AddEvent(() => this.InvokeSafe(handler, this, frame));
        }

        /// <summary>
        /// Records the status and raises DeviceStatusChanged, only when the status changes.
        /// </summary>
        protected void OnDeviceChannelStatusChanged(DeviceStatus status)
        {
            lock (EventLock)
            {
                if (DeviceStatus == status)
                {
                    return;
                }

                DeviceStatus = status;
            }

            Logger.LogInfo("{0}:{1}:[{2}] {3}.", nameof(AbstractDeviceChannel), nameof(OnDeviceChannelStatusChanged), DeviceId, status.Message);

            var handler = DeviceStatusChanged;
            AddEvent(() => this.InvokeSafe(handler, this, status));
        }

        /// <summary>
        /// Events are raised in order on one thread of their own, started with the first event.
        /// </summary>
        private void AddEvent(Action raise)
        {
            lock (EventLock)
            {
                if (EventThread == null)
                {
                    EventThread = new Thread(() =>
                    {
                        foreach (var action in EventQueue.GetConsumingEnumerable())
                        {
                            action();
                        }
                    })
                    { IsBackground = true, Name = "Channel events " + DeviceId };
                    EventThread.Start();
                }
            }

            EventQueue.Add(raise);
        }

        protected void MutexWait(string caller)
        {
            Logger.LogVerbose("{0}:{1}:Waiting [{2}].", nameof(AbstractDeviceChannel), caller, DeviceId);
            ChannelMutex.WaitOne();
        }

        protected void MutexRelease(string caller)
        {
            ChannelMutex.ReleaseMutex();
            Logger.LogVerbose("{0}:{1}:Released [{2}].", nameof(AbstractDeviceChannel), caller, DeviceId);
        }

        public EntityMessageResponse SendEntity(EntityMessageRequest request)
        {
            return SendEntity(request, new CancellationTokenSource());
        }

        public EntityMessageResponse SendEntity(EntityMessageRequest request, CancellationTokenSource cancellationTokenSource)
        {
            return SendMessage(request, cancellationTokenSource).AwaitResponse() as EntityMessageResponse;
        }

        public List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests)
        {
            return SendEntities(requests, new CancellationTokenSource());
        }

        public List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests, CancellationTokenSource cancellationTokenSource)
        {
            return SendMessages(requests.Cast<MessageFrame>().ToList(), cancellationTokenSource);
        }

        public MessageFrameWrapper SendMessage(MessageFrame message)
        {
            return SendMessage(message, new CancellationTokenSource());
        }

        /// <summary>
        /// Queues the frame for the send thread and returns at once.
        /// </summary>
        public MessageFrameWrapper SendMessage(MessageFrame frame, CancellationTokenSource cancellationTokenSource)
        {
            var wrapper = new MessageFrameWrapper(frame, cancellationTokenSource);
            SendQueue.Add(wrapper);
            return wrapper;
        }

        /// <summary>
        /// The frames share one cancellation source, so a failed response cancels the rest.
        /// </summary>
        public List<MessageFrameWrapper> SendMessages(List<MessageFrame> message)
        {
            return SendMessages(message, new CancellationTokenSource());
        }

        public List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames, CancellationTokenSource cancellationTokenSource)
        {
            var wrappers = new List<MessageFrameWrapper>();

            foreach (var frame in frames)
            {
                wrappers.Add(SendMessage(frame, cancellationTokenSource));
            }

            return wrappers;
        }
    }
}
