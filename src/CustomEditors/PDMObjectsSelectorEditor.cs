/*
 * A property-grid editor that opens a modal selector form to pick a TriggerSource. EditValue seeds
 * the form with the current value when that value is a TriggerSource. It returns the form's
 * selection only if the dialog ends with OK; otherwise the original value comes back.
 */
using EVLAZA.PDMObjects;
using EVLAZA.UI;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace EVLAZA.CustomEditors
{
    public class PDMObjectsSelectorEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
        {
            // If there is no provider or no editor service, no dialog is shown and the value is
            // returned unchanged.
            IWindowsFormsEditorService editorService = provider?.GetService(typeof(
                IWindowsFormsEditorService)
              ) as IWindowsFormsEditorService;

            if (editorService != null)
            {
                using (frmPDMObjectsSelector selector = new frmPDMObjectsSelector(null, null, false, false))
                {
                    if (value is TriggerSource triggerSource)
                    {
                        selector.SelectedTriggerSource = triggerSource;
                    }

                    // Cancel, or any other result, falls through to return the original value.
                    if (editorService.ShowDialog(selector) == DialogResult.OK)
                    {
                        return selector.SelectedTriggerSource;
                    }
                }
            }

            return value;
        }
    }
}
