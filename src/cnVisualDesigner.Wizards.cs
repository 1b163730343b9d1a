/*
 * Opens the designer's create-or-edit dialogs for each kind of block, then either registers a new
 * object with the system or redraws an edited one. Most methods branch on a null argument: null
 * means create, and non-null means edit that object. On the create path, the dialog's result is
 * placed at spawnPoint and tagged with MouseGroupName and CurrentTab, and only then passed to
 * PDMApplicationCoordinator.Instance.AddObjectToSystem. That order matters because the object
 * should carry its position, group and tab when it is registered. On the edit path, the existing
 * object is handed to the dialog, and RefreshObjectsVisualNode redraws its node after OK. A
 * cancelled dialog leaves the system unchanged in every method that shows one.
 */
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.Properties;
using EVLAZA.UI;
using EVLAZA.UI.Helpers;
using EVLAZA.UI.WizardsGeneral;
using EVLAZA.Wizards;
using EVLAZA.WindowPages.Prototyping;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Reflection.Emit;
using System.Security.Policy;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace EVLAZA
{
    public partial class cnVisualDesigner : UserControl
    {
        #region Frequency Input Wizard

        /// <summary>
        /// A null passed opens an empty frequency-input dialog to create an object; a non-null
        /// passed opens the dialog on that object to edit it. Cancel does nothing in either case.
        /// </summary>
        private void ShowFreqInputQuickForm(PointF spawnPoint, objFreqInput? passed = null)
        {
            if (passed == null)
            {
                using (var form = new frmWizFreqInput(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // FinalResult becomes the new object and is placed where the user clicked,
                        // in the current group and tab, before it is registered.
                        var obj = form.FinalResult;
                        obj.X = spawnPoint.X;
                        obj.Y = spawnPoint.Y;
                        obj.GroupName = MouseGroupName;
                        obj.OwnerTab = CurrentTab;
                        PDMApplicationCoordinator.Instance.AddObjectToSystem(obj);
                    }
                }
            }
            else
            {
                using (var form = new frmWizFreqInput(passed))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // passed is reassigned to the form's result, so the refresh below draws
                        // that object. Each output link is then rebuilt as a new OutPutLink
                        // copying only OutputLinkID and OutputLinkName. If OutputLinks is null,
                        // the ?. leaves it null rather than making an empty list.
                        passed = form.FinalResult;

                        // Ensure persistence if modified
                        passed.OutputLinks = form.FinalResult.OutputLinks?.Select(o => new OutPutLink
                        {
                            OutputLinkID = o.OutputLinkID,
                            OutputLinkName = o.OutputLinkName
                        }).ToList();

                        // Redraws the edited node so changes to its output links show on the
                        // canvas.
                        RefreshObjectsVisualNode(passed);
                    }
                }
            }
        }
        #endregion


        #region Multiplexer (Wizard)

        /// <summary>
        /// No dialog is shown. A null existing creates a multiplexer at once, named from the next
        /// user object ID; for example, an ID of 7 gives "Multiplexer_7". A non-null existing is
        /// only redrawn.
        /// </summary>
        private void ShowMultiplexerWizard(PointF spawnPoint, objMultiplexer? existing = null)
        {
            if (existing == null)
            {
                // Every object built in this class takes the coordinator's GetNewObjectVersion
                // value in its constructor, as here.
                var created = new objMultiplexer(PDMApplicationCoordinator.Instance!.GetNewObjectVersion())
                {
                    Name = $"Multiplexer_{PDMApplicationCoordinator.Instance!.Repository.GetNextUserObjectID()}",
                    X = spawnPoint.X,
                    Y = spawnPoint.Y,
                    GroupName = MouseGroupName,
                    OwnerTab = CurrentTab
                };
                if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(created))
                {
                }
            }
            else
            {
                // Editing a multiplexer has no dialog here; the existing node is just redrawn.
                RefreshObjectsVisualNode(existing);
            }
        }

        #endregion 

        #region LevelSwitch (Wizard)

        /// <summary>
        /// The new level switch is built first with the defaults Above and threshold 0 so those can
        /// seed the dialog. It is registered only on OK, so cancelling discards it without touching
        /// the system.
        /// </summary>
        private void ShowLevelSwitchWizard(PointF spawnPoint, objLevelSwitch? passed = null)
        {
            if (passed == null)
            {
                var created = new objLevelSwitch(PDMApplicationCoordinator.Instance!.GetNewObjectVersion())
                {
                    Name = "Level Switch",
                    Description = "Compares input vs threshold.",
                    X = spawnPoint.X,
                    Y = spawnPoint.Y,
                    Mode = objLevelSwitch.ComparisonMode.Above,
                    Threshold = 0,
                    GroupName = MouseGroupName,
                    OwnerTab = CurrentTab
                };
               
        // The dialog starts from the object's current mode and threshold and returns the user's
        // choice through SelectedMode and SelectedThreshold.
        using (FrmQuickLevelSwitch dlg = new FrmQuickLevelSwitch(created.Mode, created.Threshold))
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // The user's choice is copied onto the object before AddObjectToSystem, so
                        // the registered object never carries the placeholder defaults.
                        created.Mode = dlg.SelectedMode;
                        created.Threshold = dlg.SelectedThreshold;

                        
                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(created))
                        {
                        }
                    }
                }
            }
            else
            {
                using (FrmQuickLevelSwitch dlg = new FrmQuickLevelSwitch(passed.Mode, passed.Threshold))
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK)
                    {
                        // Editing writes the new mode and threshold straight into the existing
                        // object rather than replacing it, then redraws the node.
                        passed.Mode = dlg.SelectedMode;
                        passed.Threshold = dlg.SelectedThreshold;

                      RefreshObjectsVisualNode(passed);
                    }
                }
            }
        }

        #endregion

        #region Hysteresis (Wizard)

        /// <summary>
        /// On the create path a null FinalResult aborts quietly with no message. On the edit path
        /// nothing is read back from the form; passed is only redrawn after OK.
        /// </summary>
        private void ShowHysteresisWizard(PointF spawnPoint, objHysteresis? passed = null)
        {
            if (passed == null)
            {
                // Create New
                using (EVLAZA.UI.Wizards.frmWizHysteresis form = new EVLAZA.UI.Wizards.frmWizHysteresis(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var created = form.FinalResult;
                        // A null result ends the method before any placement or registration.
                        if (created == null) return;

                        created.X = spawnPoint.X;
                        created.Y = spawnPoint.Y;
                        created.GroupName = MouseGroupName;
                        created.OwnerTab = CurrentTab;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(created))
                        {
                        }
                    }
                }
            }
            else
            {
                // Edit Existing
                using (EVLAZA.UI.Wizards.frmWizHysteresis form = new EVLAZA.UI.Wizards.frmWizHysteresis(passed))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passed);
                    }
                }
            }
        }
        #endregion

        #region Variable->CAN Input (Wizard)
        /// <summary>
        /// Builds a variable fed by a CAN input variable, with no dialog and no spawn point. For
        /// example, a CAN variable named Speed gives a variable named "V_Speed".
        /// </summary>
        public void CreateVariableLinkedToCANInput(objCANInputVariable canVar)
        {
            // This stays 0, so the variable is always placed at (100, 100) on the current tab.
            int numVarsOfThisType = 0;
            objVariable newVar = new objVariable(PDMApplicationCoordinator.Instance!.GetNewObjectVersion());
            newVar.Name = "V_" + canVar.Name;

            TriggerSource ts = new TriggerSource();
            ts.SourceObjectID = canVar.ObjectID;
            // The TriggerSource points at the CAN variable's ObjectID and its output link with ID
            // 1, and that becomes the variable's ValueSource.
            ts.OutputLinkID = 1;
            newVar.ValueSource = ts;
            newVar.X = 100 + numVarsOfThisType;
            newVar.Y = 100 + numVarsOfThisType;
            newVar.GroupName = MouseGroupName;
            newVar.OwnerTab = CurrentTab;

            if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(newVar))
            {
            }
        }
        #endregion

        #region StateDecoder (Wizard)
        /// <summary>
        /// Adds a state decoder at the spawn point with no dialog.
        /// </summary>
        private void ShowStateDecoderAdder(PointF spawnPoint, object value)
        {
            var created = new objDenumerator(PDMApplicationCoordinator.Instance!.GetNewObjectVersion());
            created.Y = spawnPoint.Y;
            created.X = spawnPoint.X;
            created.GroupName = MouseGroupName;
            created.OwnerTab = CurrentTab;
            // The suffix is the count of existing objDenumerator objects, taken before this one is
            // added. The first decoder is therefore "StateDecoder0", and with two already present
            // the next is "StateDecoder2".
            created.Name = "StateDecoder" + PDMApplicationCoordinator.Instance!.Repository.GetObjectsOfType<objDenumerator>().Count.ToString();

            if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(created))
            {
            }
        }

        #endregion

        #region KeypadInput (Selector)
        /// <summary>
        /// Key-pad buttons can only be linked if at least one CAN key pad exists, so that is
        /// checked before any create or edit work.
        /// </summary>
        private void ShowKeypadInputSelector(PointF spawnPoint, objVariable passedVariable)
        {
            // ToList materialises the filtered repository objects so Count can be checked once.
            var objs = PDMApplicationCoordinator.Instance.Repository.FilterByType(PDMObjectType.CANKeyPad).ToList();
            if (objs.Count == 0)
            {
                MessageBox.Show(
                    "⚠️ No CAN KeyPads are currently defined.\n\nPlease create one in the KeyPad Manager before selecting a button.",
                    "No KeyPads Found",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );

                // The key-pad manager opens modally. The method then returns whatever the user did
                // there, so the user has to start the selection again.
                using (var mgr = new frmKeyPadsManager())
                    mgr.ShowDialog();
                return;
            }

            if (passedVariable == null)
            {
                // The helper prompts for a key pad and button and builds the variable at the spawn
                // point with the current group and tab. A null variable means no selection was
                // made, and nothing is added.
                var (createdVar, kp, btn) = KeyPadSelectorHelper.PromptAndCreateLinkedVariable(spawnPoint, MouseGroupName, CurrentTab);
                if (createdVar != null)
                {
                    if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdVar))
                    {

                    }
                }
            }
            else
            {
                // In edit mode, the selector opens on the existing variable, filtered to
                // CANKeyPadButton objects. After OK this method copies nothing back and only
                // redraws the variable's node.
                using (var form = new frmPDMObjectsSelector(passedVariable, PDMObjectType.CANKeyPadButton))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passedVariable);
                    }
                }
            }
        }

        #endregion


        #region Blinker (ModuleLEDControl) (Wizard)

        /// <summary>
        /// The edit path runs first and returns early, so the creation code below runs only when
        /// passedObject is null.
        /// </summary>
        private void ShowBlinkerWizard(PointF spawnPoint, objModuleBlinker? passedObject = null)
        {
            // ✅ Editing path
            if (passedObject != null)
            {
                using (var form = new UI.Wizards.frmWizBlinker(passedObject))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The local is replaced by the form's result, and that object is the one
                        // redrawn.
                        passedObject = form.FinalResult;
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
                return;
            }

            // ✅ New creation path
            using (var form = new UI.Wizards.frmWizBlinker(null))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    var created = form.FinalResult;

                    // A null result after OK shows a warning, and nothing is placed or added.
                    if (created == null)
                    {
                        MessageBox.Show("Failed to retrieve the newly created Blinker.",
                                        "Error",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        return;
                    }

                    created.X = spawnPoint.X;
                    created.Y = spawnPoint.Y;
                    created.GroupName = MouseGroupName;
                    created.OwnerTab = CurrentTab;

                    // ✅ Add to active system
                    PDMApplicationCoordinator.Instance!.AddObjectToSystem(created);
                }
            }
        }

        #endregion

        #region CAN PO Triggering (Wizard)

        /// <summary>
        /// Follows the same edit-first, early-return pattern as the blinker wizard, using the CAN
        /// PO triggering dialog.
        /// </summary>
        private void ShowCANPOTriggeringWizard(PointF spawnPoint, objCANPOTriggering? passedObject = null)
        {
            // ✅ Editing path
            if (passedObject != null)
            {
                using (var form = new UI.Wizards.frmWizCANPOTriggering(passedObject))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The form's result replaces the local reference before the redraw, so the
                        // node drawn is the one the dialog returned.
                        passedObject = form.FinalResult;
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
                return;
            }

            // ✅ New creation path
            using (var form = new UI.Wizards.frmWizCANPOTriggering(null))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    var created = form.FinalResult;

                    // A null result after OK shows a warning and leaves the system unchanged.
                    if (created == null)
                    {
                        MessageBox.Show("Failed to retrieve the newly created CAN PO Trigger.",
                                        "Error",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
                        return;
                    }

                    created.X = spawnPoint.X;
                    created.Y = spawnPoint.Y;
                    created.GroupName = MouseGroupName;
                    created.OwnerTab = CurrentTab;

                    // ✅ Add to active system
                    PDMApplicationCoordinator.Instance!.AddObjectToSystem(created);
                }
            }
        }

        #endregion


        #region Timer (objTimer) (Wizard)

        /// <summary>
        /// Creating a timer places and registers the dialog's result; editing reassigns to the
        /// dialog's result and redraws it.
        /// </summary>
        private void ShowTimerWizard(PointF spawnPoint, objTimer? passedObject = null)
        {
            if (passedObject == null)
            {
                // Create New
                using (var form = new UI.Wizards.frmWizTimer(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var createdTimer = new objTimer(PDMApplicationCoordinator.Instance!.GetNewObjectVersion());
                        createdTimer = form.FinalResult;

                        // If the dialog returned no timer, the user is warned and nothing is
                        // added.
                        if (createdTimer == null)
                        {
                            MessageBox.Show("Failed to retrieve the newly created Tfr Funcation.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // Position, tab and group are set before registration so the new timer
                        // appears where the user clicked.
                        createdTimer.Y = spawnPoint.Y;
                        createdTimer.X = spawnPoint.X;
                        createdTimer.OwnerTab = CurrentTab;
                        createdTimer.GroupName = MouseGroupName;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdTimer))
                        {

                        }
                    }
                }
            }
            else
            {
                // Edit Existing
                using (var form = new UI.Wizards.frmWizTimer(passedObject))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The form's result replaces passedObject before the refresh, so the
                        // redraw uses the object the dialog returned.
                        passedObject = form.FinalResult;
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
            }
        }

        #endregion
        #region Transfer Function (Wizard)

        /// <summary>
        /// The dialog edits only the transfer-function data. The block's name is asked for
        /// afterwards, and the data is wrapped in a new objTransferFunction1D. Abandoning the
        /// naming step discards everything the dialog produced.
        /// </summary>
        private void ShowTransferFunctionWizard(PointF spawnPoint, objTransferFunction1D? passedObject = null)
        {
            if (passedObject == null)
            {
                // Create New
                using (var form = new frmWizTransferFunctionEditor(null, true))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        string createdName = "";

                        // User naming loop
                        while (true)
                        {
                            // InputBox returns an empty string on Cancel, and the check below then
                            // ends creation. It offers "NewTfrFunc" as the default.
                            string input = Microsoft.VisualBasic.Interaction.InputBox(
                                "Enter a unique name for this Transfer Function (Alphanumeric only, max 17 characters):",
                                "Set Name", "NewTfrFunc");

                            // Blank, whitespace-only or cancelled input leaves the method
                            // entirely, so nothing is added.
                            if (string.IsNullOrWhiteSpace(input))
                                return;

                            // The limit enforced is PDMobjBaseClass.MaximumNameLen, and a longer
                            // name re-prompts. The input is not trimmed here, so leading or
                            // trailing spaces count toward the length and then fail the character
                            // check.
                            if (input.Length > PDMobjBaseClass.MaximumNameLen)
                            {
                                MessageBox.Show("Name must be 17 characters or fewer.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                continue;
                            }

                            // The anchored pattern accepts one or more ASCII letters or digits
                            // only. For example, "Pump1" passes, while "Pump_1" and "Pump 1"
                            // re-prompt.
                            if (!Regex.IsMatch(input, @"^[a-zA-Z0-9]+$"))
                            {
                                MessageBox.Show("Name must contain alphanumeric characters only (A-Z, 0-9).", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                continue;
                            }

                            createdName = input;
                            break;
                        }

                        // The dialog's FinalResult becomes the TransferFunction of a freshly built
                        // block.
                        var newTfr = new objTransferFunction1D(PDMApplicationCoordinator.Instance!.GetNewObjectVersion());
                        newTfr.TransferFunction= form.FinalResult;

                        if (newTfr == null)
                        {
                            MessageBox.Show("Failed to retrieve the newly created Tfr Funcation.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        // The validated name from the loop is applied, and the block is placed
                        // before it is registered.
                        newTfr.Name = createdName;
                        newTfr.Y = spawnPoint.Y;
                        newTfr.X = spawnPoint.X;
                        newTfr.OwnerTab = CurrentTab;
                        newTfr.GroupName = MouseGroupName;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(newTfr))
                        {

                        }
                    }
                }
            }
            else
            {
                // Edit Existing
                using (var form = new frmWizTransferFunctionEditor(passedObject.TransferFunction, true))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
            }
        }

        #endregion


        #region Module Wiper Wizard

        /// <summary>
        /// Editing redraws passedObject after OK. Creating reads the dialog's Result property,
        /// places the object and registers it.
        /// </summary>
        private void ShowWiperWizard(PointF spawnPoint, objModuleWiper? passedObject = null)
        {
            if (passedObject != null)
            {
                using (var form = new UI.Wizards.frmWizWiperModule(passedObject))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
            }
            else
            {
                using (var form = new UI.Wizards.frmWizWiperModule(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var created = form.Result;
                        // A null Result shows a warning, and nothing is added.
                        if (created == null)
                        {
                            MessageBox.Show("Failed to create Wiper.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        created.X = spawnPoint.X;
                        created.Y = spawnPoint.Y;
                        created.GroupName = MouseGroupName;
                        created.OwnerTab = CurrentTab;

                        PDMApplicationCoordinator.Instance!.AddObjectToSystem(created);

                    }
                }
            }
        }

        #endregion

        #region Maths Block Wizard

        /// <summary>
        /// A new maths block is registered and then redrawn at once. The edit path requires the
        /// dialog to report a non-null CreatedMathsBlock before it redraws.
        /// </summary>
        private void ShowMathsBlockWizard(PointF spawnPoint, objMathsBlock? passedObject = null)
        {
            if (passedObject == null)
            {
                // Create New MathsBlock Object
                using (var f = new frmWizMathsBlock(null))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                      var createdMathsBlock = f.CreatedMathsBlock;
                        // A null CreatedMathsBlock after OK shows a warning and stops before
                        // placement.
                        if (createdMathsBlock == null)
                        {
                            MessageBox.Show("Failed to retrieve the newly created Maths Block.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                  
                        createdMathsBlock.Y = spawnPoint.Y;
                        createdMathsBlock.X = spawnPoint.X;
                        createdMathsBlock.GroupName = MouseGroupName;
                        createdMathsBlock.OwnerTab = CurrentTab;

                        // AddObjectToSystem runs first so the block is in the system when
                        // RefreshObjectsVisualNode draws it.
                        PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdMathsBlock);
                        RefreshObjectsVisualNode(createdMathsBlock);
                    }
                }
            }
            else
            {
                //Edit Existing MathsBlock Object
                using (var f = new frmWizMathsBlock(passedObject!))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        // If the dialog reports no block after an edit, the user is warned and the
                        // existing node is not redrawn.
                        if (f.CreatedMathsBlock == null)
                        {
                            MessageBox.Show("Failed to retrieve the updated Maths Block.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        RefreshObjectsVisualNode(passedObject!);
                    }
                }
            }
        }

        #endregion
        #region LogicBlock (Wizard)

        /// <summary>
        /// A null passedObject creates, registers and immediately redraws a logic block. A non-null
        /// one is edited in the dialog and then redrawn.
        /// </summary>
        private void ShowLogicBlockWizard(PointF spawnPoint, objLogicBlock? passedObject = null)
        {
            if (passedObject == null)
            {
                using (var f = new frmWizLogicBlock(null))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        var createdLogicBlock = f.CreatedLogicBlock;
                        // A null CreatedLogicBlock after OK shows a warning, and nothing is added.
                        if (createdLogicBlock == null)
                        {
                            MessageBox.Show("Failed to retrieve the newly created Logic Block.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        createdLogicBlock.Y = spawnPoint.Y;
                        createdLogicBlock.X = spawnPoint.X;
                        createdLogicBlock.OwnerTab = CurrentTab;
                        createdLogicBlock.GroupName = MouseGroupName;
                        createdLogicBlock.OwnerTab = CurrentTab;
                        // The block is registered before its node is refreshed, as in the maths
                        // block wizard.
                        PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdLogicBlock);
                        RefreshObjectsVisualNode(createdLogicBlock);
                    }
                }
            }
            else
            {
                using (var f = new frmWizLogicBlock(passedObject))
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        RefreshObjectsVisualNode(passedObject!);
                    }
                }
            }
        }

        #endregion


        #region PowerOutput (Wizard)

        /// <summary>
        /// Although the parameter is not declared nullable, null selects creation and any other
        /// value selects editing.
        /// </summary>
        private void ShowPowerOutputWizard(PointF spawnPoint, objPowerOutput passedObject)
        {
            if (passedObject == null)
            {
                using (var form = new Wizards.frmWizPowerOutput(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        var obj = form.FinalResult;
                        // A null result ends creation quietly without a message.
                        if (obj == null) return;

                        obj.X = spawnPoint.X;
                        obj.Y = spawnPoint.Y;
                        obj.GroupName = MouseGroupName;
                        obj.OwnerTab = CurrentTab;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(obj))
                        {

                        }
                    }
                }
            }
            else
            {
                using (var form = new Wizards.frmWizPowerOutput(passedObject))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The form's result replaces the local reference, and that object is
                        // redrawn.
                        passedObject = form.FinalResult;
                        RefreshObjectsVisualNode(passedObject);
                    }
                }
            }

        }

        #endregion


        #region Constants (Wizard)

        /// <summary>
        /// Null passedConstant creates a constant from the dialog; otherwise the dialog edits it
        /// and the returned object is redrawn.
        /// </summary>
        private void ShowConstantWizard(PointF spawnPoint, objConstant passedConstant)
        {
            if (passedConstant == null)
            {
                using (var form = new UI.Wizards.frmWizConstant(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                       var createdObject = form.FinalResult;
                        // A null result after OK shows a warning and leaves the system unchanged.
                        if (createdObject == null)
                        {
                            MessageBox.Show("Failed to create Constant.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }

                        createdObject.X = spawnPoint.X;
                        createdObject.Y = spawnPoint.Y;
                        createdObject.GroupName = MouseGroupName;
                        createdObject.OwnerTab = CurrentTab;

                        PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdObject);
                    }
                }
            }
            else
            {
                using (var form = new UI.Wizards.frmWizConstant(passedConstant))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The local is reassigned to the form's result before the refresh.
                        passedConstant = form.FinalResult;
                        RefreshObjectsVisualNode(passedConstant);
                    }
                }
            }
        }

        #endregion

        #region Connectors (Wizard)

        /// <summary>
        /// Only the creation path exists: with a null passCon the user names a connector, and it is
        /// built and registered at the spawn point. A non-null passCon returns without doing
        /// anything.
        /// </summary>
        private void ShowConnectorWizard(PointF spawnPoint, objConnector passCon)
        {
            if (passCon == null)
            {
                string conName;
                while (true)
                {
                    conName = Microsoft.VisualBasic.Interaction.InputBox(
                        "Enter a name for the connector (A–Z, 0–9, max 17 characters):",
                        "New Connector", "");

                    // An empty name, which includes Cancel, ends the method without creating a
                    // connector.
                    if (string.IsNullOrWhiteSpace(conName))
                        return;

                    // Trimming comes before the checks, so " Pump1 " is accepted as "Pump1", while
                    // an inner space still fails the pattern.
                    conName = conName.Trim();

                    // Names longer than PDMobjBaseClass.MaximumNameLen re-prompt instead of being
                    // cut short.
                    if (conName.Length > PDMobjBaseClass.MaximumNameLen)
                    {
                        MessageBox.Show("Connector name must be 17 characters or fewer.",
                                        "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    // Only ASCII letters and digits pass; anything else shows a warning and loops
                    // back to the prompt.
                    if (!Regex.IsMatch(conName, @"^[a-zA-Z0-9]+$"))
                    {
                        MessageBox.Show("Connector name must be alphanumeric only (A–Z, 0–9).",
                                        "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    break;
                }

                var newCon = new objConnector(PDMApplicationCoordinator.Instance!.GetNewObjectVersion());
                if (newCon == null)
                {
                    MessageBox.Show("Failed to create Connector.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // The validated name from the loop becomes the connector's Name before
                // registration.
                newCon.Name = conName;
                newCon.X = spawnPoint.X;
                newCon.Y = spawnPoint.Y;
                newCon.GroupName = MouseGroupName;
                newCon.OwnerTab = CurrentTab;

                if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(newCon))
                {
                   
                }
            }
        }

        #endregion


        #region Variable (Wizard)

        /// <summary>
        /// Creating opens the object selector to pick a source object and output link. The variable
        /// is named from both; for example, a source named Ignition with a link named On gives
        /// "V_Ignition_On".
        /// </summary>
        private void ShowVariableWizard(PointF spawnPoint, objVariable passedVariable)
        {
            if (passedVariable == null)
            {
                using (var form = new frmPDMObjectsSelector(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The selector's SelectedTriggerSource becomes the new variable's
                        // ValueSource, so the variable reads the chosen output link.
                        var createdVariable = new objVariable(PDMApplicationCoordinator.Instance!.GetNewObjectVersion())
                        {
                            Name = "V_" + form.SelectedTriggerSourceObjectName + "_" + form.SelectedTriggerOutputLinkName,
                            ValueSource = form.SelectedTriggerSource,
                            X = spawnPoint.X,
                            Y = spawnPoint.Y,
                            GroupName = MouseGroupName,
                            OwnerTab = CurrentTab
                        };

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdVariable))
                        {
                          
                        }
                    }
                }
            }
            else
            {
                using (var form = new frmPDMObjectsSelector(passedVariable))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // Editing writes the new source into the existing variable rather than
                        // replacing the variable.
                        passedVariable.ValueSource = form.SelectedTriggerSource;
                        // The variable's cached input-link data is cleared after its source
                        // changes and before the redraw reads it.
                        passedVariable.InvalidateInputLinkCache();
                        RefreshObjectsVisualNode(passedVariable);
                    }
                }
            }
        }

        #endregion


        #region Digital Input (Wizard)

        /// <summary>
        /// Null passedDigInput creates a digital input from the dialog. Otherwise the dialog edits
        /// it, and the returned object's output links are rebuilt before redrawing.
        /// </summary>
        private void ShowDigitalInputWizard(PointF spawnPoint, objDigitalInput passedDigInput)
        {
            if (passedDigInput == null)
            {
                using (var form = new Wizards.frmWizDigitalInput(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The dialog's FinalResult is placed, grouped and tagged with the current
                        // tab before it is registered.
                        var createdObject = form.FinalResult;
                        createdObject.X = spawnPoint.X;
                        createdObject.Y = spawnPoint.Y;
                        createdObject.GroupName = MouseGroupName;
                        createdObject.OwnerTab = CurrentTab;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdObject))
                        {
                        }
                    }
                }
            }
            else
            {
                using (var form = new Wizards.frmWizDigitalInput(passedDigInput))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {

                        // passedDigInput is replaced by the form's result. Each output link is
                        // then rebuilt as a new OutPutLink carrying only its ID and name, and a
                        // null list stays null.
                        passedDigInput = form.FinalResult;
                        passedDigInput.OutputLinks = form.FinalResult.OutputLinks?.Select(o => new OutPutLink
                        {
                            OutputLinkID = o.OutputLinkID,
                            OutputLinkName = o.OutputLinkName
                        }).ToList();

                        // Redraws the digital input so its rebuilt output links appear on the
                        // canvas.
                        RefreshObjectsVisualNode(passedDigInput);
                    }
                }
            }
        }
        #endregion

        #region Counter (Wizard)

        /// <summary>
        /// Null passedCounter creates a counter from the dialog's FinalResult at the spawn point.
        /// Otherwise the dialog edits the counter, and after OK only its node is redrawn.
        /// </summary>
        private void ShowCounterWizard(PointF spawnPoint, objCounter passedCounter)
        {
            if (passedCounter == null)
            {
                using (var form = new UI.Wizards.frmWizCounter(null))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // The dialog's result is placed and tagged with the current group and tab
                        // before AddObjectToSystem registers it.
                        var createdObject = form.FinalResult;
                        createdObject.X = spawnPoint.X;
                        createdObject.Y = spawnPoint.Y;
                        createdObject.GroupName = MouseGroupName;
                        createdObject.OwnerTab = CurrentTab;

                        if (PDMApplicationCoordinator.Instance!.AddObjectToSystem(createdObject))
                        {
                        }
                    }
                }
            }
            else
            {
                using (var form = new UI.Wizards.frmWizCounter(passedCounter))
                {
                    if (form.ShowDialog() == DialogResult.OK)
                    {
                        // Nothing is read back from the form here; the existing counter's node is
                        // simply redrawn.
                        RefreshObjectsVisualNode(passedCounter);
                    }
                }
            }
        }

        #endregion

    }
}
