/*
 * Holds the choices for what each press or slot of a control input can do, as id/text pairs, with
 * the default choice and label for a given input kind and slot. The static constructor builds
 * every option list once, and read-only properties hand those same list instances to every caller.
 * GetActionOptions switches on the function type and sends the slot index to one per-kind helper,
 * which picks a list, a default id and, for some kinds, a label. When a helper leaves the label
 * empty, GetActionOptions builds one from the index.
 */
using System.Collections.Generic;

namespace Lorsalix.App.DALI.Common {
    /// <summary>
    /// One selectable action: Id is the code that gets stored or sent, and Text is what is shown
    /// for it. Instances in the shared lists are mutable through their setters, and a change to one
    /// is seen by every caller of that list.
    /// </summary>
    public class ActionTag {
        /// <summary>
        /// Id of every "Custom" entry, which is also the only kind built with isCustom true apart
        /// from the DeviceType entry. It appears in FullList, SequenceList and each Dimmer list,
        /// but not in the sensor lists or DeviceTypeList.
        /// </summary>
        public const int CUSTOM_ACTION_ID = 150;

        /// <summary>
        /// Action code of a press that does nothing and ends the presses ("Disabled").
        /// </summary>
        public const int NoPress = 255;

        /// <summary>
        /// These fields are assigned only in the static constructor and read only through the
        /// matching static properties. Each list is built once, and each property returns the same
        /// shared instance.
        /// </summary>
        private static readonly IList<ActionTag> _EmptyList;
        private static readonly IList<ActionTag> _FullList;
        private static readonly IList<ActionTag> _DeviceTypeList;
        private static readonly IList<ActionTag> _DimmerOnList;
        private static readonly IList<ActionTag> _DimmerOffList;
        private static readonly IList<ActionTag> _DimmerUpList;
        private static readonly IList<ActionTag> _DimmerDownList;
        private static readonly IList<ActionTag> _MemoryDimmerOnList;
        private static readonly IList<ActionTag> _SequenceList;
        private static readonly IList<ActionTag> _SensorDetectionList;
        private static readonly IList<ActionTag> _SensorPowerOnList;

