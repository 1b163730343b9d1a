/*
 * Controller contract with two operations: loading a firmware file by its path and starting the
 * firmware update.
 */
namespace EVLAZA.UI.Controllers.Tools
{
    public interface IFirmwareUpdateController
    {
        void LoadFirmwareFile(string file);

        void StartFirmwareUpdate();
    }
}
