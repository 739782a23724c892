/*
 * Holds fixed tables of button actions and turns a function type and press index into the choices
 * a press may take, a default value and a label. The public lists are shared, read-only references
 * handed straight to callers, so any code that changes their contents changes them for every later
 * caller. GetActionOptions is the single entry point; it picks one of three helpers by function
 * type, and each helper chooses a list and label by press index from 1 to 4.
 */
using System;
using System.Collections.Generic;
using Lorsalix.App.DALI;
using Lorsalix.App.DALI.Common;

namespace SimpleWizard.Applications.Common
{
    public class SimpleActionTag
    {
        /// <summary>
        /// Every action code in the tables below matches the byte of the same name in
        /// SimpleActionTagByte. The last entry uses ActionTag.NoPress, so a press on an Action-type
        /// function can also be set to do nothing.
        /// </summary>
        public static readonly List<ActionTag> ActionTagListForAllActions =
            new List<ActionTag>
            {                
                new ActionTag(5, "RECALL MAX", false),
                new ActionTag(6, "RECALL MIN", false),
                new ActionTag(0, "OFF", false),
                new ActionTag(16, "GOTO SCENE 1", false),
                new ActionTag(17, "GOTO SCENE 2", false),
                new ActionTag(18, "GOTO SCENE 3", false),
                new ActionTag(30, "GOTO WARN", false),
                new ActionTag(ActionTag.NoPress, "Disabled", false)
            };
        /// <summary>
        /// A toggle's first press offers every on or scene action but no OFF; OFF is left to the
        /// second press list.
        /// </summary>
        public static readonly List<ActionTag> ToggleTagListForFirstAction =
           new List<ActionTag>
            {                
                new ActionTag(5, "RECALL MAX", false),
                new ActionTag(6, "RECALL MIN", false),
                new ActionTag(16, "GOTO SCENE 1", false),
                new ActionTag(17, "GOTO SCENE 2", false),
                new ActionTag(18, "GOTO SCENE 3", false),
                new ActionTag(30, "GOTO WARN", false)
            };

        public static readonly List<ActionTag> ToggleTagListForSecondAction =
            new List<ActionTag>
            {
                new ActionTag(0, "OFF", false)
            };

        /// <summary>
        /// Like the toggle first-press list but without RECALL MIN.
        /// </summary>
        public static readonly List<ActionTag> DimmerTagListForFirstAction =
            new List<ActionTag>
            {                
                new ActionTag(5, "RECALL MAX", false),
                new ActionTag(16, "GOTO SCENE 1", false),
                new ActionTag(17, "GOTO SCENE 2", false),
                new ActionTag(18, "GOTO SCENE 3", false),
                new ActionTag(30, "GOTO WARN", false)
            };

        /// <summary>
        /// The same choices as DimmerTagListForFirstAction with OFF added after RECALL MAX.
        /// </summary>
        public static readonly List<ActionTag> DimmerTagListForFirstActionWithOff =
            new List<ActionTag>
            {
                new ActionTag(5, "RECALL MAX", false),
                new ActionTag(0, "OFF", false),
                new ActionTag(16, "GOTO SCENE 1", false),
                new ActionTag(17, "GOTO SCENE 2", false),
                new ActionTag(18, "GOTO SCENE 3", false),
                new ActionTag(30, "GOTO WARN", false)
            };

        public static readonly List<ActionTag> DimmerTagListForSecondAction =
          new List<ActionTag>
            {
                new ActionTag(0, "OFF", false),
                new ActionTag(5, "RECALL MAX", false),
            };

        /// <summary>
        /// The third and fourth dimmer presses are long presses, so only the continuous UP and DOWN
        /// actions are offered.
        /// </summary>
        public static readonly List<ActionTag> DimmerTagListForThirdAction =
          new List<ActionTag>
            {
                new ActionTag(1, "UP", false),
                new ActionTag(2, "DOWN", false),
            };

        public static readonly List<ActionTag> DimmerTagListForFourthAction =
         new List<ActionTag>
            {
                new ActionTag(1, "UP", false),
                new ActionTag(2, "DOWN", false),
            };

