/*
 * Builds a PDF wiring setup sheet with QuestPDF from the objects in a read-only repository and
 * either saves it where the user picks or writes it to the temp folder. CreateDocument composes
 * the whole document. It draws an optional header image with the system pin table and a power
 * budget, then a title block, then one section per repository page holding sorted output and input
 * tables. Row helpers, the wire-size lookups and pin parsing feed text into those tables. The
 * repository is only read and is held in a single field set by the constructor.
 */
using System;
using System.IO;
using System.Windows.Forms;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using EVLAZA.Core;
using EVLAZA.PDMObjects;
using EVLAZA.PDMObjects.Pins;

namespace EVLAZA.UI.Helpers
{
    /// <summary>
    /// Turns repository contents into a printable sheet; each public entry point calls
    /// CreateDocument afresh, so a sheet reflects the repository at the moment it is generated.
    /// </summary>
    public class SetupSheetGenerator
    {
        private readonly IReadOnlyPDMObjectRepository _repository;

        /// <summary>
        /// Sets QuestPDF's process-wide license setting on every construction; QuestPDF needs a
        /// license type before GeneratePdf will run.
        /// </summary>
        public SetupSheetGenerator(IReadOnlyPDMObjectRepository repository)
        {
            _repository = repository;
            QuestPDF.Settings.License = LicenseType.Community;
        }

        public void GenerateAndSave()
        {
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "PDF Files (*.pdf)|*.pdf";
                // The suggested name carries today's date, so sheets saved on different days do
                // not clash by default; the user can still rename the file.
                saveFileDialog.FileName = $"PDM_Setup_Sheet_{DateTime.Now:yyyyMMdd}.pdf";
                saveFileDialog.Title = "Save Setup Sheet";

                // Cancelling the dialog does nothing: no document is built and no file is written.
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Building, writing and launching the viewer share one try. A failure to
                        // start explorer therefore reaches the same message box, even though the
                        // PDF was already written.
                        var document = CreateDocument();
                        document.GeneratePdf(saveFileDialog.FileName);

                        // Open the PDF after generation
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = "explorer",
                            Arguments = $"\"{saveFileDialog.FileName}\"",
                            UseShellExecute = true
                        });
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error generating PDF: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Headline power totals for the package the installer is about to tie into.
        ///   - totalFused: SUM of FuseCurrent  -> worst-case simultaneous-ON load, drives cable sizing.
        ///   - peakFused:  MAX of FuseCurrent  -> largest single output, drives wire-to-pin gauge.
        ///   - inrush:     SUM of InrushLimit  -> worst-case simultaneous inrush transient (informational).
        /// Returns (totalFused, peakFused, inrush, outputCount).
        /// </summary>
        private (float totalFused, float peakFused, float inrush, int outputCount) CalculatePowerTotals()
        {
            // Materialised once so Count, Sum and Max do not each re-query the repository.
            var outputs = _repository.GetObjectsOfType<objPowerOutput>().ToList();
            // Needed because Enumerable.Max throws on an empty sequence of float. With no outputs
            // every figure is zero. That gives a zero total, and RecommendMainLugCable then still
            // prints the smallest cable.
            if (outputs.Count == 0)
            {
                return (0f, 0f, 0f, 0);
            }
            float totalFused = outputs.Sum(o => o.FuseCurrent);
            // Example: fuses of 10, 15 and 5 A give totalFused 30 and peakFused 15.
            float peakFused = outputs.Max(o => o.FuseCurrent);
            float inrush = outputs.Sum(o => o.InrushLimit);
            return (totalFused, peakFused, inrush, outputs.Count);
        }

