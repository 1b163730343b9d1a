/*
 * Exposes a port scanner, a way to select a port (possibly null) and an event for that selection.
 */
using EVLAZA.Comms.Model.Devices;
using System;

namespace EVLAZA.UI.Model.PortScan;

public interface IPortScanModel
{
    IPortScanner PortScanner { get; }

    event EventHandler<string?> PortSelected;

    void SelectPort(string? port);
}
