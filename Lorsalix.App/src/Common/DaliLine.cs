namespace Lorsalix.App.Common
{
    /// <summary>
    /// A DALI line of the power supply. LineA and LineB are the power supply line numbers 0 and 1;
    /// Unknown, Both, LineAAndB and All are one value meaning both lines.
    /// </summary>
    public enum DaliLine
    {
        LineA = 0,
        A = LineA,
        LineB = 1,
        B = LineB,
        Unknown = 2,
        Both = Unknown,
        LineAAndB = Unknown,
        All = Unknown
    }
}
