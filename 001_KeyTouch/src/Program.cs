/*
 * Starts the application. Log4net is set up only on the first call, when no logger exists yet.
 * Main then logs the start, names the thread, turns on debug mode from the arguments and hands
 * control to KeyTouchApplication.Run. Any exception thrown along the way ends Main.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Braroren.KeyTouch
{
	static class Program
	{
        public static bool m_test = false;
        private static AutoResetEvent m_restartSignal;
		/// <summary>
		/// The main execution thread of the application
		/// </summary>
		[MTAThread]
		static void Main(string[] args)
		{
			try
			{
				if (KeyTouchApplication.Log4Net == null)
				{
					string log4netConfigFile = "";
					KeyTouchApplication.Log4Net = log4net.LogManager.GetLogger("Plugin");
                    // The config file is looked for next to the executing assembly's first module.
                    log4netConfigFile = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + @"\log4net.config";
                    if (KnxLinking.TranscoderKNX.Log4Net == null)
                    {
                        KnxLinking.TranscoderKNX.Log4Net = log4net.LogManager.GetLogger("TranscodageKNXPlugin");
                    }
					// The loggers are fetched before this call, and log4net applies the
					// configuration to them once it loads.
					log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(log4netConfigFile));
				}
				KeyTouchApplication.Log(String.Format("{0} / Etape 1: Initialisation de l'application",DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss")));

                Thread.CurrentThread.Name = "Main KeyTouch thread";
				// Debug mode is on only when exactly one argument is given and it equals
				// "EmulateWinCE".
				KeyTouchApplication.DebugMode = args.Length == 1 && args[0] == "EmulateWinCE";
                KeyTouchApplication.Run();
			}
			catch (Exception)
			{

			}
		}

        #region Events

        // *******************************
        private static void SystemEventListener_GUITestModeRequestedOrFinished()
        {
            // Setting the AutoResetEvent releases one waiting thread and then resets the event on
            // its own.
            m_restartSignal.Set();
        }

        #endregion


        #region GUITest

        public static void InitializeTestDeviceUARTAPICF()
        {
        }
        #endregion
	}
}
