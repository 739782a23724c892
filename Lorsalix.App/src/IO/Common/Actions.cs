/*
 * Names the single-byte DALI command codes used when switching and querying ballasts, together
 * with a few codes for power-supply channel counters and line selection. The DALI codes come in
 * blocks where the low nibble is an index, such as a scene number, group number or address part.
 * Several values are defined twice under different names, so a byte cannot be turned back into a
 * name without knowing which kind of command carries it.
 */
using System.Collections.Generic;

namespace Lorsalix.App.IO.Common
{
    /// <summary>
    /// List of DALI commands supported.
    /// </summary>
    public class Actions
    {
        /// <summary>
        /// Mode3Helper sends this code to switch a whole line off before identifying a device, and
        /// on the off half of each flash step.
        /// </summary>
        public const byte CMD_OFF                 = 0x00;
        public const byte CMD_UP                  = 0x01;
        public const byte CMD_DOWN                = 0x02;
        public const byte CMD_STEP_UP             = 0x03;
        public const byte CMD_STEP_DOWN           = 0x04;
        /// <summary>
        /// Mode3Helper sends this code to light the identified device, and on the on half of each
        /// flash step.
        /// </summary>
        public const byte CMD_RECALL_MAX          = 0x05;
        public const byte CMD_RECALL_MIN          = 0x06;
        public const byte CMD_STEPDOWN_AND_OFF    = 0x07;
        public const byte CMD_ON_AND_STEPUP       = 0x08;
        /// <summary>
        /// The scene number is added to 0x10, so scene 5 is 0x15 and scene 15 is 0x1F. Only scenes
        /// 0 to 15 fit in this block.
        /// </summary>
        public const byte CMD_GOTO_SCENE0         = 0x10;
        public const byte CMD_GOTO_SCENE1         = 0x11;
        public const byte CMD_GOTO_SCENE2         = 0x12;
        public const byte CMD_GOTO_SCENE3         = 0x13;
        public const byte CMD_GOTO_SCENE4         = 0x14;
        public const byte CMD_GOTO_SCENE5         = 0x15;
        public const byte CMD_GOTO_SCENE6         = 0x16;
        public const byte CMD_GOTO_SCENE7         = 0x17;
        public const byte CMD_GOTO_SCENE8         = 0x18;
        public const byte CMD_GOTO_SCENE9         = 0x19;
        public const byte CMD_GOTO_SCENE10        = 0x1A;
        public const byte CMD_GOTO_SCENE11        = 0x1B;
        public const byte CMD_GOTO_SCENE12        = 0x1C;
        public const byte CMD_GOTO_SCENE13        = 0x1D;
        public const byte CMD_GOTO_SCENE14        = 0x1E;
        public const byte CMD_GOTO_SCENE15        = 0x1F;
        public const byte CMD_RESET               = 0x20;
        public const byte CMD_STORE_DTR           = 0x21;
        /// <summary>
        /// In DALI these store commands take their new value from the data transfer register, so
        /// the DTR must be loaded first, see CMD_DATA_TRANSFER_REGISTER.
        /// </summary>
        public const byte CMD_STORE_MAX_LEVEL     = 0x2A;
        public const byte CMD_STORE_MIN_LEVEL     = 0x2B;
        public const byte CMD_STORE_SYSFAIL_LEVEL = 0x2C;
        public const byte CMD_STORE_PWRON_LEVEL   = 0x2D;
        public const byte CMD_STORE_FADETIME      = 0x2E;
        public const byte CMD_STORE_FADERATE      = 0x2F;
        /// <summary>
        /// The scene number is added to the block base: store is 0x40 plus n, remove is 0x50 plus
        /// n, so scene 12 is 0x4C to store and 0x5C to remove.
        /// </summary>
        public const byte CMD_STORE_SCENE0        = 0x40;
        public const byte CMD_STORE_SCENE1        = 0x41;
        public const byte CMD_STORE_SCENE2        = 0x42;
        public const byte CMD_STORE_SCENE3        = 0x43;
        public const byte CMD_STORE_SCENE4        = 0x44;
        public const byte CMD_STORE_SCENE5        = 0x45;
        public const byte CMD_STORE_SCENE6        = 0x46;
        public const byte CMD_STORE_SCENE7        = 0x47;
        public const byte CMD_STORE_SCENE8        = 0x48;
        public const byte CMD_STORE_SCENE9        = 0x49;
        public const byte CMD_STORE_SCENE10       = 0x4A;
        public const byte CMD_STORE_SCENE11       = 0x4B;
        public const byte CMD_STORE_SCENE12       = 0x4C;
        public const byte CMD_STORE_SCENE13       = 0x4D;
        public const byte CMD_STORE_SCENE14       = 0x4E;
        public const byte CMD_STORE_SCENE15       = 0x4F;
        public const byte CMD_REMOVE_FROM_SCENE0  = 0x50;
        public const byte CMD_REMOVE_FROM_SCENE1  = 0x51;
        public const byte CMD_REMOVE_FROM_SCENE2  = 0x52;
        public const byte CMD_REMOVE_FROM_SCENE3  = 0x53;
        public const byte CMD_REMOVE_FROM_SCENE4  = 0x54;
        public const byte CMD_REMOVE_FROM_SCENE5  = 0x55;
        public const byte CMD_REMOVE_FROM_SCENE6  = 0x56;
        public const byte CMD_REMOVE_FROM_SCENE7  = 0x57;
        public const byte CMD_REMOVE_FROM_SCENE8  = 0x58;
        public const byte CMD_REMOVE_FROM_SCENE9  = 0x59;
        public const byte CMD_REMOVE_FROM_SCENE10 = 0x5A;
        public const byte CMD_REMOVE_FROM_SCENE11 = 0x5B;
        public const byte CMD_REMOVE_FROM_SCENE12 = 0x5C;
        public const byte CMD_REMOVE_FROM_SCENE13 = 0x5D;
        public const byte CMD_REMOVE_FROM_SCENE14 = 0x5E;
        public const byte CMD_REMOVE_FROM_SCENE15 = 0x5F;
        /// <summary>
        /// The group number is added to 0x60 to add and to 0x70 to remove, so group 9 is 0x69 and
        /// 0x79. Sixteen groups match the sixteen bits that CyvetiaDevice.DecodeGroup reads.
        /// </summary>
        public const byte CMD_ADD_TO_GROUP0       = 0x60;
        public const byte CMD_ADD_TO_GROUP1       = 0x61;
        public const byte CMD_ADD_TO_GROUP2       = 0x62;
        public const byte CMD_ADD_TO_GROUP3       = 0x63;
        public const byte CMD_ADD_TO_GROUP4       = 0x64;
        public const byte CMD_ADD_TO_GROUP5       = 0x65;
        public const byte CMD_ADD_TO_GROUP6       = 0x66;
        public const byte CMD_ADD_TO_GROUP7       = 0x67;
        public const byte CMD_ADD_TO_GROUP8       = 0x68;
        public const byte CMD_ADD_TO_GROUP9       = 0x69;
        public const byte CMD_ADD_TO_GROUP10      = 0x6A;
        public const byte CMD_ADD_TO_GROUP11      = 0x6B;
        public const byte CMD_ADD_TO_GROUP12      = 0x6C;
        public const byte CMD_ADD_TO_GROUP13      = 0x6D;
        public const byte CMD_ADD_TO_GROUP14      = 0x6E;
        public const byte CMD_ADD_TO_GROUP15      = 0x6F;
        public const byte CMD_REMOVE_FROM_GROUP0  = 0x70;
        public const byte CMD_REMOVE_FROM_GROUP1  = 0x71;
        public const byte CMD_REMOVE_FROM_GROUP2  = 0x72;
        public const byte CMD_REMOVE_FROM_GROUP3  = 0x73;
        public const byte CMD_REMOVE_FROM_GROUP4  = 0x74;
        public const byte CMD_REMOVE_FROM_GROUP5  = 0x75;
        public const byte CMD_REMOVE_FROM_GROUP6  = 0x76;
        public const byte CMD_REMOVE_FROM_GROUP7  = 0x77;
        public const byte CMD_REMOVE_FROM_GROUP8  = 0x78;
        public const byte CMD_REMOVE_FROM_GROUP9  = 0x79;
        public const byte CMD_REMOVE_FROM_GROUP10 = 0x7A;
        public const byte CMD_REMOVE_FROM_GROUP11 = 0x7B;
        public const byte CMD_REMOVE_FROM_GROUP12 = 0x7C;
        public const byte CMD_REMOVE_FROM_GROUP13 = 0x7D;
        public const byte CMD_REMOVE_FROM_GROUP14 = 0x7E;
        public const byte CMD_REMOVE_FROM_GROUP15 = 0x7F;
        /// <summary>
        /// In DALI this code also takes its value from the DTR.
        /// </summary>
        public const byte CMD_STORE_SHORT_ADDR    = 0x80;


