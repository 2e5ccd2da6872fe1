using Braroren.KeyTouch;
using EIBA.Interop.EtecDOM;

namespace KeyTouchPlugInETS
{
    /// <summary>
    /// Entry of the plug-in: ETS calls Start with the KeyTouch device whose configuration the user edits.
    /// Everything is written back into the device when the window closes.
    /// </summary>
    public class PlugIn
    {
        public void Start(IDevice device)
        {
            MainForm mainForm = new MainForm();
            mainForm.StartForThisDevice(device);
            // Mono's ShowDialog disables every other open form, the panel's embedded desktop too: it takes clicks from the start
            mainForm.Shown += (sender, e) => KeyTouchApplication.Desktop.Enabled = true;
            mainForm.ShowDialog();
        }//Start
    }
}
