/*
 * Shows a progress dialog that, once displayed, runs the supplied action on a background thread
 * and, unless in marquee mode, polls MainForm.actionProgressionPercent every two seconds to move
 * its bar. The form disposes itself when MainForm raises EtsVdWrintingFinished, and refuses other
 * close requests unless Canceled was set at construction.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace KeyTouchPlugInETS
{
    public partial class LoadingWidget : Form
    {
        /// <summary>
        /// When true, a close request disposes the form; when false, every close request is
        /// cancelled.
        /// </summary>
        private bool Canceled = false;
        private bool isMarquee = false;
        private MainForm MainForm;
        private Braroren.KeyTouch.Action ActionPtr;

        public LoadingWidget(Boolean par_Canceled, MainForm mainform, Braroren.KeyTouch.Action par_Action, bool isMarquee)
        {
            this.isMarquee = isMarquee;
            this.MainForm = mainform;
            InitializeComponent();
            progressBar1.Minimum = 0;
            progressBar1.Maximum = 100;
            if (this.isMarquee)
                progressBar1.Style = ProgressBarStyle.Marquee;
            Canceled = par_Canceled;
            ActionPtr = par_Action;

            // While Canceled is false, this event is how the widget closes itself.
            MainForm.EtsVdWrintingFinished += EtsVdWrintingFinishedEvtHandler;
        }

        private void EtsVdWrintingFinishedEvtHandler(object sender, EventArgs e)
        {
            try
            {
                Braroren.KeyTouch.Action close = () =>
                {
                    if (this != null)
                    {
                        this.Dispose();
                    }
                };
                // The event can arrive on a worker thread, so disposal is marshalled to the UI
                // thread.
                if (this.InvokeRequired)
                {
                    this.Invoke(close);
                }
                else
                {
                    close();
                }
            }
            catch (Exception) { }
        }     

        private void LoadingWidget_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Canceled) //Only Canceled by the sys
            {
                this.Dispose();
            }
            else
            {
                e.Cancel = true;
            }
        }

        private void LoadingWidget_Shown(object sender, EventArgs e)
        {
            // The action runs off the UI thread so the dialog keeps repainting while it works.
            Thread UpdateVDThread = new Thread(() => { ActionPtr(); });
            UpdateVDThread.Start();

            if (!isMarquee)
            {
                Thread UpdateProgressbarThread = new Thread(() =>
                {
                    double shownProgress = 0;
                    // Polling ends once the action thread exits; the bar is only touched when the
                    // percentage changes.
                    while (UpdateVDThread.IsAlive)
                    {
                        if (shownProgress != MainForm.actionProgressionPercent)
                        {
                            shownProgress = MainForm.actionProgressionPercent;
                            // The cast truncates, so 37.8 percent shows as 37; a value outside 0
                            // to 100 makes the Value setter throw, which IncreaseProgressBar
                            // catches.
                            IncreaseProgressBar((int)shownProgress);
                        }

                        Thread.Sleep(2000);
                    }
                });
                UpdateProgressbarThread.Start();
            }
        }

        private void IncreaseProgressBar(int value)
        {
            try
            {
                if (this.progressBar1.InvokeRequired)
                {
                    // Calls from the polling thread re-enter this method on the UI thread.
                    this.Invoke(new IncreaseProgressBarDelegateHandler(IncreaseProgressBar), new object[] { value });
                }
                else
                {
                    this.progressBar1.Value = value;
                }
            }
            catch (Exception) { }
        }
    }
}
