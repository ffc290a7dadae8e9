/*
 * Carries one database entry's verification flag and its name, version and content as settable
 * properties.
 */
namespace LorbeTor
{
    public class DatabaseEntry
    {

        public bool is_verified { get; set; }



        public string db_name { get; set; }


 
        public string db_version { get; set; }



        public string db_content { get; set; }


    }
}
