/*
 * Sets up response decoding by registering one sub-factory per message class in MessageFactories,
 * keyed by the class value cast to a byte.
 */
using EVLAZA.Comms.Messages.Enumerations.Class;
using EVLAZA.Comms.Messages.Factory.Class;

namespace EVLAZA.Comms.Messages.Factory.Type
{
    public class MessageResponseFactory : AbstractMessageFactory
    {
        /// <summary>
        /// Each registration pairs a class with its response factory; the data-links, tables and
        /// trigger-logger entries produce no message for any input.
        /// </summary>
        public MessageResponseFactory()
        {
            MessageFactories.Add((byte)MessageClass.Reporting, new ReportingResponseFactory());
            MessageFactories.Add((byte)MessageClass.Tables, new TablesResponseFactory());
            MessageFactories.Add((byte)MessageClass.Modules, new ModulesResponseFactory());
            MessageFactories.Add((byte)MessageClass.DataLinks, new DataLinksResponseFactory());
            MessageFactories.Add((byte)MessageClass.Sys, new SysResponseFactory());
            MessageFactories.Add((byte)MessageClass.FirmwareUpdate, new FirmwareUpdateResponseFactory());
            MessageFactories.Add((byte)MessageClass.DataLog, new DatalogResponseFactory());
            MessageFactories.Add((byte)MessageClass.TriggerLogger, new TriggerLoggerResponseFactory());
        }
    }
}
