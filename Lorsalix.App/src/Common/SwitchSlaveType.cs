namespace Lorsalix.App.Common
{
    /// <summary>
    /// Slave type byte of a switch (enhanced register 0x5E). Names of the same state are aliases;
    /// None is the 255 a failed query returns.
    /// </summary>
    public enum SwitchSlaveType
    {
        Disabled = 0,
        NotPresent = Disabled,
        Single = 1,
        SingleRocker = Single,
        MomentarySlave = Single,
        Dual = 2,
        DualRocker = Dual,
        ToggledSlave = Dual,
        Rotary = 3,
        RotarySlave = Rotary,
        AudioSpeaker = 4,
        None = 255
    }
}
