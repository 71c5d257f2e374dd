/*
 * Starts the setup wizard. If any argument is a quiet switch, the WizardFrame is only constructed:
 * visual styles are not enabled and Application.Run is not called. Otherwise the frame runs as the
 * main window of a message loop.
 */
using System;
using System.Windows.Forms;

namespace Bootstrapper
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (IsSilentSetup(args))
            {
                new WizardFrame(args);
            }
            else
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new WizardFrame(args));
            }
        }

        /// <summary>
        /// Each argument is lower-cased invariantly before comparison, so "/Q" and "/QUIET" also
        /// count. A null array, or no matching argument, means interactive setup.
        /// </summary>
        private static bool IsSilentSetup(string[] args)
        {
            if(args == null)
            {
                return false;
            }
            foreach(string arg in args)
            {
                string larg = arg.ToLowerInvariant();
                if(larg == "/q" || larg == "/qn" || larg == "/qb" || larg == "/quiet")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
