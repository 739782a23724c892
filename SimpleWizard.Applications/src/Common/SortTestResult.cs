/*
 * Holds the observable state of an address-sorting test, namely the target line, the target
 * address and a step count with its total. Each setter stores a new value and raises a change
 * notification through SendPropertyChanged only when the value actually differs. TargetLineDesc
 * has no field of its own and is recomputed from the line.
 */
using Lorsalix.App.Common;

namespace SimpleWizard.Applications.Common
{
    /// <summary>
    /// Progress of an address-sorting test: target line and address plus step counters for display.
    /// </summary>
    public class SortTestResult : TestResult
    {   
        private DaliLine _TargetLine;

        public DaliLine TargetLine
        {
            get
            {
                return _TargetLine;
            }
            set
            {
                // Assigning the value already held raises no notification.
                if (_TargetLine != value)
                {
                    _TargetLine = value;
                    SendPropertyChanged(() => TargetLine);
                    // TargetLineDesc is derived from TargetLine, so its change is raised as well.
                    SendPropertyChanged(() => TargetLineDesc);
                }
            }
        }

        /// <summary>
        /// This is read-only, so any refresh of it comes from the TargetLine setter.
        /// </summary>
        public string TargetLineDesc
        {
            get
            {
                // Anything other than LineA, Unknown included, shows as "B".
                return _TargetLine != DaliLine.LineA ? "B" : "A";
            }
        }

        private byte _TargetAddress;

        /// <summary>
        /// Being a byte, this accepts 0 through 255, and no further range check is made here.
        /// </summary>
        public byte TargetAddress
        {
            get
            {
                return _TargetAddress;
            }
            set
            {
                if (_TargetAddress != value)
                {
                    _TargetAddress = value;
                    SendPropertyChanged(() => TargetAddress);
                }
            }
        }

        private int _CurrentStep;

        /// <summary>
        /// Nothing ties this to TotalStep, so a value such as 12 of 10 is stored unchanged.
        /// </summary>
        public int CurrentStep
        {
            get
            {
                return _CurrentStep;
            }
            set
            {
                if (_CurrentStep != value)
                {
                    _CurrentStep = value;
                    SendPropertyChanged(() => CurrentStep);
                }
            }
        }

        private int _TotalStep;

        public int TotalStep
        {
            get
            {
                return _TotalStep;
            }
            set
            {
                if (_TotalStep != value)
                {
                    _TotalStep = value;
                    SendPropertyChanged(() => TotalStep);
                }
            }
        }               
    }
}
