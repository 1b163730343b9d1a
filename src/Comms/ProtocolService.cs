/*
 * Owns the single active device channel and acts as the application's entry point for it. It lists
 * serial channels, finds one by id or by the last port name saved in settings, and connects to it.
 * On connect it detaches its forwarding handlers from the previous channel, attaches them to the
 * new one, and re-raises the channel's status and message-frame events to its own subscribers.
 * Sends are delegated to the current channel. ConnectTo or SetSelectedDevice must run first,
 * because PortName, the message counts, the timeout toggles and SendMessageFrames dereference
 * DeviceChannel without a null check.
 */
using EVLAZA.Comms.Channels;
using EVLAZA.Comms.Devices;
using EVLAZA.Comms.Devices.Serial;
using EVLAZA.ExtensionMethods.Generic;
using EVLAZA.Util.Log;

using EVLAZA.Comms.Messages;
using EVLAZA.Properties;
using System;

using System.Collections.Generic;
using System.Threading;

namespace EVLAZA.Comms
{
    public class ProtocolService
    {

        private static ILogger Logger = LogRepository.Instance["Core"];

        public event EventHandler<DeviceStatus> DeviceStatusChanged;
        public event EventHandler<MessageFrame> MessageFrameReceived;
        public event EventHandler<MessageFrame> MessageFrameSent;
        /// <summary>
        /// Last status reported by the current channel, updated in OnDeviceStatusChanged.
        /// </summary>
        private DeviceStatus DeviceStatus { get; set; }

        private IDeviceChannel DeviceChannel { get; set; }

        public String PortName
        {
            get
            {
                return DeviceChannel.DeviceId;
            }
        }

        private IDeviceChannel OfflineDeviceChanel { get; set; }

        public const int OPTIMUM_PAYLOAD_SIZE = 512;
        public const int ECU_FREQ_MS = 100;

        public event EventHandler<IDeviceChannel> SelectedDeviceChannelChanged;

        private IDeviceChannel selectedDeviceChannel;
        private IDeviceChannel SelectedDeviceChannel
        {
            get { return selectedDeviceChannel; }
            // Ignores null and any channel equal to the current one, so
            // SelectedDeviceChannelChanged fires only on a real change.
            set
            {
                if ((value != null) && (!value.Equals(selectedDeviceChannel)))
                {
                    selectedDeviceChannel = value;
                    EventsExtension.InvokeSafe(this, SelectedDeviceChannelChanged, this, selectedDeviceChannel);
                }
            }
        }

        public int SentMessageCount
        {
            get
            {
                return DeviceChannel.SentMessageCount;
            }
        }

        public int ReceivedMessageCount
        {
            get
            {
                return DeviceChannel.ReceivedMessageCount;
            }
        }

        /// <summary>
        /// Stores the status before raising the event and passes the channel through as sender, not
        /// this service.
        /// </summary>
        private void OnDeviceStatusChanged(Object sender, DeviceStatus e)
        {
            this.DeviceStatus = e;
            DeviceStatusChanged?.Invoke(sender, e);
        }

        public void EnableDeviceChannelTimeout()
        {
            DeviceChannel.EnableTimeout();
        }

        public void DisableDeviceChannelTimeout()
        {
            DeviceChannel.DisableTimeout();
        }

        /// <summary>
        /// Builds a fresh list on each call and includes only serial port channels.
        /// </summary>
        public List<IDeviceChannel> GetDevices()
        {
            List<IDeviceChannel> devices = new List<IDeviceChannel>();
            devices.AddRange(SerialPortDeviceChannel.GetDevices());
            return devices;
        }

        /// <summary>
        /// Uses a case-sensitive match on DeviceId and returns the first matching channel, or null
        /// when none matches.
        /// </summary>
        public IDeviceChannel? GetDevice(String deviceId)
        {
            IDeviceChannel? device = null;
            var devices = GetDevices();
            foreach (var d in devices)
            {
                if (d.DeviceId.Equals(deviceId))
                {
                    device = d;
                    break;
                }
            }
            return device;
        }

        /// <summary>
        /// Resolves the port saved by ConnectTo; the result is null when that port is no longer
        /// listed.
        /// </summary>
        public IDeviceChannel? GetDefault()
        {
            return GetDevice(Settings.Default.LastPortName);
        }

