/*
 * Declares the managed side of a native library named BattleCore, which the C# code calls through
 * P/Invoke. It covers battle state queries, OpenGL ES strings, Bluetooth session and packet calls,
 * and the loading of CPU AI tables. The sequential structs are copied field by field across the
 * boundary, so their layout must stay in step with native code. Calls that hand back variable data
 * return an IntPtr and report the length through an out parameter. The caller reads that memory
 * itself. Native code reaches back into C# only through the delegates registered with the
 * SetDelegate calls.
 */
namespace ZalviDor.BattleCore
{
    using System.Runtime.InteropServices;

    public class GameInfoInterface
    {
        // C++の構造体と同期
        [System.Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct CommandData
        {
            /// <summary>
            /// Each element holds three 4-byte ints with sequential layout and no padding, so it
            /// occupies 12 bytes. CpuAI_SetupCommandDB passes an array of these as one contiguous
            /// block, so adding, removing or reordering a field shifts every element after the
            /// first.
            /// </summary>
            public int id;
            public int command;
            public int waza_type;
        }

        // C++の構造体と同期
        [System.Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct ActionData
        {
            /// <summary>
            /// Nine 4-byte ints give 36 bytes per element with no padding. The native side sees
            /// only the byte order, so field names may differ from its names but positions may not.
            /// </summary>
            public int id;
            public int action_set_id;
            public int action_type;
            public int character_id;
            public int action_group_id;
            public int guard_cancel;
            public int having_command_id;
            public int frame_length;
            public int odds;
        }

        // C++の構造体と同期
        [System.Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct CpuAICharacterData
        {
            /// <summary>
            /// Two ints followed by three floats, each 4 bytes, give 20 bytes per element. Swapping
            /// an int with a float would not change the size, but native code would read the wrong
            /// bit pattern.
            /// </summary>
            public int id;
            public int character_id;
            public float near_distance;
            public float middle_distance;
            public float far_distance;
        }

        // C++の構造体と同期
        [System.Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct CpuAIManagementData
        {
            /// <summary>
            /// The struct holds twenty-nine 4-byte ints, 116 bytes per element. A field inserted
            /// anywhere in this long list moves every later field, so edits here must be mirrored
            /// at the same position natively.
            /// </summary>
            public int id;
            public int cpu_management_group_id;
            public int threshold_hp;
            public int odds_normal_attack;
            public int odds_tap_combo;
            public int odds_hold;
            public int odds_card;
            public int odds_finish_blow;
            public int odds_special_attack;
            public int override_action_set_id;
            public int opponent_down_ai_group_id;
            public int counter_attack_by_guard_odds;
            public int counter_attack_by_card_odds;
            public int counter_hold_odds;
            public int counter_card_odds;
            public int counter_special_attack_by_guard_odds;
            public int counter_back;
            public int biattack_air;
            public int biattack_stun;
            public int biattack_guard_stun;
            public int standup_guard_odds;
            public int counter_attack_by_aciton_odds;
            public int counter_attack_action_set_id;
            public int counter_hold_by_aciton_odds;
            public int counter_hold_action_set_id;
            public int counter_card_by_action_odds;
            public int counter_card_action_set_id;
            public int counter_special_by_action_odds;
            public int counter_special_action_set_id;
        }

        // C++の構造体と同期
        [System.Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct CpuAIInfo
        {
            /// <summary>
            /// One float and three ints, 16 bytes in total. CpuAI_SetupCpuAIInfo passes this by
            /// ref, so native code receives a pointer to the caller's copy rather than a by-value
            /// struct.
            /// </summary>
            public float distance;
            public int counter_card_delay_min;
            public int counter_card_delay_max;
            public int counter_right_back_percent;
        }

        /// <summary>
        /// Every import names its EntryPoint explicitly, so renaming a C# method does not change
        /// which native symbol is bound. The symbol lookup happens when a method is first called,
        /// not when the class loads.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getBattleTime")]
        public static extern float GetBattleTime();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getGameSpeed")]
        public static extern float GetGameSpeed();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_setGameSpeed")]
        public static extern void SetGameSpeed(float speed);
        /// <summary>
        /// The result comes back as a plain int rather than bool, so callers do their own
        /// comparison against zero.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_isGamePaused")]
        public static extern int IsGamePaused();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getWinnerPlayerNo")]
        public static extern int GetWinnerPlayerNo();
        /// <summary>
        /// The out parameter lets native code write directly into a managed GamePlayLog. That
        /// type's layout must therefore match what the native function fills.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getGamePlayLog")]
        public static extern void GetGamePlayLog(out GamePlayLog log);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_getRoundNo")]
        public static extern int GetRoundNo();
		/// <summary>
		/// Like IsGamePaused, this returns an int that the caller interprets.
		/// </summary>
		[DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_canGamePause")]
		public static extern int CanGamePause();

        // openGL API
        public enum GLES_EventID
        {
            /// <summary>
            /// These take implicit values Construct = 0 and Destruct = 1. Reordering or inserting
            /// members changes the numbers, which matters if these values cross the native
            /// boundary.
            /// </summary>
            Construct,
            Destruct,
        }
        /// <summary>
        /// Because the return type is IntPtr, the marshaller neither copies nor releases the text.
        /// The caller converts the pointer itself, and CharSet has nothing to act on here.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetVendor", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GLES_GetVendor();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetRenderer", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GLES_GetRenderer();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetVersion", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GLES_GetVersion();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_GetExtensions", CharSet = CharSet.Ansi)]
        public static extern System.IntPtr GLES_GetExtensions();
        /// <summary>
        /// The result is a raw pointer with no managed meaning attached here. It is handed back as
        /// is.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_GLES_RegisterEventFunc")]
        public static extern System.IntPtr GLES_RegisterEventFunc();

        // BlueToothClient API
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetDelayFrame")]
        public static extern void Bluetooth_SetDelayFrame(int value);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Disconnect")]
        public static extern void Bluetooth_Disconnect();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetRoomIndex")]
        public static extern void Bluetooth_SetRoomIndex( int index );
        /// <summary>
        /// The out size tells the caller how many bytes to read from the returned pointer, so the
        /// copy is bounded by size rather than by a terminator.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDebugString")]
        public static extern System.IntPtr Bluetooth_GetDebugString(int index, out int size);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetMaxReservedFrames")]
        public static extern void Bluetooth_SetMaxReservedFrames(int value);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendUserCheckPacket")]
        public static extern void Bluetooth_SendUserCheckPacket();
        /// <summary>
        /// CheckUser, CheckAuth, IsConnected, StopBrowsing and IsRematch all report through an int
        /// that the caller compares.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_CheckUser")]
        public static extern int Bluetooth_CheckUser();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_ResetUserCheck")]
        public static extern void Bluetooth_ResetUserCheck();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Search")]
        public static extern void Bluetooth_Search();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetStageId")]
        public static extern int Bluetooth_GetStageId();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_CheckAuth")]
        public static extern int Bluetooth_CheckAuth();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfoNum")]
        public static extern int Bluetooth_GetDeviceInfoNum();
        /// <summary>
        /// This follows the same pointer-plus-size pattern as Bluetooth_GetDebugString.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetDeviceInfo")]
        public static extern System.IntPtr Bluetooth_GetDeviceInfo(int index, out int size);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendInvitationToChild")]
        public static extern void Bluetooth_SendInvitationToChild(int index);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_AcceptInvitation")]
        public static extern void Bluetooth_AcceptInvitation();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Initialize")]
        public static extern void Bluetooth_Initialize();
		[DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_DenayInvitation")]
		public static extern void Bluetooth_DenayInvitation();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Cancel")]
        public static extern void Bluetooth_Cancel();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetChildDeviceList")]
        public static extern void Bluetooth_GetChildDeviceList();
        /// <summary>
        /// The caller supplies an unmanaged buffer and its byte length. The buffer must stay valid
        /// for the duration of the call, since no managed copy is made.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetDisplayName")]
        public static extern void Bluetooth_SetDisplayName(System.IntPtr name, int size);
        /// <summary>
        /// No length accompanies this pointer, unlike SetDisplayName.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SetVersion")]
        public static extern void Bluetooth_SetVersion(System.IntPtr version);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_IsConnected")]
        public static extern int Bluetooth_IsConnected();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_StopBrowsing")]
        public static extern int Bluetooth_StopBrowsing();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Cleanup")]
        public static extern void Bluetooth_Cleanup();
        /// <summary>
        /// Native code reads buffer_size bytes starting at buffer. The caller owns that memory and
        /// keeps it valid during the call.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendPacket")]
        public static extern void Bluetooth_SendPacket(System.IntPtr buffer, int buffer_size);
        /// <summary>
        /// Two values come back besides the pointer: result and the byte count size. The pointer is
        /// read only as far as size allows.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_GetPacket")]
        public static extern System.IntPtr Bluetooth_GetPacket(out int result, out int size);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_Update")]
        public static extern void Bluetooth_Update();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendRematch")]
        public static extern void Bluetooth_SendRematch(int mode);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_IsRematch")]
        public static extern int Bluetooth_IsRematch();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_OnRematchEndClicked")]
        public static extern void Bluetooth_OnRematchEndClicked();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_OnErrorDialogClicked")]
        public static extern void Bluetooth_OnErrorDialogClicked();
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_Bluetooth_SendMenuFightClickPacket")]
        public static extern void Bluetooth_SendMenuFightClickPacket(int mode);
        /// <summary>
        /// Sequential layout with six 4-byte fields followed by an inline short array. This is the
        /// shape native code must use when it passes one to onPrefighterInfoReceivedDelegate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BluetoothPrefighterInfo
        {
            public int m_chara_id;
            public int m_chara_rarity;
            public int m_attribute;
            public float m_power;
            public float m_life;
            public int m_level;

            /// <summary>
            /// Marshalled inline as exactly Constants.CARD_MAX shorts; an array of any other length does
            /// not match the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = Constants.CARD_MAX)]
            public short[] waza_type;
        };
        /// <summary>
        /// The prefighter values travel as separate arguments here, not as a
        /// BluetoothPrefighterInfo. card_type is passed as a pointer to its first element with no
        /// accompanying length.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SendPrefighterInfo")]
        public static extern void
            Bluetooth_SendPrefighterInfo(int chara_id, int rarity, int attribute, float power, float life, int level, int[] card_type);

        /// <summary>
        /// When one of these delegates is passed to a SetDelegate call, it is marshalled to a
        /// native function pointer. If native code keeps that pointer, the caller must hold a
        /// reference to the delegate, because the marshaller does not keep it alive and a collected
        /// delegate cannot be called back.
        /// </summary>
        public delegate void onErrorDialogShownDelegate(int errorCode);
        /// <summary>
        /// Native code passes the name as a pointer plus byte count, the same pattern the Bluetooth
        /// getters use.
        /// </summary>
        public delegate void onInvitationReceivedDelegate(System.IntPtr name, int size);
        public delegate void onRematchDialogShownDelegate();
        public delegate void onMenuFightClickedDelegate();
        /// <summary>
        /// The struct arrives by value, so its waza_type field is built as a new managed array of
        /// Constants.CARD_MAX shorts on each call.
        /// </summary>
        public delegate void onPrefighterInfoReceivedDelegate(BluetoothPrefighterInfo info);

        // Delegateのセッター
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnErrorDialogShown")]
        public static extern void SetDelegate_OnErrorDialogShown(onErrorDialogShownDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnInvitationReceived")]
        public static extern void SetDelegate_OnInvitationReceived(onInvitationReceivedDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnRematchDialogShownDelegate")]
        public static extern void SetDelegate_OnRematchDialogShownDelegate(onRematchDialogShownDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnMenuFightClickedDelegate")]
        public static extern void SetDelegate_OnMenuFightClickedDelegate(onMenuFightClickedDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_SetDelegate_OnPrefighterInfoReceivedDelegate")]
        public static extern void SetDelegate_OnPrefighterInfoReceivedDelegate(onPrefighterInfoReceivedDelegate func);

        // CpuAI API
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCpuAIInfo")]
        public static extern void CpuAI_SetupCpuAIInfo(ref CpuAIInfo info);
        /// <summary>
        /// The array is passed as a pointer to its first element and is only guaranteed to stay in
        /// place for the duration of the call. command_num is separate from the array, so it should
        /// not exceed commandDB.Length.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCommandDB")]
        public static extern void CpuAI_SetupCommandDB(CommandData[] commandDB, int command_num);
        /// <summary>
        /// The C# method name is spelled differently from the entry point it binds. Callers must
        /// use the C# spelling.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupActionDB")]
        public static extern void CpuAI_SetupAcitonDB(ActionData[] actionDB, int action_num);
        /// <summary>
        /// The same array-plus-count rule applies: management_num should not exceed
        /// managementDB.Length.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCpuAIManagementDB")]
        public static extern void CpuAI_SetupCpuAIManagementDB(CpuAIManagementData[] managementDB, int management_num);
        /// <summary>
        /// character_num likewise bounds how many 20-byte CpuAICharacterData elements are read.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCoreGameInfoInterface_CpuAI_SetupCharacterDB")]
        public static extern void CpuAI_SetupCharacterDB(CpuAICharacterData[] characterDB, int character_num);
    }
}
