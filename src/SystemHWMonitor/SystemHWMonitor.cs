namespace SystemHWMonitor
{
    /// <summary>
    /// The library's entry object. MainWindow creates it at start; it holds no state of its own.
    /// </summary>
    public class SystemHWMonitor
    {
    }
}