        /// <summary>
        /// The query codes run from 0x90 to 0x9D and then from 0xA0; 0x9E, 0x9F and 0xA6 to 0xAF
        /// have no name here.
        /// </summary>
        public const byte CMD_QUERY_STATUS                  = 0x90;                 //--   /* 10010000   144 /*
        public const byte CMD_QUERY_BALLAST                 = 0x91;                 //--   /* 10010001   145 /*
        public const byte CMD_QUERY_LAMPFAILURE             = 0x92;                 //--   /* 10010010   146 /*
        public const byte CMD_QUERY_LAMP_POWERON            = 0x93;                 //--   /* 10010011   147 /*
        public const byte CMD_QUERY_LIMIT_ERROR             = 0x94;                 //--   /* 10010100   148 /*
        public const byte CMD_QUERY_RESET_STATE             = 0x95;                 //--   /* 10010101   149 /*
        public const byte CMD_QUERY_MISSING_SHORTADDR       = 0x96;                 //--   /* 10010110   150 /*
        public const byte CMD_QUERY_VERSIONNUMBER           = 0x97;                 //--   /* 10010111   151 /*
        public const byte CMD_QUERY_CONTENT_DTR             = 0x98;                 //--   /* 10011000   152 /*
        public const byte CMD_QUERY_DEVICETYPE              = 0x99;                 //--   /* 10011001   153 /*
        public const byte CMD_QUERY_PHYSICAL_MINIMUMLEVEL   = 0x9A;                 //--  	 /* 10011010   154 /* As per Table 12 of AS 62386.102-2010
        public const byte CMD_QUERY_POWER_FAILURE           = 0x9B;
        public const byte CMD_QUERY_CONTENT_DTR_1           = 0x9C;
        public const byte CMD_QUERY_CONTENT_DTR_2           = 0x9D;
        public const byte CMD_QUERY_ACTUAL_LEVEL            = 0xA0;                 //--   	 /* 10100000  160             */
        public const byte CMD_QUERY_MAX_LEVEL               = 0xA1;                 //--   	 /* 10100001  161             */
        public const byte CMD_QUERY_MIN_LEVEL               = 0xA2;                 //--   	 /* 10100010  162             */
        public const byte CMD_QUERY_POWERON_LEVEL           = 0xA3;                 //--   	 /* 10100011  163             */
        public const byte CMD_QUERY_SYSFAILLEVEL            = 0xA4;                 //--   	 /* 10100100  164             */
        public const byte CMD_QUERY_FADETIME_FADERATE       = 0xA5;                 //--   	 /* 10100101  165             */
        /// <summary>
        /// The scene number is added to 0xB0, so asking for the level of scene 3 uses 0xB3.
        /// </summary>
        public const byte CMD_QUERY_SCENELEVEL0             = 0xB0;                 //--   	 /* 10110000  176             */
        public const byte CMD_QUERY_SCENELEVEL1             = 0xB1;                 //--   	 /* 10110001  177             */
        public const byte CMD_QUERY_SCENELEVEL2             = 0xB2;                 //--   	 /* 10110010  178             */
        public const byte CMD_QUERY_SCENELEVEL3             = 0xB3;                 //--   	 /* 10110011  179             */
        public const byte CMD_QUERY_SCENELEVEL4             = 0xB4;                 //--   	 /* 10110100  180             */
        public const byte CMD_QUERY_SCENELEVEL5             = 0xB5;                 //--   	 /* 10110101  181             */
        public const byte CMD_QUERY_SCENELEVEL6             = 0xB6;                 //--   	 /* 10110110  182             */
        public const byte CMD_QUERY_SCENELEVEL7             = 0xB7;                 //--   	 /* 10110111  183             */
        public const byte CMD_QUERY_SCENELEVEL8             = 0xB8;                 //--   	 /* 10111000  184             */
        public const byte CMD_QUERY_SCENELEVEL9             = 0xB9;                 //--   	 /* 10111001  185             */
        public const byte CMD_QUERY_SCENELEVEL10            = 0xBA;                 //--   	 /* 10111010  186             */
        public const byte CMD_QUERY_SCENELEVEL11            = 0xBB;                 //--   	 /* 10111011  187             */
        public const byte CMD_QUERY_SCENELEVEL12            = 0xBC;                 //--   	 /* 10111100  188             */
        public const byte CMD_QUERY_SCENELEVEL13            = 0xBD;                 //--   	 /* 10111101  189             */
        public const byte CMD_QUERY_SCENELEVEL14            = 0xBE;                 //--   	 /* 10111110  190             */
        public const byte CMD_QUERY_SCENELEVEL15            = 0xBF;                 //--   	 /* 10111111  191             */
        /// <summary>
        /// Each of these two codes returns one byte with a bit per group. Joining the two bytes
        /// into an int gives the value that CyvetiaDevice.DecodeGroup splits back into group
        /// numbers 0 to 15.
        /// </summary>
        public const byte CMD_QUERY_GROUPS0_7               = 0xC0;                 //--   	 /* 11000000  192             */
        public const byte CMD_QUERY_GROUPS8_15              = 0xC1;                 //--   	 /* 11000001  193             */
        /// <summary>
        /// The DALI random address is 24 bits long and is read one byte at a time, high, middle,
        /// then low.
        /// </summary>
        public const byte CMD_QUERY_RANDOMADDRESS_H         = 0xC2;                 //--   	 /* 11000010  194             */
        public const byte CMD_QUERY_RANDOMADDRESS_M         = 0xC3;                 //--   	 /* 11000011  195             */
        public const byte CMD_QUERY_RANDOMADDRESS_L         = 0xC4;                 //--   	 /* 11000100  196             */

