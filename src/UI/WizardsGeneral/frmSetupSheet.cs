/*
 * Builds a temporary setup-sheet PDF from the coordinator's repository and shows it in a WebView2
 * control that fills the form. The constructor starts BuildAndShowSheet, which creates the PDF
 * first, then sets up WebView2 with a per-user data folder and navigates to the file. Errors from
 * WebView2 setup or navigation are shown in a message box.
 */
using System;
using System.IO;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using EVLAZA.Core;
using EVLAZA.UI.Helpers;

namespace EVLAZA.UI.WizardsGeneral
{
    public class frmSetupSheet : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private WebView2 webView21;

        public frmSetupSheet()
        {
            InitializeComponent();
            // Because the method is async void, the constructor returns at its first await, and
            // navigation finishes later.
            BuildAndShowSheet();
        }

        private async void BuildAndShowSheet()
        {
            // Step 1 — Generate temp PDF synchronously on UI thread
            var generator = new SetupSheetGenerator(PDMApplicationCoordinator.Instance.Repository);
            string pdfPath = generator.GenerateTemporaryPdf();

            try
            {
                // Step 2 — Create WebView2 environment and initialize
                string userDataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Northwind Instruments",
                    "ApexPDM",
                    "WebView2Data"
                );

                // Does nothing if the folder already exists.
                Directory.CreateDirectory(userDataFolder);

                // A null browser folder makes WebView2 use the installed runtime.
                var env = await CoreWebView2Environment.CreateAsync(null, userDataFolder);
                // CoreWebView2 is null until this completes, so Navigate must come after it.
                await webView21.EnsureCoreWebView2Async(env);

                // Step 3 — Navigate to PDF
                webView21.CoreWebView2.Navigate(pdfPath);
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(
                    "Unable to display the setup sheet. WebView2 initialization failed:\n\n" + ex.Message,
                    "Setup Sheet Error",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error
                );
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            webView21 = new WebView2();
            ((System.ComponentModel.ISupportInitialize)webView21).BeginInit();
            SuspendLayout();
            // 
            // webView21
            // 
            webView21.AllowExternalDrop = true;
            webView21.CreationProperties = null;
            webView21.DefaultBackgroundColor = System.Drawing.Color.White;
            webView21.Dock = System.Windows.Forms.DockStyle.Fill;
            webView21.Location = new System.Drawing.Point(0, 0);
            webView21.Name = "webView21";
            webView21.Size = new System.Drawing.Size(800, 450);
            webView21.TabIndex = 1;
            webView21.ZoomFactor = 1D;
            // 
            // frmSetupSheet
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            ClientSize = new System.Drawing.Size(800, 450);
            Controls.Add(webView21);
            Name = "frmSetupSheet";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Create Setup Sheet";
            ((System.ComponentModel.ISupportInitialize)webView21).EndInit();
            ResumeLayout(false);
        }
    }
}
