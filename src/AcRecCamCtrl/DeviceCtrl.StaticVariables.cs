/*
 * Builds, once per process, the static lookup tables that DeviceCtrl uses: the control class
 * table, a map from each firmware type number to the group of numbers listed with it for each
 * device kind, and per-model settings for the mno kind read from AdminConsoleConfig.xml. Each
 * table sits behind its own null check, so a repeat call keeps what exists and skips that work. In
 * the firmware map, every group is one List instance shared by all of its member keys. The XML
 * part walks the LogDownload/MNO children and turns each name into a slot index. It gathers
 * keywords, a command file and reboot timings, partly through instance helpers on a throwaway
 * DeviceCtrl, and stores one XmlDeviceInfomationMNO per slot. Any failure is logged to
 * SharedInstance.AppLog when it exists and is then rethrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Lorvolin.Bus.AdminConsole.AcCommon;
using Lorvolin.Bus.AdminConsole.AcFileIO;

namespace Lorvolin.Bus.AdminConsole.AcRecCamCtrl
{
    /// <summary>
    /// Device control class
    /// This class controls from the main class
    /// </summary>
    public partial class DeviceCtrl
    {
        #region Static Methods
        /// <summary>
        /// Static method that allocates static variables
        /// </summary>
        public static void CreateStaticVariables()
        {
            // Points at the group currently being built. It gets a brand new List for every group,
            // because all keys of one group must share one instance while different groups must
            // never share one.
            List<Int32> firmwareType = null;
            string strMessage;
            XmlDoc xmlDoc = null;
            // A static method cannot call instance members, so this instance exists only to reach
            // GetKeywordString and GetKeywordValue in the MNO loop; it is not stored anywhere.
            DeviceCtrl self;
            AdminConsoleException acExp;
            string[] childName;
            string strCmd, strModelNo;
            // Slot index for the current model name as returned by DeviceInfoBasic.ChangeModelNo;
            // -1 marks a name it does not recognise, and any other value indexes the 32-slot array
            // directly.
            Int32 modelNoKind;
            string strConfName, strCommandFile;
            System.Exception exp;
            // Filled by reference from the DistinctKeyword children of each model; reset to null
            // right before the loop, and whatever list it holds when the entry is built goes into
            // that entry.
            List<string> keywords;
            string filePathRepUpLog, filePathFWup, filePathUploadProperty;

            //To avoid CS0165
            strCommandFile = null;
            filePathFWup = null;
            filePathRepUpLog = null;
            filePathUploadProperty = null;
            strMessage = null;
            keywords = null;
            childName = null;
            strModelNo = null;
            acExp = null;
            exp = null;

            // The names do not match their contents: waitTime receives PingIntervalTimeAfterReboot
            // and keywordValue receives WaitTimeAfterRebootPingOK. The constructor call takes them
            // in that order, so swapping either assignment changes which timing an entry reports.
            Int32 keywordValue, waitTime;
            // strConfName and filePathFWup both start as null here and are set to string.Empty
            // just before the MNO loop, so the loop never begins with null in them.
            string repairPath = null;
            strConfName = repairPath;
            filePathFWup = repairPath;
            // Everything below runs inside one try; any exception is written to the application
            // log by one of the two catch blocks and then thrown on, so a caller always sees the
            // failure.
            try
            {
                // Built before any table work, so if the DeviceCtrl constructor throws, none of
                // the tables below is touched in this call.
                self = new DeviceCtrl();

                //Fixed login information
                _isUserInfo = false;

                //Create device control supported
                if (null == m_SupportedCtrlClassTypes)
                {
                    // Runs only while the static table is still null, so calling
                    // CreateStaticVariables again keeps the existing table rather than building a
                    // second one.
                    CreateCtrlClassTableInstance();
                    RegisterDeviceCtrlClasses();
                }

                #region Friend Firmware Types

                // The firmware map is static and filled only while still null. This matters
                // because Dictionary.Add throws ArgumentException on a key that already exists, so
                // running every Add below a second time would fail on the very first one.
                if (null == m_FriendFirmwareTypes)
                {
                    // Outer key is the device kind; the inner dictionary maps a firmware type
                    // number to the full list of its group, including the number itself. Only
                    // Camera and Recorder get inner dictionaries, so any other kind has no key
                    // here.
                    m_FriendFirmwareTypes = new Dictionary<SystemAdmin.eSaDeviceKinds, Dictionary<Int32, List<Int32>>>();
                    // Camera and Recorder keep separate inner dictionaries, so one number may sit
                    // in both with different partners. For example 4 pairs with 6, 7 and 8 under
                    // Camera but only with 3 under Recorder.
                    m_FriendFirmwareTypes.Add(SystemAdmin.eSaDeviceKinds.Camera, new Dictionary<Int32, List<Int32>>());
                    m_FriendFirmwareTypes.Add(SystemAdmin.eSaDeviceKinds.Recorder, new Dictionary<Int32, List<Int32>>());

                    //--------
                    firmwareType = null;
                    // Each block below follows one pattern: fill a new list with the members, then
                    // Add every member as a key pointing at that same list. A member left out of
                    // the key Adds would still show up in its partners' lists but would have no
                    // entry of its own.
                    firmwareType = new List<Int32>();
                    // First Camera group: 0 and 1. A lookup of 1 returns the list [0, 1], the same
                    // object a lookup of 0 returns.
                    firmwareType.Add(0);
                    firmwareType.Add(1);
                    // Both keys hold a reference to one list, not a copy. Any code that changes
                    // the list found under 0 also changes what is found under 1.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(0, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(1, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera group of four: 4, 6, 7 and 8. Looking up 7 yields [4, 6, 7, 8]. This
                    // method adds no Camera key for 5, so 5 belongs to no group here.
                    firmwareType.Add(4);
                    firmwareType.Add(6);
                    firmwareType.Add(7);
                    firmwareType.Add(8);
                    // Four Adds for four members. A number that already exists as a Camera key
                    // would make Add throw ArgumentException, which ends the whole initialisation
                    // in the general catch.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(4, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(6, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(7, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(8, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera group 10, 11 and 36. The members need not be consecutive: a lookup of
                    // 36 gives [10, 11, 36], and a lookup of 10 returns that same list.
                    firmwareType.Add(10);
                    firmwareType.Add(11);
                    firmwareType.Add(36);
                    // Adding 36 here means 36 must not appear in any other Camera block, or the
                    // duplicate Add would throw.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(10, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(11, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(36, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera group 21 to 24. The Recorder map also has a key 21, but there it sits
                    // with 17 to 20. The device kind picks which inner dictionary answers, so the
                    // two groups never mix.
                    firmwareType.Add(21);
                    firmwareType.Add(22);
                    firmwareType.Add(23);
                    firmwareType.Add(24);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(21, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(22, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(23, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(24, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera group 25, 26 and 27; a lookup of any one of them returns the same
                    // three-element list.
                    firmwareType.Add(25);
                    firmwareType.Add(26);
                    firmwareType.Add(27);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(25, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(26, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(27, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera pair 28 and 32, which skips 29 to 31; those sit in the next two
                    // blocks instead.
                    firmwareType.Add(28);
                    firmwareType.Add(32);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(28, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(32, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Camera pair 29 and 30.
                    firmwareType.Add(29);
                    firmwareType.Add(30);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(29, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(30, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // A group of one: 31 maps to the list [31]. Single-member groups still get a
                    // key, so a lookup of 31 finds itself and nothing else.
                    firmwareType.Add(31);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Camera].Add(31, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // First Recorder group: 3 and 4. The number 4 is also a Camera key with other
                    // partners; this entry only affects Recorder lookups.
                    firmwareType.Add(3);
                    firmwareType.Add(4);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(3, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(4, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 8 and 9; a lookup of 9 returns [8, 9].
                    firmwareType.Add(8);
                    firmwareType.Add(9);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(8, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(9, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 10 and 11; Camera also holds 10 and 11, but grouped with 36.
                    firmwareType.Add(10);
                    firmwareType.Add(11);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(10, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(11, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 6 and 7, added after 8 to 11. The order of the blocks has no
                    // effect on lookups, since every key is reached by its own number.
                    firmwareType.Add(6);
                    firmwareType.Add(7);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(6, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(7, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of eight, 45 through 52. Each of the eight keys below
                    // receives the same list, so any of them resolves to all eight numbers.
                    firmwareType.Add(45);
                    firmwareType.Add(46);
                    firmwareType.Add(47);
                    firmwareType.Add(48);
                    firmwareType.Add(49);
                    firmwareType.Add(50);
                    firmwareType.Add(51);
                    firmwareType.Add(52);
                    // Eight Adds that match the eight list entries one for one; keep the two
                    // counts equal when editing the group.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(45, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(46, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(47, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(48, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(49, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(50, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(51, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(52, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 60 and 61, placed ahead of 53 and 54 with no effect on the
                    // resulting dictionary.
                    firmwareType.Add(60);
                    firmwareType.Add(61);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(60, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(61, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 53 and 54.
                    firmwareType.Add(53);
                    firmwareType.Add(54);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(53, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(54, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 56 and 57. This method adds no key for 55, which lies between
                    // this pair and the previous one.
                    firmwareType.Add(56);
                    firmwareType.Add(57);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(56, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(57, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 88 to 91; a lookup of 90 returns [88, 89, 90, 91].
                    firmwareType.Add(88);
                    firmwareType.Add(89);
                    firmwareType.Add(90);
                    firmwareType.Add(91);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(88, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(89, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(90, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(91, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // The list keeps insertion order, so the group reads [93, 92], not in
                    // ascending order. A caller that needs sorted members has to sort them itself.
                    firmwareType.Add(93);
                    firmwareType.Add(92);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(93, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(92, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Five members in mixed order: 111, 110, 113, 112, 114. A lookup of 112
                    // returns exactly that sequence.
                    firmwareType.Add(111);
                    firmwareType.Add(110);
                    firmwareType.Add(113);
                    firmwareType.Add(112);
                    firmwareType.Add(114);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(111, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(110, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(113, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(112, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(114, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 106 to 109.
                    firmwareType.Add(106);
                    firmwareType.Add(107);
                    firmwareType.Add(108);
                    firmwareType.Add(109);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(106, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(107, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(108, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(109, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 105: its list holds only 105.
                    firmwareType.Add(105);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(105, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 95, 94 and 96, again stored in the order added, not sorted.
                    firmwareType.Add(95);
                    firmwareType.Add(94);
                    firmwareType.Add(96);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(95, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(94, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(96, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of eight, 97 through 104; together with 94 to 96 above, every
                    // number from 94 to 104 is a Recorder key.
                    firmwareType.Add(97);
                    firmwareType.Add(98);
                    firmwareType.Add(99);
                    firmwareType.Add(100);
                    firmwareType.Add(101);
                    firmwareType.Add(102);
                    firmwareType.Add(103);
                    firmwareType.Add(104);
                    // All eight keys share one instance, so the dictionary holds eight references
                    // to a single eight-element list, not eight lists.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(97, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(98, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(99, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(100, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(101, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(102, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(103, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(104, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 115.
                    firmwareType.Add(115);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(115, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 58 and 59, filling the gap between 57 and 60 left by the
                    // earlier blocks.
                    firmwareType.Add(58);
                    firmwareType.Add(59);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(58, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(59, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 116 and 118 leaves out 117, which forms its own group next. A
                    // lookup of 116 therefore does not include 117.
                    firmwareType.Add(116);
                    firmwareType.Add(118);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(116, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(118, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 117, kept apart from 116 and 118.
                    firmwareType.Add(117);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(117, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 119 and 120.
                    firmwareType.Add(119);
                    firmwareType.Add(120);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(119, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(120, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [122, 121].
                    firmwareType.Add(122);
                    firmwareType.Add(121);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(122, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(121, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 123 and 124.
                    firmwareType.Add(123);
                    firmwareType.Add(124);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(123, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(124, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [173, 172], placed among much lower numbers; the
                    // position of a block has no effect on the lookup result.
                    firmwareType.Add(173);
                    firmwareType.Add(172);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(173, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(172, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [171, 170].
                    firmwareType.Add(171);
                    firmwareType.Add(170);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(171, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(170, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of eight, 125 through 132.
                    firmwareType.Add(125);
                    firmwareType.Add(126);
                    firmwareType.Add(127);
                    firmwareType.Add(128);
                    firmwareType.Add(129);
                    firmwareType.Add(130);
                    firmwareType.Add(131);
                    firmwareType.Add(132);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(125, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(126, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(127, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(128, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(129, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(130, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(131, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(132, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Seven members, 133 to 139, with 137 added last; a lookup of 137 returns
                    // [133, 134, 135, 136, 138, 139, 137].
                    firmwareType.Add(133);
                    firmwareType.Add(134);
                    firmwareType.Add(135);
                    firmwareType.Add(136);
                    firmwareType.Add(138);
                    firmwareType.Add(139);
                    firmwareType.Add(137);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(133, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(134, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(135, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(136, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(138, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(139, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(137, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 142.
                    firmwareType.Add(142);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(142, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [141, 140].
                    firmwareType.Add(141);
                    firmwareType.Add(140);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(141, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(140, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Six members: 143, 144 and 148 to 151. Numbers 145 to 147 are left out; 146
                    // and 147 form their own pair further down, and this method adds no key for
                    // 145.
                    firmwareType.Add(144);
                    firmwareType.Add(143);
                    firmwareType.Add(148);
                    firmwareType.Add(149);
                    firmwareType.Add(151);
                    firmwareType.Add(150);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(144, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(143, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(148, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(149, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(151, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(150, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Thirteen consecutive members, 152 to 164. A lookup of any of them, for
                    // example 158, returns all thirteen.
                    firmwareType.Add(152);
                    firmwareType.Add(153);
                    firmwareType.Add(154);
                    firmwareType.Add(155);
                    firmwareType.Add(156);
                    firmwareType.Add(157);
                    firmwareType.Add(158);
                    firmwareType.Add(159);
                    firmwareType.Add(160);
                    firmwareType.Add(161);
                    firmwareType.Add(162);
                    firmwareType.Add(163);
                    firmwareType.Add(164);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(152, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(153, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(154, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(155, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(156, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(157, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(158, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(159, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(160, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(161, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(162, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(163, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(164, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 165, 166 and 167.
                    firmwareType.Add(165);
                    firmwareType.Add(166);
                    firmwareType.Add(167);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(165, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(166, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(167, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [147, 146]; neither belongs to the 143 to 151 group
                    // above.
                    firmwareType.Add(147);
                    firmwareType.Add(146);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(147, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(146, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 168 and 169.
                    firmwareType.Add(168);
                    firmwareType.Add(169);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(168, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(169, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 178 and 179. This method adds no key for 176 or 177.
                    firmwareType.Add(178);
                    firmwareType.Add(179);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(178, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(179, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Thirteen members, 180 to 192, added in mixed order; a lookup of 187 returns
                    // them in the order written here, starting with 182 and 186.
                    firmwareType.Add(182);
                    firmwareType.Add(186);
                    firmwareType.Add(181);
                    firmwareType.Add(185);
                    firmwareType.Add(180);
                    firmwareType.Add(184);
                    firmwareType.Add(183);
                    firmwareType.Add(187);
                    firmwareType.Add(188);
                    firmwareType.Add(189);
                    firmwareType.Add(190);
                    firmwareType.Add(191);
                    firmwareType.Add(192);
                    // Thirteen Adds matching the thirteen list entries, written in the same mixed
                    // order as the list fills.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(182, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(186, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(181, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(185, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(180, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(184, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(183, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(187, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(188, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(189, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(190, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(191, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(192, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 174 and 175, listed after the 180s with no effect on lookup.
                    firmwareType.Add(174);
                    firmwareType.Add(175);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(174, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(175, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 195, 196 and 197.
                    firmwareType.Add(195);
                    firmwareType.Add(196);
                    firmwareType.Add(197);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(195, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(196, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(197, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 194 and 198 skips the three numbers between them, which form
                    // the previous group.
                    firmwareType.Add(194);
                    firmwareType.Add(198);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(194, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(198, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair stored as [200, 199]. This method adds no key for 193, 201,
                    // 202 or 207.
                    firmwareType.Add(200);
                    firmwareType.Add(199);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(200, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(199, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 203 to 206.
                    firmwareType.Add(203);
                    firmwareType.Add(204);
                    firmwareType.Add(205);
                    firmwareType.Add(206);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(203, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(204, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(205, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(206, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // The largest group, 27 members: 208 to 226, then 231 to 233, then 547 to 551.
                    // A lookup of 549 returns all 27 numbers starting at 208. This method adds no
                    // key for 227 to 230.
                    firmwareType.Add(208);
                    firmwareType.Add(209);
                    firmwareType.Add(210);
                    firmwareType.Add(211);
                    firmwareType.Add(212);
                    firmwareType.Add(213);
                    firmwareType.Add(214);
                    firmwareType.Add(215);
                    firmwareType.Add(216);
                    firmwareType.Add(217);
                    firmwareType.Add(218);
                    firmwareType.Add(219);
                    firmwareType.Add(220);
                    firmwareType.Add(221);
                    firmwareType.Add(222);
                    firmwareType.Add(223);
                    firmwareType.Add(224);
                    firmwareType.Add(225);
                    firmwareType.Add(226);
                    firmwareType.Add(231);
                    firmwareType.Add(232);
                    firmwareType.Add(233);
                    firmwareType.Add(547);
                    firmwareType.Add(548);
                    firmwareType.Add(549);
                    firmwareType.Add(550);
                    firmwareType.Add(551);
                    // Twenty-seven Adds, one per member. Adding any of these numbers to another
                    // Recorder block would make Add throw and abort the whole initialisation.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(208, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(209, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(210, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(211, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(212, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(213, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(214, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(215, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(216, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(217, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(218, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(219, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(220, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(221, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(222, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(223, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(224, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(225, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(226, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(231, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(232, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(233, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(547, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(548, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(549, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(550, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(551, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 236 and 237. This method adds no key for 234 or 235.
                    firmwareType.Add(236);
                    firmwareType.Add(237);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(236, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(237, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 238 and 239.
                    firmwareType.Add(238);
                    firmwareType.Add(239);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(238, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(239, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 240 to 242.
                    firmwareType.Add(240);
                    firmwareType.Add(241);
                    firmwareType.Add(242);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(240, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(241, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(242, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 243 and 244.
                    firmwareType.Add(243);
                    firmwareType.Add(244);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(243, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(244, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 245 to 247.
                    firmwareType.Add(245);
                    firmwareType.Add(246);
                    firmwareType.Add(247);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(245, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(246, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(247, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 248 to 250.
                    firmwareType.Add(248);
                    firmwareType.Add(249);
                    firmwareType.Add(250);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(248, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(249, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(250, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 251 and 252.
                    firmwareType.Add(251);
                    firmwareType.Add(252);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(251, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(252, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 253 through 258.
                    firmwareType.Add(253);
                    firmwareType.Add(254);
                    firmwareType.Add(255);
                    firmwareType.Add(256);
                    firmwareType.Add(257);
                    firmwareType.Add(258);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(253, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(254, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(255, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(256, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(257, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(258, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Six members: 259 to 262 plus 552 and 553. A lookup of 553 returns [259, 260,
                    // 261, 262, 552, 553].
                    firmwareType.Add(259);
                    firmwareType.Add(260);
                    firmwareType.Add(261);
                    firmwareType.Add(262);
                    firmwareType.Add(552);
                    firmwareType.Add(553);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(259, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(260, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(261, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(262, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(552, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(553, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 263 to 265.
                    firmwareType.Add(263);
                    firmwareType.Add(264);
                    firmwareType.Add(265);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(263, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(264, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(265, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 266 and 267.
                    firmwareType.Add(266);
                    firmwareType.Add(267);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(266, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(267, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Eight interleaved members taken from 268 to 287. Together with the next
                    // three blocks they cover every number from 268 to 287 exactly once, so moving
                    // one number means removing it from its old block as well.
                    firmwareType.Add(269);
                    firmwareType.Add(273);
                    firmwareType.Add(271);
                    firmwareType.Add(278);
                    firmwareType.Add(280);
                    firmwareType.Add(279);
                    firmwareType.Add(275);
                    firmwareType.Add(285);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(269, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(273, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(271, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(278, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(280, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(279, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(275, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(285, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Six members from the same 268 to 287 range: 268, 270, 272, 276, 283, 284,
                    // stored in the order written.
                    firmwareType.Add(268);
                    firmwareType.Add(272);
                    firmwareType.Add(270);
                    firmwareType.Add(283);
                    firmwareType.Add(276);
                    firmwareType.Add(284);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(268, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(272, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(270, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(283, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(276, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(284, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members, 274, 277, 282 and 287, which are the leftovers of that range
                    // apart from the last pair.
                    firmwareType.Add(274);
                    firmwareType.Add(282);
                    firmwareType.Add(277);
                    firmwareType.Add(287);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(274, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(282, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(277, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(287, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 281 and 286 closes out the 268 to 287 range.
                    firmwareType.Add(281);
                    firmwareType.Add(286);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(281, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(286, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of nine, 288 through 296.
                    firmwareType.Add(288);
                    firmwareType.Add(289);
                    firmwareType.Add(290);
                    firmwareType.Add(291);
                    firmwareType.Add(292);
                    firmwareType.Add(293);
                    firmwareType.Add(294);
                    firmwareType.Add(295);
                    firmwareType.Add(296);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(288, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(289, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(290, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(291, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(292, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(293, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(294, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(295, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(296, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 297.
                    firmwareType.Add(297);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(297, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 298 through 303.
                    firmwareType.Add(298);
                    firmwareType.Add(299);
                    firmwareType.Add(300);
                    firmwareType.Add(301);
                    firmwareType.Add(302);
                    firmwareType.Add(303);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(298, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(299, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(300, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(301, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(302, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(303, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of five, 304 through 308.
                    firmwareType.Add(304);
                    firmwareType.Add(305);
                    firmwareType.Add(306);
                    firmwareType.Add(307);
                    firmwareType.Add(308);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(304, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(305, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(306, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(307, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(308, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Three singletons in a row, 309, 310 and 311: each number maps only to
                    // itself.
                    firmwareType.Add(309);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(309, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 310.
                    firmwareType.Add(310);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(310, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 311.
                    firmwareType.Add(311);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(311, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Nineteen consecutive members, 312 to 330. A lookup of 320 returns all
                    // nineteen in ascending order.
                    firmwareType.Add(312);
                    firmwareType.Add(313);
                    firmwareType.Add(314);
                    firmwareType.Add(315);
                    firmwareType.Add(316);
                    firmwareType.Add(317);
                    firmwareType.Add(318);
                    firmwareType.Add(319);
                    firmwareType.Add(320);
                    firmwareType.Add(321);
                    firmwareType.Add(322);
                    firmwareType.Add(323);
                    firmwareType.Add(324);
                    firmwareType.Add(325);
                    firmwareType.Add(326);
                    firmwareType.Add(327);
                    firmwareType.Add(328);
                    firmwareType.Add(329);
                    firmwareType.Add(330);
                    // Nineteen Adds referencing one list. Editing the list through any key changes
                    // it for all nineteen.
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(312, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(313, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(314, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(315, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(316, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(317, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(318, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(319, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(320, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(321, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(322, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(323, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(324, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(325, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(326, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(327, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(328, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(329, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(330, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Seven members spread across 331 to 343. With the next two blocks, each
                    // number from 331 to 350 falls into exactly one of three groups.
                    firmwareType.Add(331);
                    firmwareType.Add(332);
                    firmwareType.Add(335);
                    firmwareType.Add(336);
                    firmwareType.Add(339);
                    firmwareType.Add(341);
                    firmwareType.Add(343);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(331, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(332, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(335, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(336, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(339, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(341, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(343, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Nine members: seven from 333 to 348, plus 436 and 437. A lookup of 436
                    // returns this list, starting with 333.
                    firmwareType.Add(333);
                    firmwareType.Add(334);
                    firmwareType.Add(338);
                    firmwareType.Add(346);
                    firmwareType.Add(342);
                    firmwareType.Add(347);
                    firmwareType.Add(348);
                    firmwareType.Add(436);
                    firmwareType.Add(437);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(333, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(334, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(338, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(346, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(342, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(347, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(348, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(436, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(437, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Six members: 337, 340, 344, 345, 349 and 350, the rest of the 331 to 350
                    // range.
                    firmwareType.Add(337);
                    firmwareType.Add(340);
                    firmwareType.Add(344);
                    firmwareType.Add(345);
                    firmwareType.Add(349);
                    firmwareType.Add(350);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(337, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(340, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(344, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(345, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(349, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(350, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 351 to 353 and 403. A lookup of 403 gives [351, 352, 353,
                    // 403].
                    firmwareType.Add(351);
                    firmwareType.Add(352);
                    firmwareType.Add(353);
                    firmwareType.Add(403);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(351, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(352, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(353, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(403, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Five members with 16 added first: [16, 12, 13, 14, 15].
                    firmwareType.Add(16);
                    firmwareType.Add(12);
                    firmwareType.Add(13);
                    firmwareType.Add(14);
                    firmwareType.Add(15);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(16, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(12, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(13, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(14, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(15, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group [21, 17, 18, 19, 20]. The Camera map has its own 21 grouped
                    // with 22 to 24, and the two inner dictionaries keep them apart.
                    firmwareType.Add(21);
                    firmwareType.Add(17);
                    firmwareType.Add(18);
                    firmwareType.Add(19);
                    firmwareType.Add(20);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(21, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(17, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(18, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(19, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(20, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group [86, 82, 83, 84, 85], the same layout as the two blocks
                    // above: the highest number first, then the rest in ascending order. This
                    // method adds no key for 87.
                    firmwareType.Add(86);
                    firmwareType.Add(82);
                    firmwareType.Add(83);
                    firmwareType.Add(84);
                    firmwareType.Add(85);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(86, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(82, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(83, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(84, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(85, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 354 to 357.
                    firmwareType.Add(354);
                    firmwareType.Add(355);
                    firmwareType.Add(356);
                    firmwareType.Add(357);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(354, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(355, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(356, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(357, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Eight members, 358 to 365, with the first two pairs swapped in the order
                    // added.
                    firmwareType.Add(359);
                    firmwareType.Add(358);
                    firmwareType.Add(361);
                    firmwareType.Add(360);
                    firmwareType.Add(362);
                    firmwareType.Add(363);
                    firmwareType.Add(364);
                    firmwareType.Add(365);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(359, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(358, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(361, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(360, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(362, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(363, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(364, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(365, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 366 and 367.
                    firmwareType.Add(366);
                    firmwareType.Add(367);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(366, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(367, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Fifteen consecutive members, 368 to 382.
                    firmwareType.Add(368);
                    firmwareType.Add(369);
                    firmwareType.Add(370);
                    firmwareType.Add(371);
                    firmwareType.Add(372);
                    firmwareType.Add(373);
                    firmwareType.Add(374);
                    firmwareType.Add(375);
                    firmwareType.Add(376);
                    firmwareType.Add(377);
                    firmwareType.Add(378);
                    firmwareType.Add(379);
                    firmwareType.Add(380);
                    firmwareType.Add(381);
                    firmwareType.Add(382);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(368, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(369, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(370, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(371, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(372, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(373, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(374, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(375, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(376, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(377, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(378, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(379, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(380, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(381, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(382, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 383.
                    firmwareType.Add(383);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(383, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 384 and 392, which skips the numbers between them; those are
                    // split among the next blocks.
                    firmwareType.Add(384);
                    firmwareType.Add(392);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(384, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(392, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 385 and 393 to 395.
                    firmwareType.Add(385);
                    firmwareType.Add(393);
                    firmwareType.Add(394);
                    firmwareType.Add(395);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(385, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(393, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(394, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(395, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Three members: 386, 387 and 404.
                    firmwareType.Add(386);
                    firmwareType.Add(387);
                    firmwareType.Add(404);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(386, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(387, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(404, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Three members: 388, 389 and 405.
                    firmwareType.Add(388);
                    firmwareType.Add(389);
                    firmwareType.Add(405);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(388, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(389, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(405, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Seven members: 390, 391, 398, 399, 406, 408 and 541. A lookup of 541 returns
                    // this list, starting with 390.
                    firmwareType.Add(390);
                    firmwareType.Add(391);
                    firmwareType.Add(398);
                    firmwareType.Add(399);
                    firmwareType.Add(406);
                    firmwareType.Add(408);
                    firmwareType.Add(541);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(390, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(391, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(398, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(399, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(406, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(408, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(541, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Three members: 396, 397 and 407.
                    firmwareType.Add(396);
                    firmwareType.Add(397);
                    firmwareType.Add(407);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(396, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(397, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(407, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 401 and 402. This method adds no key for 400.
                    firmwareType.Add(401);
                    firmwareType.Add(402);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(401, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(402, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Two singletons, 409 and 410.
                    firmwareType.Add(409);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(409, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 410.
                    firmwareType.Add(410);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(410, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 411, 412, 438 and 439. This block and the next three share the
                    // same layout: two low numbers paired with two from 438 to 445.
                    firmwareType.Add(411);
                    firmwareType.Add(412);
                    firmwareType.Add(438);
                    firmwareType.Add(439);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(411, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(412, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(438, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(439, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 413, 414, 440 and 441.
                    firmwareType.Add(413);
                    firmwareType.Add(414);
                    firmwareType.Add(440);
                    firmwareType.Add(441);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(413, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(414, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(440, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(441, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 415, 416, 442 and 443.
                    firmwareType.Add(415);
                    firmwareType.Add(416);
                    firmwareType.Add(442);
                    firmwareType.Add(443);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(415, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(416, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(442, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(443, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 476 and 477, written among the 41x blocks; where a block is
                    // placed has no effect on lookups.
                    firmwareType.Add(476);
                    firmwareType.Add(477);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(476, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(477, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Four members: 417, 418, 444 and 445.
                    firmwareType.Add(417);
                    firmwareType.Add(418);
                    firmwareType.Add(444);
                    firmwareType.Add(445);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(417, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(418, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(444, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(445, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 419 to 422.
                    firmwareType.Add(419);
                    firmwareType.Add(420);
                    firmwareType.Add(421);
                    firmwareType.Add(422);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(419, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(420, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(421, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(422, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder singleton 423.
                    firmwareType.Add(423);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(423, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 431 to 434, written before 424 to 430.
                    firmwareType.Add(431);
                    firmwareType.Add(432);
                    firmwareType.Add(433);
                    firmwareType.Add(434);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(431, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(432, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(433, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(434, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 424 and 426.
                    firmwareType.Add(424);
                    firmwareType.Add(426);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(424, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(426, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 425 and 427; 424 to 427 are split into two interleaved pairs,
                    // not two consecutive ones.
                    firmwareType.Add(425);
                    firmwareType.Add(427);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(425, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(427, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 428 and 429.
                    firmwareType.Add(428);
                    firmwareType.Add(429);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(428, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(429, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Two singletons, 430 and 435.
                    firmwareType.Add(430);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(430, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 435.
                    firmwareType.Add(435);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(435, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 446 through 451.
                    firmwareType.Add(446);
                    firmwareType.Add(447);
                    firmwareType.Add(448);
                    firmwareType.Add(449);
                    firmwareType.Add(450);
                    firmwareType.Add(451);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(446, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(447, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(448, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(449, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(450, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(451, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of eight, 452 through 459.
                    firmwareType.Add(452);
                    firmwareType.Add(453);
                    firmwareType.Add(454);
                    firmwareType.Add(455);
                    firmwareType.Add(456);
                    firmwareType.Add(457);
                    firmwareType.Add(458);
                    firmwareType.Add(459);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(452, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(453, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(454, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(455, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(456, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(457, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(458, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(459, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Twelve consecutive members, 460 to 471.
                    firmwareType.Add(460);
                    firmwareType.Add(461);
                    firmwareType.Add(462);
                    firmwareType.Add(463);
                    firmwareType.Add(464);
                    firmwareType.Add(465);
                    firmwareType.Add(466);
                    firmwareType.Add(467);
                    firmwareType.Add(468);
                    firmwareType.Add(469);
                    firmwareType.Add(470);
                    firmwareType.Add(471);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(460, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(461, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(462, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(463, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(464, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(465, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(466, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(467, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(468, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(469, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(470, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(471, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Five singletons follow: 472, 473, 474, 475 and 478. Each maps only to
                    // itself.
                    firmwareType.Add(472);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(472, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 473.
                    firmwareType.Add(473);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(473, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 474.
                    firmwareType.Add(474);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(474, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 475.
                    firmwareType.Add(475);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(475, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 478; 476 and 477 are already paired in an earlier block.
                    firmwareType.Add(478);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(478, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 479 and 480.
                    firmwareType.Add(479);
                    firmwareType.Add(480);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(479, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(480, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 481 through 486.
                    firmwareType.Add(481);
                    firmwareType.Add(482);
                    firmwareType.Add(483);
                    firmwareType.Add(484);
                    firmwareType.Add(485);
                    firmwareType.Add(486);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(481, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(482, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(483, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(484, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(485, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(486, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 487 through 492.
                    firmwareType.Add(487);
                    firmwareType.Add(488);
                    firmwareType.Add(489);
                    firmwareType.Add(490);
                    firmwareType.Add(491);
                    firmwareType.Add(492);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(487, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(488, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(489, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(490, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(491, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(492, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 493 and 494.
                    firmwareType.Add(493);
                    firmwareType.Add(494);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(493, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(494, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Six singletons follow, 495 through 500, each keyed to a one-element list of
                    // itself.
                    firmwareType.Add(495);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(495, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 496.
                    firmwareType.Add(496);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(496, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 497.
                    firmwareType.Add(497);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(497, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 498.
                    firmwareType.Add(498);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(498, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 499.
                    firmwareType.Add(499);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(499, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 500.
                    firmwareType.Add(500);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(500, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 501 and 502.
                    firmwareType.Add(501);
                    firmwareType.Add(502);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(501, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(502, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder pair 503 and 504.
                    firmwareType.Add(503);
                    firmwareType.Add(504);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(503, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(504, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 505 to 507.
                    firmwareType.Add(505);
                    firmwareType.Add(506);
                    firmwareType.Add(507);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(505, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(506, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(507, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Twelve consecutive members, 508 to 519.
                    firmwareType.Add(508);
                    firmwareType.Add(509);
                    firmwareType.Add(510);
                    firmwareType.Add(511);
                    firmwareType.Add(512);
                    firmwareType.Add(513);
                    firmwareType.Add(514);
                    firmwareType.Add(515);
                    firmwareType.Add(516);
                    firmwareType.Add(517);
                    firmwareType.Add(518);
                    firmwareType.Add(519);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(508, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(509, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(510, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(511, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(512, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(513, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(514, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(515, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(516, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(517, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(518, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(519, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group of six, 520 through 525.
                    firmwareType.Add(520);
                    firmwareType.Add(521);
                    firmwareType.Add(522);
                    firmwareType.Add(523);
                    firmwareType.Add(524);
                    firmwareType.Add(525);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(520, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(521, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(522, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(523, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(524, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(525, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Eleven consecutive members, 526 to 536.
                    firmwareType.Add(526);
                    firmwareType.Add(527);
                    firmwareType.Add(528);
                    firmwareType.Add(529);
                    firmwareType.Add(530);
                    firmwareType.Add(531);
                    firmwareType.Add(532);
                    firmwareType.Add(533);
                    firmwareType.Add(534);
                    firmwareType.Add(535);
                    firmwareType.Add(536);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(526, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(527, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(528, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(529, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(530, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(531, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(532, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(533, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(534, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(535, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(536, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 537 to 539.
                    firmwareType.Add(537);
                    firmwareType.Add(538);
                    firmwareType.Add(539);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(537, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(538, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(539, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 540; 541 is not its neighbour here but belongs to the 390 group.
                    firmwareType.Add(540);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(540, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Singleton 542.
                    firmwareType.Add(542);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(542, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 543 to 546; 547 to 551 belong to the 208 group, and 552 and
                    // 553 to the 259 group.
                    firmwareType.Add(543);
                    firmwareType.Add(544);
                    firmwareType.Add(545);
                    firmwareType.Add(546);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(543, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(544, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(545, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(546, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Recorder group 554 to 557.
                    firmwareType.Add(554);
                    firmwareType.Add(555);
                    firmwareType.Add(556);
                    firmwareType.Add(557);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(554, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(555, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(556, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(557, firmwareType);
                    //--------
                    firmwareType = new List<Int32>();
                    // Last Recorder pair, 558 and 559. Any number not used as a key anywhere above
                    // has no entry in the Recorder map after this method.
                    firmwareType.Add(558);
                    firmwareType.Add(559);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(558, firmwareType);
                    m_FriendFirmwareTypes[SystemAdmin.eSaDeviceKinds.Recorder].Add(559, firmwareType);
                    //--------
                }
            #endregion Friend Firmware Types
                // Per-model device settings are loaded only while the static map is null, so the
                // configuration file is read at most once per successful run.
                if (null == m_xmlDeviceInformation)
                {
                    // The XmlDoc is a local used only during this load; only the values read from
                    // it are kept, in m_xmlDeviceInformation.
                    xmlDoc = new XmlDoc();
                    // Load reports failure by returning false, not by throwing, so the check turns
                    // false into an AdminConsoleException. The dictionary is created only after
                    // this succeeds, so a failed load leaves the map null and a later call tries
                    // the load again.
                    if (!xmlDoc.Load(Path.Combine(SharedInstance.DataPath, "AdminConsoleConfig.xml")))
                    {
                        // Thrown inside the try, so the AdminConsoleException catch below logs its
                        // ErrorCode and passes it on unchanged.
                        throw new AdminConsoleException(MakeDllRetCode(5023, 3019));
                    }
                    // Only the mno kind is filled below; every other device kind has no key in
                    // this dictionary after loading.
                    m_xmlDeviceInformation = new Dictionary<SystemAdmin.eSaDeviceKinds, XmlDeviceInfomation[]>();
                    #region MNO
                    // Collects the names of the child elements under LogDownload/MNO into
                    // childName. Each name is a model, and the same name is reused below as a path
                    // segment in both the LogDownload and DeviceControl sections.
                    if (!xmlDoc.GetChildNodeNames("LogDownload/MNO", ref childName))
                    {
                        // The same code pair is thrown for an unrecognised model name further
                        // down, so the ErrorCode alone does not tell these two failures apart.
                        throw new AdminConsoleException(MakeDllRetCode(5023, 5031));
                    }
                    // These strings are declared outside the loop and written by reference, so a
                    // value read for one model is still present when the next model's reads start.
                    strConfName = string.Empty;
                    filePathFWup = string.Empty;
                    filePathUploadProperty = string.Empty;
                    repairPath = string.Empty;
                    // keywords is reset once before the loop, not per model; each model's
                    // GetChildTexts call then writes into it by reference.
                    keywords = null;
                    // Models are handled in the order the child names were returned; when two
                    // names map to the same slot, the one processed later wins.
                    foreach (var tmpModelNo in childName)
                    {
                        strModelNo = tmpModelNo;
                        //get model no
                        modelNoKind = DeviceInfoBasic.ChangeModelNo(SystemAdmin.eSaDeviceKinds.Storage, strModelNo);
                        // -1 means the name did not convert to a slot. An unknown model aborts the
                        // whole load with an exception, unlike a missing keyword list, which only
                        // skips that model.
                        if (-1 == modelNoKind)
                        {
                            throw new AdminConsoleException(MakeDllRetCode(5023, 5031));
                        }
                        // A model whose DistinctKeyword children cannot be read is skipped without
                        // error; its array slot stays null, and if every model is skipped the mno
                        // key is never added at all.
                        if (!xmlDoc.GetChildTexts("LogDownload/MNO/" + strModelNo + "/DistinctKeyword", ref keywords))
                        {
                            // Skipping here happens before any value is written for this model, so
                            // the four keyword helpers are not called for it either.
                            continue;
                        }
                        // The return value is ignored, so strConfName ends up holding whatever is
                        // in the variable after the call, and that becomes the entry's command
                        // file argument.
                        xmlDoc.GetText("LogDownload/MNO/" + strModelNo + "/CommandFile", ref strConfName);
                        // Reads the model's text from the DeviceControl section, keyed by the same
                        // model name. The result is not used on its own; it is the second argument
                        // to each of the four keyword helper calls below.
                        xmlDoc.GetText("DeviceControl/MNO/" + tmpModelNo, ref repairPath);
                        strMessage = repairPath;
                        strCmd = "RebootCommandFile";
                        // Uses the throwaway instance to take the RebootCommandFile value out of
                        // repairPath; the result becomes the fourth constructor argument below.
                        filePathFWup = self.GetKeywordString(strCmd, repairPath, true);
                        filePathRepUpLog = repairPath;
                        strCommandFile = "UploadPropertyCommandFile";
                        // Same helper and flag as for the reboot command file, now for
                        // UploadPropertyCommandFile; the result becomes the fifth constructor
                        // argument.
                        filePathUploadProperty = self.GetKeywordString(strCommandFile, repairPath, true);
                        // waitTime receives the ping interval, not a wait time; it is passed
                        // sixth, ahead of keywordValue.
                        waitTime = self.GetKeywordValue("PingIntervalTimeAfterReboot", repairPath);
                        // keywordValue receives WaitTimeAfterRebootPingOK and is passed as the
                        // last constructor argument.
                        keywordValue = self.GetKeywordValue("WaitTimeAfterRebootPingOK", repairPath);
                        // The mno array is created lazily by the first model that passes every
                        // check, so an empty or fully skipped MNO section leaves the dictionary
                        // with no mno key.
                        if (!m_xmlDeviceInformation.ContainsKey(SystemAdmin.eSaDeviceKinds.Storage))
                        {
                            // The array has 32 slots, indexed directly by modelNoKind, so valid
                            // indexes are 0 to 31. A converted index of 3 fills slot 3 and leaves
                            // unused slots null. An index of 32 or more throws
                            // IndexOutOfRangeException, which the general catch logs and rethrows.
                            m_xmlDeviceInformation.Add(SystemAdmin.eSaDeviceKinds.Storage, new XmlDeviceInfomation[32]);
                        }
                        // Stored as the base type XmlDeviceInfomation. The arguments are
                        // positional: model name, keyword list, command file, reboot command file,
                        // upload property command file, ping interval, then wait after ping OK. An
                        // entry already in the same slot is replaced.
                        m_xmlDeviceInformation[SystemAdmin.eSaDeviceKinds.Storage][modelNoKind] = new XmlDeviceInfomationMNO(tmpModelNo,
                                                                                              keywords,
                                                                                              strConfName,
                                                                                              filePathFWup,
                                                                                              filePathUploadProperty,
                                                                                              waitTime,
                                                                                              keywordValue);
                    }
                    #endregion MNO
                }
            }
            catch (AdminConsoleException ex)
            {
                // Catches the errors this method raises itself for a failed load, missing MNO
                // names or an unknown model, and keeps the exception in acExp so it can be logged
                // and rethrown.
                acExp = ex;
                m_xmlDeviceInformation = null;
                // Logging is skipped when no application log exists yet; the exception is still
                // rethrown either way.
                if (null != SharedInstance.AppLog)
                {
                    SharedInstance.AppLog.WriteOld(string.Format("Failed to initialize the AcRecCamCtrl.dll. Code:={0}", acExp.ErrorCode));
                }
                // Rethrows the same exception object, so the caller receives the original
                // ErrorCode built by MakeDllRetCode.
                throw acExp;
            }
            catch (System.Exception ex)
            {
                // Reached by every other exception, for example ArgumentException from a duplicate
                // key in an Add above, or IndexOutOfRangeException from a slot index above 31.
                // This catch must stay after the AdminConsoleException catch, because C# rejects a
                // specific catch placed after a general one.
                exp = ex;
                m_xmlDeviceInformation = null;
                if (null != SharedInstance.AppLog)
                {
                    // Logs the full ToString of the exception, message and stack trace included,
                    // because unlike the block above there is no ErrorCode to report.
                    SharedInstance.AppLog.WriteOld(exp.ToString());
                }
                // Rethrows the same exception, so the caller sees the same failure after it has
                // been logged.
                throw exp;
            }
        }
        #endregion Static Methods
    }
}
