using System.ComponentModel.Composition;
using System.IO;
using System.Media;
using System.Threading.Tasks;

namespace Lorsalix.App.UI.Common
{
    /// <summary>
    /// Plays WAV sounds on the system's sound device.
    /// </summary>
    [Export(typeof(IAudioPlayer))]
    public class AudioPlayer : IAudioPlayer
    {
        /// <summary>
        /// A null stream plays nothing.
        /// </summary>
        public void Play(Stream stream, int repeat)
        {
            if (stream == null)
            {
                return;
            }

            Task.Factory.StartNew(() =>
            {
                using (var player = new SoundPlayer(stream))
                {
                    for (int i = 0; i < repeat; i++)
                    {
                        stream.Position = 0;
                        player.PlaySync();
                    }
                }
            });
        }
    }
}
