/*
 * Wraps a native BattleCore library's per-player exports for managed callers. Each instance keeps
 * the player number from its constructor and passes it to every instance-level P/Invoke call.
 * Scalar getters forward the native result, and int results used as flags become bools where
 * nonzero means true. Array and string getters receive a pointer plus a count and copy the data
 * into managed arrays or strings; most return null, 0, an empty array or "" when the pointer is
 * null or the count is zero. Several getters reuse cached or caller-supplied buffers, so a
 * returned array or object can be overwritten by the next call of the same getter.
 */
using System.Runtime.InteropServices;
using System;
using System.Linq;

namespace ZalviDor.BattleCore
{
    /// <summary>
    /// An instance is tied to one player number for its lifetime. The cached card slots, buff
    /// slots, damage buffer and flag buffer belong to the instance and are handed to callers
    /// without a copy.
    /// </summary>
    public class BattleCorePlayerInterface
    {
        /// <summary>
        /// Declared as a class with sequential layout so the object overload of
        /// Marshal.PtrToStructure can refill an existing instance. Its seven 4-byte fields give
        /// Marshal.SizeOf a value of 28 bytes, which is the stride getWazaCardArray steps by.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class WazaCardInfo
        {
            public uint id;
            public int  point;
            public int  point_max;
            public int  waza_type;
            public int  guide;
            public int  rarity;
            public float precede_frame;
        };

        /// <summary>
        /// Also a sequential-layout class, so getBuffInfo can refill the same cached instance
        /// through PtrToStructure; the field order must follow the native record's order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class BuffInfo
        {
            public Constants.BuffType type;
            public int icon;
            public int frame;
            public int frame_max;
        }

        /// <summary>
        /// Passed to every instance-level native call; the constructor always overwrites the
        /// initial -1.
        /// </summary>
        private int m_player_no = -1;
        /// <summary>
        /// Card slots reused by getWazaCardInfo. They are reallocated only when the native card
        /// count exceeds their length, and are never shrunk.
        /// </summary>
        private WazaCardInfo[] m_waza_card_info = null;
        /// <summary>
        /// Buff slots, created all at once with Constants.BUFF_NUM entries on the first in-range
        /// getBuffInfo call.
        /// </summary>
        private BuffInfo[] m_buff_info = null;

        /// <summary>
        /// One-element buffer that getDamageArray returns whenever the native count is exactly 1.
        /// That result is therefore shared and is overwritten by the next such call.
        /// </summary>
        private int[] m_damage_array = new int[1];
        /// <summary>
        /// Static empty array shared by all instances for the no-damage case. Because it has no
        /// elements, callers cannot change its contents.
        /// </summary>
        private static int[] m_damage_zero_array = Enumerable.Empty<int>().ToArray();

        /// <summary>
        /// Buffer returned by getFlagArray; it is replaced only when the native count differs from
        /// its length.
        /// </summary>
        private bool[] m_flag_array = null;

