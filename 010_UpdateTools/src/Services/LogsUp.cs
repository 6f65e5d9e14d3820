/*
 * Writes progress messages to the console and, while open, to a timestamped UTF-8 log file in the
 * current directory. Log ends each entry with a line break, while LogInLine does not and can skip
 * the file. After Dispose or finalization only the console receives messages.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Forms;

namespace upgrade_db
{
    public class LogsUp : IDisposable
    {
        private StreamWriter _Log;

        public LogsUp()
        {
            DateTime dt = DateTime.Now;
            // The date and time parts are not zero-padded, so a minute of 5 appears as "5".
            // AutoFlush below pushes each entry to disk as soon as it is written.
            _Log=new StreamWriter(new FileStream(string.Format("upgrade-{0}-{1}-{2}-{3}-{4}-{5}.log", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite), Encoding.UTF8);
            _Log.AutoFlush = true;
        }

        public void Log(string Message)
        {
            Console.WriteLine(Message);
            if (_Log != null)
            {
                _Log.WriteLine(DateTime.Now.ToString() + " : " + Message);
            }
        }

        public void LogInLine(string Message, bool writelog = true)
        {
            Console.Write(Message);
            if (_Log != null && writelog)
            {
                _Log.Write(DateTime.Now.ToString() + " : " + Message);
            }
        }


        public void Dispose()
        {
            if (_Log != null)
            {
                _Log.Close();
            }
            _Log = null;
        }
        ~LogsUp()
        {
            if (_Log != null)
            {
                _Log.Close();
            }
            _Log = null;
        }



    }
}
