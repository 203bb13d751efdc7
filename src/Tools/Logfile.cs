/*
 * Writes messages as lines to a text file. Each line is prefixed with a time of day worked out
 * from Environment.TickCount plus an offset taken from the wall clock. The file is opened for
 * writing with shared read and write access; if opening fails, the writer stays null and every
 * message is dropped. Messages can also go to the console and, through Invoke, to a TextBox. In
 * the other direction, logMemo copies text appended to a TextBox into the log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZK2000_Armflash.Tools
{
    public class Logfile
    {
        protected string fileName;
        protected FileStream fs;
        protected StreamWriter wr;
        private FileMode fileMode;
        /// <summary>
        /// Milliseconds to add to TickCount to get the time of day; zeitOffset sets it at start and
        /// again when the day number changes.
        /// </summary>
        private int echtzeit;
        /// <summary>
        /// Makes deleteLogOnStart truncate the file at most once for each instance.
        /// </summary>
        private bool deletedOnStart = false;

        public String Name
        {
            get { return fileName; }
            set { this.fileName = value; }
        }

        public Boolean TimeEnabled { get; set; }
        public Boolean TimeFormat2 { get; set; }

        public TextBox Memo { get; set; }

        /// <summary>
        /// Starts at -1 so the first time stamp always counts as a new day.
        /// </summary>
        private int currDay = -1;
        private DateTime currDate = DateTime.Now;
        public Boolean OutToConsole { get; set; }

        /// <summary>
        /// Constructor Logfile
        /// open file with mode append
        /// initialize variables
        /// </summary>
        /// <param name="filename"></param>
        public Logfile(string filename)
        {
            // Append creates the file or goes on writing behind an existing log.
            fileMode = FileMode.Append;
            init(filename, fileMode);
        }

        /// <summary>
        /// Uses the given mode for this and every later reopen of the file.
        /// </summary>
        public Logfile(string filename, FileMode mode)
        {
            fileMode = mode;
            init(filename, mode);
        }
        /// <summary>
        /// open the file and initialize variables
        /// </summary>
        protected virtual void init(string fileName, FileMode mode)
        {
            this.fileName = fileName;
            openFile();

            zeitOffset();
            Memo = null;
            TimeFormat2 = true;
            TimeEnabled = true;
        }

        /// <summary>
        /// FileShare.ReadWrite lets other programs read the log while it is open. On failure, both
        /// streams are set to null, and the rest of the class checks wr to detect this.
        /// </summary>
        private Boolean openFile()
        {
            try
            {
                fs = File.Open(fileName, fileMode, FileAccess.Write, FileShare.ReadWrite);
                wr = new StreamWriter(fs, Encoding.Default);
                Console.WriteLine("Öffnen Logfile [" + fileName + "] OK ");
                return true;
            }
            catch (System.Exception excpt)
            {
                fs = null;
                wr = null;
                Console.WriteLine("Fehler Öffnen Logfile [" + fileName + "] : " + excpt.Message);
                return false;
            }
        }

        /// <summary>
        /// Create an instance of Logfile class, null if the file cannot be opened
        /// </summary>
        public static Logfile getInstance(string fileName)
        {
            Logfile logfile = new Logfile(fileName);
            if (logfile.wr == null)
                return null;
            return logfile;
        }

        public static Logfile getInstance(string fileName, FileMode mode)
        {
            Logfile logfile = new Logfile(fileName, mode);
            if (logfile.wr == null)
                return null;
            return logfile;
        }

        /**
         *	Log message to file and append it to a message box. */
        public virtual void msg(string msg, params object[] list)
        {
            // The stamp is written first, and the message follows on the same line with
            // String.Format-style placeholders filled from list.
            if (wr == null)
            {
                return;
            }
            logTime();
            try
            {
                if (OutToConsole)
                {
                    Console.WriteLine(msg, list);
                }
				if (Memo != null)
				{
                   string msgString = String.Format(msg, list);
                    // Invoke runs the append on the TextBox's UI thread. The file write comes
                    // after it in the same try block.
                    Memo.Invoke((new ShowMessage(() => {Memo.AppendText(msgString + "\r\n"); } )));
				}
                wr.WriteLine(msg, list);
                wr.Flush();
            }
            catch (Exception exc)
            {
                Console.WriteLine("Err Log.msg[{0}]: {1}", msg, exc.Message);
            }
        }

        public virtual void msg(string msg)
        {
            if (wr == null)
            {
                return;
            }
            logTime();
            try
            {
                if (OutToConsole)
                {
                    Console.WriteLine(msg);
                }
				if (Memo != null)
				{
					Memo.Invoke((new ShowMessage(() => {Memo.AppendText(msg + "\r\n"); } )));
				}
                wr.WriteLine(msg);
                wr.Flush();
            }
            catch (Exception exc)
            {
                Console.WriteLine("Err Log.msg[{0}]: {1}", msg, exc.Message);
            }
        }
        public void close()
        {
            if (wr != null)
            {
                try
                {
                    wr.Close();
                }
                catch (System.Exception e)
                {
                    System.Console.WriteLine(e.StackTrace);
                }
            }
            if (fs != null)
            {
                fs.Close();
            }
        }

        public void flush()
        {
            if (wr != null)
            {
                wr.Flush();
            }
        }

        /// <summary>
        /// The current second of the day times 1000, minus TickCount folded into one day. At
        /// 10:00:00 with TickCount 90,000,000, sec is 36,000,000 and 90,000,000 % 86,400,000 is
        /// 3,600,000, giving an offset of 32,400,000. Milliseconds of the current second are not
        /// included.
        /// </summary>
        private uint zeitOffset()
        {
            DateTime dt = DateTime.Now;
            int tickTime = Environment.TickCount;
            uint sec = (uint)(dt.Second + dt.Minute * 60 +
                  dt.Hour * 3600);
            sec = sec * 1000;
            echtzeit = (int)sec - (int)((uint)tickTime % 86400000);

            return sec;
        }

        private void logTime()
        {
            if (!TimeEnabled)
                return;

            if (TimeFormat2)
            {
                logTime2();
                return;
            }

            // TickCount is read unsigned and summed in 64 bits, so it neither turns negative
            // after about 25 days nor overflows when the offset is added.
            long ticks = (uint)Environment.TickCount + echtzeit;
            // Continuing the example, 90,000,000 + 32,400,000 is 122,400,000 ms: tm is 36,000,000
            // (10:00:00.000) and day is 1.
            int tm = (int)(ticks % 86400000);

            int day = (int)(ticks / 86400000);
	        int hour = (tm / 3600000);
	        tm = tm % 3600000;
	        int min = (tm / 60000);
	        tm = tm % 60000;
	        int sec = (tm / 1000);
	        int ms = (tm % 1000);

            if (wr != null)
            {
                try
                {
                    // When the day number changes, the offset is renewed and an extra line with
                    // the date is written before the stamp. That stamp still uses the values
                    // computed before the renewal.
                    if (day != currDay)
                    {
                        currDay = day;
                        DateTime dt = DateTime.Now;
                        currDate = dt;
                        zeitOffset();

                        wr.Write("{0,0:D2}:{1,0:D2}:{2,0:D2}.{3,0:D3}: ", hour, min, sec, ms);
                        wr.WriteLine("{0,0:D2}.{1,0:D2}.{2,0:D4}", dt.Day, dt.Month, dt.Year);
                    }
                    wr.Write("{0,0:D2}:{1,0:D2}:{2,0:D2}.{3,0:D3}: ", hour, min, sec, ms);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Prefixes the line with the compact stamp followed by '|'.
        /// </summary>
        private void logTime2()
        {
            String logDate = getTimeString();

            if (wr != null)
            {
                try
                {
                    wr.Write("{0}|", logDate);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        private Boolean showMillis = true;

        /// <summary>
        /// Gives the year modulo 100, month and day as two digits each, then '_', then hours,
        /// minutes and seconds, for example 140709 for 14:07:09, and ".042" when milliseconds are
        /// on. The date parts come from currDate, which is renewed only on a day change.
        /// </summary>
        public String getTimeString()
        {
            long ticks = (uint)Environment.TickCount + echtzeit;
            int tm = (int)(ticks % 86400000);

            int day = (int)(ticks / 86400000);
            int hour = (tm / 3600000);
            tm = tm % 3600000;
            int min = (tm / 60000);
            tm = tm % 60000;
            int sec = (tm / 1000);
            int ms = (tm % 1000);

            String dtStr = null;

            try
            {
                if (day != currDay)
                {
                    currDay = day;
                    DateTime dt = DateTime.Now;
                    currDate = dt;
                    zeitOffset();
                }

                dtStr = String.Format("{0,0:D2}{1,0:D2}{2,0:D2}_{3,0:D2}{4,0:D2}{5,0:D2}",
                    currDate.Year % 100, currDate.Month, currDate.Day,
                    hour, min, sec);

                if (showMillis)
                {
                    dtStr += String.Format(".{0,0:D3}", ms);
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine(e.Message);
                dtStr = "";
            }
            return dtStr;
        }

        /// <summary>
        /// A relative file name is resolved against the current directory.
        /// </summary>
        public String getLogDir()
        {
            return Path.GetDirectoryName(Path.GetFullPath(fileName));
        }

        /// <summary>
        /// Empties the file by reopening it with FileMode.Truncate, then reopens it in the stored
        /// mode so logging continues. Truncate fails if the file is missing; openFile catches that.
        /// </summary>
        public void deleteLogFile()
        {
            close();
            FileMode storedMode = fileMode;
            fileMode = FileMode.Truncate;
            openFile();
            close();
            fileMode = storedMode;
            openFile();
        }

        /// <summary>
        /// Returns true only on the call that actually truncated the file.
        /// </summary>
        public Boolean deleteLogOnStart()
        {
            if (!deletedOnStart)
            {
                deletedOnStart = true;
                deleteLogFile();
                return true;
            }
            return false;
        }

        /// <summary>
        /// The handler is removed first, so enabling twice does not subscribe twice.
        /// </summary>
        public void logMemo(TextBox memo, Boolean enabled)
        {
            memo.TextChanged -= memoTextChanged;
            if (enabled)
                memo.TextChanged += memoTextChanged;
        }

        /// <summary>
        /// The TextBox's Tag holds the length already logged, and only the newly added tail is
        /// logged. With Tag 10 and a length of 25, characters 10 to 24 are logged without a
        /// trailing CRLF. If the text gets shorter, Tag takes the new length and nothing is logged.
        /// </summary>
        private void memoTextChanged(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            int prevLength = 0;
            int currLength = tb.Text.Length;

            if (tb.Tag != null)
            {
                prevLength = (int)tb.Tag;
            }
            tb.Tag = currLength;

            int len = currLength - prevLength;
            if (len <= 0)
                return;

            String s = tb.Text.Substring(prevLength, currLength - prevLength);
            if (s.EndsWith("\r\n"))
                s = s.Substring(0, s.Length - "\r\n".Length);

            if (s.Length > 0)
            {
                this.msg(s);
                Console.WriteLine("log [{0}]", s);
            }
        }

        /// <summary>
        /// Starts the log file name as a process; a failure is shown in a message box.
        /// </summary>
        public void Show()
        {
            Process prc = new Process();
            prc.StartInfo.FileName = this.Name;
            try
            {
                prc.Start();

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Switches the ".fff" milliseconds part of getTimeString on or off.
        /// </summary>
        public void ShowMillis(Boolean onOff)
        {
            showMillis = onOff;
        }


        /// <summary>
        /// Parameterless delegate that wraps the lambdas passed to Control.Invoke.
        /// </summary>
        private delegate void ShowMessage();


    }

}
