/*
 * Connects to a device through an IDeviceModel and reports what kind of device it is. Connect
 * opens the model with one retry, sends a GetPDMInfo request with one resend, and wraps the
 * reply's model name, product name and version in a DeviceInfo. Disconnect closes the model and
 * turns any exception into a false result.
 */
using EVLAZA.Comms.Devices.Model;
using EVLAZA.Comms.Messages.Sys;
using EVLAZA.Util.Log;
using System;
using Log = EVLAZA.Util.Log;

namespace EVLAZA.Comms.Devices.Controller
{
    /// <summary>
    /// Holds the identity strings from a GetPDMInfo reply; only the constructor sets them.
    /// </summary>
    public class DeviceInfo
    {
        public string ModelName { get; private set; }
        public string ProductName { get; private set; }
        public string Version { get; private set; }

        public DeviceInfo(string modelName, string productName, string version)
        {
            ModelName = modelName;
            ProductName = productName;
            Version = version;
        }
    }

    public class DeviceController
    {
        public IDeviceModel DeviceModel { get; private set; }
        protected static ILogger Logger = LogRepository.Instance["Core"];

        public DeviceController(IDeviceModel deviceModel)
        {
            DeviceModel = deviceModel;
        }

        /// <summary>
        /// Returns null when opening or the request throws, after logging the exception, or when
        /// the reply is not a GetPDMInfoResponse; otherwise returns a DeviceInfo built from the
        /// reply.
        /// </summary>
        public DeviceInfo Connect()
        {
            DeviceInfo deviceInfo = null;

            try
            {
                DeviceModel.OpenForced();

                var request = new GetPDMInfoRequest();
                var response = DeviceModel.WriteMessageForced(request) as GetPDMInfoResponse;

                if (response != null)
                {
                    deviceInfo = new DeviceInfo(response.modelName,
                                                response.productName,
                                                response.version);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"{nameof(DeviceController)}:{nameof(Connect)}" +
                                $":Force open failed." +
                                $"Exception: {ex.ToString()}");
            }

            return deviceInfo;
        }

        /// <summary>
        /// True unless Close throws; the exception itself is dropped.
        /// </summary>
        public bool Disconnect()
        {
            bool result = true;

            try
            {
                DeviceModel.Close();
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }
    }
}