        /// <summary>
        /// This block of special commands reuses values from the query block. For example, 0xA1 is
        /// also CMD_QUERY_MAX_LEVEL, 0xA5 is CMD_QUERY_FADETIME_FADERATE and 0xB7 is
        /// CMD_QUERY_SCENELEVEL7. Every value here is odd, which fits the DALI form where special
        /// commands go in the address byte with the low bit set. That is what keeps them apart from
        /// the queries.
        /// </summary>
        public const byte CMD_TERMINATE                     = 0xA1;                 //--   	 /* 10100001  161             */
        public const byte CMD_INITIALISE                    = 0xA5;                 //--   	 /* 10100101  165             */
        public const byte CMD_RANDOMISE                     = 0xA7;                 //--   	 /* 10100111  167             */
        public const byte CMD_COMPARE                       = 0xA9;                 //--   	 /* 10101001  169             */
        public const byte CMD_WITHDRAW                      = 0xAB;                 //--   	 /* 10101011  171             */
        /// <summary>
        /// These three codes set the high, middle and low bytes of the 24-bit search address, in
        /// the same order as the random address queries.
        /// </summary>
        public const byte CMD_SEARCHADDRH                   = 0xB1;                 //--   	 /* 10110001  177             */
        public const byte CMD_SEARCHADDRM                   = 0xB3;                 //--   	 /* 10110011  179             */
        public const byte CMD_SEARCHADDRL                   = 0xB5;                 //--   	 /* 10110101  181             */
        public const byte CMD_PROGRAM_SHORT_ADDRESS         = 0xB7;                 //--   	 /* 10110111  183             */
        /// <summary>
        /// This value is the same byte as CMD_QUERY_POWERON_LEVEL, and DTR_1 (0xC3) is the same
        /// byte as CMD_QUERY_RANDOMADDRESS_M.
        /// </summary>
        public const byte CMD_DATA_TRANSFER_REGISTER        = 0xA3;                 //--  	 /* 10100011  163             */
        public const byte CMD_DATA_TRANSFER_REGISTER_1      = 0xC3;                 //--  	 /* 11000011  195             */
        public const byte CMD_DATA_TRANSFER_REGISTER_2      = 0xC5;                 //--	 /* 11000101  197             */
        public const byte CMD_VERIFY_SHORT_ADDRESS          = 0xB9;                 //--	 /* 10111001  185             */
        public const byte CMD_QUERY_SHORT_ADDRESS           = 0xBB;                 //--	 /* 10111011  187             */