        public int Id { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Set from the constructor's optional flag. It marks entries such as Custom or DeviceType,
        /// whose Id alone does not pin down the action.
        /// </summary>
        public bool IsCustom { get; set; }

        /// <summary>
        /// Key and Value expose Text and Id as a key/value pair. They read the same properties, so
        /// changing Text or Id also changes Key or Value.
        /// </summary>
        public string Key {
            get { return Text; }
        }

        public int Value {
            get { return Id; }
        }

        /// <summary>
        /// isCustom defaults to false, so only entries that pass true are flagged custom.
        /// </summary>
        public ActionTag(int id, string text, bool isCustom = false) {
            Id = id;
            Text = text;
            IsCustom = isCustom;
        }

        /// <summary>
        /// The out values are set before the switch so every path assigns them. Function types 5, 6
        /// and any value not listed keep these defaults: EmptyList, NoPress, configurable, and a
        /// label from the index. For example, functionType 4 with index 2 gets FullList with
        /// default 0 from GetActionOptionsMaintained and the label "Action 2:". Only type 8 turns
        /// isConfigurable off. The order of cases 4 and 3 does not affect which one runs.
        /// </summary>
        public static void GetActionOptions(int functionType, int index, out IList<ActionTag> actionTags,
            out int defaultActionValue, out string actionDescription, out bool isConfigurable) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;
            actionDescription = string.Empty;
            isConfigurable = true;

            switch (functionType) {
                case 0:
                    GetActionOptionsAction(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case 1:
                    GetActionOptionsToggle(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case 2:
                    GetActionOptionsDimmer(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case 4:
                    // The Maintained, MaintainedSensor and Rotary helpers return no label, so
                    // actionDescription stays empty and the fallback below fills it in.
                    GetActionOptionsMaintained(index, out actionTags, out defaultActionValue);
                    break;
                case 3:
                    GetActionOptionsMemory(index, out actionTags, out defaultActionValue, out actionDescription);
                    break;
                case 7:
                    GetActionOptionsMaintainedSensor(index, out actionTags, out defaultActionValue);
                    break;
                case 8:
                    GetActionOptionsRotary(index, out actionTags, out defaultActionValue);
                    isConfigurable = false;
                    break;
            }

            // Every helper sets the label either to string.Empty or to a non-empty literal, so
            // this check catches exactly the cases where no label was chosen. Toggle index 3 gives
            // "Action 3:", and Dimmer index 5 gives EmptyList, NoPress and "Action 5:".
            if (actionDescription == string.Empty) {
                actionDescription = string.Format("Action {0}:", index);
            }
        }

        /// <summary>
        /// Every index gets the whole FullList. Only index 1 gets a real default: 5, which is
        /// "RECALL MAX" in FullList. The other indexes default to NoPress, the "Disabled" entry.
        /// Indexes outside 1–4 get an empty label, so the caller falls back to the same "Action N:"
        /// text.
        /// </summary>
        protected static void GetActionOptionsAction(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue, out string actionDescription) {
            actionTags = FullList;
            defaultActionValue = NoPress;
            actionDescription = string.Empty;

            switch (index) {
                case 1:
                    defaultActionValue = 5;
                    actionDescription = "Action 1:";
                    break;
                case 2:
                    actionDescription = "Action 2:";
                    break;
                case 3:
                    actionDescription = "Action 3:";
                    break;
                case 4:
                    actionDescription = "Action 4:";
                    break;
            }
        }

        /// <summary>
        /// Indexes 1 and 2 act as a pair on FullList, with defaults 5 (RECALL MAX) and 0 (OFF).
        /// Index 3 offers only DeviceTypeList and defaults to its Disabled entry. Index 4 and any
        /// other index get no options.
        /// </summary>
        protected static void GetActionOptionsToggle(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue, out string actionDescription) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;
            actionDescription = string.Empty;

            switch (index) {
                case 1:
                    actionTags = FullList;
                    defaultActionValue = 5;
                    actionDescription = "Action 1:";
                    break;
                case 2:
                    actionTags = FullList;
                    defaultActionValue = 0;
                    actionDescription = "Action 2:";
                    break;
                case 3:
                    actionTags = DeviceTypeList;
                    defaultActionValue = NoPress;
                    break;
                case 4:
                    actionTags = EmptyList;
                    break;
            }
        }

        /// <summary>
        /// Each slot gets a narrower list that matches its press type. Each default is present in
        /// its list: 5 in DimmerOnList, 0 in DimmerOffList, 1 in DimmerUpList and 2 in
        /// DimmerDownList. So a selection control bound to the list can show the default without an
        /// unmatched value.
        /// </summary>
        protected static void GetActionOptionsDimmer(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue, out string actionDescription) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;
            actionDescription = string.Empty;

            switch (index) {
                case 1:
                    actionTags = DimmerOnList;
                    defaultActionValue = 5;
                    actionDescription = "Short Press 1:";
                    break;
                case 2:
                    actionTags = DimmerOffList;
                    defaultActionValue = 0;
                    actionDescription = "Short Press 2:";
                    break;
                case 3:
                    actionTags = DimmerUpList;
                    defaultActionValue = 1;
                    actionDescription = "Long Press 1:";
                    break;
                case 4:
                    actionTags = DimmerDownList;
                    defaultActionValue = 2;
                    actionDescription = "Long Press 2:";
                    break;
            }
        }

        /// <summary>
        /// Only the first two indexes have options: FullList with defaults 5 (RECALL MAX) and 0
        /// (OFF). Indexes 3 and 4 are set to EmptyList on purpose, which has the same result as any
        /// other index. No label comes back from here.
        /// </summary>
        protected static void GetActionOptionsMaintained(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;

            switch (index) {
                case 1:
                    actionTags = FullList;
                    defaultActionValue = 5;
                    break;
                case 2:
                    actionTags = FullList;
                    defaultActionValue = 0;
                    break;
                case 3:
                case 4:
                    actionTags = EmptyList;
                    break;
            }
        }

        /// <summary>
        /// Matches GetActionOptionsDimmer except at index 1, which uses MemoryDimmerOnList with
        /// default 31 (GOTO SCENE16), the first entry of that list.
        /// </summary>
        protected static void GetActionOptionsMemory(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue, out string actionDescription) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;
            actionDescription = string.Empty;

            switch (index) {
                case 1:
                    actionTags = MemoryDimmerOnList;
                    defaultActionValue = 31;
                    actionDescription = "Short Press 1:";
                    break;
                case 2:
                    actionTags = DimmerOffList;
                    defaultActionValue = 0;
                    actionDescription = "Short Press 2:";
                    break;
                case 3:
                    actionTags = DimmerUpList;
                    defaultActionValue = 1;
                    actionDescription = "Long Press 1:";
                    break;
                case 4:
                    actionTags = DimmerDownList;
                    defaultActionValue = 2;
                    actionDescription = "Long Press 2:";
                    break;
            }
        }

