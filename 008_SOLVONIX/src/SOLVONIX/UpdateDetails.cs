/*
 * Update answer read from the server's JSON, plus a locally computed newer-version flag.
 */
namespace SOLVONIX
{
    public class UpdateDetails
    {
        public string version { get; set; }        
        public string desc { get; set; }
        public string downloadUrl { get; set; }
        public bool IsNewVersion { get; set; }
    }
}
