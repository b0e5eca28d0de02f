namespace QuataVik
{
    /// <summary>
    /// An email address with the display name the service knows for it.
    /// </summary>
    public class DisplayNameUnit
    {
        public string email { get; set; }
        public string displayName { get; set; }
    }
}
