/*
 * Turns a JSON wizard definition into a tabbed form, one tab per step, and on finish creates,
 * configures and links the circuit objects the definition describes. Every input control writes
 * its value into a shared context dictionary keyed by control Id, and each write re-evaluates the
 * visibility conditions of the registered controls. Next only moves between tabs until the last
 * one, where it builds the objects in three ordered passes: create them and add them to the
 * system, set properties from control values and property rules, then wire links by ObjectID.
 * Properties are assigned by reflection with type conversion, and a finish that throws removes
 * whatever it had already added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;
using EVLAZA.UI.CircuitBuilder.Dynamic;
using EVLAZA.UI.WizardsGeneral;

namespace EVLAZA.UI.CircuitBuilder
{
    public partial class frmDynamicWizard : Form
    {
        /// <summary>
        /// Deserialized wizard definition; it stays null when deserialization throws, and the Load
        /// hook set in LoadWizard then closes the form.
        /// </summary>
        private CircuitWizardDefinition _definition;
        /// <summary>
        /// Maps a control Id to its control; a pin selector also registers its status label under
        /// the Id plus "_lbl". When two controls share an Id, only the last one is kept.
        /// </summary>
        private Dictionary<string, Control> _uiControls = new Dictionary<string, Control>();
        /// <summary>
        /// Current value per control Id: a double for number inputs, a bool for check boxes, a
        /// string for text boxes, the default string for a pin selector until a pin is picked and
        /// then the label text, and for enum combos the default string until a selection changes it
        /// to an enum value.
        /// </summary>
        private Dictionary<string, object> _currentContext = new Dictionary<string, object>();

        // Public result: The list of newly created objects
        public List<PDMobjBaseClass> FinalObjects { get; private set; } = new List<PDMobjBaseClass>();
        /// <summary>
        /// Maps each definition object key to the instance created by the current finish, so
        /// properties and links only reach objects whose EnableCondition held.
        /// </summary>
        private Dictionary<string, PDMobjBaseClass> _workingObjects = new Dictionary<string, PDMobjBaseClass>();

        public frmDynamicWizard(string jsonContent)
        {
            InitializeComponent();
            LoadWizard(jsonContent);
        }

        private void LoadWizard(string json)
        {
            try
            {
                // 1. Deserialize
                var options = new JsonSerializerOptions 
                { 
                    PropertyNameCaseInsensitive = true,
                    Converters = { new JsonStringEnumConverter() }
                };
                // Enum names in the JSON are read as strings and property names match regardless
                // of case; a JSON literal null yields null here, and the Title access below then
                // throws into the catch.
                _definition = JsonSerializer.Deserialize<CircuitWizardDefinition>(json, options);
                this.Text = _definition.Title;

                // 2. Init Context with Defaults
                InitializeContext();

                // 3. Build UI
                BuildUI();
                
                // 4. Initial Logic Update
                RecalculateLogic();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error loading wizard definition: {ex.Message}", "JSON Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The form closes as soon as it loads, so Next never runs on a broken definition.
                Load += (s, e) => { DialogResult = DialogResult.Cancel; Close(); };
            }
        }

        /// <summary>
        /// Seeds the context from each control's DefaultValue before any UI exists, so the first
        /// RecalculateLogic sees the defaults. A number default that parses, such as "12.5", is
        /// stored as the double 12.5; one that does not parse stays a string.
        /// </summary>
        private void InitializeContext()
        {
            foreach (var step in _definition.Steps)
            {
                foreach (var ctrl in step.Controls)
                {
                    if (!string.IsNullOrEmpty(ctrl.Id))
                    {
                        object val = ctrl.DefaultValue;
                        
                        // Type conversion for basic types immediately
                        if (ctrl.Type == ControlType.NumberInput && decimal.TryParse(ctrl.DefaultValue, out decimal d)) 
                            val = (double)d;
                        
                        // "True" and "TRUE" both give true, while a null or any other default
                        // gives false.
                        if (ctrl.Type == ControlType.CheckBox)
                            val = ctrl.DefaultValue?.ToLower() == "true";

                        _currentContext[ctrl.Id] = val;
                    }
                }
            }
        }

        /// <summary>
        /// Each step becomes a tab whose Tag is its step definition and which holds a fill-docked
        /// scrolling panel. Controls go on that panel at their absolute X and Y, and a control type
        /// with no case in CreateControl returns null and is skipped.
        /// </summary>
        private void BuildUI()
        {
            foreach (var stepDef in _definition.Steps)
            {
                TabPage tab = new TabPage(stepDef.Title);
                tab.Tag = stepDef;
                tab.BackColor = Color.White;
                
                // Add scroll panel
                Panel scrollPanel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
                tab.Controls.Add(scrollPanel);

                foreach (var ctrlDef in stepDef.Controls)
                {
                    Control uiCtrl = CreateControl(ctrlDef);
                    if (uiCtrl != null)
                    {
                        scrollPanel.Controls.Add(uiCtrl);
                    }
                }
                tabControlWizard.TabPages.Add(tab);
            }
        }

        private Control CreateControl(WizardControlDef def)
        {
            Control ctrl = null;

            // Each change handler forwards the new value to UpdateContext under the definition's
            // Id; with an empty Id those updates do nothing, though the control still appears.
            switch (def.Type)
            {
                case ControlType.Label:
                    ctrl = new Label { Text = def.Label, AutoSize = true, Font = new Font("Segoe UI", 9) };
                    break;

                case ControlType.TextBox:
                    var txt = new TextBox { Text = def.DefaultValue, Width = def.Width };
                    txt.TextChanged += (s, e) => UpdateContext(def.Id, txt.Text);
                    ctrl = txt;
                    break;

                case ControlType.NumberInput:
                    var nud = new NumericUpDown { Width = def.Width, DecimalPlaces = 1, Maximum = 1000, Minimum = 0 };
                    // The default is assigned before ValueChanged is attached, so building the UI
                    // never calls UpdateContext. A default outside 0 to 1000 makes the setter
                    // throw, which ends LoadWizard at its catch, and the form closes on load.
                    if(decimal.TryParse(def.DefaultValue, out decimal val)) nud.Value = val;
                    nud.ValueChanged += (s, e) => UpdateContext(def.Id, (double)nud.Value);
                    ctrl = nud;
                    break;

                case ControlType.CheckBox:
                    var chk = new CheckBox { Text = def.Label, Checked = def.DefaultValue?.ToLower() == "true", AutoSize = true };
                    chk.CheckedChanged += (s, e) => UpdateContext(def.Id, chk.Checked);
                    ctrl = chk;
                    break;

                case ControlType.ComboBoxEnum:
                    var cmb = new ComboBox { Width = def.Width, DropDownStyle = ComboBoxStyle.DropDownList };
                    // Populate Enum Logic
                    PopulateEnumCombo(cmb, def.TargetObjectKey, def.PropertyName);
                    cmb.SelectedIndexChanged += (s, e) => UpdateContext(def.Id, cmb.SelectedItem);
                    ctrl = cmb;
                    break;

                case ControlType.PinSelector:
                    var btn = new Button { Text = "Select Pin", Width = def.Width, Height = 30, BackColor = Color.WhiteSmoke };
                    // The status label sits at def.X + def.Width + 10, just right of the button,
                    // and 5 pixels below its top. It is not the returned control, so the
                    // ParentChanged handler adds it to whichever panel BuildUI puts the button on.
                    var lbl = new Label { Text = "PIN NOT SET", AutoSize = true, Location = new Point(def.X + def.Width + 10, def.Y + 5), ForeColor = Color.Red, Font = new Font("Segoe UI", 9, FontStyle.Bold) };
                    // Bind label text to context
                    lbl.TextChanged += (s, e) => UpdateContext(def.Id, lbl.Text); 
                    btn.Click += (s, e) => HandlePinSelection(def, lbl);
                    btn.ParentChanged += (s, e) => { if(btn.Parent != null) btn.Parent.Controls.Add(lbl); }; // Add label to parent on mount
                    
                    // Register label so logic can hide/show if needed
                    if(!string.IsNullOrEmpty(def.Id)) _uiControls[def.Id + "_lbl"] = lbl;
                    ctrl = btn;
                    break;
            }

            if (ctrl != null)
            {
                ctrl.Location = new Point(def.X, def.Y);
                // RecalculateLogic finds the definition through this Tag; the pin status label
                // gets no Tag, so it is only shown or hidden together with its button.
                ctrl.Tag = def; // Store def for logic reference
                if (!string.IsNullOrEmpty(def.Id)) _uiControls[def.Id] = ctrl;
            }
            return ctrl;
        }

        /// <summary>
        /// Fills the combo with every value of the named enum property on the targeted object type.
        /// If the object key, the type or the property is missing, or the property is not an enum,
        /// the combo is left empty.
        /// </summary>
        private void PopulateEnumCombo(ComboBox cmb, string objectKey, string propertyName)
        {
            var targetObjDef = _definition.Objects.FirstOrDefault(o => o.Key == objectKey);
            if (targetObjDef == null) return;

            string fullTypeName = "EVLAZA.PDMObjects." + targetObjDef.TypeName;
            // Type.GetType with a bare name only searches the calling assembly and the core
            // library, so the lookup falls back to the assembly that defines PDMobjBaseClass.
            var type = Type.GetType(fullTypeName) ?? Assembly.GetAssembly(typeof(PDMobjBaseClass)).GetType(fullTypeName);
            
            if (type != null)
            {
                var prop = type.GetProperty(propertyName); // e.g. "DataRate"
                if (prop != null && prop.PropertyType.IsEnum)
                {
                    cmb.DataSource = Enum.GetValues(prop.PropertyType);
                }
            }
        }

        /// <summary>
        /// Called from every control's change handler; it stores the value and reruns the
        /// visibility pass, so conditions that depend on this value update at once.
        /// </summary>
        private void UpdateContext(string key, object value)
        {
            if (string.IsNullOrEmpty(key)) return;
            _currentContext[key] = value;
            RecalculateLogic();
        }

        /// <summary>
        /// Only controls with a definition Tag and a non-empty VisibleCondition are touched; all
        /// others keep their visibility. Hidden controls keep their context values, and
        /// FinishWizard filters them by condition instead.
        /// </summary>
        private void RecalculateLogic()
        {
            // Iterate all controls to check visibility
            foreach (var kvp in _uiControls)
            {
                if (kvp.Value.Tag is WizardControlDef def && !string.IsNullOrEmpty(def.VisibleCondition))
                {
                    bool visible = WizardLogicEvaluator.EvaluateBool(def.VisibleCondition, _currentContext);
                    kvp.Value.Visible = visible;
                    
                    // Handle associated label if exists (e.g. PinSelector)
                    if (_uiControls.ContainsKey(def.Id + "_lbl"))
                        _uiControls[def.Id + "_lbl"].Visible = visible;
                }
            }
        }

        /// <summary>
        /// Evaluates the minimum-current expression against the context, opens the pin picker for
        /// the definition's pin type, and rejects a pin rated below that minimum. With 5A required
        /// and a pin rated 3A, the warning shows and the label keeps its old text.
        /// </summary>
        private void HandlePinSelection(WizardControlDef def, Label lbl)
        {
            // 1. Calculate Min Current Required
            float minCurr = 0;
            if (!string.IsNullOrEmpty(def.MinCurrentExpression))
            {
                var result = WizardLogicEvaluator.Evaluate(def.MinCurrentExpression, _currentContext);
                // A null result converts to 0, so no minimum applies.
                minCurr = Convert.ToSingle(result);
            }

            // 2. Open Dialog
            using (var dlg = new frmPinSelector(
                def.PinType.GetValueOrDefault(), 
                null, // Filter Text placeholder
                new List<string>(), // Disabled Objects
                false, default, false, false
            ))
            {
                // For connector "A" and pin 3 the label becomes "A3". TextChanged fires only when
                // the text differs, so picking the same pin again leaves the context as it was.
                if (dlg.ShowDialog() == DialogResult.OK && dlg.SelectedPin != null)
                {
                    // Validation
                    if (dlg.SelectedPin.MaxCurrent < minCurr)
                    {
                        MessageBox.Show($"Selected pin supports {dlg.SelectedPin.MaxCurrent}A, but {minCurr}A is required based on your settings.", "Current Limit Exceeded", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    // Update UI
                    lbl.Text = $"{dlg.SelectedPin.ConnectorName}{dlg.SelectedPin.PinNumber}";
                    lbl.ForeColor = Color.Black;
                    // Context update happens via lbl.TextChanged hook defined in CreateControl
                }
            }
        }

        /// <summary>
        /// Puts Back and Next in a row on the right and Cancel on the left, passing the current and
        /// design-time scaling so positions follow the DPI. This handler was attached by the
        /// designer, so it runs before any cancel handler LoadWizard adds.
        /// </summary>
        private void frmDynamicWizard_Load(object sender, EventArgs e)
        {
            WizardLayoutHelper.PlaceRightRow(panelButtons, CurrentAutoScaleDimensions, AutoScaleDimensions, 34, 16, 10, new Control[] { btnBack, btnNext });
            WizardLayoutHelper.PlaceLeftRow(panelButtons, CurrentAutoScaleDimensions, AutoScaleDimensions, 15, 16, 10, new Control[] { btnCancel });
        }

        /// <summary>
        /// On the last tab Next finishes instead of advancing. If FinishWizard throws, for example
        /// when an unknown TypeName gives Activator.CreateInstance a null type, each object it had
        /// added is removed from the system and the form stays open.
        /// </summary>
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (tabControlWizard.SelectedIndex < tabControlWizard.TabCount - 1)
            {
                tabControlWizard.SelectedIndex++;
                return;
            }
            try
            {
                FinishWizard();
            }
            catch (Exception ex)
            {
                // Objects this finish already added to the system are taken out again.
                FinalObjects.ForEach(PDMApplicationCoordinator.Instance.RemoveObjectFromSystem);
                FinalObjects.Clear();
                MessageBox.Show($"Error building wizard objects: {ex.Message}", "Wizard Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            if (tabControlWizard.SelectedIndex > 0)
            {
                tabControlWizard.SelectedIndex--;
            }
        }

        // --- Final Build Phase ---

        private void FinishWizard()
        {
            // 1. Create Objects
            string guid = "Wiz_" + (DateTime.Now.Ticks % 10000); 
            // The group name is "Wiz_" plus the tick count modulo 10000, a number from 0 to 9999
            // shared by every object this finish creates. Clearing the map drops instances from an
            // earlier failed finish, so a retry starts afresh.
            _workingObjects.Clear();

            foreach (var objDef in _definition.Objects)
            {
                // Check Condition: e.g. "UseCAN == true"
                if (!WizardLogicEvaluator.EvaluateBool(objDef.EnableCondition, _currentContext))
                    continue;

                // Instantiate
                string fullTypeName = "EVLAZA.PDMObjects." + objDef.TypeName;
                var type = Type.GetType(fullTypeName) ?? Assembly.GetAssembly(typeof(PDMobjBaseClass)).GetType(fullTypeName);
                // The type needs a constructor that takes the new object version as its only
                // argument. Objects are added to the system here, before any links are built, and
                // link creation later reads each source's ObjectID.
                var newObj = (PDMobjBaseClass)Activator.CreateInstance(type, PDMApplicationCoordinator.Instance.GetNewObjectVersion());
                
                newObj.Name = objDef.DefaultName;
                newObj.GroupName = guid;

                // Two definitions sharing a Key are both created and added, but only the later one
                // receives properties and links.
                _workingObjects[objDef.Key] = newObj;

                // Register in Repository immediately
                PDMApplicationCoordinator.Instance.AddObjectToSystem(newObj);
                FinalObjects.Add(newObj);
            }

            // 2. Apply Properties
            foreach (var objDef in _definition.Objects)
            {
                // Control values are applied before property rules, so a rule whose condition
                // holds overrides a control that targets the same property, and a later rule
                // overrides an earlier one.
                if (_workingObjects.TryGetValue(objDef.Key, out var obj))
                {
                    // From Control Loop
                    foreach (var step in _definition.Steps)
                    {
                        foreach (var ctrl in step.Controls)
                        {
                            // Skip controls that are currently hidden
                            if (!string.IsNullOrEmpty(ctrl.Id) && _uiControls.TryGetValue(ctrl.Id, out var uiElem))
                            {
                                // A control on a step not being shown reports Visible false, so its own
                                // condition decides.
                                if (!WizardLogicEvaluator.EvaluateBool(ctrl.VisibleCondition, _currentContext)) continue;
                            }
                        
                            // A control without an Id reads null from the context, and
                            // SetObjectProperty ignores nulls, so only controls with an Id set
                            // properties.
                            if (ctrl.TargetObjectKey == objDef.Key && !string.IsNullOrEmpty(ctrl.PropertyName))
                            {
                                // Special Case: Pin Selector reads from Label
                                object val = GetValueFromContext(ctrl.Id);
                                SetObjectProperty(obj, ctrl.PropertyName, val);
                            }
                        }
                    }

                    // From Property Rules
                    foreach (var rule in objDef.PropertyRules)
                    {
                        if (WizardLogicEvaluator.EvaluateBool(rule.Condition, _currentContext))
                        {
                            object val = WizardLogicEvaluator.Evaluate(rule.ValueExpression, _currentContext);
                            SetObjectProperty(obj, rule.PropertyName, val);
                        }
                    }
                }
            }

            // 3. Create Links
            foreach (var link in _definition.Links)
            {
                // A link is made only when its condition holds and both endpoint objects were
                // created in this finish; otherwise it is skipped without a message.
                if (WizardLogicEvaluator.EvaluateBool(link.Condition, _currentContext))
                {
                    if (_workingObjects.TryGetValue(link.SourceObjectKey, out var src) && 
                        _workingObjects.TryGetValue(link.TargetObjectKey, out var dst))
                    {
                        var trig = new TriggerSource 
                        { 
                            SourceObjectID = src.ObjectID, 
                            OutputLinkID = link.SourceOutputIndex 
                        };
                        // A TriggerSource is neither an enum nor a pin placeholder string, so it
                        // ends in Convert.ChangeType; a type mismatch there is swallowed and the
                        // link is simply not set.
                        SetObjectProperty(dst, link.TargetProperty, trig);
                    }
                }
            }
            
            // Reached only when all three passes ran without throwing; the OK result tells the
            // caller that FinalObjects holds the new objects.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private object GetValueFromContext(string id)
        {
             // Helper if value is in context, e.g. Pin Label
             return _currentContext.ContainsKey(id) ? _currentContext[id] : null;
        }

        /// <summary>
        /// Assigns a value to the named public property by reflection, doing nothing when the
        /// object or value is null or the name is unknown. Any conversion or setter failure is
        /// swallowed, and the property keeps its old value.
        /// </summary>
        private void SetObjectProperty(object obj, string propName, object value)
        {
            if (obj == null || value == null) return;
            var prop = obj.GetType().GetProperty(propName);
            if (prop == null) return;

            try {
                if (prop.PropertyType.IsEnum)
                {
                    // Enum.Parse reads value.ToString(), so an enum picked in a combo and a
                    // default string naming a member both work, and so does a numeric string such
                    // as "2".
                    var enumVal = Enum.Parse(prop.PropertyType, value.ToString());
                    prop.SetValue(obj, enumVal);
                }
                else 
                {
                    // Logic for Pins: The Wizard uses placeholder strings
                    // Must ensure backend gets a valid number string
                    if (prop.Name.Contains("Pin"))
                    {
                        // We force "0" if it's the placeholder
                        if (value.ToString() == "PIN NOT SET" || value.ToString() == "0")
                        {
                             // The name test is a case-sensitive substring match, so "OutputPin"
                             // and "PinNumber" both qualify. The string "0" is stored as it is, so
                             // on a non-string property SetValue throws and the catch swallows it.
                             prop.SetValue(obj, "0");
                             return;
                        }
                    }

                    Type targetType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    // Convert.ChangeType rounds a double to the nearest integer with ties going to
                    // the even one, so 2.5 set on an int property becomes 2 and 3.5 becomes 4;
                    // strings are parsed, so "12" fills an int.
                    object safeVal = Convert.ChangeType(value, targetType);
                    prop.SetValue(obj, safeVal);
                }
            } catch { /* Ignore type mismatch */ }
        }
    }
}
