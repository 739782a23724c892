namespace Lorsalix.App.Common
{
    /// <summary>
    /// An action run now and then at an interval until stopped.
    /// </summary>
    public interface IRepetitiveTask
    {
        void Start(bool immediate = true);

        void Stop();
    }
}