        public event EventHandler<int> DataModelLoadStarted;
        public event EventHandler<Tuple<int, int>> DataModelLoadProgress;
        public event EventHandler<int> CalibrationLoadStarted;
        public event EventHandler<Tuple<int, int>> CalibrationLoadProgress;

        /// <summary>
        /// A null device is ignored; otherwise the selection is set before connecting, and the same
        /// assignment inside ConnectTo is then a no-op.
        /// </summary>
        public void SetSelectedDevice(IDeviceChannel? device)
        {
            if (device != null)
            {
                SelectedDeviceChannel = device;
                ConnectTo(device);
            }
        }

        public void ConnectTo(IDeviceChannel channel)
        {
            if (channel == null)
            {
                return;
            }

            // Re-wiring happens only for a different channel, because attaching handlers to the
            // same channel again would forward each event twice.
            if ((DeviceChannel == null) || (!DeviceChannel.Equals(channel)))
            {
                if (DeviceChannel != null)
                {
                    Logger.LogInfo("{0}:{1}:Closing channel [{2}].", nameof(ProtocolService), nameof(ConnectTo), DeviceChannel.DeviceId);
                    // Handlers are detached after Disconnect, so any status change raised while
                    // disconnecting still reaches listeners.
                    DeviceChannel.Disconnect();
                    DeviceChannel.DeviceStatusChanged -= OnDeviceStatusChanged;
                    DeviceChannel.MessageFrameReceived -= MessageFrameReceivedForward;
                    DeviceChannel.MessageFrameSent -= MessageFrameSentForward;
                }

                // The channel id is saved immediately so that GetDefault can reconnect to it next
                // time; channel cannot be null here because of the earlier return.
                Settings.Default.LastPortName = (channel != null ? channel.DeviceId : null);
                Settings.Default.Save();

                Logger.LogInfo("{0}:{1}:Opening channel [{2}].", nameof(ProtocolService), nameof(ConnectTo), channel.ToString());
                DeviceChannel = channel;
                DeviceChannel.DeviceStatusChanged += OnDeviceStatusChanged;
                DeviceChannel.MessageFrameReceived += MessageFrameReceivedForward;
                DeviceChannel.MessageFrameSent += MessageFrameSentForward;
            }

            SelectedDeviceChannel = channel;

            // Connect is called even when the channel was already current, so calling ConnectTo
            // again retries the connection on the same channel.
            DeviceChannel.Connect();

        }

        public void Disconnect()
        {
            DeviceChannel?.Disconnect();
        }

        /// <summary>
        /// Catches subscriber exceptions so they are logged instead of flowing back into the
        /// channel that raised the event; a throwing handler still stops any later handlers in the
        /// invocation list.
        /// </summary>
        private void MessageFrameReceivedForward(Object sender, MessageFrame frame)
        {
            try
            {
                MessageFrameReceived?.Invoke(sender, frame);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error dispatching MessageFrameReceived event. Exception: {2}", nameof(ProtocolService), nameof(MessageFrameReceivedForward), e.ToString());
            }
        }

        private void MessageFrameSentForward(Object sender, MessageFrame frame)
        {
            try
            {
                MessageFrameSent?.Invoke(sender, frame);
            }
            catch (Exception e)
            {
                Logger.LogError("{0}:{1}:Error dispatching MessageFrameSent event. Exception: {2}", nameof(ProtocolService), nameof(MessageFrameSentForward), e.ToString());
            }
        }

        /// <summary>
        /// Returns null when no channel is connected; msg is read for logging before that check, so
        /// it must not be null.
        /// </summary>
        public MessageFrameWrapper SendMessageFrame(MessageFrame msg)
        {
            AppLogger.LogInformation($"Sending {msg.Class} with command {msg.Command}");
            return DeviceChannel?.SendMessage(msg);
        }

        public List<MessageFrameWrapper> SendMessageFrames(List<MessageFrame> list)
        {
            return DeviceChannel.SendMessages(list);
        }

        public List<MessageFrameWrapper> SendMessageFrames(List<MessageFrame> list, CancellationTokenSource cancellationTokenSource)
        {
            return DeviceChannel.SendMessages(list);
        }
    }
}
