using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using EVLAZA.PDMObjects;
using EVLAZA.UI.Wizards;
using EVLAZA.Core;

namespace EVLAZA.UI.Helpers
{
    public class KeyPadSelectorHelper
    {
        /// <summary>
        /// Just opens the button selector without creating a variable. Returns null if cancelled.
        /// </summary>
        public static (objCANKeyPad Keypad, objCANKeyPadButton Button) PromptForKeypadButton()
        {
            using (var wizard = new frmKeypadButtonSelector(false))
            {
                if (wizard.ShowDialog() == DialogResult.OK)
                {
                    return (wizard.SelectedKeypad, wizard.SelectedButton);
                }
            }
            // Callers must check both tuple items for null to detect a cancel.
            return (null, null);
        }

        /// <summary>
        /// Opens the button selector, and if a button is chosen, creates a linked objVariable.
        /// allowStateSelection: when true, the selector also offers "Whole keypad" and per-LED state
        ///                      picks and the resulting variable name appends _S{stateIdx}. Off by
        ///                      default.
        /// </summary>
        public static (objVariable NewVariable, objCANKeyPad Keypad, objCANKeyPadButton Button) PromptAndCreateLinkedVariable(PointF spawnPoint, string groupName = null, int ownerTab = 0, bool allowStateSelection = false)
        {
            // Safety check: Can they even link anything?
            var allKeypads = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>().ToList();
            if (allKeypads.Count == 0)
            {
                MessageBox.Show("No Keypads found in the project. Please add one from the CANBus menu in the main menu.", "No Keypads", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return (null, null, null);
            }

            using (var wizard = new frmKeypadButtonSelector(allowStateSelection))
            {
                // A dialog closed with OK but without both picks is treated like a cancel.
                if (wizard.ShowDialog() != DialogResult.OK || wizard.SelectedKeypad == null || wizard.SelectedButton == null)
                {
                    return (null, null, null);
                }

                var sk = wizard.SelectedKeypad;
                var sb = wizard.SelectedButton;
                // OutputLinkID from the wizard: 0 = whole keypad, 1..3 = LED_1..LED_3.
                int stateId = wizard.SelectedOutputLinkID;
                string stateSuffix = "";
                // Without state selection the suffix stays empty even if the wizard reports a
                // nonzero ID.
                if (allowStateSelection && stateId > 0)
                {
                    // _S0 / _S1 / _S2 for LED_1..LED_3.
                    stateSuffix = $"_S{stateId - 1}";
                }

                // Generate Name with truncation logic (17 char limit)
                string buttonSuffix = $"_B{sb.ButtonNumber}";
                // Example: button 12 with state 2 gives "_B12" and "_S1", leaving 17 - 4 - 3 = 10
                // characters for the keypad name.
                int maxBaseLength = PDMobjBaseClass.MaximumNameLen - buttonSuffix.Length - stateSuffix.Length;
                // Math.Max guards against a negative length if the suffixes alone exceed 17
                // characters.
                string sk_baseName = sk.Name.Length > maxBaseLength ? sk.Name.Substring(0, System.Math.Max(0, maxBaseLength)) : sk.Name;
                
                string proposedName = sk_baseName + buttonSuffix + stateSuffix;

                // The variable is only built here, not added to the repository; the caller decides
                // whether to keep it.
                var newVar = new objVariable(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    Name = proposedName,
                    ValueSource = new TriggerSource
                    {
                        SourceObjectID = sb.ObjectID,
                        OutputLinkID = stateId
                    },
                    X = spawnPoint.X,
                    Y = spawnPoint.Y,
                    GroupName = groupName,
                    OwnerTab = ownerTab
                };

                return (newVar, sk, sb);
            }
        }
    }
}
