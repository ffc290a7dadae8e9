/*
 * Describes one installed product for the updater: its parsed version, whether it is a beta build,
 * the executable's timestamp, and the processes and services the update must stop. Some of the
 * stopped processes and services are started again afterwards.
 */
using System;

namespace SOLVONIX
{
    public class SolvonixProduct
    {
        /// <summary>
        /// Pairs the executable file name used to find running processes with the full path used to
        /// start the program again.
        /// </summary>
        public class ProductProcess
        {
            public string image_name { get; set; }
            public string path { get; set; }
            public ProductProcess(string image_name, string path)
            {
                this.image_name = image_name;
                this.path = path;
            }
            /// <summary>
            /// Gives the image name so that joining an array of these for progress messages lists
            /// the executable names.
            /// </summary>
            public override string ToString()
            {
                return image_name;
            }
        }

        public string executable_name { get { return String.Format("{0:F}.exe", name); } }
        public Version current_version;
        public ProductName name { get; set; }
        public string[] services_to_stop { get; set; }
        public string[] processes_to_stop { get; set; }
        public ProductProcess[] processes_to_restart { get; set; }
        public string[] services_to_restart { get; set; }
        public bool fix_dir_permissions { get; set; }
        public bool is_beta { get; set; }
        public DateTime? ts { get; set; }
    }
}
