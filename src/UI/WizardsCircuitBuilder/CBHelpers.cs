using System.Drawing;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
namespace EVLAZA.UI.WizardsCircuitBuilder
{
    /// <summary>
    /// Static helpers that prompt for a CAN source and return a new objVariable linked to it, or
    /// null when the user cancels or nothing usable is picked.
    /// </summary>
    public static class CBHelpers
    {
        /// <summary>
        /// Returns null without prompting when no CAN Input Message exists; the callback runs only
        /// on success and receives the selected variable's name.
        /// </summary>
        public static objVariable PromptAndCreateCANLink(PointF spawnPoint, Action<string> onSuccessCallback = null)
        {
            var repo = PDMApplicationCoordinator.Instance.Repository;

            if (!repo.GetObjectsOfType<objCANInputMessage>().Any())
            {
                MessageBox.Show("No CAN Input Messages available. Please create a CAN Input Message first from the 'CANbus>CAN Inputs' menu on the main screen",
                                "No CAN Messages", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }

            // Nothing is added to the repository here; the caller owns the returned variable and
            // decides whether to place it.
            using (var frmSelect = new frmPDMObjectsSelector(null, PDMObjectType.CANInputVariable, false, false))
            {
                if (frmSelect.ShowDialog() != DialogResult.OK) return null;

                // A missing selection or a non-positive ID is treated the same as cancel.
                int selectedID = frmSelect.SelectedTriggerSource?.SourceObjectID ?? 0;
                if (selectedID <= 0) return null;

                // The ID is resolved against the repository again, so an ID that matches no
                // message variable yields null rather than a dangling link.
                var selectedCANVar = repo.GetObjectsOfType<objCANInputMessage>()
                                              .SelectMany(msg => msg.Variables)
                                              .FirstOrDefault(v => v.ObjectID == selectedID);
                if (selectedCANVar == null) return null;

                // The variable reads the output picked in the selector, the signal's Value (1);
                // output 0 is only the received flag.
                var newLinkVar = new objVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    ValueSource = new TriggerSource { SourceObjectID = selectedCANVar.ObjectID, OutputLinkID = frmSelect.SelectedTriggerSource.OutputLinkID },
                    X = spawnPoint.X,
                    Y = spawnPoint.Y
                };

                onSuccessCallback?.Invoke(selectedCANVar.Name);

                return newLinkVar;
            }
        }

        // --- CAN KeyPad Button Generator ---
        public static objVariable PromptAndCreateKeyPadButtonLink(PointF spawnPoint, Action<string> onSuccessCallback = null)
        {
            var repo = PDMApplicationCoordinator.Instance.Repository;

            // With no keypad there is no button to pick.
            if (!repo.GetObjectsOfType<objCANKeyPad>().Any())
            {
                MessageBox.Show("No CAN Key Pads available. Please create a Keypad first from the 'CANbus' menu on the main screen",
                                "No CAN Messages", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
           
            using (var frmSelect = new frmPDMObjectsSelector(null, PDMObjectType.CANKeyPadButton, false, false))
            {
                if (frmSelect.ShowDialog() != DialogResult.OK) return null;

                int selectedID = frmSelect.SelectedTriggerSource?.SourceObjectID ?? 0;
                if (selectedID <= 0) return null;

                // The ID is resolved against the keypads' buttons, so an ID that matches no
                // button yields null rather than a dangling link.
                var selectedCANVar = repo.GetObjectsOfType<objCANKeyPad>()
                                              .SelectMany(kp => kp.Buttons)
                                              .FirstOrDefault(b => b.ObjectID == selectedID);
                if (selectedCANVar == null) return null;

                // The variable reads the button output picked in the selector; output 1 is "In
                // State 0 (off)", so a fixed 1 would switch on while the button is off.
                var newLinkVar = new objVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    ValueSource = new TriggerSource { SourceObjectID = selectedCANVar.ObjectID, OutputLinkID = frmSelect.SelectedTriggerSource.OutputLinkID },
                    X = spawnPoint.X,
                    Y = spawnPoint.Y
                };

                onSuccessCallback?.Invoke(selectedCANVar.Name);

                return newLinkVar;
            }
        }
    }
}
