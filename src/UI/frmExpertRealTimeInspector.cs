/*
 * A read-only inspector lists every object in the shared repository. On the 20 ms designer timer
 * it redraws the selected object's real-time values as text. The list box holds the objects
 * themselves, so the tick handler gets the object straight back from SelectedItem. Values are
 * found by reflection: first public instance properties and fields tagged with Category "Real-Time
 * Data", then, recursively, collection properties whose element type derives from PDMobjBaseClass.
 */
using EVLAZA.Comms.Messages.Models;
using EVLAZA.Core;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI
{
    public partial class frmExpertRealTimeInspector : Form
    {
        public frmExpertRealTimeInspector()
        {
            InitializeComponent();
        }

        private void frmExpertRealTimeInspector_Load(object sender, EventArgs e)
        {
            var repo = PDMApplicationCoordinator.Instance.Repository;

            // Fill the ListBox with all PDMobj objects
            var allObjects = repo.GetAll(); // returns IReadOnlyList<PDMobjBaseClass>

            lstObjects.Items.Clear();
            foreach (var obj in allObjects)
            {
                lstObjects.Items.Add(obj);
            }

            // The list shows each object's Name property while SelectedItem still returns the
            // object.
            lstObjects.DisplayMember = "Name";
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            // This also covers an empty repository, where nothing can be selected.
            if (lstObjects.SelectedItem is not PDMobjBaseClass selectedObj)
            {
                lblValues.Text = "No object selected.";
                return;
            }

            // Build string for display
            var sb = new System.Text.StringBuilder();
            sb.AppendLine($"Object: {selectedObj.Name}");
            sb.AppendLine(new string('-', 30));
            AppendRealTimeData(sb, selectedObj);

            // The text is rebuilt on every tick, so it follows changing values without any event
            // from the objects.
            lblValues.Text = sb.ToString();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void lstObjects_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Indent grows by four spaces per level: a child in a top-level collection prints its
        /// values at four spaces, a grandchild at eight.
        /// </summary>
        private void AppendRealTimeData(System.Text.StringBuilder sb, object obj, string indent = "")
        {
            var type = obj.GetType();

            // properties
            foreach (var prop in type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(p =>
                     p.GetCustomAttributes(typeof(System.ComponentModel.CategoryAttribute), true)
                      .Cast<System.ComponentModel.CategoryAttribute>()
                      .Any(c => c.Category == "Real-Time Data")))
            {
                object? value = prop.GetValue(obj);
                sb.AppendLine($"{indent}{prop.Name}: {value ?? "null"}");
            }

            // fields
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(f =>
                     f.GetCustomAttributes(typeof(System.ComponentModel.CategoryAttribute), true)
                      .Cast<System.ComponentModel.CategoryAttribute>()
                      .Any(c => c.Category == "Real-Time Data")))
            {
                object? value = field.GetValue(obj);
                sb.AppendLine($"{indent}{field.Name}: {value ?? "null"}");
            }

            // recursive into PDMobjBaseClass collections
            foreach (var prop in type.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public).Where(p =>
                     typeof(System.Collections.IEnumerable).IsAssignableFrom(p.PropertyType) &&
                     typeof(PDMobjBaseClass).IsAssignableFrom(p.PropertyType.IsGenericType ? p.PropertyType.GetGenericArguments()[0] : typeof(object))))
            {
                // A null collection fails the pattern and prints nothing, not even its header.
                if (prop.GetValue(obj) is System.Collections.IEnumerable collection)
                {
                    sb.AppendLine($"{indent}{prop.Name}:");
                    foreach (var item in collection.Cast<PDMobjBaseClass>())
                    {
                        sb.AppendLine($"{indent}  {item.Name}:");
                        AppendRealTimeData(sb, item, indent + "    ");
                    }
                }
            }
        }
    }
}
