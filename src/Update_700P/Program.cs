using System;
using System.Windows.Forms;

namespace Update_700P
{
    static class Program
    {
        /// <summary>
        /// The main entry point of the updater:
        /// Update_700P.exe [-file &lt;S-record file&gt;] [-port &lt;COMn | FTDI device index&gt;] [-auto] [-repeat]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1(ParseArguments(args)));
        }

        internal static ArgumentValues ParseArguments(string[] args)
        {
            ArgumentValues values = new ArgumentValues();

            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "-file":
                        values.fileName = (i + 1 < args.Length) ? args[++i] : null;
                        break;

                    case "-port":
                        values.comPort = (i + 1 < args.Length) ? args[++i] : null;
                        break;

                    case "-auto":
                        values.automaticEnabled = true;
                        break;

                    case "-repeat":
                        values.repeatingEnabled = true;
                        break;
                }
            }

            return values;
        }
    }
}