        public BattleCorePlayerInterface(int player_no)
        {
            this.m_player_no = player_no;
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetCharacterMatrix(int player_no, out int matrix_num);
        /// <summary>
        /// Copies the native Matrix values one by one into a new array on each call. Returns null
        /// when the native side gives a null pointer or a count of zero or less. The raw copy
        /// relies on Matrix's managed layout matching the native element layout.
        /// </summary>
        public unsafe Matrix[] getCharacterMatrix()
        {
            int matrix_num;
            IntPtr p_mat = BattleCorePlayerInterface_GetCharacterMatrix(m_player_no, out matrix_num);
            if (p_mat == IntPtr.Zero || matrix_num <= 0)
                return null;

            var mat = new Matrix[matrix_num];
            Matrix* matrix = (Matrix*)p_mat.ToPointer();
            // Pinning the array keeps the garbage collector from moving it while raw pointers
            // write into it.
            fixed (Matrix* src = mat)
            {
                Matrix* dest = src;
                for (int i = 0; i < matrix_num; ++i)
                {
                    *dest++ = *matrix++;
                }
            }

            return mat;
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetCharacterTransform(int player_no, out int num);
        /// <summary>
        /// Fills the caller's buffer and returns the number of valid entries; it returns 0 and
        /// leaves the buffer untouched when there is nothing to copy. A buffer at least as long as
        /// the count is reused, so it can be longer than the result. For example, an 80-entry
        /// buffer with a count of 64 keeps old data in entries 64 to 79, so callers must stop at
        /// the returned count.
        /// </summary>
        public unsafe int getCharacterTransform(ref Transform[] outbuf)
        {
            int num;
            IntPtr pTransform = BattleCorePlayerInterface_GetCharacterTransform(m_player_no, out num);
            if (pTransform == IntPtr.Zero || num <= 0)
                return 0;

            // A null or too-short buffer is replaced by one sized exactly to the count. Because
            // the parameter is ref, the caller sees the new array.
            if (outbuf == null || outbuf.Length < num)
            {
                outbuf = new Transform[num];
            }

            Transform* transform = (Transform*)pTransform.ToPointer();
            fixed (Transform* src = outbuf)
            {
                Transform* dest = src;
                for (int i = 0; i < num; ++i)
                {
                    *dest++ = *transform++;
                }
            }

            return num;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetMatrixHierarchy(int player_no, [Out] int[] outbuf, int bufnum);
        /// <summary>
        /// Passes the caller's array and its stated size straight to the native side, which writes
        /// into it. The return value is whatever the native call reports.
        /// </summary>
        public int getMatrixHierarchy([Out] int[] outbuf, int bufnum)
        {
            return BattleCorePlayerInterface_GetMatrixHierarchy(m_player_no, outbuf, bufnum);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetBoneName(int player_no, int index);
        /// <summary>
        /// Reads the native name for the bone index as an ANSI string, or returns "" when the
        /// native side gives a null pointer.
        /// </summary>
        public string getBoneName(int index)
        {
            IntPtr pname = BattleCorePlayerInterface_GetBoneName(m_player_no, index);
            if (pname != System.IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(pname);
            }
            return "";
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetLife(int player_no);
        public float getLife()
        {
            return BattleCorePlayerInterface_GetLife(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetRarity(int player_no);
        public int getRarity()
        {
            return BattleCorePlayerInterface_GetRarity(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetLevel(int player_no);
        public int getLevel()
        {
            return BattleCorePlayerInterface_GetLevel(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetCharaVariation(int player_no);
        public int getCharaVariation()
        {
            return BattleCorePlayerInterface_GetCharaVariation(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetLifeMax(int player_no);
        public float getLifeMax()
        {
            return BattleCorePlayerInterface_GetLifeMax(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetLifeExtra(int player_no);
        public float getLifeExtra()
        {
            return BattleCorePlayerInterface_GetLifeExtra(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetCharacterAttribute(int player_no);
        /// <summary>
        /// The native export returns a float. The explicit cast drops its fractional part to get
        /// the enum's underlying value, so 2.0 becomes member value 2.
        /// </summary>
        public Constants.PlayerCharacterAttribute getCharacterAttribute()
        {
            return (Constants.PlayerCharacterAttribute)BattleCorePlayerInterface_GetCharacterAttribute(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetPlayerName(int player_no);
        /// <summary>
        /// Returns "" rather than null when no name pointer comes back.
        /// </summary>
        public string getPlayerName()
        {
            IntPtr pname = BattleCorePlayerInterface_GetPlayerName(m_player_no);
            if (pname != System.IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(pname);
            }
            return "";
        }

        /// <summary>
        /// Public, static and bound by entry point, so any player's buff record can be queried
        /// without an instance. getBuffInfo calls it with this instance's player and copies the
        /// record into a cached object.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetBuffInfo")] 
        public static extern IntPtr getBuffInfo_cpp(int player_no, int index); 
        
        /// <summary>
        /// Static counterpart of getModelFlag that takes the player number explicitly.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetModelFlag")] 
        public static extern uint getModelFlag_cpp(int player_no);

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetWazaCardInfo(int player_no, int index);
        /// <summary>
        /// Reads one card record into a reused slot object and returns that object, so the same
        /// instance is refilled each time its index is read. Returns null when no slots exist yet
        /// and the native count is zero or less, or when the native record pointer is null. The
        /// native card count is queried on every call.
        /// </summary>
        public WazaCardInfo getWazaCardInfo(int index)
        {
            // The card slots are allocated from the card count and again whenever the count grows
            // past them.
            int waza_card_num = BattleCorePlayerInterface_GetWazaCardNum(m_player_no);
            if (m_waza_card_info == null || m_waza_card_info.Length < waza_card_num)
            {
                if (waza_card_num > 0)
                {
                    // Replacing the whole slot array means objects handed out earlier are no
                    // longer refilled by later calls.
                    m_waza_card_info = new WazaCardInfo[waza_card_num];
                    for (int i = 0; i < waza_card_num; ++i)
                    {
                        m_waza_card_info[i] = new WazaCardInfo();
                    }
                }
                else
                {
                    return null;
                }
            }

            IntPtr p_waza_card_info = BattleCorePlayerInterface_GetWazaCardInfo(m_player_no, index);
            if (p_waza_card_info == IntPtr.Zero)
            {
                return null;
            }

            WazaCardInfo waza_card_info = m_waza_card_info[index];
            // The object overload writes the native bytes into the existing class instance instead
            // of allocating a new one.
            Marshal.PtrToStructure(p_waza_card_info, waza_card_info);

            return waza_card_info;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetWazaCardNum(int player_no);
        /// <summary>
        /// Returns the same native count that getWazaCardInfo queries to size its slot array.
        /// </summary>
        public int getWazaCardNum()
        {
            return BattleCorePlayerInterface_GetWazaCardNum(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_SetCpuPlayerInputValid(int player_no, int isValid);
        /// <summary>
        /// Converts the flag to 1 or 0 for the native int parameter and discards the native return
        /// value.
        /// </summary>
        public void setCpuPlayerInputValid(bool isValid)
        {
            BattleCorePlayerInterface_SetCpuPlayerInputValid(m_player_no, isValid ? 1 : 0);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_ChangeAI(int player_no, int cpu_management_id, int action_set_id);
        /// <summary>
        /// Forwards both ids for this player; the native int result is ignored.
        /// </summary>
        public void ChangeAI(int cpu_management_id, int action_set_id)
        {
            BattleCorePlayerInterface_ChangeAI(m_player_no, cpu_management_id, action_set_id);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetModelVisible(int player_no);
        /// <summary>
        /// A nonzero native result means visible.
        /// </summary>
        public bool getModelVisible()
        {
            return BattleCorePlayerInterface_GetModelVisible(m_player_no) != 0;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetSpecialAttackPoint(int player_no);
        public int getSpecialAttackPoint()
        {
            return BattleCorePlayerInterface_GetSpecialAttackPoint(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetSpecialAttackPointMax(int player_no);
        public int getSpecialAttackPointMax()
        {
            return BattleCorePlayerInterface_GetSpecialAttackPointMax(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetComboNum(int player_no);
        public int getComboNum()
        {
            return BattleCorePlayerInterface_GetComboNum(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetChainNum(int player_no);
        public int getChainNum()
        {
            return BattleCorePlayerInterface_GetChainNum(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetWazaRushNum(int player_no);
        public int getWazaRushNum()
        {
            return BattleCorePlayerInterface_GetWazaRushNum(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetCharacterID(int player_no);
        public int getCharacterID()
        {
            return BattleCorePlayerInterface_GetCharacterID(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetWazaCardArray(int player_no, out int num);
        /// <summary>
        /// Builds a fresh array of newly created card objects on each call, unlike getWazaCardInfo,
        /// which refills cached ones. Each record is read at the current address, and the address
        /// then advances by Marshal.SizeOf(WazaCardInfo), which is 28 bytes. For example, record 2
        /// is read at byte offset 56 from the start.
        /// </summary>
        public WazaCardInfo[] getWazaCardArray()
        {
            int num;
            IntPtr p_waza_card_info = BattleCorePlayerInterface_GetWazaCardArray(m_player_no, out num);
            WazaCardInfo[] waza_card_info = new WazaCardInfo[num];
            if (p_waza_card_info == IntPtr.Zero)
            {
                return null;
            }

            for (int i = 0; i < num; ++i)
            {
                waza_card_info[i] = (WazaCardInfo)Marshal.PtrToStructure(p_waza_card_info, typeof(WazaCardInfo));
                // ToInt64 keeps the address arithmetic in 64 bits whatever the pointer size of the
                // process.
                p_waza_card_info = new IntPtr(p_waza_card_info.ToInt64() + Marshal.SizeOf(typeof(WazaCardInfo)));
            }

            return waza_card_info;
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetDamageArray(int player_no, out int num);
        /// <summary>
        /// Copies the native damage values into an int array. A null pointer or zero count yields
        /// the shared static empty array; a count of 1 refills the instance's one-element buffer;
        /// larger counts get a new array on each call. A single-value result is therefore the same
        /// array every time, and its value changes when the method runs again.
        /// </summary>
        public unsafe int[] getDamageArray()
        {
            int num;
            IntPtr p_damage = BattleCorePlayerInterface_GetDamageArray(m_player_no, out num);
            if (p_damage == IntPtr.Zero || num == 0)
            {
                return m_damage_zero_array;
            }

            int[] damage;
            if (num == 1)
            {
                damage = m_damage_array;
            }
            else
            {
                damage = new int[num];
            }

            // Pinning element 0 gives a writable pointer into the array. The loop consumes num as
            // it copies, so a count of 3 copies three ints.
            fixed (int* p_dest = &damage[0])
            {
                int* pp_src = (int*)p_damage.ToPointer();
                int* pp_dest = p_dest;
                while (num-- > 0)
                {
                    *pp_dest++ = *pp_src++;
                }
            }

            return damage;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_IsRage(int player_no);
        public bool isRage()
        {
            // A nonzero native result means true.
            return BattleCorePlayerInterface_IsRage(m_player_no) != 0;
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetEnemyDistance(int player_no);
        public float getEnemyDistance()
        {
            return BattleCorePlayerInterface_GetEnemyDistance(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern float BattleCorePlayerInterface_GetWallDistance(int player_no);
        public float getWallDistance()
        {
            return BattleCorePlayerInterface_GetWallDistance(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetFlagArray(int player_no, out int num);
        /// <summary>
        /// Reads one byte per flag from native memory and stores true for any nonzero byte, so
        /// bytes 0, 1 and 2 become false, true and true. A non-empty result is the instance's
        /// cached array, reused while the count stays the same. The empty result is a new
        /// zero-length array on each call.
        /// </summary>
        public unsafe bool[] getFlagArray()
        {
            int num;
            IntPtr p_flag = BattleCorePlayerInterface_GetFlagArray(m_player_no, out num);
            if (p_flag == IntPtr.Zero || num == 0)
            {
                return Enumerable.Empty<bool>().ToArray();
            }

            if (m_flag_array == null || m_flag_array.Length != num)
            {
                m_flag_array = new bool[num];
            }

            fixed (bool* p_dest = &m_flag_array[0])
            {
                // Reading the source as bytes takes each native flag as exactly one byte and turns
                // it into a proper true or false.
                byte* pp_src = (byte*)p_flag.ToPointer();
                bool* pp_dest = p_dest;
                while (num-- > 0)
                {
                    *pp_dest++ = *pp_src++ != 0;
                }
            }

            return m_flag_array;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetRecoveryFrame(int player_no);
        public int getRecoveryFrame()
        {
            return BattleCorePlayerInterface_GetRecoveryFrame(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetJuggleFrame(int player_no);
        public int getJuggleFrame()
        {
            return BattleCorePlayerInterface_GetJuggleFrame(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern void BattleCorePlayerInterface_GetFresnelColor(int player_no, out Color col);
        /// <summary>
        /// The native side writes the colour straight into the caller's out variable, so Color's
        /// layout has to match the native colour record.
        /// </summary>
        public void getFresnelColor(out Color col)
        {
            BattleCorePlayerInterface_GetFresnelColor(m_player_no, out col);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetHedronVisible(int player_no);
        public bool getHedronVisible()
        {
            // A nonzero native result means visible.
            return BattleCorePlayerInterface_GetHedronVisible(m_player_no) != 0;
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetWinRoundCount(int player_no);
        public int getWinRoundCount()
        {
            return BattleCorePlayerInterface_GetWinRoundCount(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetWinRoundCountMax(int player_no);
        public int getWinRoundCountMax()
        {
            return BattleCorePlayerInterface_GetWinRoundCountMax(m_player_no);
        }

        /// <summary>
        /// Rejects indices outside 0 to Constants.BUFF_NUM - 1 before touching the cache. Each
        /// index has one cached BuffInfo that every call for that index refills and returns, so a
        /// caller holding it sees later values. Returns null when the native record pointer is
        /// null, and the cached object then keeps its previous contents.
        /// </summary>
        public BuffInfo getBuffInfo(int index)
        {
            if (index < 0 || index >= Constants.BUFF_NUM)
                return null;

            if (m_buff_info == null)
            {
                m_buff_info = new BuffInfo[Constants.BUFF_NUM];
                for (int i = 0; i < Constants.BUFF_NUM; ++i )
                {
                    m_buff_info[i] = new BuffInfo();
                }
            }
            IntPtr p_buff_info = getBuffInfo_cpp(m_player_no, index);

            if (p_buff_info == IntPtr.Zero)
            {
                return null;
            }

            Marshal.PtrToStructure(p_buff_info, m_buff_info[index]);
            return m_buff_info[index];
        }

        /// <summary>
        /// Uses uint as its underlying type, the same type getModelFlag returns, so a member can be
        /// cast and masked against that result, as in flags &amp; (uint)ModelFlag.ShowTattoo.
        /// </summary>
        public enum ModelFlag : uint
        {
            ShowTattoo = 1,
        }
        /// <summary>
        /// Returns the native flag word unchanged.
        /// </summary>
        public uint getModelFlag()
        {
            return getModelFlag_cpp(m_player_no);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetMotheadName(int player_no);
        /// <summary>
        /// Converts the name pointer the native side reports for this player into an ANSI string.
        /// </summary>
        public string getMotheadName()
        {
            return Marshal.PtrToStringAnsi(BattleCorePlayerInterface_GetMotheadName(m_player_no));
        }

        /// <summary>
        /// These static exports take no player number, so their results do not depend on which
        /// instance calls them.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentAIGroupId")]
        public static extern int getCurrentAIGroupId();

        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentActionGroupId")]
        public static extern int getCurrentActionGroupId();

        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetCurrentCommandId")]
        public static extern int getCurrentCommandId();

        /// <summary>
        /// The bool return uses default marshalling: a 4-byte value where nonzero means true.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetActionPlaying")]
        public static extern bool getActionPlaying();

        /// <summary>
        /// Takes a card index but no player number.
        /// </summary>
        [DllImport("BattleCore", EntryPoint = "BattleCorePlayerInterface_GetWazaCardType")]
        public static extern int getWazaCardType(int cardIndex);

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetMotheadNameList(int player_no, out int num);
        /// <summary>
        /// The native side returns a pointer to num string pointers, and each one is read as an
        /// ANSI string into a new array. Returns null rather than an empty array when the list
        /// pointer is null or the count is zero.
        /// </summary>
        public unsafe string[] getMotheadNameList()
        {
            int num;
            IntPtr p_name = BattleCorePlayerInterface_GetMotheadNameList(m_player_no, out num);
            if (p_name == IntPtr.Zero || num == 0)
            {
                return null;
            }

            String[] names = new String[num];
            IntPtr* pp_name = (IntPtr*)p_name.ToPointer();
            for (int i = 0; i < num; ++i)
            {
                names[i] = Marshal.PtrToStringAnsi(*pp_name);
                // Advances by one pointer width, which is 4 or 8 bytes depending on the process.
                ++pp_name;
            }

            return names;
        }


        #region PlayerInfo

        /// <summary>
        /// Managed snapshot filled by getPlayerInfo. Native string pointers become strings, and
        /// counted native lists become managed arrays. The named-value arrays keep their names
        /// between calls while they are reused, so only their values are refreshed.
        /// </summary>
        public struct PlayerInfo
        {
            public struct FlagInfo
            {
                public string name;
                public bool value;
            };

            public struct IntInfo
            {
                public string name;
                public int value;
            };

            public struct FloatInfo
            {
                public string name;
                public float value;
            };

            public struct ModeInfo
            {
                public string name;
                public string value;
            };

            public struct MotHeadHistory
            {
                public string hdr_name;
                public int frame;
            };

            public Vector pos;
            public float dir;
            public string hdr_rscname;
            public string hdr_name;
            public float frame;
            public int frame_max;
            public int abs_frame;
            public string mot_name;
            public float mot_frame;
            public int mot_frame_max;
            public string hdr_reserve;
            public float life;
            public float life_max;
            public int combo_num;
            public int chain_num;
            public int wazarush_num;
            public int air_combo_num;
            /// <summary>
            /// Holds only the leading history entries that have a name, so it has at most 20
            /// entries.
            /// </summary>
            public MotHeadHistory[] hdr_history;
            /// <summary>
            /// This and the mode, int and float arrays below are reused by getPlayerInfo while all
            /// four native counts stay the same.
            /// </summary>
            public FlagInfo[] flag_info;
            public ModeInfo[] mode_info;
            public IntInfo[] int_info;
            public FloatInfo[] float_info;

            public string damage_adjust_str;
        };

        /// <summary>
        /// Native-layout mirror of PlayerInfo, used only as the out buffer of the native call.
        /// Strings are raw ANSI pointers, history is an inline block of 20 records, and the four
        /// named-value lists are separate pointers, each with its own count. Field order and types
        /// must match the native record for the marshaller to fill it correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PlayerInfo_internal
        {
            [StructLayout(LayoutKind.Sequential)]
            public struct FlagInfo
            {
                public IntPtr name;
                /// <summary>
                /// Marshalled as a 4-byte Win32 BOOL rather than a single byte.
                /// </summary>
                [MarshalAs(UnmanagedType.Bool)]
                public bool value;
            };
            [StructLayout(LayoutKind.Sequential)]
            public struct IntInfo
            {
                public IntPtr name;
                public int value;
            };

            [StructLayout(LayoutKind.Sequential)]
            public struct FloatInfo
            {
                public IntPtr name;
                public float value;
            };

            [StructLayout(LayoutKind.Sequential)]
            public struct ModeInfo
            {
                public IntPtr name;
                public IntPtr value;
            };

            [StructLayout(LayoutKind.Sequential)]
            public struct MotHeadHistory
            {
                public IntPtr hdr_name;
                public int frame;
            };

            public Vector pos;
            public float dir;
            public IntPtr hdr_rscname;
            public IntPtr hdr_name;
            public float frame;
            public int frame_max;
            public int abs_frame;
            public IntPtr mot_name;
            public float mot_frame;
            public int mot_frame_max;
            public IntPtr hdr_reserve;
            public float life;
            public float life_max;
            public int combo_num;
            public int chain_num;
            public int wazarush_num;
            public int air_combo_num;
            /// <summary>
            /// Inline fixed block of exactly 20 history records. An entry with a null name marks
            /// the end for getPlayerInfo.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public MotHeadHistory[] hdr_history;
            /// <summary>
            /// Element counts for the four list pointers below; getPlayerInfo walks each pointer
            /// exactly that many records.
            /// </summary>
            public int flag_info_num;
            public int mode_info_num;
            public int int_info_num;
            public int float_info_num;
            public IntPtr flag_info;
            public IntPtr mode_info;
            public IntPtr int_info;
            public IntPtr float_info;
            public IntPtr damage_adjust_str;
        };

        [DllImport("BattleCore")]
        private static extern int BattleCorePlayerInterface_GetPlayerInfo(int player_no, out PlayerInfo_internal outbuf);
        /// <summary>
        /// Fills the caller's PlayerInfo from one native call and returns true. When the native
        /// call returns 0, it resets the struct to its default value and returns false. Null string
        /// pointers become "". The named-value arrays are reallocated only when a count changes,
        /// and names already present are not read again. Reuse therefore assumes the native lists
        /// keep the same order between calls.
        /// </summary>
        public unsafe bool getPlayerInfo(ref PlayerInfo info)
        {
            PlayerInfo_internal pinfo;
            if (BattleCorePlayerInterface_GetPlayerInfo(m_player_no, out pinfo) != 0)
            {
                info.pos = pinfo.pos;
                info.dir = pinfo.dir;
                info.hdr_rscname = pinfo.hdr_rscname != IntPtr.Zero ? Marshal.PtrToStringAnsi(pinfo.hdr_rscname) : "";
                info.hdr_name = pinfo.hdr_name != IntPtr.Zero ? Marshal.PtrToStringAnsi(pinfo.hdr_name) : "";
                info.frame = pinfo.frame;
                info.frame_max = pinfo.frame_max;
                info.abs_frame = pinfo.abs_frame;
                info.mot_name = pinfo.mot_name != IntPtr.Zero ? Marshal.PtrToStringAnsi(pinfo.mot_name) : "";
                info.mot_frame = pinfo.mot_frame;
                info.mot_frame_max = pinfo.mot_frame_max;
                info.hdr_reserve = pinfo.hdr_reserve != IntPtr.Zero ? Marshal.PtrToStringAnsi(pinfo.hdr_reserve) : "";
                info.life = pinfo.life;
                info.life_max = pinfo.life_max;
                info.combo_num = pinfo.combo_num;
                info.chain_num = pinfo.chain_num;
                info.wazarush_num = pinfo.wazarush_num;
                info.air_combo_num = pinfo.air_combo_num;
                info.damage_adjust_str = pinfo.damage_adjust_str != IntPtr.Zero ? Marshal.PtrToStringAnsi(pinfo.damage_adjust_str) : "";
                {
                    // hdr_history
                    int hdr_history_num = 0;
                    // Counts entries up to the first null name. For example, names in entries 0 to
                    // 4 and a null in entry 5 give 5 entries, whatever follows.
                    for (int i = 0; i < pinfo.hdr_history.Length; ++i)
                    {
                        if (pinfo.hdr_history[i].hdr_name == IntPtr.Zero)
                        {
                            break;
                        }
                        ++hdr_history_num;
                    }
                    // A new history array is built on every call, unlike the named-value arrays.
                    info.hdr_history = new PlayerInfo.MotHeadHistory[hdr_history_num];
                    for (int i = 0; i < hdr_history_num; ++i)
                    {
                        info.hdr_history[i].hdr_name = Marshal.PtrToStringAnsi(pinfo.hdr_history[i].hdr_name);
                        info.hdr_history[i].frame = pinfo.hdr_history[i].frame;
                    }
                }

                // The four arrays are rebuilt together when any of their counts changes.
                if (info.flag_info == null || info.flag_info.Length != pinfo.flag_info_num
                    || info.mode_info.Length != pinfo.mode_info_num || info.int_info.Length != pinfo.int_info_num
                    || info.float_info.Length != pinfo.float_info_num)
                {
                    // New arrays start with null names, so the loops below read every name afresh
                    // after a count change.
                    info.flag_info = new PlayerInfo.FlagInfo[pinfo.flag_info_num];
                    info.mode_info = new PlayerInfo.ModeInfo[pinfo.mode_info_num];
                    info.int_info = new PlayerInfo.IntInfo[pinfo.int_info_num];
                    info.float_info = new PlayerInfo.FloatInfo[pinfo.float_info_num];
                }

                {
                    // flag_info
                    PlayerInfo_internal.FlagInfo* finfo = (PlayerInfo_internal.FlagInfo*)pinfo.flag_info.ToPointer();
                    // A null list pointer skips the list and leaves the existing managed entries
                    // as they were.
                    if (finfo != null)
                    {
                        for (int i = 0; i < pinfo.flag_info_num; ++i)
                        {
                            // Names are converted only for empty slots, so a reused array keeps
                            // its earlier names. A native name that converts to "" is read again
                            // on the next call.
                            if (string.IsNullOrEmpty(info.flag_info[i].name))
                            {
                                info.flag_info[i].name = finfo->name != IntPtr.Zero ? Marshal.PtrToStringAnsi(finfo->name) : "";
                            }
                            info.flag_info[i].value = finfo->value;
                            ++finfo;
                        }
                    }
                }

                {
                    // mode_info
                    PlayerInfo_internal.ModeInfo* minfo = (PlayerInfo_internal.ModeInfo*)pinfo.mode_info.ToPointer();
                    if (minfo != null)
                    {
                        for (int i = 0; i < pinfo.mode_info_num; ++i)
                        {
                            if (string.IsNullOrEmpty(info.mode_info[i].name))
                            {
                                info.mode_info[i].name = minfo->name != IntPtr.Zero ? Marshal.PtrToStringAnsi(minfo->name) : "";
                            }
                            // Mode values are strings and are converted on every call, unlike the
                            // cached names.
                            info.mode_info[i].value = minfo->value != IntPtr.Zero ? Marshal.PtrToStringAnsi(minfo->value) : "";
                            ++minfo;
                        }
                    }
                }


                {
                    // int_info
                    PlayerInfo_internal.IntInfo* iinfo = (PlayerInfo_internal.IntInfo*)pinfo.int_info.ToPointer();
                    if (iinfo != null)
                    {
                        for (int i = 0; i < pinfo.int_info_num; ++i)
                        {
                            if (string.IsNullOrEmpty(info.int_info[i].name))
                            {
                                info.int_info[i].name = iinfo->name != IntPtr.Zero ? Marshal.PtrToStringAnsi(iinfo->name) : "";
                            }
                            info.int_info[i].value = iinfo->value;
                            ++iinfo;
                        }
                    }
                }
                {
                    // float_info
                    PlayerInfo_internal.FloatInfo* finfo = (PlayerInfo_internal.FloatInfo*)pinfo.float_info.ToPointer();
                    if (finfo != null)
                    {
                        for (int i = 0; i < pinfo.float_info_num; ++i)
                        {
                            if (string.IsNullOrEmpty(info.float_info[i].name))
                            {
                                info.float_info[i].name = finfo->name != IntPtr.Zero ? Marshal.PtrToStringAnsi(finfo->name) : "";
                            }
                            info.float_info[i].value = finfo->value;
                            ++finfo;
                        }
                    }
                }

                return true;
            }

            // Overwrites the caller's struct, dropping its arrays, so the next successful call
            // rebuilds all of them.
            info = new PlayerInfo();
            return false;
        }
        #endregion

        /// <summary>
        /// Copied by raw pointer from native memory, so its default sequential layout has to match
        /// the native record byte for byte. It holds two Int16 fields, two short enums, an Int32
        /// and ten floats: 52 bytes in all.
        /// </summary>
        public struct HitObjectInfo
        {
            /// <summary>
            /// Backed by short so the field takes 2 bytes in the copied layout; ATTR_MAX comes out
            /// as 9.
            /// </summary>
            public enum AttrType : short
            {
                ATTR_ATTACK_HIT = 0,             ///< 攻撃判定
                ATTR_YARARE_HIT,                 ///< 投げ判定
                ATTR_BODY_HIT,                   ///< あたり判定
                ATTR_SHOWCASE_HIT,               ///< 展示専用判定
                ATTR_GROUND_HIT,                 ///< 地面
                ATTR_WALL_HIT,                   ///< 壁
                ATTR_ENERGY_HIT,                 ///< 攻撃判定(エネルギーで作られた)
                ATTR_ATTACK_YARARE_HIT,          ///< 投げを含んだ攻撃判定
                ATTR_SHOT_WALL_HIT,              ///< 飛翔体が壁に当たった際に使われる判定
                ATTR_MAX ///< 判定要素最大数
            };

            /// <summary>
            /// Also backed by short. ST_REQUEST_DELETE follows ST_MAX, so its value of 10 lies
            /// outside the shape range ST_MAX counts, which is 9.
            /// </summary>
            public enum HitType : short
            {
                ST_BASE = 0,                   ///< 基底型
                ST_SPHERE,                     ///< 球判定
                ST_CYLINDER_ALIGNED_Y,         ///< Y軸に平行な円柱判定
                ST_SOFTCYLINDER_ALINED_Y,      ///< Y軸に平行, 押し合いのみ発生する、ソフトな円柱判定
                ST_AABB,                       ///< 軸に平行な直方体判定
                ST_OBB,                        ///< 一般な直方体判定（ただし現在のところは直交直方体しか想定していない）
                ST_INFINITE_PLANE,             ///< 無限平面(衝突すると永遠に逸れる)
                ST_INV_ELLIPSE_PILLAR,         ///< 内側に行くほど細くなっていく楕円柱
                ST_CAPSULE,                    ///< カプセル
                ST_MAX, ///< 判定の幾何形状型最大数
                ST_REQUEST_DELETE
            };

            public Int16 group_no;         ///< グループ番号
            public Int16 index_no;         ///< グループ内番号
            public AttrType attr;          ///< 属性(どういう用途に使う判定か？攻撃？食らい？)
            public HitType type;           ///< 判定の形状(球？箱？)
            public Int32 parent;           ///< どのボーンの判定か(親ボーンを取り出す？)
            public float offset_x;         ///< 親の位置からのオフセット
            public float offset_y;
            public float offset_z;
            public float len_x;
            public float len_y;
            public float len_z;
            public float radius;
            public float radius_min;       ///< 楕円形の時に, 楕円の一番短い部分の半径. Aは形状によって意味が異なる.
            public float rate;             ///< 地表からどのくらい離れているかの割合
            public float height;           ///< どのくらいの高さに位置するか
        }
        /// player_noのCharacterに対する当たり判定情報を infobufに書く
        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetHitObjectInfo(int player_no, out int num);
        /// <summary>
        /// Copies num records into the caller's buffer. The buffer is reallocated unless its length
        /// equals the count exactly, so on success its length is the record count. On a null
        /// pointer or zero count it sets the buffer to null and returns false.
        /// </summary>
        public unsafe bool getHitObjectInfo(ref HitObjectInfo[] infobuf)
        {
            int num;
            IntPtr pHitObject = BattleCorePlayerInterface_GetHitObjectInfo(m_player_no, out num);
            if (pHitObject == IntPtr.Zero || num == 0)
            {
                infobuf = null;
                return false;
            }

            if (infobuf == null || infobuf.Length != num)
            {
                infobuf = new HitObjectInfo[num];
            }

            HitObjectInfo* hitobject = (HitObjectInfo*)pHitObject.ToPointer();
            // Pinning keeps the destination array in place during the raw element copy.
            fixed (HitObjectInfo* src = infobuf)
            {
                HitObjectInfo* dest = src;
                for (int i = 0; i < num; ++i)
                {
                    *dest++ = *hitobject++;
                }
            }

            return true;
        }

        /// player_noのCharacterに対する当たり判定情報を 入れ替える(入れ替えたら再計算をかける)
        [DllImport("BattleCore")]
        private static extern void BattleCorePlayerInterface_SetHitObjectInfo(int player_no, [In] HitObjectInfo hitobj);
        /// <summary>
        /// The ref parameter is passed on by value, so the native side receives a copy and the
        /// caller's struct is not changed.
        /// </summary>
        public void setHitObjectInfo(ref HitObjectInfo info)
        {
            BattleCorePlayerInterface_SetHitObjectInfo(m_player_no, info);
        }

        [DllImport("BattleCore")]
        private static extern IntPtr BattleCorePlayerInterface_GetKeyDumpData(int player_no);
        /// <summary>
        /// Returns the native dump text as an ANSI string, or "" for a null pointer.
        /// </summary>
        public String getKeyDumpData()
        {
            IntPtr pDump = BattleCorePlayerInterface_GetKeyDumpData(m_player_no);
            if (pDump != System.IntPtr.Zero)
            {
                return Marshal.PtrToStringAnsi(pDump);
            }
            return "";
        }
    };
}