        private Document CreateDocument()
        {
            // Null when no stats object exists; the firmware line and custom page names are then
            // skipped or defaulted further down.
            var sysStats = _repository.GetObjectsOfType<objSystemStats>().FirstOrDefault();

            // Group objects by Page (Tab) using PDMobjBaseClass directly
            var allObjects = _repository.GetAll();
            // Every object is grouped by its OwnerTab, and the groups are ordered by that key.
            // GroupBy is deferred, so the grouping runs when the composition lambda enumerates it.
            var pages = allObjects.GroupBy(x => x.OwnerTab).OrderBy(x => x.Key);

            // Uses one QuestPDF page template; the column content flows onto as many physical
            // pages as it needs, and the footer is drawn on each of them.
            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Margin(1, Unit.Centimetre);
                    page.Size(PageSizes.A4);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));

                    page.Content()
                    .PaddingVertical(10)
                    .Column(col =>
                    {
                        // --- 0. Header & Overview ---
                        using (var ms = new MemoryStream())
                        {
                            // When this resource is null, the whole first block is skipped: the
                            // image, the system pinout, the power budget and the page break. The
                            // sheet then starts at the title.
                            var pic = Properties.Resources.ApexPinoutWhite;

                            if (pic != null)
                            {
                                // The bitmap is encoded to PNG bytes because QuestPDF's Image
                                // takes encoded image data, not a System.Drawing image.
                                pic.Save(ms, ImageFormat.Png);
                                var picturebytes = ms.ToArray();

                                col.Item().Image(picturebytes).FitWidth();
                                col.Item().PaddingBottom(10).LineHorizontal(1).LineColor(Colors.Grey.Lighten2);

                                DrawSystemPinout(col);

                                // --- Power budget summary ---
                                var (totalFused, peakFused, inrush, outputCount) = CalculatePowerTotals();
                                // Shaded box of totals from CalculatePowerTotals. The lug cable
                                // line uses totalFused, not peakFused, so it sizes for every
                                // output being on at once.
                                col.Item()
                                .PaddingTop(8)
                                .Background(Colors.Grey.Lighten4)
                                .Padding(8)
                                .Row(r =>
                                {
                                    r.RelativeItem().Column(c =>
                                    {
                                        c.Item().Text("Power Budget Summary").SemiBold().FontColor(Colors.Blue.Darken2);
                                        c.Item().Text($"Outputs configured: {outputCount}");
                                        c.Item().Text($"Total fused current (worst-case continuous): {totalFused:0.0} A").SemiBold();
                                        c.Item().Text($"Largest single output fuse: {peakFused:0.0} A");
                                        c.Item().Text($"Recommended main Lug Supply Cable Gauge: {RecommendMainLugCable(totalFused)}").SemiBold();
                                        // The inrush line appears only when the summed InrushLimit
                                        // is positive, so zero or negative totals print nothing.
                                        if (inrush > 0f)
                                        {
                                            c.Item().Text($"Total inrush limit (worst-case transient): {inrush:0.0} A").FontColor(Colors.Grey.Darken2);
                                        }
                                    });
                                });

                                // Forces the per-page tables to start on a fresh sheet after the
                                // overview; this happens only when the image block was drawn.
                                col.Item().PageBreak();
                            }
                        }


                        
                        // --- 1. Document Header ---
                        col.Item().PaddingBottom(10).LineHorizontal(1).LineColor(Colors.Grey.Lighten2);
                        
                        col.Item().PaddingBottom(20).Row(row =>
                        {
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text("Vehicle Wiring Setup Sheet").FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                c.Item().Text($"Generated: {DateTime.Now:g}").FontSize(10).FontColor(Colors.Grey.Medium);
                                // The firmware line is omitted, not shown blank, when no stats
                                // object exists.
                                if (sysStats != null)
                                {
                                    c.Item().Text($"Firmware Version: {sysStats.ObjectVersion}").FontSize(10);
                                }
                            });
                        });

                        // --- 3. Group by Pages ---
                        foreach (var pageGroup in pages)
                        {
                            int pageIndex = pageGroup.Key;
                            // Falls back to "Page 3" (for key 3) when there is no stats object or
                            // GetPageName returns null.
                            string pageName = sysStats?.GetPageName(pageIndex) ?? $"Page {pageIndex}";
                            
                            // The pin sort is natural rather than text-based. For example "A10",
                            // "A2", "B1" order as A2, A10, B1, because the letter prefix is
                            // compared first and then the parsed number. Name breaks ties between
                            // outputs on the same pin.
                            var powerOutputs = pageGroup.OfType<objPowerOutput>()
                                .OrderBy(o => ParsePin(o.OutputPin).prefix)                                         
                                .ThenBy(o => ParsePin(o.OutputPin).pinNumber)  
                                .ThenBy(o=> o.Name)
                                .ToList();


                            var inputs = pageGroup.OfType<objWiredInput>()
                                .OrderBy(o => ParsePin(o.SourcePin).prefix)                                         
                                .ThenBy(o => ParsePin(o.SourcePin).pinNumber)  
                                .ThenBy(o=> o.Name)
                                .ToList();

                            // A repository page holding only other object types produces no
                            // heading or tables at all.
                            if (!powerOutputs.Any() && !inputs.Any()) continue;

                            col.Item()
                                .PaddingTop(15)
                                .PaddingBottom(5)
                                .BorderBottom(2)
                                .BorderColor(Colors.Black)
                                .Text(text =>
                                {
                                    // The heading is upper-cased, so the page name's original
                                    // casing is not shown.
                                    text.Span(pageName.ToUpper() ?? "").FontSize(16).Bold();
                                });

                            // --- 4. Power Outputs Section ---
                            if (powerOutputs.Any())
                            {
                                col.Item().PaddingTop(10).Text("Outputs").FontSize(12).SemiBold().FontColor(Colors.Red.Medium);
                                
                                col.Item().Table(table =>
                                {
                                    // Outputs and inputs share the same five-column layout and
                                    // header. This keeps both tables aligned on the page.
                                    DefineTableStructure(table);
                                    DrawTableHeader(table);

                                    foreach (var obj in powerOutputs)
                                    {
                                        DrawOutputRow(table, obj);
                                    }
                                });
                            }

                            // --- 5. Inputs Section ---
                            if (inputs.Any())
                            {
                                col.Item().PaddingTop(10).Text("Inputs").FontSize(12).SemiBold().FontColor(Colors.Orange.Medium);

                                col.Item().Table(table =>
                                {
                                    DefineTableStructure(table);
                                    DrawTableHeader(table);

                                    foreach (var obj in inputs)
                                    {
                                        DrawInputRow(table, obj);
                                    }
                                });
                            }
                        }
                    });

                    // Footer: Page X of Y
                    page.Footer().Column(col =>
                    {
                        col.Item().BorderTop(1).BorderColor(Colors.Grey.Lighten2).PaddingTop(5);
                                                               
                        col.Item().Text(text =>
                        {
                            text.Span("IMPORTANT: ").FontColor(Colors.Red.Medium).Bold();
                            text.Span("Max pin crimp size is 16 AWG. Items marked (*) exceed single-pin specs.").Italic();
                        });

                        col.Item().PaddingTop(3).Text(text =>
                        {
                            text.Span("WIRING NOTE: ").SemiBold();
                            text.Span("All wire sizes and current values shown are indicative only. ").FontColor(Colors.Grey.Darken2);
                            text.Span("Final specification and verification remains the responsibility of the installer.").FontColor(Colors.Grey.Darken2).Italic();
                        });

                        col.Item().PaddingTop(5).AlignCenter().Text(x =>
                        {
                            x.CurrentPageNumber();
                            x.Span(" / ");
                            x.TotalPages();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// First column is a fixed 50 points for the pin label. The remaining width is split
        /// 3:2:2:3 across name, group, config and wiring. Each row helper must add exactly five
        /// cells in this order.
        /// </summary>
        private void DefineTableStructure(TableDescriptor table)
        {
            table.ColumnsDefinition(columns =>
            {
                columns.ConstantColumn(50);
                columns.RelativeColumn(3);
                columns.RelativeColumn(2);
                columns.RelativeColumn(2);
                columns.RelativeColumn(3);
            });
        }

        private void DrawTableHeader(TableDescriptor table)
        {
            table.Header(header =>
            {
                header.Cell().Element(CellStyle).Text("Pin");
                header.Cell().Element(CellStyle).Text("Name / Desc");
                header.Cell().Element(CellStyle).Text("Group");
                header.Cell().Element(CellStyle).Text("Config");
                header.Cell().Element(CellStyle).Text("Wiring");

                // Local to the header so header cells get the dark grey background. Body cells use
                // BlockStyle instead.
                static IContainer CellStyle(IContainer container) =>
                    container.DefaultTextStyle(x => x.SemiBold().FontColor(Colors.White))
                             .PaddingVertical(5)
                             .PaddingHorizontal(5)
                             .Background(Colors.Grey.Darken2);
            });
        }

        private void DrawOutputRow(TableDescriptor table, objPowerOutput obj)
        {
            // A missing output pin prints as "0". The sort still treats the original null as empty
            // prefix and int.MaxValue.
            string pin = obj.OutputPin ?? "0";
            // Values use default float formatting, e.g. FuseCurrent 7.5 and InrushLimit 20 print
            // as "7.5A Fuse" and "Inrush: 20A" on two lines.
            string specs = $"{obj.FuseCurrent}A Fuse\nInrush: {obj.InrushLimit}A";
            string wiring = EstimateWireGauge(obj.FuseCurrent);
            // Relies on the asterisk that EstimateWireGauge appends above 15 A. Those rows turn
            // red and semibold, matching the footer's "(*)" note.
            bool isCritical = wiring.Contains("*");
            string wiringLabel = "Use " + wiring + " wire";

            // QuestPDF fills table cells left to right. Adding or dropping one cell here shifts
            // every later row out of its column.
            table.Cell().Element(BlockStyle).Text(pin).Bold();

            table.Cell().Element(BlockStyle).Column(c =>
            {
                c.Item().Text(obj.Name).Bold();
                if (!string.IsNullOrEmpty(obj.Description))
                    c.Item().Text(obj.Description).FontSize(8).Italic().FontColor(Colors.Grey.Darken2);
            });

            table.Cell().Element(BlockStyle).Text(obj.GroupName);

            table.Cell().Element(BlockStyle).Text(specs).FontSize(9);

            var wiringText = table.Cell().Element(BlockStyle).Text(wiringLabel);
            wiringText.FontColor(isCritical ? Colors.Red.Medium : Colors.Blue.Darken2);
            if (isCritical)
            {
                wiringText.SemiBold();
            }
        }

        private void DrawInputRow(TableDescriptor table, objWiredInput obj)
        {
            string pin = obj.SourcePin ?? "0";
            // The type string decides the branch below. Any type containing "Digital", in any
            // case, gets the trigger and wiring hints.
            string type = obj.GetObjectTypeAsString();

            string specs;
            string wiring;
            if (type.IndexOf("Digital", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                // Digital pin acts as an active-LOW (pullup) or active-HIGH (pulldown) switch.
                // Show the trigger threshold and a hint for the installer's wiring.
                specs = BuildDigitalTriggerText(obj);
                wiring = BuildDigitalWiringHint(obj);
            } else
            {
                // Non-digital inputs show their type and raw Pullup value, with a fixed
                // signal-wire suggestion instead of a computed gauge.
                specs = $"{type}\nPullup: {obj.Pullup}";
                wiring = "Signal Wire (20-22 AWG)";
            }

            table.Cell().Element(BlockStyle).Text(pin).Bold();

            table.Cell().Element(BlockStyle).Column(c =>
            {
                c.Item().Text(obj.Name).Bold();
                if (!string.IsNullOrEmpty(obj.Description))
                    c.Item().Text(obj.Description).FontSize(8).Italic().FontColor(Colors.Grey.Darken2);
            });

            table.Cell().Element(BlockStyle).Text(obj.GroupName);

            table.Cell().Element(BlockStyle).Text(specs).FontSize(9);

            table.Cell().Element(BlockStyle).Text(wiring).FontColor(Colors.Green.Darken2);
        }

        /// <summary>
        /// Plain-English trigger text for a digital input based on its pull configuration.
        /// </summary>
        private string BuildDigitalTriggerText(objWiredInput obj)
        {
            // Only PullUp takes the low-threshold text. Every other PullupMode value falls to the
            // else branch. The numbers go through a "0.0" format, printing 0.8 and 2.0 with the
            // current culture's decimal separator.
            if (obj.Pullup == PullupMode.PullUp)
            {
                // Pulled HIGH by PDM, expecting an active-LOW switch to ground.
                return $"Triggered when voltage is LESS than ~{0.8f:0.0}V\n" +
                       $"(Input ON when pulled to GND)";
            }
            else
            {
                // Pulled LOW by PDM, active rising edge (typical for driven signals).
                return $"Triggered when voltage is GREATER than ~{2f:0.0}V\n" +
                       $"(Input ON when driven HIGH)";
            }
        }

        /// <summary>
        /// Wiring hint printed under the trigger spec telling the installer what to hook the wire to.
        /// </summary>
        private string BuildDigitalWiringHint(objWiredInput obj)
        {
            // Uses the same PullUp test as BuildDigitalTriggerText, so the hint always matches the
            // trigger text in the same row.
            if (obj.Pullup == PullupMode.PullUp)
            {
                return "Wire to a switch / open-collector to GND (pullup inside PDM)";
            }
            else
            {
                return "Wire to a 0–12V signal source (driven HIGH for ON)";
            }
        }

        /// <summary>
        /// Shared body-cell style for all three tables: thin light-grey bottom rule and 5-point
        /// padding.
        /// </summary>
        private static IContainer BlockStyle(IContainer container) =>
            container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Padding(5);

        /// <summary>
        /// Each bound is inclusive. 5 A gives 20 AWG, 5.1 A gives 18 AWG, 20 A gives "16 AWG*" and
        /// 30 A gives "8 AWG* or larger". Zero or negative currents land in the first tier.
        /// </summary>
        private string EstimateWireGauge(float currentAmps)
        {
            if (currentAmps <= 5) return "20 AWG";
            if (currentAmps <= 10) return "18 AWG";
            if (currentAmps <= 15) return "16 AWG";
            if (currentAmps <= 25.0) return "16 AWG*";
            return "8 AWG* or larger";
        }

        /// <summary>
        /// Recommends a stud-terminal cable size for the main supply path
        /// based on total fused worst-case current. The table lists AWG + metric-square equivalent.
        /// </summary>
        private string RecommendMainLugCable(float totalFusedAmps)
        {
            // Apply a 25% headroom factor so the installer keeps a buffer for future load growth.
            float sized = totalFusedAmps * 1.25f;
            // Example: a 50 A total becomes 62.5 after headroom, which passes 60 and selects 4
            // AWG. Any sized value above 200 falls through to the largest entry.
            if (sized <= 60f)  return "6 AWG (≈16 mm²)";
            if (sized <= 100f) return "4 AWG (≈25 mm²)";
            if (sized <= 150f) return "2 AWG (≈35 mm²)";
            if (sized <= 200f) return "1/0 AWG (≈50 mm²)";
            return "3/0 AWG (≈85 mm²)";
        }

        private void DrawSystemPinout(ColumnDescriptor col)
        {
            // Pins whose type is Unknown are the ones listed here as system infrastructure. Pins
            // come from the shared PinsController instance, not from the repository.
            var systemPins = PinsController.Instance.GetPins()
                .Where(p => p.pinType == PDMPinsType.Unknown)
                .ToList();

            // With no such pins, nothing is drawn: no heading and no table.
            if (systemPins.Count == 0)
            {
                return;
            }

            col.Item().PaddingTop(10).Text("System Infrastructure (CAN / Power / GND)")
                .FontSize(12)
                .SemiBold()
                .FontColor(Colors.Blue.Darken2);

            // Group by name so two pins labeled with the same name collapse into one row.
            var grouped = systemPins
                .GroupBy(p => (p.MENaming ?? "").Trim())
                .Where(g => !string.IsNullOrWhiteSpace(g.Key))
                .OrderBy(g => g.Key)
                .ToList();

            col.Item().Table(table =>
            {
                table.ColumnsDefinition(columns =>
                {
                    columns.RelativeColumn(2);
                    columns.RelativeColumn(3);
                    columns.RelativeColumn(1);
                    columns.RelativeColumn(6);
                });

                table.Header(header =>
                {
                    header.Cell().Element(CellStyle).Text("Pins");
                    header.Cell().Element(CellStyle).Text("Function");
                    header.Cell().Element(CellStyle).Text("Con");
                    header.Cell().Element(CellStyle).Text("Description");

                    static IContainer CellStyle(IContainer container) =>
                        container.DefaultTextStyle(x => x.SemiBold().FontColor(Colors.White))
                                 .PaddingVertical(5)
                                 .PaddingHorizontal(5)
                                 .Background(Colors.Blue.Darken3);
                });

                foreach (var g in grouped)
                {
                    // Within a group, pins order by connector name and then by that name parsed as
                    // an integer, with int.MaxValue when it is not numeric.
                    var pins = g.OrderBy(p => p.ConnectorName).ThenBy(p => ParsePinNumber(p.ConnectorName)).ToList();
                    string pinList = FormatSystemPinList(pins);

                    // One shared connector prints its name; pins spread over several connectors
                    // print "Mixed".
                    string connectors = pins.Select(p => p.ConnectorName).Distinct().Count() == 1
                        ? pins[0].ConnectorName
                        : "Mixed";

                    // Trimmed, non-blank descriptions are de-duplicated and joined with " | ". For
                    // example "Main feed", " Main feed " and "" become just "Main feed".
                    string description = string.Join(" | ", pins
                        .Select(p => (p.UserDescription ?? string.Empty).Trim())
                        .Where(s => !string.IsNullOrWhiteSpace(s))
                        .Distinct());

                    table.Cell().Element(BlockStyle).Text(pinList).Bold();
                    table.Cell().Element(BlockStyle).Text(g.Key).Bold();
                    table.Cell().Element(BlockStyle).Text(connectors);
                    table.Cell().Element(BlockStyle).Text(description).FontSize(9).Italic();
                }
            });
        }

        /// <summary>
        /// Splits a pin label into its leading non-digit prefix and the number after it. "a12"
        /// gives ("A", 12) and "B" gives ("B", int.MaxValue). "A1B" gives ("A", int.MaxValue)
        /// because "1B" does not parse. Blank labels give ("", int.MaxValue).
        /// </summary>
        private static (string prefix, int pinNumber) ParsePin(string pin)
        {
            if (string.IsNullOrWhiteSpace(pin))
                return ("", int.MaxValue);

            // Upper-casing makes "a2" and "A2" share the prefix "A" and sort together.
            pin = pin.Trim().ToUpperInvariant();

            int i = 0;
            while (i < pin.Length && !char.IsDigit(pin[i]))
                i++;

            string prefix = pin.Substring(0, i);
            int pinNumber = int.TryParse(pin.Substring(i), out var n) ? n : int.MaxValue;

            return (prefix, pinNumber);
        }

        /// <summary>
        /// Non-numeric or null input yields int.MaxValue, which sorts after every parsed number.
        /// </summary>
        private static int ParsePinNumber(string pin)
        {
            if (!int.TryParse(pin, out var n))
            {
                return int.MaxValue;
            }

            return n;
        }

        private static string GetSystemGroupKey(dynamic p)
        {
            string key = (p.MENaming as string)?.Trim();
            if (!string.IsNullOrWhiteSpace(key))
            {
                return key;
            }

            key = (p.UserDescription as string)?.Trim();
            if (!string.IsNullOrWhiteSpace(key))
            {
                return key;
            }

            // Fallback for unnamed system pins so they always have a stable heading row.
            return "System";
        }

        private static string GetFunctionDisplayText(string groupKey, IList<dynamic> pins)
        {
            if (!string.IsNullOrWhiteSpace(groupKey))
            {
                return groupKey;
            }

            string firstName = (pins.FirstOrDefault()?.MENaming as string)?.Trim();
            if (!string.IsNullOrWhiteSpace(firstName))
            {
                return firstName;
            }

            return "System";
        }

        private static string FormatPinList(IList<dynamic> pins)
        {
            int count = pins.Select(p => (string)p.ConnectorName).Distinct().Count();
            if (count == 1)
            {
                string connector = pins[0].ConnectorName;
                return string.Join(", ", pins.Select(p => $"{connector}{p.PinNumber}"));
            }

            return string.Join(", ", pins.Select(p => $"{p.ConnectorName}{p.PinNumber}"));
        }

        /// <summary>
        /// Joins connector name and pin number with no separator. For example pins 3 and 4 on
        /// connector "A" give "A3, A4". An empty list has zero distinct connectors, so it skips
        /// pins[0] and returns an empty string.
        /// </summary>
        private static string FormatSystemPinList(IReadOnlyList<objRWPin> pins)
        {
            var distinctConnectors = pins.Select(p => p.ConnectorName).Distinct().Count();
            if (distinctConnectors == 1)
            {
                string connector = pins[0].ConnectorName;
                return string.Join(", ", pins.Select(p => $"{connector}{p.PinNumber}"));
            }

            return string.Join(", ", pins.Select(p => $"{p.ConnectorName}{p.PinNumber}"));
        }
        /// <summary>
        /// Writes to a GUID-named file in the user's temp folder so repeated calls never overwrite
        /// each other. The path is returned and the file is left there for the caller to open or
        /// delete.
        /// </summary>
        public string GenerateTemporaryPdf()
        {
            string tempPath = Path.Combine(Path.GetTempPath(), $"PDM_Setup_Sheet_{Guid.NewGuid()}.pdf");

            // Unlike GenerateAndSave, nothing here catches exceptions, so generation or write
            // failures reach the caller.
            var document = CreateDocument();
            document.GeneratePdf(tempPath);

            return tempPath;
        }
    }
}
