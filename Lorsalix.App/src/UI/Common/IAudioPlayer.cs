using System.IO;

namespace Lorsalix.App.UI.Common
{
    public interface IAudioPlayer
    {
        /// <summary>
        /// Plays the sound in the stream the given number of times, without waiting for it.
        /// </summary>
        void Play(Stream stream, int repeat);
    }
}
