using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZK2000_Armflash.Tools
{
    /// <summary>
    /// Routes Console output into a TextBox (the Console tab). Worker threads append through
    /// BeginInvoke, so they never wait for the UI thread; before the handle exists the text is
    /// appended directly.
    /// </summary>
    class ConsoleRedir : TextWriter
    {
        private static TextWriter original = null;
        private TextBox box;

        private ConsoleRedir(TextBox box)
        {
            this.box = box;
        }

        public static void redir(TextBox box)
        {
            if (original == null)
            {
                original = Console.Out;
            }
            Console.SetOut(new ConsoleRedir(box));
        }

        public static void unredirToOri()
        {
            if (original != null)
            {
                Console.SetOut(original);
            }
        }

        public override Encoding Encoding
        {
            get { return Encoding.Default; }
        }

        public override void Write(char value)
        {
            Write(value.ToString());
        }

        public override void Write(string value)
        {
            if (value == null || box.IsDisposed)
            {
                return;
            }
            if (box.InvokeRequired)
            {
                box.BeginInvoke(new Action(() => box.AppendText(value)));
            }
            else
            {
                box.AppendText(value);
            }
        }
    }
}
