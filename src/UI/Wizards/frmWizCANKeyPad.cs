/*
 * Runs a modal editor for one CAN keypad. The user picks a model from a fixed list and sets the
 * bus, a hex CAN ID, brightness and backlight options, then clicks the drawn keypad buttons to
 * choose one and edit its name, action, LED colours and LED sources. The keypad object is held in
 * _keyPad and edited in place through data bindings and event handlers, while _selectedButton is
 * the button that every per-button control writes to. Load fills and binds the controls, choosing
 * a model for a new keypad rebuilds its button list, and each paint rebuilds the hit rectangles
 * that mouse clicks are tested against. Finish checks that the CAN ID is unique on its bus and
 * records the model type before returning OK; a File menu exports the keypad as JSON and can read
 * such a file back.
 */
using System.Linq;
using System.Text.Json;
using EVLAZA.Core;
using EVLAZA.HelperClasses;
using EVLAZA.PDMObjects;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA.UI.Wizards;

public partial class frmWizCANKeyPad : Form
{
    private int visualRows;
    private int visualCols;
    /// <summary>
    /// Wrapper written by Export and read by Import, so the file carries the keypad together with a
    /// FileType marker that Import compares against "KeyPadWizard" before accepting anything.
    /// </summary>
    public class KeyPadExportFile
    {
        public objCANKeyPad KeyPad { get; set; }
        // Optional: add sentinel to detect wrong file types
        public string FileType { get; set; } = "KeyPadWizard";
    }

    /// <summary>
    /// The keypad being edited. Bound controls, the property grid and every handler read this field
    /// when they run. Import replaces it with a new instance, which is why Import also rebinds the
    /// controls that Load bound.
    /// </summary>
    private objCANKeyPad _keyPad; // your keypad DB
    /// <summary>
    /// True when the caller passed in a keypad. In that case the part number combo is locked and
    /// the button list is never regenerated, so existing buttons and their ObjectIDs are kept.
    /// </summary>
    private bool _isExistingKeypad;
    /// <summary>
    /// Raised while Load and Import set the part number combo programmatically, so
    /// cmbPartNumber_SelectedIndexChanged does not wipe and rebuild the buttons during that
    /// assignment.
    /// </summary>
    private bool _isInitializing = false;
    /// <summary>
    /// Hit-test table pairing an index into _keyPad.Buttons with the rectangle it was drawn in. It
    /// is cleared and refilled on every paint, so clicks always test against the most recently
    /// drawn layout, whether rotated or not.
    /// </summary>
    private List<(int index, Rectangle rect)> buttonRects = new();
    /// <summary>
    /// Target of all per-button controls. The lambdas added in BindSelectedButtonControls read this
    /// field when they fire, so reassigning it redirects their writes to the newly chosen button.
    /// </summary>
    private objCANKeyPadButton _selectedButton;
    readonly Color[] ringColors = { Color.Red, Color.Green, Color.Blue };
    /// <summary>
    /// Reverse of partNumberToKeyPadTypeMap, built in the constructor to turn a stored KeyPadType
    /// back into a combo entry. ToDictionary throws if two part numbers ever map to the same enum
    /// value.
    /// </summary>
    private Dictionary<objCANKeyPad.eKeyPadType, string> keyPadTypeToPartNumberMap;
    public frmWizCANKeyPad(objCANKeyPad keypad = null, string _newKeyPadName = "")
    {
        // A new keypad gets a fresh object version from the coordinator; a keypad passed in is
        // edited directly rather than copied.
        _keyPad = keypad ?? new objCANKeyPad(PDMApplicationCoordinator.Instance.GetNewObjectVersion());
        _isExistingKeypad = keypad != null;
        if (!_isExistingKeypad)
        {
            _keyPad.Name = _newKeyPadName;
        }

        // Field initializers have already run by this point, so partNumberToKeyPadTypeMap is
        // filled before the inversion below.
        InitializeComponent();

        keyPadTypeToPartNumberMap = partNumberToKeyPadTypeMap.ToDictionary(kvp => kvp.Value, kvp => kvp.Key);
    }

    /// <summary>
    /// Returns the same instance that was edited, including changes written before the user
    /// cancelled, because bindings and handlers write straight into it.
    /// </summary>
    public objCANKeyPad GetConfiguredKeyPad() => _keyPad;

    /// <summary>
    /// Logical rows and columns for each part number. Its keys also fill the part number combo, so
    /// any entry added here needs a matching key in partNumberToKeyPadTypeMap, or Finish and Export
    /// will leave KeyPadType unchanged.
    /// </summary>
    private Dictionary<string, (int rows, int cols)> layoutMap = new()
    {
        { "Blink PKP-1600-SI", (1, 6) },
        { "Blink PKP-2200-SI", (2, 2) },
        { "Blink PKP-2300-SI", (2, 3) },
        { "Blink PKP-2400-SI", (2, 4) },
        { "Blink PKP-2500-SI", (2, 5) },
        { "Blink PKP-2600-SI", (2, 6) },
        { "Blink PKP-3500-SI", (3, 5) }
    };
    /// <summary>
    /// Part number to enum, used when Finish and Export write KeyPadType. Its keys have to match
    /// layoutMap's keys exactly.
    /// </summary>
    private Dictionary<string, objCANKeyPad.eKeyPadType> partNumberToKeyPadTypeMap = new()
    {
        { "Blink PKP-1600-SI", objCANKeyPad.eKeyPadType.Blink1600 },
        { "Blink PKP-2200-SI", objCANKeyPad.eKeyPadType.Blink2200 },
        { "Blink PKP-2300-SI", objCANKeyPad.eKeyPadType.Blink2300 },
        { "Blink PKP-2400-SI", objCANKeyPad.eKeyPadType.Blink2400 },
        { "Blink PKP-2500-SI", objCANKeyPad.eKeyPadType.Blink2500 },
        { "Blink PKP-2600-SI", objCANKeyPad.eKeyPadType.Blink2600 },
        { "Blink PKP-3500-SI", objCANKeyPad.eKeyPadType.Blink3500 }
    };

    /// <summary>
    /// Logical layout of the current model. Zero in either value makes DrawKeyPadButtons draw
    /// nothing.
    /// </summary>
    int KeyPadRows;
    int KeyPadCols;
    /// <summary>
    /// Drawing orientation. It is copied from chkRotate by its CheckedChanged handler and by
    /// GenerateNewButtonsDatabase.
    /// </summary>
    bool isRotated; // To toggle visual orientation
    /// <summary>
    /// Gap in pixels between buttons and around the outside of the grid, used in both the size and
    /// the position arithmetic of DrawKeyPadButtons.
    /// </summary>
    private const int BUTTON_MARGIN = 10;

