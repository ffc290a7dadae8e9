namespace ShoperREST.Shoper
{
    /// <summary>
    /// Reply of POST auth.
    /// </summary>
    public class Auth
    {
        public string access_token { get; set; }
    }
}
