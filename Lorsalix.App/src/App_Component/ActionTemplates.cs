using Lorsalix.App.DALI.Common;
using Lorsalix.App.IO.Common;

namespace Lorsalix.App.App_Component
{
    /// <summary>
    /// Ready-made action sets for the four presses of a switch profile. Each template is one
    /// shared instance, so a proposed set is recognised by reference. 255 is a press that does
    /// nothing (ActionTag.NoPress).
    /// </summary>
    public static class ActionTemplates
    {
        #region Action Button
        public static readonly ActionSet ActionButtonMaxOnly = new ActionSet("Recall Max", 5);
        public static readonly ActionSet ActionButtonMinOnly = new ActionSet("Recall Min", 6);
        public static readonly ActionSet ActionButtonOffOnly = new ActionSet("Off", 0);
        public static readonly ActionSet ActionButtonScene1 = new ActionSet("Scene 1", 16);
        public static readonly ActionSet ActionButtonScene2 = new ActionSet("Scene 2", 17);
        public static readonly ActionSet ActionButtonScene3 = new ActionSet("Scene 3", 18);
        public static readonly ActionSet ActionButtonScene15 = new ActionSet("Warn Scene", 30);
        /// <summary>
        /// Starts with Recall Max on the first press; the user sets the presses one by one.
        /// </summary>
        public static readonly ActionSet Custom = new ActionSet("Custom", 5);
        #endregion

        #region Toggle Button
        public static readonly ActionSet ToggleButtonMaxOff = new ActionSet("Max / Off", 5, 0);
        public static readonly ActionSet ToggleButtonMinOff = new ActionSet("Min / Off", 6, 0);
        public static readonly ActionSet ToggleButtonScene1Off = new ActionSet("Scene 1 / Off", 16, 0);
        public static readonly ActionSet ToggleButtonScene2Off = new ActionSet("Scene 2 / Off", 17, 0);
        public static readonly ActionSet ToggleButtonScene3Off = new ActionSet("Scene 3 / Off", 18, 0);
        public static readonly ActionSet ToggleButtonWarnSceneOff = new ActionSet("Warn Scene / Off", 30, 0);
        #endregion

        #region Dimmer Button
        /// <summary>
        /// Press: Max, second press: Off, long presses: Up and Down.
        /// </summary>
        public static readonly ActionSet DimmerButtonCommon = new ActionSet("Common", 5, 0, 1, 2);
        /// <summary>
        /// Uses slot 1 (press) and slot 3 (long press) only.
        /// </summary>
        public static readonly ActionSet DimmerButtonOnUp = new ActionSet("On / Up", 5, ActionTag.NoPress, 1, ActionTag.NoPress);
        public static readonly ActionSet DimmerButtonOffDown = new ActionSet("Off / Down", 0, ActionTag.NoPress, 2, ActionTag.NoPress);
        #endregion
    }
}
