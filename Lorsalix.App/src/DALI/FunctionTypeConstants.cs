namespace Lorsalix.App.DALI
{
    /// <summary>
    /// Function type of a switch profile, as written to the device; the values are the function
    /// types ActionTag.GetActionOptions handles.
    /// </summary>
    public enum FunctionTypeConstants
    {
        Action = 0,
        Toggle = 1,
        Dimmer = 2,
        Rotary = 8
    }
}
