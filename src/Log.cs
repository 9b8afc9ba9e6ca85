/*
 * Writes timestamped log entries to any mix of console, a dated file, message boxes and the
 * Windows event log, with destinations set per category. A Hashtable maps each category to its
 * allowed destinations, and every Write intersects the requested destinations with that entry, so
 * output happens only where both allow it. Start must run before file output works, because it
 * opens the file; Write opens a new dated file when the day changes, and Dispose writes a closing
 * banner and closes it. Opening a file also deletes same-named logs older than the configured
 * depth.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace PRIDALIN.TeleData
{
    /// <summary>
    /// Trida pro logovani jaky snad muze byt vyuzita prakticky v libovolne aplikaci
    /// </summary>
    public class Log : IDisposable
    {
        /// <summary>
        /// Flagy urcujici pozadavky o logovani,
        /// pres ktere se take nastavuje rozsah logovani
        /// </summary>       
        [Flags]
        public enum eCategory
        {
            Error   = 0x01,
            Warning = 0x02, 
            Info    = 0x04,
            Debug   = 0x08
        }
        /// <summary>
        /// Flagy urcujici destinace do kterych se logovani bude ukladat,
        /// lze je i nasobit - kombinovat
        /// </summary>
        [Flags]
        public enum eDestination
        {
            Console       = 0x01,
            File          = 0x02,            
            MessageBox    = 0x04,            
            EventLog     = 0x08
        }
        /// <summary>
        /// Struktura logovane zpravy
        /// </summary>
        [Serializable]
        public struct LogMessage
        {
            public eCategory Category;
            public string Message;
            public LogMessage(eCategory Category, string Message)
            {
                this.Category = Category;
                this.Message = Message;
            }
        }
        /// <summary>
        /// Starts with File for each of the four categories; a combined category such as
        /// Error|Warning has no entry.
        /// </summary>
        private Hashtable       mFlags = null;
        string nameAplication = "";

        private DateTime file_created;
        private string LOG_FileName;
        private string LOG_FilePath;
        /// <summary>
        /// Days of logs to keep: 14 when the argument is null or empty, otherwise Convert.ToInt32,
        /// which throws for non-numeric text.
        /// </summary>
        private int LOG_FileDepth;

        private System.IO.StreamWriter sw = null;

        public Log(string LOG_FileName, string LOG_FilePath, string LOG_FileDepth, string nameAplication)
        {
            this.nameAplication = nameAplication;

            this.LOG_FileName = LOG_FileName == null ? "" : LOG_FileName;
            this.LOG_FilePath = LOG_FilePath == null ? "" : LOG_FilePath;
            this.LOG_FileDepth = LOG_FileDepth == null || LOG_FileDepth == "" ? 14 : Convert.ToInt32(LOG_FileDepth);

            mFlags = new Hashtable();
            mFlags.Add(eCategory.Error, eDestination.File);
            mFlags.Add(eCategory.Warning, eDestination.File);
            mFlags.Add(eCategory.Info, eDestination.File);
            mFlags.Add(eCategory.Debug, eDestination.File);
        }

        public string NameAplication
        {
            set { this.nameAplication = value; }
        }

        /// <summary>
        /// Replaces rather than adds to the category's destinations; SetDestination(Info,
        /// Console|File) lets Info entries reach both.
        /// </summary>
        public void SetDestination(eCategory category, eDestination destination)
        {
            mFlags[category] = destination;
        }

        /// <summary>
        /// With the default table, Write's intersection drops the Console part of these banners, so
        /// they go only to the file.
        /// </summary>
        public void Start()
        {
           if (IsFlag(eDestination.File))
           {
                PrepareFileStream();
            }
            Write("", eCategory.Info, eDestination.Console | eDestination.File);
            Write("Log: =============================== start ===============================", eCategory.Info, eDestination.Console | eDestination.File);
        }



        #region private


        /// <summary>
        /// True when any category lists the destination, so Start opens a file if even one category
        /// logs to File.
        /// </summary>
        private bool IsFlag(eDestination flag)
        {
            bool returned = false;

            foreach (DictionaryEntry item in mFlags)
            {
                returned = returned || ((eDestination)item.Value & flag) == flag;
            }

            return returned;
        }

        private void PrepareFileStream()
        {
            /* Open log file */
            try
            {
                if (sw != null) { sw.Close(); sw.Dispose(); sw = null; }
                file_created = DateTime.Now;

                // The name is the date as "yyyy.MM.dd." followed by the trimmed log name and
                // ".log"; an empty LOG_FilePath means the application start-up folder. An existing
                // file for that day is appended to, and a failure leaves sw null so file entries
                // are skipped.
                string strFullNameWithExt = Path.Combine(LOG_FilePath == "" ? Application.StartupPath : LOG_FilePath, file_created.ToString("yyyy.MM.dd.")) + LOG_FileName.Trim() + ".log";
                Directory.CreateDirectory(LOG_FilePath == "" ? Application.StartupPath : LOG_FilePath);
                sw = new StreamWriter(strFullNameWithExt, true, System.Text.Encoding.Default);
            }
            catch
            {
                sw = null;
            }

            /* Delete old logs */
            DirectoryInfo dInfo = null;
            try
            {
                dInfo = new DirectoryInfo(LOG_FilePath == "" ? Application.StartupPath : LOG_FilePath);
                if (!dInfo.Exists) dInfo.Create();

                FileInfo[] fileInfo = dInfo.GetFiles();
                foreach (FileInfo file in fileInfo)
                {
                    // A matching name has an 11-character date prefix, so characters 0-3, 5-6 and
                    // 8-9 give year, month and day, and the rest must equal the log name plus
                    // ".log".
                    if (file.Name.Length > 11)
                    {
                        if (file.Name.Substring(11) == LOG_FileName.Trim() + ".log")
                        {
                            DateTime fileDate = new DateTime(Convert.ToInt32(file.Name.Substring(0, 4)), Convert.ToInt32(file.Name.Substring(5, 2)), Convert.ToInt32(file.Name.Substring(8, 2)));
                            // fileDate is midnight while file_created has the time of day, so with
                            // depth 14 a log dated 14 days back is deleted and one dated 13 days
                            // back is kept.
                            if (fileDate <= file_created.AddDays(-LOG_FileDepth))
                            {
                                file.Delete();
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // These reports still pass through the category filter, so with the default table
                // only the file copy is written.
                if (sw != null) this.Write(this, "Odstranění starých logů:", e.Message, Log.eCategory.Error, Log.eDestination.File);
                this.Write(this, "Odstranění starých logů:", e.Message, Log.eCategory.Error, Log.eDestination.Console | Log.eDestination.MessageBox | Log.eDestination.EventLog);
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Writes the stop banner while the file is still open, then closes it.
        /// </summary>
        public void Dispose()
        {
                Write("Log: =============================== stop ================================", eCategory.Info, eDestination.Console | eDestination.File);
                Write("", eCategory.Info, eDestination.Console | eDestination.File);
                if (sw != null) { sw.Close(); sw = null; }
        }

        #endregion

        #region static helper methods, of most common usages
        public void Write(string message, eCategory category)
        {
            // The unboxing cast throws when the category has no table entry, such as a combined
            // value; the three-argument overload catches that case.
            Write(message, category, (eDestination)mFlags[category]);
        }

        public void Write(string message, eCategory category, eDestination flags)
        {
            // Every failure inside, in formatting or any destination, is swallowed, so this
            // overload does not throw.
            try
            {
                // Narrows the requested destinations to those configured for the category;
                // Console|File against a File-only entry leaves just File.
                flags &= (eDestination)mFlags[category];

                string logentry;

                // A message that already carries this class's prefix has a category name at index
                // 23 ("dd.MM.yy HH:mm:ss.fff " is 22 characters, then one more space), so it is
                // written without a second timestamp.
                if (message.IndexOf(eCategory.Debug.ToString()) == 23 ||
                    message.IndexOf(eCategory.Error.ToString()) == 23 ||
                    message.IndexOf(eCategory.Info.ToString()) == 23 ||
                    message.IndexOf(eCategory.Warning.ToString()) == 23)
                {
                    logentry = message.Trim();
                }
                else
                {
                    logentry = DateTime.Now.ToString("dd.MM.yy HH:mm:ss.fff ") + " " + category.ToString() + ": " + message.Trim();
                }

                if ((flags & eDestination.Console) == eDestination.Console)
                {
                    Console.WriteLine(logentry);
                }

                if ((flags & eDestination.File) == eDestination.File)
                {
                    // Only the day of the month is compared; when it differs from the day the file
                    // was opened, PrepareFileStream opens a new dated file and prunes old ones.
                    if (file_created.Day.CompareTo(DateTime.Now.Day) != 0)
                    {
                        PrepareFileStream();
                    }

                    // diff is the prefix length, 23 + 4 + 2 = 29 for an Info entry, and each line
                    // after a newline is indented by that many spaces so it aligns with the
                    // message text; an already prefixed message has diff 0.
                    int diff = logentry.Length - message.Trim().Length;
                    string dots = "                                                                                                    ".Substring(0, diff);
                    if (sw != null )
                    {
                        sw.WriteLine(logentry.Replace("\n", "\n" + dots));
                        sw.Flush();
                    }
                }

                if ((flags & eDestination.MessageBox) == eDestination.MessageBox)
                {
                    MessageBoxIcon icon = MessageBoxIcon.Asterisk;
                    switch (category)
                    {
                        case eCategory.Debug: icon = MessageBoxIcon.Asterisk; break;
                        case eCategory.Error: icon = MessageBoxIcon.Hand; break;
                        case eCategory.Info: icon = MessageBoxIcon.Asterisk; break;
                        case eCategory.Warning: icon = MessageBoxIcon.Exclamation; break;
                        default: icon = MessageBoxIcon.Hand; break;
                    }
                    // The box shows the raw message without timestamp, titled with the application
                    // name.
                    MessageBox.Show(message, this.nameAplication, MessageBoxButtons.OK, icon);
                }

                if ((flags & eDestination.EventLog) == eDestination.EventLog)
                {
                   EventLogEntryType type = EventLogEntryType.Information;
                    switch (category)
                    {
                        case eCategory.Debug: type = EventLogEntryType.Information; break;
                        case eCategory.Error: type = EventLogEntryType.Error; break;
                        case eCategory.Info: type = EventLogEntryType.Information; break;
                        case eCategory.Warning: type = EventLogEntryType.Warning; break;
                        default: type = EventLogEntryType.Information; break;
                    }
                    // The application name serves as the event source.
                    EventLog.WriteEntry(this.nameAplication, message, type);
                }
            }
            catch
            {
            }
        }

        public void Write(object obj, Exception e, eCategory category)
        {
            Write(obj, "", e, category);
        }
        /// <summary>
        /// Joins the messages of the whole inner-exception chain with newlines; an outer "A" with
        /// inner "B" gives "A\nB", which the file writer indents as a continuation line.
        /// </summary>
        public void Write(object obj, string method, Exception e, eCategory category)
        {
            string message = e.Message;
            while (e.InnerException != null)
            {
                e = e.InnerException;
                message += "\n" + e.Message;
            }

            Write(obj, method, message, category);
        }
        public void Write(object obj, string message, eCategory category)
        {
            Write(obj, "", message, category);
        }
        public void Write(object obj, string method, string message, eCategory category)
        {
            // An object whose ToString is "Srv", method "Start" and message "ok" give "Srv: Start
            // - ok"; with no method it reads "Srv:  - ok".
            Write(obj.ToString() + ": " + method + " - " + message, category);
        }
        public void Write(object obj, string message, eCategory category, eDestination flags)
        {
            Write(obj, "", message, category, flags);
        }
        public void Write(object obj, string method, string message, eCategory category, eDestination flags)
        {
            Write(obj.ToString() + ": " + method + " - " + message, category, flags);
        }
        #endregion
    }
}
