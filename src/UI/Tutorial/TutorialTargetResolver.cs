/*
 * Turns tutorial targets into screen-coordinate rectangles, or null when a target can't be
 * located. Canvas, menu, status and node targets come from MainForm and its TutorialDesigner.
 * Wizard targets are found by searching open forms for named controls. Pixel sizes are scaled from
 * 96 DPI to the main form's DPI.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI.Tutorial;

/// <summary>
/// Resolves tutorial targets to the current screen rectangles. MainForm stays unaware
/// of tutorial step objects and wizard controls.
/// </summary>
internal sealed class TutorialTargetResolver
{
    private readonly MainForm _mainForm;

    public TutorialTargetResolver(MainForm mainForm)
    {
        _mainForm = mainForm;
    }

    /// <summary>
    /// Returns a fixed-size box centred on the designer's client area, or null while the designer
    /// is missing or disposed.
    /// </summary>
    public Rectangle? CanvasCenter()
    {
        var designer = _mainForm.TutorialDesigner;
        if (designer is null || designer.IsDisposed)
            return null;

        var clientCenter = new Point(designer.ClientSize.Width / 2, designer.ClientSize.Height / 2);
        var screenCenter = designer.PointToScreen(clientCenter);
        // Half sizes are scaled on their own so the box stays centred: at 144 DPI, 90 becomes 135
        // and 180 becomes 270.
        var halfWidth = Scale(90);
        var halfHeight = Scale(35);
        return new Rectangle(screenCenter.X - halfWidth, screenCenter.Y - halfHeight, Scale(180), Scale(70));
    }

    public Rectangle? MenuItem(string itemName)
    {
        return _mainForm.TryGetTutorialToolStripItemScreenBounds(itemName, out var bounds)
            ? bounds
            : null;
    }

    public Rectangle? SimulationStatus()
    {
        return _mainForm.TryGetTutorialSimulationStatusScreenBounds(out var bounds)
            ? bounds
            : null;
    }

    /// <summary>
    /// Returns a zero-height strip along the top edge of the matching wizard form, spanning its
    /// full width. No names matches any eligible form.
    /// </summary>
    public Rectangle? ActiveFormControl(params string[] controlNames)
    {
        var form = ResolveActiveWizardForm(controlNames);
        if (form is null)
            return null;

        var target = form.PointToScreen(Point.Empty);
        return new Rectangle(target.X, target.Y, form.Width, 0);
    }

    /// <summary>
    /// Prefers the active form. Otherwise it walks Application.OpenForms from the last entry back
    /// to the first and returns the first eligible form holding any named control.
    /// </summary>
    private Form? ResolveActiveWizardForm(params string[] controlNames)
    {
        var activeForm = Form.ActiveForm;
        if (IsTutorialTargetForm(activeForm) &&
            ContainsAnyControl(activeForm!, controlNames))
        {
            return activeForm;
        }

        for (var i = Application.OpenForms.Count - 1; i >= 0; i--)
        {
            if (Application.OpenForms[i] is Form form &&
                IsTutorialTargetForm(form) &&
                ContainsAnyControl(form, controlNames))
            {
                return form;
            }
        }

        return null;
    }

    /// <summary>
    /// Excludes the main form, the overlay itself, and disposed or hidden forms, so the tutorial
    /// never points at its own windows.
    /// </summary>
    private bool IsTutorialTargetForm(Form? form)
    {
        return form is not null &&
               form != _mainForm &&
               form is not TutorialOverlayForm &&
               !form.IsDisposed &&
               form.Visible;
    }

    private static bool ContainsAnyControl(Control root, string[] controlNames)
    {
        // An empty name list means any form qualifies.
        if (controlNames.Length == 0)
            return true;

        foreach (var name in controlNames)
            if (FindControl(root, name) is not null)
                return true;

        return false;
    }

    /// <summary>
    /// Depth-first search that checks the root first and compares names without regard to case. It
    /// returns the first match found.
    /// </summary>
    private static Control? FindControl(Control root, string name)
    {
        if (string.Equals(root.Name, name, StringComparison.OrdinalIgnoreCase))
            return root;

        foreach (Control child in root.Controls)
        {
            var match = FindControl(child, name);
            if (match is not null)
                return match;
        }

        return null;
    }

    public Rectangle? Node(PDMobjBaseClass? obj)
    {
        if (obj is null)
            return null;

        // Like ActiveFormControl, this keeps only the node's top edge as a zero-height rectangle
        // at the node's left position and width.
        return _mainForm.TutorialDesigner.TryGetTutorialNodeScreenBounds(obj.ObjectID, out var bounds)
            ? new Rectangle(bounds.Left, bounds.Top, bounds.Width, 0)
            : null;
    }

    public Rectangle? NodeSimulationControl(PDMobjBaseClass? obj)
    {
        if (obj is null)
            return null;

        // Falls back to the node's top-edge strip when the designer can't locate the node's
        // simulation control.
        return _mainForm.TutorialDesigner.TryGetTutorialSimulationControlScreenBounds(obj.ObjectID, out var bounds)
            ? bounds
            : Node(obj);
    }

    private int Scale(int value)
    {
        // 96 DPI is the 100% baseline, so at 120 DPI the factor is 1.25.
        var dpiScale = _mainForm.DeviceDpi / 96f;
        return (int)Math.Round(value * dpiScale);
    }
}
