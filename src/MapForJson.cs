namespace QuataVik
{
    /// <summary>
    /// A key and value pair written as a JSON object of its own.
    /// </summary>
    public class MapForJson<TKey, TValue>
    {
        public TKey key { get; set; }
        public TValue value { get; set; }
    }
}
