namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// A user sequence: three actions with two delays between them.
    /// </summary>
    public interface ICyvetiaSequence
    {
        bool SupportDelayInSecond { get; set; }

        byte Action1 { get; set; }

        byte Action2 { get; set; }

        byte Action3 { get; set; }

        byte Delay1 { get; set; }

        byte Delay2 { get; set; }

        bool IsDelay1InMinute { get; set; }

        bool IsDelay2InMinute { get; set; }

        byte Delay1Value { get; set; }

        byte Delay2Value { get; set; }
    }
}