        /// <summary>
        /// Index 1 defaults to 5 (RECALL MAX), and index 2 defaults to 144, which is "User Sequence
        /// 1" in FullList. Indexes 3 and 4 get EmptyList, because there is no case for them.
        /// </summary>
        protected static void GetActionOptionsMaintainedSensor(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue) {
            actionTags = EmptyList;
            defaultActionValue = NoPress;

            switch (index) {
                case 1:
                    actionTags = FullList;
                    defaultActionValue = 5;
                    break;
                case 2:
                    actionTags = FullList;
                    defaultActionValue = 144;
                    break;
            }
        }

        /// <summary>
        /// All indexes share FullList, and only the default changes: 1→5, 2→0, 3→1, 4→2, and any
        /// other index gets NoPress. The caller marks this kind as not configurable, so these
        /// defaults are what the rotary input keeps.
        /// </summary>
        protected static void GetActionOptionsRotary(int index, out IList<ActionTag> actionTags,
            out int defaultActionValue) {
            actionTags = FullList;
            defaultActionValue = NoPress;

            switch (index) {
                case 1:
                    defaultActionValue = 5;
                    break;
                case 2:
                    defaultActionValue = 0;
                    break;
                case 3:
                    defaultActionValue = 1;
                    break;
                case 4:
                    defaultActionValue = 2;
                    break;
            }
        }