        /// <summary>
        /// Name-to-byte table that covers more codes than the ActionTag lists, including steps and
        /// the special values 254 and 255.
        /// </summary>
        public static readonly List<KeyValuePair<string, byte>> SimpleActionTagByte =       
            new List<KeyValuePair<string, byte>>
            {
                new KeyValuePair<string, byte>("OFF", 0),
                new KeyValuePair<string, byte>("UP", 1),
                new KeyValuePair<string, byte>("DOWN", 2),
                new KeyValuePair<string, byte>("STEP UP", 3),
                new KeyValuePair<string, byte>("STEP DOWN", 4), 
                new KeyValuePair<string, byte>("RECALL MAX", 5),
                new KeyValuePair<string, byte>("RECALL MIN", 6),
                new KeyValuePair<string, byte>("STEP DOWN AND OFF", 7),
                new KeyValuePair<string, byte>("ON AND STEP UP", 8),
                new KeyValuePair<string, byte>("GOTO SCENE01", 16),
                new KeyValuePair<string, byte>("GOTO SCENE02", 17),
                new KeyValuePair<string, byte>("GOTO SCENE03", 18),
                new KeyValuePair<string, byte>("GOTO WARN SCENE", 30),
                new KeyValuePair<string, byte>("Nothing", 254),
                new KeyValuePair<string, byte>("Disabled", 255)
            };

        /// <summary>
        /// Falls back to no choices, NoPress and an empty label, so an unknown function type or an
        /// index outside 1 to 4 still gives valid outputs. If no helper sets a label, it becomes
        /// "Action N:"; for example a toggle at index 3 ends with an empty list, NoPress and
        /// "Action 3:".
        /// </summary>
        public static void GetActionOptions(int functionType, int index, out IList<ActionTag> actionTags,
                                    out int defaultActionValue, out string actionDescription)
        {
            // Out parameters must be assigned on every path, including when no case matches.
            actionTags = ActionTag.EmptyList;
            defaultActionValue = ActionTag.NoPress;
            actionDescription = string.Empty;

            switch (functionType)
            {
                case (int)FunctionTypeConstants.Action:
                    GetActionOptionsAction(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case (int)FunctionTypeConstants.Toggle:
                    GetActionOptionsToggle(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case (int)FunctionTypeConstants.Dimmer:
                    GetActionOptionsDimmer(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
            }

            // Helpers leave the label empty for indexes they do not name, so this fills in a
            // generic one.
            if (actionDescription == string.Empty)
            {
                actionDescription = string.Format("Action {0}:", index);
            }
        }

        /// <summary>
        /// Every index gets the full action list; only indexes 1 to 4 get a press label, so index 5
        /// keeps the full list but is labelled "Action 5:" by the caller.
        /// </summary>
        protected static void GetActionOptionsAction(int index, out IList<ActionTag> actionTags,
                                                    out int defaultActionValue, out string actionDescription)
        {
            actionTags = ActionTagListForAllActions;
            defaultActionValue = ActionTag.NoPress;
            actionDescription = string.Empty;

            switch (index)
            {
                case 1:
                    actionDescription = "1st Press:";
                    break;
                case 2:
                    actionDescription = "2nd Press:";
                    break;
                case 3:
                    actionDescription = "3rd Press:";
                    break;
                case 4:
                    actionDescription = "4th Press:";
                    break;
            }
        }

        /// <summary>
        /// Only the first two presses have choices: press 1 turns on or recalls a scene and press 2
        /// turns off. Indexes 3 and 4 keep the empty list and get the generic label.
        /// </summary>
        protected static void GetActionOptionsToggle(int index, out IList<ActionTag> actionTags,
                                                           out int defaultActionValue, out string actionDescription)
        {
            actionTags = ActionTag.EmptyList;
            defaultActionValue = ActionTag.NoPress;
            actionDescription = string.Empty;

            switch (index)
            {
                case 1:
                    actionDescription = "1st Press:";
                    actionTags = ToggleTagListForFirstAction;
                    break;
                case 2:
                    actionDescription = "2nd Press:";
                    actionTags = ToggleTagListForSecondAction;
                    break;
                case 3:
                case 4:
                    actionTags = ActionTag.EmptyList;
                    break;
            }
        }

        /// <summary>
        /// All four indexes are labelled: 1 and 2 are short presses, and 3 and 4 are long presses
        /// with UP or DOWN. The default stays NoPress in every case.
        /// </summary>
        protected static void GetActionOptionsDimmer(int index, out IList<ActionTag> actionTags,
                                                   out int defaultActionValue, out string actionDescription)
        {
            actionTags = ActionTag.EmptyList;
            defaultActionValue = ActionTag.NoPress;
            actionDescription = string.Empty;

            switch (index)
            {
                case 1:
                  
                        actionDescription = "1st Press:";
                        actionTags = DimmerTagListForFirstAction;
                        break;
                 
                case 2:
                    actionDescription = "2nd Press:";
                    actionTags = DimmerTagListForSecondAction;
                    break;
                case 3:
                    actionDescription = "1st Long Press:";
                    actionTags = DimmerTagListForThirdAction;
                    break;
                case 4:
                    actionDescription = "2nd Long Press:";
                    actionTags = DimmerTagListForFourthAction;
                    break;
            }
        }
    }
}