    /// <summary>
    /// Load order matters. The part number is chosen while _isInitializing is set, the bindings are
    /// attached, then the buttons are built for a new keypad, and only then is the first button
    /// selected and bound. Button lookups fail on an empty list, so Buttons[0] needs the keypad to
    /// hold at least one button by that point.
    /// </summary>
    private void frmWizCANKeyPad_Load(object sender, EventArgs e)
    {
        // Re-Position UI buttons
        WizardLayoutHelper.PlaceRightRow(
                            this,
                            CurrentAutoScaleDimensions,
                            AutoScaleDimensions,
                            4,
                            8,
                            6,
                            new Control[] { btnCancel, btnFinish });

        // Initial Form Set-up
        _isInitializing = true;
        // Overrides the SizableToolWindow border set in the designer, so at run time the dialog
        // cannot be resized or maximized.
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        Text = "CAN KeyPad Configuration | " + _keyPad.Name;
        if (_isExistingKeypad)
        {
            cmbPartNumber.Enabled = false;
        }
        // Initialize part number dropdown
        cmbPartNumber.Items.AddRange(layoutMap.Keys.ToArray());
        // For an existing keypad, the combo shows the model matching its stored KeyPadType. For a
        // new keypad, or a type missing from the map, it falls back to the first entry.
        if (_keyPad != null && keyPadTypeToPartNumberMap.TryGetValue(_keyPad.KeyPadType, out string matchedPart))
        {
            cmbPartNumber.SelectedItem = matchedPart;
        }
        else if (cmbPartNumber.Items.Count > 0)
        {
            cmbPartNumber.SelectedIndex = 0;
        }

        // The grid shows the whole keypad until a drawn button is clicked. From then on
        // picKeypad_MouseClick points it at that button.
        propertyGrid.SelectedObject = _keyPad; // Entire DB of the KeyPad

        // Hooked here rather than in the designer, so clicks are only handled once Load has
        // prepared the layout state.
        picKeypad.MouseClick += picKeypad_MouseClick;

        // Bind property controls
        nudButtonBrightness.DataBindings.Add("Value", _keyPad, "ButtonBrightness", true, DataSourceUpdateMode.OnPropertyChanged);
        // OnPropertyChanged pushes each change in the control into the keypad at once, with no
        // wait for validation or Finish.
        nudBackLightBrightness.DataBindings.Add("Value", _keyPad, "BacklightBrightness", true, DataSourceUpdateMode.OnPropertyChanged);
        nudDimmedPercentage.DataBindings.Add("Value", _keyPad, "DimmedPercentage", true, DataSourceUpdateMode.OnPropertyChanged);
        chkStoreState.DataBindings.Add("Checked", _keyPad, "StoreButtonStates", true, DataSourceUpdateMode.OnPropertyChanged);
        // The bus radios are set by hand rather than bound. The two handlers below write the bus
        // back, and only the radio that becomes checked writes.
        radioCan1.Checked = (_keyPad.CANBus == CANBus.CAN1);
        radioCan2.Checked = (_keyPad.CANBus == CANBus.CAN2);

        // Bind backlight colour enum to ComboBox
        cmbBLColour.DataBindings.Clear();
        cmbBLColour.DataBindings.Add("SelectedItem", _keyPad, "BacklightColor", true, DataSourceUpdateMode.OnPropertyChanged);
        cmbBLColour.DataSource = Enum.GetValues(typeof(objCANKeyPad.BLColor));
        // Mono raises no change event for SelectedItem, so the pick is written on SelectedIndexChanged.
        cmbBLColour.SelectedIndexChanged += (_, __) => cmbBLColour.DataBindings["SelectedItem"].WriteValue();

        radioCan1.CheckedChanged += (s, h) =>
        {
            if (radioCan1.Checked) _keyPad.CANBus = CANBus.CAN1;
        };
        radioCan2.CheckedChanged += (s, i) =>
        {
            if (radioCan2.Checked) _keyPad.CANBus = CANBus.CAN2;
        };

        // Shows the stored ID in uppercase hex without a prefix, to sit next to the 0x label; for
        // example CANID 256 displays as "100". The validating TextChanged handler is attached
        // after this assignment, so this first write does not validate.
        txtCanID.Text = _keyPad.CANID.ToString("X");
        chkRotate.DataBindings.Add("Checked", _keyPad, "IsRotated", true, DataSourceUpdateMode.OnPropertyChanged);

        // Input validation for txtCanID
        txtCanID.TextChanged += (s, k) =>
        {
            // Writing Text from inside this handler raises TextChanged again. On that second pass
            // the text is already uppercase, so the nested call only validates and the recursion
            // stops.
            int selectionStart = txtCanID.SelectionStart;
            string upperText = txtCanID.Text.ToUpperInvariant();

            if (txtCanID.Text != upperText)
            {
                txtCanID.Text = upperText;
                txtCanID.SelectionStart = selectionStart; // Restore cursor position
            }

            ValidateHexInput();
        };
        txtCanID.KeyPress += (s, n) =>
        {
            // Blocks typed characters that are not hex digits, with a beep. Lowercase a to f pass
            // because the test uppercases first. Pasted text bypasses KeyPress and is caught by
            // ValidateHexInput instead.
            char c = n.KeyChar;
            if (!char.IsControl(c)) // Allow control characters (like backspace)
            {
                c = char.ToUpperInvariant(c);
                if (!(char.IsDigit(c) || (c >= 'A' && c <= 'F')))
                {
                    n.Handled = true;
                    System.Media.SystemSounds.Beep.Play();
                }
            }
        };
        txtCanID.Leave += (s, p) =>
        {
            // btnFinish.Enabled mirrors the last ValidateHexInput result, so an invalid ID holds
            // the focus in this box until it is corrected.
            if (!btnFinish.Enabled)
            {
                System.Media.SystemSounds.Beep.Play();
                txtCanID.Focus();
                txtCanID.SelectAll();
            }
        };

        // Set-up
        cmbBLColour.SelectedItem = _keyPad.BacklightColor;
        // Takes the layout from the selected model. Only a new keypad gets a generated button
        // list; an existing one keeps its saved buttons and is simply redrawn.
        if (cmbPartNumber.SelectedItem != null && layoutMap.TryGetValue(cmbPartNumber.SelectedItem.ToString(), out var initDims))
        {
            KeyPadRows = initDims.rows;
            KeyPadCols = initDims.cols;
            if (!_isExistingKeypad) GenerateNewButtonsDatabase();
            picKeypad.Invalidate();
        }
        // Cleared before selection and binding so that later user changes to the part number run
        // their handler normally.
        _isInitializing = false;
        _selectedButton = _keyPad.Buttons[0];
        BindSelectedButtonControls();

        // Runs last, so the visibility of the state rows matches the checkbox and the on-state
        // count that BindSelectedButtonControls has just applied.
        RefreshStateSourceButtons();
    }



    /// <summary>
    /// Opens the object selector and, only on OK, stores the chosen source through setSource and
    /// labels targetButton as "object (output link)". On cancel the stored source is left as it was
    /// and the button text becomes "Select Source...". It returns early, without opening the
    /// dialog, when the repository holds no objects.
    /// </summary>
    private void PickTriggerSource(
    Func<TriggerSource> getSource,
    Action<TriggerSource> setSource,
    Button targetButton)
    {
        var objects = PDMApplicationCoordinator.Instance.Repository.GetAll().ToList();
        if (objects.Count == 0)
        {
            MessageBox.Show("No objects yet available.");
            return;
        }

        using var selector = new frmPDMObjectsSelector();
        if (selector.ShowDialog() == DialogResult.OK)
        {
            var triggerSource = selector.SelectedTriggerSource;
            setSource(triggerSource);

            var displayText = selector.SelectedTriggerSourceObjectName + " (" + selector.SelectedTriggerOutputLinkName + ")";
            targetButton.Text = displayText;
        }
        else
        {
            targetButton.Text = "Select Source...";
        }
    }