        /// <summary>
        /// The runtime runs this once, before the first access to any static member. So every list
        /// property is filled before GetActionOptions or any caller reads it. The entries keep the
        /// order written here.
        /// </summary>
        static ActionTag() {
            _EmptyList = new List<ActionTag>();

            // Ids 0–8, 16–31, 144, 145, Custom (150), 254 and 255 (NoPress). There are no entries
            // for 9–15. The Dimmer lists and MemoryDimmerOnList repeat some of these id/text pairs
            // as their own separate objects.
            _FullList = new List<ActionTag> {
                new ActionTag(0, @"OFF"),
                new ActionTag(1, "UP"),
                new ActionTag(2, "DOWN"),
                new ActionTag(3, "STEP UP"),
                new ActionTag(4, "STEP DOWN"),
                new ActionTag(5, "RECALL MAX"),
                new ActionTag(6, "RECALL MIN"),
                new ActionTag(7, "STEP DOWN AND OFF"),
                new ActionTag(8, "ON AND STEP UP"),
                new ActionTag(16, "GOTO SCENE01"),
                new ActionTag(17, "GOTO SCENE02"),
                new ActionTag(18, "GOTO SCENE03"),
                new ActionTag(19, "GOTO SCENE04"),
                new ActionTag(20, "GOTO SCENE05"),
                new ActionTag(21, "GOTO SCENE06"),
                new ActionTag(22, "GOTO SCENE07"),
                new ActionTag(23, "GOTO SCENE08"),
                new ActionTag(24, "GOTO SCENE09"),
                new ActionTag(25, "GOTO SCENE10"),
                new ActionTag(26, "GOTO SCENE11"),
                new ActionTag(27, "GOTO SCENE12"),
                new ActionTag(28, "GOTO SCENE13"),
                new ActionTag(29, "GOTO SCENE14"),
                new ActionTag(30, "GOTO SCENE15"),
                new ActionTag(31, "GOTO SCENE16"),
                new ActionTag(144, "User Sequence 1"),
                new ActionTag(145, "User Sequence 2"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(254, "Nothing"),
                new ActionTag(NoPress, "Disabled")
            };

            // Here id 1 is flagged custom even though it is not CUSTOM_ACTION_ID. So code that
            // tests IsCustom and code that compares Id with CUSTOM_ACTION_ID give different
            // answers for this entry. Id 1 here is also a different action from "UP" in FullList.
            _DeviceTypeList = new List<ActionTag> {
                new ActionTag(NoPress, "Disabled"),
                new ActionTag(1, "DeviceType", true)
            };

            // Ids that turn the light on: 5, 6 and 8, the 16 scenes, Custom and Disabled. It has
            // no OFF or UP/DOWN entries, because those belong to the other dimmer slots.
            _DimmerOnList = new List<ActionTag> {
                new ActionTag(5, "RECALL MAX"),
                new ActionTag(6, "RECALL MIN"),
                new ActionTag(8, "ON AND STEP UP"),
                new ActionTag(16, "GOTO SCENE01"),
                new ActionTag(17, "GOTO SCENE02"),
                new ActionTag(18, "GOTO SCENE03"),
                new ActionTag(19, "GOTO SCENE04"),
                new ActionTag(20, "GOTO SCENE05"),
                new ActionTag(21, "GOTO SCENE06"),
                new ActionTag(22, "GOTO SCENE07"),
                new ActionTag(23, "GOTO SCENE08"),
                new ActionTag(24, "GOTO SCENE09"),
                new ActionTag(25, "GOTO SCENE10"),
                new ActionTag(26, "GOTO SCENE11"),
                new ActionTag(27, "GOTO SCENE12"),
                new ActionTag(28, "GOTO SCENE13"),
                new ActionTag(29, "GOTO SCENE14"),
                new ActionTag(30, "GOTO SCENE15"),
                new ActionTag(31, "GOTO SCENE16"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(NoPress, "Disabled")
            };

            // OFF (0), RECALL MIN (6), the scenes, Custom and Disabled, for the second short
            // press.
            _DimmerOffList = new List<ActionTag> {
                new ActionTag(0, @"OFF"),
                new ActionTag(6, "RECALL MIN"),
                new ActionTag(16, "GOTO SCENE01"),
                new ActionTag(17, "GOTO SCENE02"),
                new ActionTag(18, "GOTO SCENE03"),
                new ActionTag(19, "GOTO SCENE04"),
                new ActionTag(20, "GOTO SCENE05"),
                new ActionTag(21, "GOTO SCENE06"),
                new ActionTag(22, "GOTO SCENE07"),
                new ActionTag(23, "GOTO SCENE08"),
                new ActionTag(24, "GOTO SCENE09"),
                new ActionTag(25, "GOTO SCENE10"),
                new ActionTag(26, "GOTO SCENE11"),
                new ActionTag(27, "GOTO SCENE12"),
                new ActionTag(28, "GOTO SCENE13"),
                new ActionTag(29, "GOTO SCENE14"),
                new ActionTag(30, "GOTO SCENE15"),
                new ActionTag(31, "GOTO SCENE16"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(NoPress, "Disabled")
            };

            // UP (1) and STEP UP (3), for the first long press, plus Custom and Disabled.
            _DimmerUpList = new List<ActionTag> {
                new ActionTag(1, "UP"),
                new ActionTag(3, "STEP UP"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(NoPress, "Disabled")
            };

            // DOWN (2) and STEP DOWN (4), for the second long press, plus Custom and Disabled.
            _DimmerDownList = new List<ActionTag> {
                new ActionTag(2, "DOWN"),
                new ActionTag(4, "STEP DOWN"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(NoPress, "Disabled")
            };

            // Scene 16 (id 31) comes first, matching the default that GetActionOptionsMemory sets
            // for index 1.
            _MemoryDimmerOnList = new List<ActionTag> {
                new ActionTag(31, "GOTO SCENE16"),
                new ActionTag(5, "RECALL MAX"),
                new ActionTag(6, "RECALL MIN"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(NoPress, "Disabled")
            };

            // FullList without the two user sequences, plus ids 231–234 for turning the PIR or the
            // sensor on and off. GetActionOptions does not use this list; it is reachable only
            // through the SequenceList property.
            _SequenceList = new List<ActionTag> {
                new ActionTag(0, @"OFF"),
                new ActionTag(1, "UP"),
                new ActionTag(2, "DOWN"),
                new ActionTag(3, "STEP UP"),
                new ActionTag(4, "STEP DOWN"),
                new ActionTag(5, "RECALL MAX"),
                new ActionTag(6, "RECALL MIN"),
                new ActionTag(7, "STEP DOWN AND OFF"),
                new ActionTag(8, "ON AND STEP UP"),
                new ActionTag(16, "GOTO SCENE01"),
                new ActionTag(17, "GOTO SCENE02"),
                new ActionTag(18, "GOTO SCENE03"),
                new ActionTag(19, "GOTO SCENE04"),
                new ActionTag(20, "GOTO SCENE05"),
                new ActionTag(21, "GOTO SCENE06"),
                new ActionTag(22, "GOTO SCENE07"),
                new ActionTag(23, "GOTO SCENE08"),
                new ActionTag(24, "GOTO SCENE09"),
                new ActionTag(25, "GOTO SCENE10"),
                new ActionTag(26, "GOTO SCENE11"),
                new ActionTag(27, "GOTO SCENE12"),
                new ActionTag(28, "GOTO SCENE13"),
                new ActionTag(29, "GOTO SCENE14"),
                new ActionTag(30, "GOTO SCENE15"),
                new ActionTag(31, "GOTO SCENE16"),
                new ActionTag(231, "TURN OFF PIR"),
                new ActionTag(232, "TURN ON PIR"),
                new ActionTag(233, "TURN OFF SENSOR"),
                new ActionTag(234, "TURN ON SENSOR"),
                new ActionTag(CUSTOM_ACTION_ID, "Custom", true),
                new ActionTag(254, "Nothing"),
                new ActionTag(NoPress, "Disabled")
            };

            // These ids use their own numbering from 1 to 21 and do not match FullList. RECALL MAX
            // is 1 here but 5 there, and GOTO SCENE01 is 6 here but 16 there. So an id is only
            // meaningful together with the list it came from. There are no Custom or Disabled
            // entries.
            _SensorDetectionList = new List<ActionTag> {
                new ActionTag(1, "RECALL MAX"),
                new ActionTag(2, "ARC LEVEL"),
                new ActionTag(3, "ON TO MEMORY LEVEL"),
                new ActionTag(4, "NO ACTION"),
                new ActionTag(5, "RECALL MIN"),
                new ActionTag(6, "GOTO SCENE01"),
                new ActionTag(7, "GOTO SCENE02"),
                new ActionTag(8, "GOTO SCENE03"),
                new ActionTag(9, "GOTO SCENE04"),
                new ActionTag(10, "GOTO SCENE05"),
                new ActionTag(11, "GOTO SCENE06"),
                new ActionTag(12, "GOTO SCENE07"),
                new ActionTag(13, "GOTO SCENE08"),
                new ActionTag(14, "GOTO SCENE09"),
                new ActionTag(15, "GOTO SCENE10"),
                new ActionTag(16, "GOTO SCENE11"),
                new ActionTag(17, "GOTO SCENE12"),
                new ActionTag(18, "GOTO SCENE13"),
                new ActionTag(19, "GOTO SCENE14"),
                new ActionTag(20, "GOTO SCENE15"),
                new ActionTag(21, "GOTO SCENE16")
            };

            // This list has yet another numbering, 1–20: OFF is 2 here but 0 in FullList, and NO
            // ACTION is 1 here but 4 in SensorDetectionList.
            _SensorPowerOnList = new List<ActionTag> {
                new ActionTag(1, "NO ACTION"),
                new ActionTag(2, @"OFF"),
                new ActionTag(3, "RECALL MAX"),
                new ActionTag(4, "RECALL MIN"),
                new ActionTag(5, "GOTO SCENE01"),
                new ActionTag(6, "GOTO SCENE02"),
                new ActionTag(7, "GOTO SCENE03"),
                new ActionTag(8, "GOTO SCENE04"),
                new ActionTag(9, "GOTO SCENE05"),
                new ActionTag(10, "GOTO SCENE06"),
                new ActionTag(11, "GOTO SCENE07"),
                new ActionTag(12, "GOTO SCENE08"),
                new ActionTag(13, "GOTO SCENE09"),
                new ActionTag(14, "GOTO SCENE10"),
                new ActionTag(15, "GOTO SCENE11"),
                new ActionTag(16, "GOTO SCENE12"),
                new ActionTag(17, "GOTO SCENE13"),
                new ActionTag(18, "GOTO SCENE14"),
                new ActionTag(19, "GOTO SCENE15"),
                new ActionTag(20, "GOTO SCENE16")
            };
        }

        /// <summary>
        /// Every call returns the same shared List instance, so adding to it or removing from it
        /// changes the result of every later GetActionOptions call that falls back to EmptyList.
        /// </summary>
        public static IList<ActionTag> EmptyList {
            get { return _EmptyList; }
        }

        public static IList<ActionTag> FullList {
            get { return _FullList; }
        }

        public static IList<ActionTag> SequenceList {
            get { return _SequenceList; }
        }

        public static IList<ActionTag> SensorDetectionList {
            get { return _SensorDetectionList; }
        }

        public static IList<ActionTag> SensorPowerOnList {
            get { return _SensorPowerOnList; }
        }

        public static IList<ActionTag> DeviceTypeList {
            get { return _DeviceTypeList; }
        }

        public static IList<ActionTag> DimmerOnList {
            get { return _DimmerOnList; }
        }

        public static IList<ActionTag> DimmerOffList {
            get { return _DimmerOffList; }
        }

        public static IList<ActionTag> DimmerUpList {
            get { return _DimmerUpList; }
        }

        public static IList<ActionTag> DimmerDownList {
            get { return _DimmerDownList; }
        }

        public static IList<ActionTag> MemoryDimmerOnList {
            get { return _MemoryDimmerOnList; }
        }
    }
}
