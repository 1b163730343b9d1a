/*
 * Lets the property grid edit a TransferFunction in a modal wizard dialog and draw a small graph
 * of it in the value cell.
 */
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using EVLAZA.PDMObjects;
using EVLAZA.Wizards;

namespace EVLAZA.CustomEditors;

public class TransferFunctionEditor : UITypeEditor
{
    public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext? context)
    {
        return UITypeEditorEditStyle.Modal;
    }

    public override object? EditValue(System.ComponentModel.ITypeDescriptorContext? context, IServiceProvider provider, object? value)
    {
        // The dialog's FinalResult is returned only when an editor service exists, the value is a
        // TransferFunction and the dialog closes with OK. Any other case hands back the original
        // value.
        if (provider.GetService(typeof(IWindowsFormsEditorService)) is IWindowsFormsEditorService)
        {
            if (value is TransferFunction tf)
            {
                using var editDialog = new frmWizTransferFunctionEditor(tf, true);
                if (editDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return editDialog.FinalResult;
                }
            }
        }
        return value;
    }

    public override void PaintValue(PaintValueEventArgs e)
    {
        if (e.Value is TransferFunction tf)
        {
            VisualisorTransferFunctionGraph.DrawThumbnail(e.Graphics, e.Bounds, tf);
        }
    }

    /// <summary>
    /// Returning true makes the grid call PaintValue, which draws only for TransferFunction values.
    /// </summary>
    public override bool GetPaintValueSupported(System.ComponentModel.ITypeDescriptorContext? context) 
    {
        return true;
    }
}