        /// <summary>
        /// These codes share byte values with the DALI constants above. For example, 0x14 equals
        /// CMD_GOTO_SCENE4 and 0x50 equals CMD_REMOVE_FROM_SCENE0.
        /// </summary>
        public const byte PS_Query_SCI_Variables            = 0x14;
        public const byte SCI_CMD_RESET_ADDRESS_COUNTS      = 0x15;
        /// <summary>
        /// In each counter pair, channel 2 is one above channel 1, and a failed counter is four
        /// above its completed counter. So 0x50 plus 4 gives 0x54 for channel 1, and 0x51 plus 4
        /// gives 0x55 for channel 2.
        /// </summary>
        public const byte CH_1_ADDR_COMPLETED_ADDR          = 0x50;
        public const byte CH_2_ADDR_COMPLETED_ADDR          = 0x51;
        public const byte CH_1_ADDR_FAILED_ADDR             = 0x54;
        public const byte CH_2_ADDR_FAILED_ADDR             = 0x55;

        //For identication commands 
        public const byte DALI_DIRECT = 0x00; //Control line 2
        /// <summary>
        /// DALI_DIRECT equals zero, so its low bit is clear. That matches the clear low bit that
        /// Mode3Helper.ExtractTarget treats as direct.
        /// </summary>
        public const byte DALI_INDIRECT = 0x01; //Control line 1

    }
}
