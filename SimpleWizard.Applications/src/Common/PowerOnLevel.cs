namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// The level a control gear takes when power returns; 255 means the last level it had.
    /// </summary>
    public class PowerOnLevel : ArcPowerLevel
    {
        public PowerOnLevel(byte value) : base(value)
        {
        }

        public override string Text
        {
            get { return Value == 255 ? "Last level" : base.Text; }
        }
    }
}
