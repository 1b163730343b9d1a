using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EVLAZA.PDMObjects;

namespace EVLAZA.UI
{
    /// <summary>
    /// Lists the objects of a design file beside those on the PDM, matched by object id, and lets
    /// the user choose which set to keep: Yes for the file, No for the PDM.
    /// </summary>
    public partial class FormCompareObjects : Form
    {
        public FormCompareObjects(List<PDMobjBaseClass> fileObjects, List<PDMobjBaseClass> liveObjects)
        {
            InitializeComponent();
            FillLists(fileObjects, liveObjects);
        }

        /// <summary>
        /// One row per id found on either side; a row is marked when the object is on one side
        /// only or when the two firmware images of it differ.
        /// </summary>
        private void FillLists(List<PDMobjBaseClass> fileObjects, List<PDMobjBaseClass> liveObjects)
        {
            var fileById = fileObjects.GroupBy(o => o.ObjectID).ToDictionary(g => g.Key, g => g.First());
            var liveById = liveObjects.GroupBy(o => o.ObjectID).ToDictionary(g => g.Key, g => g.First());
            int differences = 0;

            foreach (var id in fileById.Keys.Union(liveById.Keys).OrderBy(id => id))
            {
                fileById.TryGetValue(id, out var fileObject);
                liveById.TryGetValue(id, out var liveObject);

                bool same = fileObject != null && liveObject != null &&
                            Enumerable.SequenceEqual(FirmwareImage(fileObject), FirmwareImage(liveObject));

                lvFile.Items.Add(MakeItem(id, fileObject, same));
                lvPDM.Items.Add(MakeItem(id, liveObject, same));

                if (!same)
                {
                    differences++;
                }
            }

            lblSummary.Text = $"File: {fileObjects.Count} objects. PDM: {liveObjects.Count} objects. Differences: {differences}.";
        }

        private static ListViewItem MakeItem(int id, PDMobjBaseClass obj, bool same)
        {
            var item = obj == null
                ? new ListViewItem(new[] { id.ToString(), "(none)", "" })
                : new ListViewItem(new[] { id.ToString(), obj.Name, obj.GetObjectTypeAsString() });

            if (!same)
            {
                item.BackColor = Color.MistyRose;
            }

            return item;
        }

        private static byte[] FirmwareImage(PDMobjBaseClass obj)
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                obj.SerializeToFirmwareBinary(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }
    }
}
