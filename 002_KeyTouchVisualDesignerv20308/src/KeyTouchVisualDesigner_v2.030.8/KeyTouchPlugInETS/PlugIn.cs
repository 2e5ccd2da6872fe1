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
            mainForm.ShowDialog();
        }//Start
    }
}
