namespace Dalmedor.Data
{
    /// <summary>
    /// A message from the server with its kind.
    /// </summary>
    public class StatusMessage
    {
        public StatusMessageType Type { get; set; }

        public string Message { get; set; }
    }
}
