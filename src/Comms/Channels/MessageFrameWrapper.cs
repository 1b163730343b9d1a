using System;
using System.Threading;
using EVLAZA.Comms.Messages;

namespace EVLAZA.Comms.Channels
{
    /// <summary>
    /// Pairs one request with its response and lets callers block until the response arrives, is
    /// rejected, or the wait is cancelled. All waiting and signalling use this instance as the
    /// monitor.
    /// </summary>
    public class MessageFrameWrapper
    {
        MessageFrame response;

        /// <summary>
        /// Gets the MessageFrame request.
        /// </summary>
        public MessageFrame Request { get; private set; }

        /// <summary>
        /// Gets the MessageFrame response, can be null.
        /// </summary>
        public MessageFrame Response
        {
            get => response;
            private set
            {
                // The store and PulseAll share the lock so a waiter woken by the pulse always sees
                // the new value.
                lock (this)
                {
                    response = value;
                    Monitor.PulseAll(this);
                }

                // A missing or unsuccessful response cancels the shared token, which also marks
                // this wrapper processed through the registered callback.
                if (response == null || ((response is MessageResponse r) && (!r.Status.IsSuccessful())))
                {
                    CancellationTokenSource.Cancel();
                }
            }
        }

        /// <summary>
        /// Gets the expected response to a MessageFrame request.
        /// </summary>
        public ResponseInfo ExpectedResponse { get; private set; }

        /// <summary>
        /// True once no further response is accepted: either one frame was matched, the request
        /// expects no reply, or the token was cancelled.
        /// </summary>
        private bool processed { get; set; }

        /// <summary>
        /// Wait step in milliseconds for the token-aware AwaitResponse; the token is only checked
        /// between steps.
        /// </summary>
        protected int TimeSlice { get; set; } = 100;

        /// <summary>
        /// Total wait budget in milliseconds for the token-aware AwaitResponse, so 3000 with a 100
        /// slice allows at most 30 waits.
        /// </summary>
        protected int Timeout { get; set; } = 3000;

        public CancellationTokenSource CancellationTokenSource { get; private set; }

        private MessageResponseToRequest MessageResponseToRequest = new MessageResponseToRequest();

        private MessageResponseInfoVisitor MessageExpectedResponse = new MessageResponseInfoVisitor();

        private MessageFrameAsEntity MessageFrameAsEntity = new MessageFrameAsEntity();


        /// <summary>
        /// MessageFrameWrapper constructor
        /// </summary>
        /// <param name="request">The request</param>
        /// <param name="cancellationTokenSource">CancellationToken source needed to cancel wait if response has problems</param>
        public MessageFrameWrapper(MessageFrame request, CancellationTokenSource cancellationTokenSource)
        {
            CancellationTokenSource = cancellationTokenSource;
            Request = request;
            // The expected type, class, command and optional id are fixed here; later frames are
            // matched against this snapshot.
            ExpectedResponse = MessageExpectedResponse.GetResponseInfo(Request);

            // means wait for the response will not be relevant as there is no response      
            if (!ExpectedResponse.HasResponse)
            {
                // Requests with no reply start processed, so every Await method returns at once
                // with a null response.
                processed = true;
            }

            // Cancellation wakes any blocked waiter; without this a waiter would sleep until its
            // own timeout.
            CancellationTokenSource.Token.Register(() =>
            {
                processed = true;
                WakeAll();
            });
        }

        /// <summary>
        /// Check a MessageFrame as a response. It can call Response set accordingly.
        /// </summary>
        /// <param name="message">The message frame to check</param>
        /// <returns>true if checked a response to the request</returns>
        public bool CheckMessageFrame(MessageFrame message)
        {
            // Returns true once this wrapper has finished; a frame that is not a response leaves
            // it waiting.
            lock (this)
            {
                if (processed)
                {
                    return processed;
                }

                var isResponse = MessageResponseToRequest.IsMessageResponseToRequest(message);
                if (!isResponse)
                {
                    return processed;
                }


                // The first response frame seen settles this request even if it does not match, so
                // a mismatched reply fails it rather than waiting longer.
                processed = true;

                if ((ExpectedResponse.Type == message.Type) &&
                    (ExpectedResponse.Class == message.Class) &&
                    (ExpectedResponse.Command == message.Command))
                {

                    if (ExpectedResponse.HasId)
                    {
                        // A frame whose entity cannot be read maps to id -1, which never equals
                        // the ushort expected id, so it is treated as a mismatch.
                        if (ExpectedResponse.Id == (MessageFrameAsEntity.ToEntity(message)?.Id ?? -1))
                        {
                            Response = message;
                        }
                        else
                        {
                            Response = null;
                        }
                    }
                    else
                    {
                        Response = message;
                    }

                }
                else
                {
                    Response = null;
                }
            }

            return processed;
        }

        /// <summary>
        /// Wakes all calls waiting in any of the Await methods
        /// </summary>
        public void WakeAll()
        {
            lock (this)
            {
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Await while sending MessageFrame
        /// </summary>
        public MessageFrame AwaitSend()
        {
            lock (this)
            {
                // Single wait of up to 2 seconds; a pulse or timeout both return whatever response
                // is set, possibly null.
                if (ExpectedResponse.HasResponse && !processed)
                {
                    Monitor.Wait(this, 2000);
                }
            }

            return response;
        }

        /// <summary>
        /// Await the response
        /// </summary>
        public MessageFrame AwaitResponse()
        {
            lock (this)
            {
                if (ExpectedResponse.HasResponse && (!processed))
                {
                    // Single wait of up to 5 seconds; a spurious or unrelated pulse can return
                    // before the response is set.
                    Monitor.Wait(this, 5000);
                }
            }

            return response;
        }

        /// <summary>
        /// Await the response
        /// </summary>
        public MessageFrame AwaitResponse(CancellationToken token)
        {
            var time = Timeout;

            lock (this)
            {

                // Loops because PulseAll can come from WakeAll without a response; time is reduced
                // per slice regardless of how long each wait really took.
                while (ExpectedResponse.HasResponse && !processed && time > 0)
                {
                    Monitor.Wait(this, TimeSlice);
                    // Throws OperationCanceledException out of the lock if the caller's token is
                    // cancelled, instead of returning a response.
                    token.ThrowIfCancellationRequested();
                    time -= TimeSlice;
                }
            }


            return response;
        }

        /// <summary>
        /// Await the response with timeout
        /// </summary>
        /// <param name="time">timeout (ms) waiting for response </param>
        public MessageFrame AwaitResponse(int time)
        {
            lock (this)
            {
                if (ExpectedResponse.HasResponse && (!processed))
                {
                    // Waits once for up to time milliseconds; the result is null if nothing
                    // matched in that window.
                    Monitor.Wait(this, time);
                }
            }

            return response;
        }
    }
}
