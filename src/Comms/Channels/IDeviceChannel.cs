using System;
using System.Threading;
using System.Threading.Tasks;
using EVLAZA.Comms.Messages;
using System.Collections.Generic;

namespace EVLAZA.Comms.Channels
{
    /// <summary>
    /// Interface to comunicate with device via a channel
    /// </summary>
    public interface IDeviceChannel
    {
        /// <summary>
        /// Event listener to Device Status changes
        /// </summary>
        event EventHandler<DeviceStatus> DeviceStatusChanged;

        /// <summary>
        /// Event listener to Message Frame sent
        /// </summary>
        event EventHandler<MessageFrame> MessageFrameSent;

        /// <summary>
        /// Event listener to Message Frame received
        /// </summary>
        event EventHandler<MessageFrame> MessageFrameReceived;

        /// <summary>
        /// Gets the current device status 
        /// </summary>
        DeviceStatus DeviceStatus { get; }

        /// <summary>
        /// Gets or set the device identifier
        /// </summary>
        String DeviceId { get; set; }

        /// <summary>
        /// Gets of set the number of messages sent via this channel
        /// </summary>
        int SentMessageCount { get; set; }

        /// <summary>
        /// Get or sets the number of messages received via this channel
        /// </summary>
        int ReceivedMessageCount { get; set; }

        /// <summary>
        /// Start communication with device
        /// </summary>
        void Connect();

        /// <summary>
        /// Stop communication with device
        /// </summary>
        void Disconnect();
        
        /// <summary>
        /// Stop reconnecting to device
        /// </summary>
        void StopReconnect();

        /// <summary>
        /// Open device communication channel
        /// </summary>
        void Open();

        /// <summary>
        /// Close device communication channel
        /// </summary>
        void Close();

        /// <summary>
        /// Checks that a device answers; cancels the given source when it does not.
        /// </summary>
        void Initialize(CancellationTokenSource cancellationTokenSource);
        void Write(Byte[] buffer, int offset, int count, CancellationToken cancellationToken);

        Task<int> ReadAsync(Byte[] buffer, int offset, int count, CancellationToken cancellationToken);
        Task<Byte> ReadByteAsync(CancellationToken cancellationToken);
        Task<Tuple<ushort, MessageFrame>> ReadMessageAsync(CancellationToken cancellationToken);
        /// <summary>
        /// Enable and disable a response timeout for this channel.
        /// </summary>
        void EnableTimeout();
        void DisableTimeout();

        /// <summary>
        /// Send read/write Entity request to device
        /// </summary>
        /// <param name="request">EntityMessageRequest</param>
        /// <returns>EntityMessageResponse of request</returns>
        EntityMessageResponse SendEntity(EntityMessageRequest request);

        /// <summary>
        /// Send read/write Entity request to device
        /// </summary>
        /// <param name="request">EntityMessageRequest</param>
        /// <param name="cancellationTokenSource">CancelationToken. Used by client to cancel</param>
        /// <returns>EntityMessageResponse of request</returns>
        EntityMessageResponse SendEntity(EntityMessageRequest request, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Send a set of read/write Entity requests to device
        /// </summary>
        /// <param name="requests">List of EntityMessageRequest</param>
        /// <returns>List of MessageFrameWrapper of the requests. Might not be provided in the same order as requests</returns>
        List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests);

        /// <summary>
        /// Send a set of read/write Entity requests to device
        /// </summary>
        /// <param name="requests">List of EntityMessageRequest</param>
        /// <param name="cancellationTokenSource">CancelationToken. Used by client to cancel</param>
        /// <returns>List of MessageFrameWrapper of the requests. Might not be provided in the same order as requests</returns>
        List<MessageFrameWrapper> SendEntities(List<EntityMessageRequest> requests, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Send a generic request message to a device
        /// </summary>
        /// <param name="message">Request message</param>
        /// <returns>MessageFrameWrapper of request</returns>
        MessageFrameWrapper SendMessage(MessageFrame message);

        /// <summary>
        /// Send a generic request message to a device
        /// </summary>
        /// <param name="frame">Request message</param>
        /// <param name="cancellationTokenSource">CancelationToken. Used by client to cancel</param>
        /// <returns>MessageFrameWrapper of request</returns>
        MessageFrameWrapper SendMessage(MessageFrame frame, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Send a set of generic request message to a device
        /// </summary>
        /// <param name="message">List of MessageFrame requests</param>
        /// <returns>List of MessageFrameWrapper of the requests. Might not be provided in the same order as requests</returns>
        List<MessageFrameWrapper> SendMessages(List<MessageFrame> message);

        /// <summary>
        /// Send a set of generic request message to a device
        /// </summary>
        /// <param name="frames">List of MessageFrame requests</param>
        /// <param name="cancellationTokenSource">CancelationToken. Used by client to cancel</param>
        /// <returns>List of MessageFrameWrapper of the requests. Might not be provided in the same order as requests</returns>
        List<MessageFrameWrapper> SendMessages(List<MessageFrame> frames, CancellationTokenSource cancellationTokenSource);
    }
}
