/*
 * A hidden Windows Forms window that receives window messages and passes each one to a
 * DriveDetector after normal processing.
 */
using System;
using System.Management;
using System.Windows.Forms;

namespace ReiBoot.Helper
{    
    internal class DetectorForm : Form
    {
        private DriveDetector mDetector;
        public DetectorForm(DriveDetector detector)
        {
            mDetector = detector;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ShowIcon = false;
            FormBorderStyle = FormBorderStyle.None;
            Load += Load_Form;
            Activated += Form_Activated;
        }

        void Load_Form(object sender, System.EventArgs e)
        {
            InitializeComponent();
        }

        void Form_Activated(object sender, System.EventArgs e)
        {
            // Hides the form as soon as it is activated, so it does not stay on screen.
            Visible = false;
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Base processing runs first, then the detector sees the same message; with a null
            // detector the form is just a hidden window.
            base.WndProc(ref m);
            if (mDetector != null)
                mDetector.WndProc(ref m);
        }

        void InitializeComponent()
        {
        }
    }
}