    /// <summary>
    /// The one place where the CAN ID text reaches the keypad. A parse that succeeds writes CANID
    /// at once, and Finish's enabled state always follows the latest result. Invalid text colours
    /// the box and leaves the last valid CANID in place.
    /// </summary>
    private void ValidateHexInput()
    {
        bool isValid = CANIDParser.TryParse(txtCanID.Text, out int parsedCanID);
        btnFinish.Enabled = isValid;

        if (isValid)
        {
            txtCanID.BackColor = SystemColors.Window;
            _keyPad.CANID = parsedCanID;
        }
        else
        {
            txtCanID.BackColor = Color.LightCoral;
        }
    }

    private void cmbPartNumber_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Load and Import change the selection with _isInitializing set, and an existing keypad's
        // combo is disabled, so only a user changing a new keypad's model gets past this guard.
        if (_isInitializing || _isExistingKeypad) return;                         // Don't run the first time

        string selectedPart = cmbPartNumber.SelectedItem.ToString();
        if (layoutMap.TryGetValue(selectedPart, out var dims))
        {
            // Rebuilds only when the new model's rows or columns differ from the current ones.
            // Rebuilding discards every configured button.
            if (dims.rows != KeyPadRows || dims.cols != KeyPadCols)
            {
                GenerateNewButtonsDatabase();
            }
            picKeypad.Invalidate(); // Redraw KeyPad UI
        }
    }


    /// <summary>
    /// The first click on a drawn button selects it and rebinds the controls and property grid to
    /// it. Each further click on the already selected button advances its UI test state, which
    /// changes the label and ring colour it is drawn with. Rectangles never overlap because of
    /// BUTTON_MARGIN, so at most one can match a click.
    /// </summary>
    private void picKeypad_MouseClick(object sender, MouseEventArgs e)
    {
        Point click = e.Location;

        foreach (var (idx, rect) in buttonRects)
        {
            if (rect.Contains(click))
            {
                if (!ReferenceEquals(_selectedButton, _keyPad.Buttons[idx]))
                {
                    _selectedButton = _keyPad.Buttons[idx];                       // Next click will increment Test State
                    propertyGrid.SelectedObject = _selectedButton;
                    BindSelectedButtonControls();
                    picKeypad.Invalidate();
                    break;
                }
                _selectedButton.UITesting_IncreaseState();                        // Increment Test State
                picKeypad.Invalidate();
            }
        }
        //Temporarily hide Configuration Panel
        if (_selectedButton == null) return; // Don't hide if nothing was selected   
        // The configuration group is hidden after any click once a button is selected, including
        // clicks that miss every button, and a one-shot timer shows it again about 100 ms later.
        grpBoxButtonConfig.Visible = false;

        // Restore after short delay
        var restoreTimer = new System.Windows.Forms.Timer();
        restoreTimer.Interval = 100; // ms
        restoreTimer.Tick += (s, args) =>
        {
            // Stopped and disposed on its first tick, so each click creates one timer and it fires
            // only once.
            restoreTimer.Stop();
            restoreTimer.Dispose();
            grpBoxButtonConfig.Visible = true;
        };
        restoreTimer.Start();

    }

    private void picKeypad_Paint(object sender, PaintEventArgs e)
    {
        DrawKeyPadButtons(e.Graphics);
    }
    private void chkRotate_CheckedChanged(object sender, EventArgs e)
    {
        isRotated = chkRotate.Checked;
        _keyPad.IsRotated = isRotated; // Persist to object
        picKeypad.Invalidate();        // Trigger repaint
    }

    /// <summary>
    /// Return FALSE if another keypad already uses the same CanBus + CANID.
    /// conflictName is set to the conflicting keypad's name (or its ObjectID if Name is empty).
    ///
    /// Iterates all PDM objects that are of Type objCANKeyPad.
    /// </summary>
    private bool IsCanIdUniqueOnBus(out string conflictName)
    {
        // Null when no conflict is found, so callers only read it after a false result.
        conflictName = null;

        try
        {
            IEnumerable<objCANKeyPad> others = null;

            // Prefer a direct repository call if present.
            try
            {
                others = PDMApplicationCoordinator.Instance.Repository.GetObjectsOfType<objCANKeyPad>();
            }
            catch
            {
                // Fallback: grab everything and filter by type.
                others = PDMApplicationCoordinator.Instance.Repository.GetAll().OfType<objCANKeyPad>();
            }

            // A keypad conflicts only when its ObjectID differs and both its bus and its CANID
            // equal this keypad's current values. The first match ends the search.
            foreach (var kp in others)
            {
                if (kp == null) continue;
                if (kp.ObjectID == _keyPad.ObjectID) continue;  // skip self
                if (kp.CANBus != _keyPad.CANBus) continue;  // different bus OK
                if (kp.CANID != _keyPad.CANID) continue;  // different ID OK

                // Falls back to the ObjectID so the warning still names something when the other
                // keypad has a blank name.
                conflictName = string.IsNullOrWhiteSpace(kp.Name) ? kp.ObjectID.ToString() : kp.Name;
                return false; // duplicate found
            }
        }
        catch
        {
            // If anything goes wrong, treat as unique to avoid blocking the user.
        }

        return true;
    }


    private void btnFinish_Click(object sender, EventArgs e)
    {
        // Validate commits any pending edit in the focused control, and ValidateHexInput then
        // parses the ID again, so the uniqueness check below compares the CANID as last entered.
        this.Validate();//Commit all txtboxes
        ValidateHexInput();//Will check if the CAN ID text is valid

        //Validate CanBus + CANID static rule.
        if (!IsCanIdUniqueOnBus(out string conflictName))
        {
            MessageBox.Show(
                $"Another keypad ({conflictName}) is already using CAN ID 0x{_keyPad.CANID:X} on {_keyPad.CANBus}.\n\n" +
                "Please choose a different CAN ID before finishing.",
                "Duplicate CAN ID",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);

            // Focus the CAN ID box to help the user correct it.
            txtCanID.Focus();
            txtCanID.SelectAll();

            // Keep this dialog open:
            return;
        }
        // KeyPadType is written here, on Finish, and on Export. Until then it keeps its earlier
        // value while the combo box already shows the chosen model.
        if (cmbPartNumber.SelectedItem != null)
        {
            string selectedPart = cmbPartNumber.SelectedItem.ToString();
            if (partNumberToKeyPadTypeMap.TryGetValue(selectedPart, out var enumValue))
            {
                _keyPad.KeyPadType = enumValue;
            }
        }
        // Setting DialogResult on a form shown with ShowDialog closes it, and the caller sees OK.
        // The duplicate-ID path above returns before this line, so the dialog stays open.
        DialogResult = DialogResult.OK;
    }

    private void btnCancel_Click(object sender, EventArgs e)
    {
        // Closes the dialog with Cancel. Edits already pushed into _keyPad through bindings and
        // handlers are not undone.
        DialogResult = DialogResult.Cancel;
    }   
  

    /// <summary>
    /// Discards the keypad's buttons and creates one per logical cell, numbered 1 upward in
    /// row-major order; on a 2 by 3 model, row 1 column 0 becomes button 4. Each button gets a
    /// fresh object version and the repository's next user ObjectID, then the first button is
    /// selected and drawn. An unknown part number leaves the list empty with zero dimensions.
    /// </summary>
    private void GenerateNewButtonsDatabase()
    {
        AppLogger.LogInformation("********Generating new buttons database...");

        if (_keyPad == null)
            return;

        AppLogger.LogInformation($"For Keypad ID " + _keyPad.ObjectID.ToString() + " with name " + _keyPad.Name + " and type " + _keyPad.KeyPadType.ToString() + "...");

        _keyPad.Buttons.Clear();
        // Taken from the checkbox rather than from the isRotated field, so the orientation is
        // correct even when this runs before the checkbox handler has fired.
        isRotated = chkRotate.Checked;

        // Requires a selected part number; a null SelectedItem would throw on ToString.
        if (layoutMap.TryGetValue(cmbPartNumber.SelectedItem.ToString(), out var dims))
        {
            KeyPadRows = dims.rows;
            KeyPadCols = dims.cols;
        }
        else
        {
            MessageBox.Show("Invalid part number selected.");
            KeyPadRows = 0;
            KeyPadCols = 0;
            return;
        }

        // Swap dimensions based on rotation
        visualRows = isRotated ? KeyPadCols : KeyPadRows;
        visualCols = isRotated ? KeyPadRows : KeyPadCols;

        // Create button definitions in logical order
        for (int r = 0; r < KeyPadRows; r++)
        {
            for (int c = 0; c < KeyPadCols; c++)
            {
                int logicalIndex = r * KeyPadCols + c;
                // Names are the keypad name plus "_B" and the 1-based number. The base is cut so
                // that the whole name fits in MaximumNameLen; for button 12 the suffix "_B12" uses
                // 4 characters, leaving MaximumNameLen minus 4 for the base.
                var suffix = $"_B{logicalIndex + 1}";
                var maxBase = PDMobjBaseClass.MaximumNameLen - suffix.Length;
                var baseName = _keyPad.Name.Length > maxBase ? _keyPad.Name.Substring(0, maxBase) : _keyPad.Name;
                var btn = new objCANKeyPadButton(PDMApplicationCoordinator.Instance.GetNewObjectVersion())
                {
                    Name = baseName + suffix,
                    ButtonNumber = logicalIndex + 1,
                    ObjectID = PDMApplicationCoordinator.Instance.Repository.GetNextUserObjectID()
                };
                AppLogger.LogInformation($"Button {logicalIndex + 1} created with ObjectID: {btn.ObjectID} on KeyPad {_keyPad.Name}");
                _keyPad.Buttons.Add(btn);
            }
        }
        // Set once the buttons are in, so the count setter finds the list already at that size.
        _keyPad.KeyPadButtonsCount = KeyPadRows * KeyPadCols;

        // The list was just filled, so index 0 exists whenever the dimensions were valid.
        _selectedButton = _keyPad.Buttons[0];
        BindSelectedButtonControls();
        picKeypad.Invalidate();
    }
    /// <summary>
    /// Re-wires & populates all button-specific controls (labels, pickers, checkboxes…)
    /// so they always reflect _selectedButton.  Call once right after a button is chosen
    /// and, if you like, any time the button object’s properties change programmatically.
    /// </summary>
    private void BindSelectedButtonControls()
    {
        // Removing and then re-adding each named handler keeps exactly one subscription per
        // control, however many times selection changes. Method-group delegates compare equal, so
        // the removal matches the earlier addition.
        if (_selectedButton == null) return;

        // 1. Colour pickers  (double-click to open)
        lblState0Color.DoubleClick -= LblState0Color_DoubleClick;
        lblState1Color.DoubleClick -= LblState1Color_DoubleClick;
        lblState2Color.DoubleClick -= LblState2Color_DoubleClick;
        lblState3Color.DoubleClick -= LblState3Color_DoubleClick;
        lblStateFaultColor.DoubleClick -= LblStateFaultColor_DoubleClick;

        lblState0Color.DoubleClick += LblState0Color_DoubleClick;
        lblState1Color.DoubleClick += LblState1Color_DoubleClick;
        lblState2Color.DoubleClick += LblState2Color_DoubleClick;
        lblState3Color.DoubleClick += LblState3Color_DoubleClick;
        lblStateFaultColor.DoubleClick += LblStateFaultColor_DoubleClick;

        // 2. Source pickers (just “Select Source…” buttons)
        btnButtonState0Source.Click -= BtnState0_Click;
        btnButtonState1Source.Click -= BtnState1_Click;
        btnButtonState2Source.Click -= BtnState2_Click;
        btnButtonState3Source.Click -= BtnState3_Click;
        btnButtonStateFaultSource.Click -= BtnStateFault_Click;

        btnButtonState0Source.Click += BtnState0_Click;
        btnButtonState1Source.Click += BtnState1_Click;
        btnButtonState2Source.Click += BtnState2_Click;
        btnButtonState3Source.Click += BtnState3_Click;
        btnButtonStateFaultSource.Click += BtnStateFault_Click;


        btnS0Clear.Click -= BtnS0Clear_Click;
        btnS0Clear.Click += BtnS0Clear_Click;

        btnS1Clear.Click -= BtnS1Clear_Click;
        btnS1Clear.Click += BtnS1Clear_Click;

        btnS2Clear.Click -= BtnS2Clear_Click;
        btnS2Clear.Click += BtnS2Clear_Click;

        btnS3Clear.Click -= BtnS3Clear_Click;
        btnS3Clear.Click += BtnS3Clear_Click;

        btnSFaultClear.Click -= BtnSFaultClear_Click;
        btnSFaultClear.Click += BtnSFaultClear_Click;


        // 3. Scalar controls
        txtButtonName.Text = _selectedButton.Name;
        // Read before the type combo is reset below: its handler sets the on-state count to 1,
        // which the ValueChanged handlers write into this button.
        int numStates = _selectedButton.NumStates;

        // Clear comes first because adding a second binding to the same property throws, and this
        // method runs on every selection change.
        // Mono keeps a cleared binding writing to its old button unless it is told not to.
        foreach (Binding binding in cmbButtonType.DataBindings) binding.DataSourceUpdateMode = DataSourceUpdateMode.Never;
        cmbButtonType.DataBindings.Clear();                                         // BINDING  (replaces manual set + old handler)
        // Assigning DataSource resets the selection and raises SelectedIndexChanged. Its handler
        // sets nudOnStates to 1, and that is the write the saved numStates value is protecting
        // against.
        cmbButtonType.DataSource = Enum.GetValues(typeof(objCANKeyPadButton.eCANButtonType));
        cmbButtonType.DataBindings.Add("SelectedItem", _selectedButton, "ButtonType", true, DataSourceUpdateMode.OnPropertyChanged);

        nudIconCode.Value = _selectedButton.ButtonIcon;             // re-bind Icon
        nudIconCode.ValueChanged += (_, __) => _selectedButton.ButtonIcon = (int)nudIconCode.Value;

        // Restores the count read before the combo reset, so the button keeps its own number of
        // on-states rather than the 1 the type handler forced.
        nudOnStates.Value = numStates;                             // re-bind NumStates
        nudOnStates.ValueChanged += (_, __) => _selectedButton.NumStates = (int)nudOnStates.Value;

        chkHoldToReset.Checked = _selectedButton.HoldToReset;       // re-bind HoldToReset
        chkHoldToReset.CheckedChanged += (_, __) => _selectedButton.HoldToReset = chkHoldToReset.Checked;

        // Setting Checked raises chkExtSrcLEDFeedback_CheckedChanged whenever the value changes,
        // which refreshes the state rows and writes the same value back to the button.
        chkExtSrcLEDFeedback.Checked = _selectedButton.ExtSrcLEDFeedback; // Restore checkbox
        // With external LED feedback off, the four state source pickers are disabled. The fault
        // picker is not touched here.
        if (!_selectedButton.ExtSrcLEDFeedback)
        {
            btnButtonState0Source.Enabled = false;
            btnButtonState1Source.Enabled = false;
            btnButtonState2Source.Enabled = false;
            btnButtonState3Source.Enabled = false;
        }

        // 4. Re-paint colour previews
        lblState0Color.BackColor = objCANKeyPadButton.GetDrawingColor(_selectedButton.LEDColorOff);
        lblState1Color.BackColor = objCANKeyPadButton.GetDrawingColor(_selectedButton.LEDColorState1);
        lblState2Color.BackColor = objCANKeyPadButton.GetDrawingColor(_selectedButton.LEDColorState2);
        lblState3Color.BackColor = objCANKeyPadButton.GetDrawingColor(_selectedButton.LEDColorState3);
        lblStateFaultColor.BackColor = objCANKeyPadButton.GetDrawingColor(_selectedButton.LEDColorFault);

        // 5. Re-paint source previews
        UpdateButtonTextFromSource(btnButtonState0Source, _selectedButton.LEDConditionOff);
        UpdateButtonTextFromSource(btnButtonState1Source, _selectedButton.LEDConditionState1);
        UpdateButtonTextFromSource(btnButtonState2Source, _selectedButton.LEDConditionState2);
        UpdateButtonTextFromSource(btnButtonState3Source, _selectedButton.LEDConditionState3);
        UpdateButtonTextFromSource(btnButtonStateFaultSource, _selectedButton.LEDConditionFault);
    }

    /// <summary>
    /// Each clear handler replaces the stored condition with a new default TriggerSource instead of
    /// null, relabels its picker from that value, and repaints the keypad.
    /// </summary>
    private void BtnS0Clear_Click(object sender, EventArgs e)
    {
        if (_selectedButton == null) return;
        _selectedButton.LEDConditionOff = new TriggerSource();
        UpdateButtonTextFromSource(btnButtonState0Source, _selectedButton.LEDConditionOff);
        picKeypad.Invalidate(); // To refresh LED display if needed
    }
    private void BtnS1Clear_Click(object sender, EventArgs e)
    {
        if (_selectedButton == null) return;
        _selectedButton.LEDConditionState1 = new TriggerSource();
        UpdateButtonTextFromSource(btnButtonState1Source, _selectedButton.LEDConditionState1);
        picKeypad.Invalidate();
    }
    private void BtnS2Clear_Click(object sender, EventArgs e)
    {
        if (_selectedButton == null) return;
        _selectedButton.LEDConditionState2 = new TriggerSource();
        UpdateButtonTextFromSource(btnButtonState2Source, _selectedButton.LEDConditionState2);
        picKeypad.Invalidate();
    }
    private void BtnS3Clear_Click(object sender, EventArgs e)
    {
        if (_selectedButton == null) return;
        _selectedButton.LEDConditionState3 = new TriggerSource();
        UpdateButtonTextFromSource(btnButtonState3Source, _selectedButton.LEDConditionState3);
        picKeypad.Invalidate();
    }
    private void BtnSFaultClear_Click(object sender, EventArgs e)
    {
        if (_selectedButton == null) return;
        _selectedButton.LEDConditionFault = new TriggerSource();
        UpdateButtonTextFromSource(btnButtonStateFaultSource, _selectedButton.LEDConditionFault);
        picKeypad.Invalidate();
    }
    /// <summary>
    /// Each picker handler passes a setter aimed at the matching LED condition of whichever button
    /// is selected when the click happens.
    /// </summary>
    private void BtnState0_Click(object sender, EventArgs e)
    {
        PickTriggerSource(() => _selectedButton.LEDConditionOff,
                  x => _selectedButton.LEDConditionOff = x,
                  btnButtonState0Source);
    }

    private void BtnState1_Click(object sender, EventArgs e)
    {
        PickTriggerSource(() => _selectedButton.LEDConditionState1,
                  x => _selectedButton.LEDConditionState1 = x,
                  btnButtonState1Source);
    }

    private void BtnState2_Click(object sender, EventArgs e)
    {
        PickTriggerSource(() => _selectedButton.LEDConditionState2,
                  x => _selectedButton.LEDConditionState2 = x,
                  btnButtonState2Source);
    }

    private void BtnState3_Click(object sender, EventArgs e)
    {
        PickTriggerSource(() => _selectedButton.LEDConditionState3,
                  x => _selectedButton.LEDConditionState3 = x,
                  btnButtonState3Source);
    }
    private void BtnStateFault_Click(object sender, EventArgs e)
    {
        PickTriggerSource(() => _selectedButton.LEDConditionFault,
                  x => _selectedButton.LEDConditionFault = x,
                  btnButtonStateFaultSource);
    }
    /// <summary>
    /// Helper: show a colour dialog seeded with <paramref name="getter"/>() and
    /// store the result via <paramref name="setter"/>().
    /// </summary>
    private void PickColorUsingDialog(
        Func<objCANKeyPadButton.KeypadLEDColor> getter,
        Action<objCANKeyPadButton.KeypadLEDColor> setter,
        Label previewLabel)
    {
        // The dialog opens on the current colour. Only OK writes the new colour, recolours the
        // preview label and repaints the keypad; any other result changes nothing.
        using (var dlg = new frmKeypadColorPicker(getter()))
        {
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                setter(dlg.SelectedColor);
                previewLabel.BackColor = objCANKeyPadButton.GetDrawingColor(dlg.SelectedColor);
                picKeypad.Invalidate(); // refresh on your form
            }
        }
    }

    // double-click handlers
    private void LblState0Color_DoubleClick(object sender, EventArgs e)
        => PickColorUsingDialog(() => _selectedButton.LEDColorOff,
                                c => _selectedButton.LEDColorOff = c,
                                lblState0Color);

    private void LblState1Color_DoubleClick(object sender, EventArgs e)
        => PickColorUsingDialog(() => _selectedButton.LEDColorState1,
                                c => _selectedButton.LEDColorState1 = c,
                                lblState1Color);

    private void LblState2Color_DoubleClick(object sender, EventArgs e)
        => PickColorUsingDialog(() => _selectedButton.LEDColorState2,
                                c => _selectedButton.LEDColorState2 = c,
                                lblState2Color);

    private void LblState3Color_DoubleClick(object sender, EventArgs e)
        => PickColorUsingDialog(() => _selectedButton.LEDColorState3,
                                c => _selectedButton.LEDColorState3 = c,
                                lblState3Color);

    private void LblStateFaultColor_DoubleClick(object sender, EventArgs e)
        => PickColorUsingDialog(() => _selectedButton.LEDColorFault,
                                c => _selectedButton.LEDColorFault = c,
                                lblStateFaultColor);


    /// <summary>
    /// Steps the colour to the next of eight enum values and wraps around; a colour stored as 7
    /// becomes 0. The preview label is updated to match.
    /// </summary>
    private void CycleColorFor(Func<objCANKeyPadButton.KeypadLEDColor> getter,
                           Action<objCANKeyPadButton.KeypadLEDColor> setter,
                           Label previewLabel)
    {
        var newColor = (objCANKeyPadButton.KeypadLEDColor)(((int)getter() + 1) % 8);
        setter(newColor);
        previewLabel.BackColor = objCANKeyPadButton.GetDrawingColor(newColor);
    }

    /// <summary>
    /// Label lookup order: a source pointing at one of this keypad's own buttons is labelled from
    /// that button's name and matching output link. Otherwise the source's own names are used, and
    /// when both come back as unknown the picker reads "Select Source...". A null source shows "Set
    /// Source...".
    /// </summary>
    private void UpdateButtonTextFromSource(Button button, TriggerSource source)
    {
        if (source == null)
        {
            button.Text = "Set Source...";
            return;
        }
        var srcButton = _keyPad.Buttons.FirstOrDefault(b => b.ObjectID == source.SourceObjectID);
        if (srcButton != null)
        {
            var output = srcButton.OutputLinks.FirstOrDefault(l => l.OutputLinkID == source.OutputLinkID);
            if (output != null)
            {
                button.Text = srcButton.Name + " (" + output.OutputLinkName + ")";
                return;
            }
        }
        string fallback = source.GetSourceName() + " (" + source.GetLinkName() + ")";
        if (fallback == "Unknown Source (Unknown Link)")
            fallback = "Select Source...";

        button.Text = fallback;

    }

    /// <summary>
    /// Fits the grid into picKeypad. Button size is the smaller of the per-cell width and per-cell
    /// height, each at least 50, and the block is then centred. For a 600 by 520 client area with 2
    /// by 3 visual cells: width (600 minus 40) / 3 = 186, height (520 minus 30) / 2 = 245, so size
    /// 186, total 598 by 402, start (1, 59).
    /// </summary>
    private void DrawKeyPadButtons(Graphics g)
    {
        if (KeyPadCols == 0 || KeyPadRows == 0) return;

        // Local copies that swap rows and columns when rotated; the drawing uses only these.
        int visualRows = isRotated ? KeyPadCols : KeyPadRows;
        int visualCols = isRotated ? KeyPadRows : KeyPadCols;

        int maxWidth = picKeypad.ClientRectangle.Width - (visualCols + 1) * BUTTON_MARGIN;
        int maxHeight = picKeypad.ClientRectangle.Height - (visualRows + 1) * BUTTON_MARGIN;
        // The floor of 50 can make the grid wider than the picture box on small client areas, and
        // the start position then goes negative.
        int buttonSize = Math.Min(Math.Max(50, maxWidth / visualCols), Math.Max(50, maxHeight / visualRows));

        g.Clear(picKeypad.BackColor);

        int totalWidth = visualCols * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;
        int totalHeight = visualRows * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;

        int startX = (picKeypad.ClientRectangle.Width - totalWidth) / 2;
        int startY = (picKeypad.ClientRectangle.Height - totalHeight) / 2;

        // Draw keypad background
        int cornerRadius = 20;
        using (var bgPath = new System.Drawing.Drawing2D.GraphicsPath())
        {
            Rectangle rect = new Rectangle(startX, startY, totalWidth, totalHeight);
            int diameter = cornerRadius * 2;

            // Four quarter-circle arcs of radius 20, one per corner, give the black rounded
            // background. CloseFigure joins them into straight edges.
            bgPath.AddArc(rect.X, rect.Y, diameter, diameter, 180, 90); // Top-left
            bgPath.AddArc(rect.Right - diameter, rect.Y, diameter, diameter, 270, 90); // Top-right
            bgPath.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90); // Bottom-right
            bgPath.AddArc(rect.X, rect.Bottom - diameter, diameter, diameter, 90, 90); // Bottom-left
            bgPath.CloseFigure();

            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.FillPath(Brushes.Black, bgPath);
            g.DrawPath(Pens.DarkGray, bgPath);
        }


        // indexGrid maps each visual cell to a logical button index, so drawing and hit-testing
        // both follow the rotation.
        int[,] indexGrid = GetButtonIndexMatrix(KeyPadRows, KeyPadCols, isRotated);
        buttonRects.Clear();

        for (int r = 0; r < visualRows; r++)
        {
            for (int c = 0; c < visualCols; c++)
            {
                int index = indexGrid[r, c];

                // Cells whose index is past the end of Buttons, as with a list shorter than the
                // layout, are left blank and get no hit rectangle.
                if (index < _keyPad.Buttons.Count)
                {
                    var btn = _keyPad.Buttons[index];

                    int x = startX + c * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;
                    int y = startY + r * (buttonSize + BUTTON_MARGIN) + BUTTON_MARGIN;

                    Rectangle buttonRect = new Rectangle(x, y, buttonSize, buttonSize);
                    buttonRects.Add((index, buttonRect));

                    // Selection is judged by reference, matching the ReferenceEquals test in
                    // picKeypad_MouseClick.
                    DrawAButton(g, x, y, buttonSize, btn, btn == _selectedButton);
                }
            }
        }

    }
    /// <summary>
    /// Draws one round button: a ring in the button's current test-state colour, a dark vertical
    /// gradient face, a darker lower half, white corner brackets when selected, and the button
    /// number centred with the test-state label 20 pixels below it.
    /// </summary>
    private static void DrawAButton(Graphics g, int x, int y, int size, objCANKeyPadButton button, bool isSelected)
    {
        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        using (Pen aura = new Pen(button.GetCurrentTestingStateColor(), 4))
        {
            g.DrawEllipse(aura, x - 2, y - 2, size + 4, size + 4); // Outer glow
        }

        // Draw button with vertical gradient bevel
        Rectangle outer = new Rectangle(x, y, size, size);
        using (var gradient = new System.Drawing.Drawing2D.LinearGradientBrush(outer,
            Color.Black, Color.DarkGray, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
        {
            g.FillEllipse(gradient, outer);
        }

        // Add subtle gloss shine effect
        using (var shineBrush = new System.Drawing.Drawing2D.LinearGradientBrush(outer,
            Color.FromArgb(200, Color.Black), Color.Transparent, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
        {
            Rectangle topHalf = new Rectangle(x, y + (size / 2), size, size / 2);
            g.FillEllipse(shineBrush, topHalf);
        }

        // Add corner markers and bold font to highlight selected button
        Font font;
        if (isSelected)
        {
            font = CustomFontLoader.GetCustomFont(14, FontStyle.Bold);
            using (Pen selectionPen = new Pen(Color.White, 4))
            {
                // Top-left
                g.DrawLine(selectionPen, x, y, x + 15, y);
                g.DrawLine(selectionPen, x, y, x, y + 15);

                // Top-right
                g.DrawLine(selectionPen, x + size, y, x + size - 15, y);
                g.DrawLine(selectionPen, x + size, y, x + size, y + 15);

                // Bottom-right
                g.DrawLine(selectionPen, x + size, y + size, x + size - 15, y + size);
                g.DrawLine(selectionPen, x + size, y + size, x + size, y + size - 15);

                // Bottom-left
                g.DrawLine(selectionPen, x, y + size, x + 15, y + size);
                g.DrawLine(selectionPen, x, y + size, x, y + size - 15);
            }
        }
        else
        {
            font = CustomFontLoader.GetCustomFont(14, FontStyle.Regular);
        }
        // Draw button label inside
        string state;
        // Test states 0 to 4 get fixed labels, with 4 shown as FAULT. Any other value is drawn as
        // UNKNOWN.
        switch (button._currentUITestingState)
        {
            case 0:
                state = "[OFF(0)]"; break;
            case 1:
                state = "[ON(1)]"; break;
            case 2:
                state = "[(2)]"; break;
            case 3:
                state = "[(3)]"; break;
            case 4:
                state = "[FAULT]"; break;
            default:
                state = "UNKNOWN"; break;
        }

        SizeF buttonNumSize = g.MeasureString($"{button.ButtonNumber}", font);
        PointF buttonNumPos = new PointF(
            x + (size - buttonNumSize.Width) / 2,
            y + (size - buttonNumSize.Height) / 2 // Centered
        );
        // Draw both texts
        g.DrawString($"{button.ButtonNumber}", font, Brushes.White, buttonNumPos);
        SizeF labelSize = g.MeasureString(state, font);
        PointF labelPos = new PointF(
                                x + (size - labelSize.Width) / 2,
                                y + (size - labelSize.Height) / 2 + 20 // Below center
                                );
        g.DrawString(state, font, Brushes.White, labelPos);


        font?.Dispose(); // Always clean up

    }

    /// <summary>
    /// Builds a visual-to-logical index table. Unrotated, cell (r, c) holds r*cols+c. Rotated, the
    /// table becomes cols by rows, with logical row r landing in visual column rows-1-r. For 2 rows
    /// by 3 columns this gives visual rows [3,0], [4,1], [5,2], so the first logical row ends up in
    /// the rightmost column.
    /// </summary>
    private int[,] GetButtonIndexMatrix(int rows, int cols, bool isRotated)
    {
        int[,] grid;

        if (!isRotated)
        {
            grid = new int[rows, cols];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    grid[r, c] = r * cols + c; // natural order
        }
        else
        {
            grid = new int[cols, rows]; // swapped dimensions
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                {
                    int newR = c;          // new visual row
                    int newC = rows - 1 - r; // new visual col from bottom
                    grid[newR, newC] = r * cols + c;
                }
        }

        return grid;
    }
    /// <summary>
    /// Opens the object selector only while the button text is "Source...". On OK the chosen
    /// trigger becomes the keypad's dimming source; on cancel only a log line is written. Any other
    /// button text is just reset to "Source...".
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
        if (btnSetDimmerSource.Text == "Source...")
        {
            using var selector = new frmPDMObjectsSelector();

            if (selector.ShowDialog() == DialogResult.OK)
            {
                _keyPad.DimmingSource = selector.SelectedTriggerSource;
                AppLogger.LogInformation($"✅ Stored TriggerSource: {selector.SelectedTriggerSource.SourceObjectID} -> {selector.SelectedTriggerSource.OutputLinkID}");
            }
            else
            {
                AppLogger.LogInformation("❌ Selection cancelled.");
            }
        }
        else
        {
            btnSetDimmerSource.Text = "Source...";
        }
    }
    private void txtButtonName_TextChanged(object sender, EventArgs e)
    {
        if (_selectedButton != null)
        {
            // Writes every keystroke into the selected button's name; the box's MaxLength of 17
            // caps its length.
            _selectedButton.Name = txtButtonName.Text;
        }
    }

    private void closeToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Yes closes with OK and No closes with Cancel, the same two results that Finish and
        // Cancel give. The dialog's own Cancel keeps the form open.
        var result = MessageBox.Show("Do you want to save changes before closing?", "Save Changes?", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

        switch (result)
        {
            case DialogResult.Yes: // if Save is clicked
                DialogResult = DialogResult.OK;
                this.Close(); // close if not canceled
                break;

            case DialogResult.No: // If Close is clicked
                DialogResult = DialogResult.Cancel;
                this.Close(); // close if not canceled
                break;

            case DialogResult.Cancel: // If Cancel is clicked
                break;
        }
    }

    private void exportKeypadToolStripMenuItem_Click(object sender, EventArgs e)
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog
        {
            Title = "Export KeyPad Configuration",
            Filter = "APX Files (*.apx)|*.apx",
            DefaultExt = "apx",
            AddExtension = true,
            FileName = _keyPad?.Name ?? "KeyPad"
        };

        // KeyPadType is written before serializing, so the file records the model shown in the
        // combo even if Finish has not run yet.
        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
            // The file names the model chosen in the combo box, as Finish would write it; import
            // looks its part number up by KeyPadType.
            if (cmbPartNumber.SelectedItem != null && partNumberToKeyPadTypeMap.TryGetValue(cmbPartNumber.SelectedItem.ToString(), out var exportType))
            {
                _keyPad.KeyPadType = exportType;
            }
            var exportContainer = new KeyPadExportFile
            {
                KeyPad = _keyPad
            };

            // Camel-case names and IncludeFields have to match the options used by Import, or the
            // fields will not read back.
            var jsonOptions = new JsonSerializerOptions
            {
                WriteIndented = true,
                IncludeFields = true,
                PropertyNamingPolicy = JsonNamingPolicy.CamelCase
            };

            try
            {
                string json = JsonSerializer.Serialize(exportContainer, jsonOptions);
                // Serialization and file errors are both caught below and reported in a message
                // box. The keypad itself is not changed by a failed write.
                File.WriteAllText(saveFileDialog.FileName, json);

                MessageBox.Show("KeyPad exported successfully.", "Export Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to export: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    /// <summary>
    /// Replaces _keyPad with the deserialized keypad, rebinds the controls Load bound, selects its
    /// first button, locks the part number to its KeyPadType and copies its values into the
    /// remaining controls. The menu item starts disabled in the designer.
    /// </summary>
    private void importKeypadToolStripMenuItem_Click(object sender, EventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog
        {
            Title = "Import KeyPad Configuration",
            Filter = "APX Files (*.apx)|*.apx",
            DefaultExt = "apx"
        };

        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
            try
            {
                string json = File.ReadAllText(openFileDialog.FileName);
                var jsonOptions = new JsonSerializerOptions
                {
                    IncludeFields = true,
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase
                };

                var importData = JsonSerializer.Deserialize<KeyPadExportFile>(json, jsonOptions);

                // Rejects files whose FileType marker is missing or different, and files without a
                // keypad, before anything on the form is changed.
                if (importData?.FileType != "KeyPadWizard" || importData.KeyPad == null)
                {
                    MessageBox.Show("This file is not a valid KeyPadWizard configuration.", "Invalid File", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // Set the new keypad instance
                _keyPad = importData.KeyPad;

                // The controls Load bound to the replaced keypad are bound to the imported one.
                foreach (Control bound in new Control[] { nudButtonBrightness, nudBackLightBrightness, nudDimmedPercentage, chkStoreState, cmbBLColour, chkRotate })
                {
                    // Each of these controls holds exactly one binding, the one Load added, so
                    // index 0 is that binding. Its property and field names are reused to bind the
                    // same way to the new keypad.
                    Binding old = bound.DataBindings[0];
                    // Mono keeps a cleared binding writing to its old keypad unless it is told not to.
                    old.DataSourceUpdateMode = DataSourceUpdateMode.Never;
                    bound.DataBindings.Clear();
                    bound.DataBindings.Add(old.PropertyName, _keyPad, old.BindingMemberInfo.BindingField, true, DataSourceUpdateMode.OnPropertyChanged);
                }

                // Initialize _selectedButton to first button, if any
                _selectedButton = _keyPad.Buttons.FirstOrDefault();

                // Rebind UI controls
                BindSelectedButtonControls();

                // Redraw visual keypad
                picKeypad.Invalidate();

                // Link to Property Grid
                propertyGrid.SelectedObject = _keyPad;
                propertyGrid.Refresh();

                // Update form title
                this.Text = "CAN KeyPad Configuration | " + _keyPad.Name;

                // Set dropdown, force disabled. _isInitializing keeps the part number handler from
                // regenerating the imported keypad's buttons.
                _isInitializing = true;
                // The indexer throws for a KeyPadType missing from the map. Because _keyPad has
                // already been replaced by then, that exception lands in the catch below after the
                // form has partly switched to the new keypad.
                cmbPartNumber.SelectedItem = keyPadTypeToPartNumberMap[_keyPad.KeyPadType];
                _isInitializing = false;
                cmbPartNumber.Enabled = false;

                // Update visual layout dimensions; the imported buttons are kept.
                if (layoutMap.TryGetValue(cmbPartNumber.SelectedItem.ToString(), out var importDims))
                {
                    // Only the drawing dimensions are updated. Unlike a user-made part change, no
                    // buttons are regenerated here.
                    if (importDims.rows != KeyPadRows || importDims.cols != KeyPadCols)
                    {
                        KeyPadRows = importDims.rows;
                        KeyPadCols = importDims.cols;
                    }
                    picKeypad.Invalidate();
                }
                _keyPad.Buttons = importData.KeyPad.Buttons;

                // Refresh other wizard fields
                txtCanID.Text = _keyPad.CANID.ToString("X");
                nudButtonBrightness.Value = _keyPad.ButtonBrightness;
                nudBackLightBrightness.Value = _keyPad.BacklightBrightness;
                nudDimmedPercentage.Value = _keyPad.DimmedPercentage;
                chkStoreState.Checked = _keyPad.StoreButtonStates;
                radioCan1.Checked = (_keyPad.CANBus == CANBus.CAN1);
                radioCan2.Checked = (_keyPad.CANBus == CANBus.CAN2);

                MessageBox.Show("KeyPad imported successfully.", "Import Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Failed to import: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }

    private void txtCanID_TextChanged(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Changing the on-state count re-evaluates which state colour rows are visible.
    /// </summary>
    private void nudOnStates_ValueChanged(object sender, EventArgs e)
    {
        RefreshStateSourceButtons();
    }

    private void cmbButtonType_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Mono raises no change event for SelectedItem, so the pick is written here; the binding
        // is absent while BindSelectedButtonControls rebinds.
        cmbButtonType.DataBindings["SelectedItem"]?.WriteValue();
        // Index 2 is the third value of eCANButtonType in Enum.GetValues order. Only that type
        // shows the on-state count and hold-to-reset controls. Both branches reset the count to 1,
        // which the ValueChanged lambdas write into the selected button.
        if (cmbButtonType.SelectedIndex == 2)
        {
            lblPOS.Visible = true;
            nudOnStates.Value = 1;
            nudOnStates.Visible = true;
            chkHoldToReset.Visible = true;
        }
        else
        {
            lblPOS.Visible = false;
            nudOnStates.Value = 1;
            nudOnStates.Visible = false;
            chkHoldToReset.Visible = false;
        }
    }

    /// <summary>
    /// Lays out the state rows from two inputs. External LED feedback shows all source pickers and
    /// clear buttons plus the hint, and hides the state captions. Otherwise the pickers are hidden,
    /// and state 2 and state 3 colours appear only when the on-state count reaches 2 or 3. With a
    /// count of 2 and feedback off, state 2 is shown and state 3 hidden.
    /// </summary>
    private void RefreshStateSourceButtons()
    {
        bool canEdit = chkExtSrcLEDFeedback.Checked; // your enable/disable flag
                                                     // Default visibility
        lblS0.Visible = true;
        lblS1.Visible = true;
        lblS2.Visible = true;
        lblS3.Visible = true;
        lblSF.Visible = true;
        label8.Visible = true;
        label9.Visible = true;

        // Determine how many source—state pairs to show
        btnButtonState0Source.Enabled = canEdit;
        btnButtonState1Source.Enabled = canEdit;
        btnButtonState2Source.Enabled = canEdit;
        btnButtonState3Source.Enabled = canEdit;



        // These visibility rules override the defaults set above, and the block at the end
        // overrides them again when feedback is on, so the order of these assignments matters.
        lblState2Color.Visible = (nudOnStates.Value >= 2 || canEdit);
        lblState3Color.Visible = (nudOnStates.Value >= 3 || canEdit);
        lblS2.Visible = (nudOnStates.Value >= 2 || canEdit);
        lblS3.Visible = (nudOnStates.Value >= 3 || canEdit);

        // Hook up all Clear buttons to their corresponding Sources:
        // e.g. if State0Source = “Y01,2; Bus0, ObjectA; ON Command”, clicking “X” here clears State0Source.
        btnS0Clear.Enabled = btnButtonState0Source.Enabled;
        btnS1Clear.Enabled = btnButtonState1Source.Enabled;
        btnS2Clear.Enabled = btnButtonState2Source.Enabled;
        btnS3Clear.Enabled = btnButtonState3Source.Enabled;
        btnSFaultClear.Enabled = btnButtonStateFaultSource.Enabled;

        btnButtonState0Source.Visible = chkExtSrcLEDFeedback.Checked;
        btnButtonState1Source.Visible = chkExtSrcLEDFeedback.Checked;
        btnButtonState2Source.Visible = chkExtSrcLEDFeedback.Checked;
        btnButtonState3Source.Visible = chkExtSrcLEDFeedback.Checked;
        btnButtonStateFaultSource.Visible = chkExtSrcLEDFeedback.Checked;
        btnS0Clear.Visible = chkExtSrcLEDFeedback.Checked;
        btnS1Clear.Visible = chkExtSrcLEDFeedback.Checked;
        btnS2Clear.Visible = chkExtSrcLEDFeedback.Checked;
        btnS3Clear.Visible = chkExtSrcLEDFeedback.Checked;
        btnSFaultClear.Visible = chkExtSrcLEDFeedback.Checked;

        lblCustomStatesHint.Visible = chkExtSrcLEDFeedback.Checked;

        if (chkExtSrcLEDFeedback.Checked)
        {
            lblS0.Visible = false;
            lblS1.Visible = false;
            lblS2.Visible = false;
            lblS3.Visible = false;
            lblSF.Visible = false;
            label8.Visible = false;
            label9.Visible = false;
        }
    }

    private void chkExtSrcLEDFeedback_CheckedChanged(object sender, EventArgs e)
    {
        // Returns until Load has selected a button, so toggles made before that are neither laid
        // out nor stored.
        if (_selectedButton == null) return; // Selected Button not yet initialized.
        RefreshStateSourceButtons();
        // Stored after the refresh, so the button records the same value that the state rows were
        // just laid out for.
        _selectedButton.ExtSrcLEDFeedback= chkExtSrcLEDFeedback.Checked;
    }

    private void btnButtonState0Source_Click(object sender, EventArgs e)
    {

    }

    private void btnS0Clear_Click(object sender, EventArgs e)
    {

    }

    private void label15_Click(object sender, EventArgs e)
    {

    }

    private void grpBoxButtonConfig_Enter(object sender, EventArgs e)
    {

    }
}
