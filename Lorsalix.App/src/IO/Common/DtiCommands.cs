namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// DALI commands by name; the values are those of <see cref="Actions"/>.
    /// </summary>
    public enum DtiCommands : byte
    {
        Off = Actions.CMD_OFF
    }
}
