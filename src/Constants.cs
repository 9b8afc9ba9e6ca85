/*
 * Supplies fixed paths, file names, ports and timeouts as static read-only properties, each
 * computed again on every read. The data folders are built on path_root, and path_debug_correction
 * picks a relative prefix from the current directory at the moment it is read.
 */
using System;
using PRIDALIN.TeleData;

namespace PRIDALIN.TeleData
{
    public class Constants
    {
        public static string path_debug_correction_develop
        {
            get { return "../../target"; }
        }
        public static string path_debug_correction_app
        {
            get { return ".."; }
        }
        public static string path_debug_correction
        {
            get 
            {
                string path = "";
                // The development prefix is chosen only when the current directory contains the
                // fixed build folder, in any letter case. Every other location uses "..".
                string env_path = Environment.CurrentDirectory;
                if (env_path.IndexOf("C:\\DATA\\projekty\\TeleData\\bin\\debug", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    path = path_debug_correction_develop;
                }
                else
                {
                    path = path_debug_correction_app;
                }
                return path; 
            }
        }
        /// <summary>
        /// The folder properties below append to this, so path_settings yields "/data/settings/".
        /// </summary>
        public static string path_root
        {
            get { return "/data/"; }
        }
        public static string path_templates
        {
            get { return path_root + "templates/"; }
        }
        public static string path_firmwares
        {
            get { return path_root + "firmwares/"; }
        }
        public static string path_settings
        {
            get { return path_root + "settings/"; }
        }
        public static string file_name_firmware
        {
            get { return "firmware"; }
        }
        public static string file_name_settings
        {
            get { return "settings"; }
        }
        public static string file_ext_firmware
        {
            get { return ".hex"; }
        }
        public static string file_ext_settings
        {
            get { return ".xml"; }
        }
        public static string file_ext_icd
        {
            get { return ".icd"; }
        }
        public static ushort config_manager_port
        {
            get { return 57302; }
        }
        public static ushort nboot_remote_port
        {
            get { return 12000; }
        }
        public static TimeSpan task_timeout_finished
        {
            // 10000 ms is 10 seconds; task_timeout's 600000 ms is 10 minutes.
            get { return TimeSpan.FromMilliseconds(10000); }
        }
        public static TimeSpan task_timeout
        {
            get { return TimeSpan.FromMilliseconds(600000); }
        }
        /// <summary>
        /// A plain int with no unit attached, unlike the two TimeSpan timeouts above.
        /// </summary>
        public static int task_check_period
        {
            get { return 1000; }
        }

        public static string message_nboot_TK400 = "NBOOT TK400";
    }
}
