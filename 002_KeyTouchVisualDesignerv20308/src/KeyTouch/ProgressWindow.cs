using System;
using System.Windows.Forms;

namespace KeyTouch
{
    /// <summary>
    /// Progress dialog of the long plug-in steps (loading, writing into ETS).
    /// MainForm shows it with ShowDialog on a thread of its own while the step runs on the caller's thread
    /// and reports through StepTo (DataBaseObjects.ProgressionPercent).
    /// </summary>
    internal class ProgressWindow : Form
    {
        /// <summary>Title; the percentage is shown after it.</summary>
        public string titleRoot;

        private int percentToShow = 0;
        private ProgressBar progressBar1;

        public ProgressWindow()
        {
            InitializeComponent();
        }

        /// <summary>Moves the bar to percent (0..100); may be called from any thread.</summary>
        public void StepTo(int percent)
        {
            if (percent == percentToShow) return;      // the steps report far more often than the bar moves (once a memory byte)
            percentToShow = percent;
            if (IsHandleCreated) BeginInvoke(new MethodInvoker(ShowPercent));     // else shown as soon as the window is
        }//StepTo

        private void ShowPercent()
        {
            progressBar1.Value = percentToShow;
            Text = string.Format("{0} {1} %", titleRoot, percentToShow);
        }//ShowPercent

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ShowPercent();
        }

        private void InitializeComponent()
        {
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 12);
            this.progressBar1.Minimum = 0;
            this.progressBar1.Maximum = 100;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(336, 23);
            this.progressBar1.TabIndex = 0;
            // 
            // ProgressWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 47);
            this.ControlBox = false;
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressWindow";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
