/*
 * Holds battle-core identifiers and plain data types. ResourceType exposes resource type codes as
 * uint fields. Some are literal constants in the 0x10000000 and 0x40000000 ranges. Others are
 * static readonly values that the nested MakeFourCC.Calc packs from up to four characters when
 * ResourceType is first initialized. The enums give rules, modes, sub-rule bits, debug colors and
 * debug flags, and the structs are field-only containers whose default instances have every field
 * zero.
 */
using System;

namespace ZalviDor.BattleCore
{
	/// <summary>
	/// Has no instance members, only uint codes. The const members are compiled into the code that
	/// uses them and can serve as switch case labels. The static readonly members are not
	/// constants, so they cannot be case labels and must be compared some other way.
	/// </summary>
	public class ResourceType
	{
		/// <summary>
		/// Private and nested, so only ResourceType's own field initializers can call it.
		/// </summary>
		private class MakeFourCC
		{
			/// <summary>
			/// Packs the first four characters of instr into a uint, with the first character in
			/// the high byte. A shorter string is padded with zero low bytes: "SB" puts 'S' 0x53 in
			/// bits 24-31 and 'B' 0x42 in bits 16-23, giving 0x53420000. Characters past the fourth
			/// are ignored, and a null instr throws when instr.Length is read.
			/// </summary>
			public static uint Calc( string instr )
			{
				uint r = 0;
				for( int i = 0; i < 4; ++i )
				{
					// The shift runs on every pass, even when no character is left, so each
					// character keeps a fixed byte position: for "SB" the last two passes only
					// shift, moving 0x5342 up to 0x53420000.
					r <<= 8;
					if( instr.Length > i )
					{
						// The byte cast limits each character to one byte, so adding it cannot
						// carry into the byte above.
						r += (byte)instr[i];
					}
				}
				return r;
			}
		}

		// ----------------------
		//	ダウンロード対象外に追加しました
		// ----------------------
		public const uint DR_RESOURCE_TYPE_MODEL                  = 0x10000000;
		/// <summary>
		/// Literal codes in this block share the 0x10000000 prefix and count up in the low bits,
		/// skipping values such as 0x10000003, 0x10000004 and 0x10000007.
		/// </summary>
		public const uint DR_RESOURCE_TYPE_TEXTURE                = 0x10000001;
		public const uint DR_RESOURCE_TYPE_SHADER                 = 0x10000002;
		public const uint DR_RESOURCE_TYPE_HIT                    = 0x10000005;
		public const uint DR_RESOURCE_TYPE_NAVI                   = 0x10000006;
		public const uint DR_RESOURCE_TYPE_EFFECT                 = 0x10000008u;
        public const uint DR_RESOURCE_TYPE_EFFECT_TEXTURE = 0x10000009u;
        public const uint DR_RESOURCE_TYPE_XTAL = 0x1000000au;
        public const uint DR_RESOURCE_TYPE_FONT = 0x1000000bu;
        public const uint DR_RESOURCE_TYPE_VAG = 0x1000000cu;
        public const uint DR_RESOURCE_TYPE_LUMEN = 0x1000000du;
        public const uint DR_RESOURCE_TYPE_RPC = 0x1000000eu;
        public const uint DR_RESOURCE_TYPE_LUA = 0x1000000fu;
        public const uint DR_RESOURCE_TYPE_SOUND_CONFIG = 0x10000010u;
        public const uint DR_RESOURCE_TYPE_SOUND_BANK = 0x10000011u;
        public const uint DR_RESOURCE_TYPE_IGC_CURVE = 0x10000012u;
        public const uint DR_RESOURCE_TYPE_MODEL_BLEND_TARGET = 0x10000015u;
        public const uint DR_RESOURCE_TYPE_BULLET = 0x10000016u;
        public const uint DR_RESOURCE_TYPE_BONE_OFFSET = 0x10000017u;
        public const uint DR_RESOURCE_TYPE_EFFECT_SHADER = 0x10000018u;
        public const uint DR_RESOURCE_TYPE_MATERIAL = 0x10000019u;
        public const uint DR_RESOURCE_TYPE_EFFECT_MODEL = 0x1000001au;
        public const uint DR_RESOURCE_TYPE_LMA = 0x1000001bu;
        

        /// <summary>
        /// These are computed during type initialization rather than at compile time. Every FourCC
        /// string in this class starts with an uppercase letter or '#', so its top byte is 0x23 or
        /// in 0x41-0x59. That can never equal the 0x10 or 0x40 top byte of the literal codes.
        /// </summary>
        public static readonly uint DR_RESOURCE_TYPE_VBN                    = MakeFourCC.Calc("VBN");
		public static readonly uint DR_RESOURCE_TYPE_OMO                    = MakeFourCC.Calc("OMO");
		public static readonly uint DR_RESOURCE_TYPE_NHB                    = MakeFourCC.Calc("NHB");
		public static readonly uint DR_RESOURCE_TYPE_SB                     = MakeFourCC.Calc("SB");
		public static readonly uint DR_RESOURCE_TYPE_RESOURCE_LIST          = MakeFourCC.Calc("DRL");
		public static readonly uint DR_RESOURCE_TYPE_RESOURCE_PACK          = MakeFourCC.Calc("DRP");
		// ----------------------
		//	ダウンロード対象外に追加しました
		// ----------------------

		public const uint RESOURCE_TYPE_BIN                       = 0x40000000;
		// ----------------------
		//	正式フォーマットが上がるまで一時的に「MHD」の４CCを設定しとく
		// ----------------------
		public static readonly uint RESOURCE_TYPE_CHARAMOTHEAD              = MakeFourCC.Calc("MHD");
		public const uint RESOURCE_TYPE_CHARAMOTHEADDEBUG         = 0x40000002;
		public static readonly uint RESOURCE_TYPE_PLAYERYARARE              = MakeFourCC.Calc("YRD");
		/// <summary>
		/// Four characters fill all four bytes, so unlike the three-character codes no zero byte is
		/// left at the bottom.
		/// </summary>
		public static readonly uint RESOURCE_TYPE_PLAYERYARAREDEBUG         = MakeFourCC.Calc("YRDD");
		public static readonly uint RESOURCE_TYPE_SWINGBONEIGNORE           = MakeFourCC.Calc("SBI");
		public const uint RESOURCE_TYPE_SWINGBONEGROUPING         = 0x40000006;
		public const uint RESOURCE_TYPE_IK_SOLVER                 = 0x40000007;
		public static readonly uint RESOURCE_TYPE_HUMAN_HIT_DATA            = MakeFourCC.Calc("HHD");
		public static readonly uint RESOURCE_TYPE_PLAYERATTACK              = MakeFourCC.Calc("ATD");
		public static readonly uint RESOURCE_TYPE_PLAYERATTACKHIT           = MakeFourCC.Calc("ATH");
		public static readonly uint RESOURCE_TYPE_CPU_AI_ACTION             = MakeFourCC.Calc("ACT");
		public static readonly uint RESOURCE_TYPE_CPU_AI_COMMAND            = MakeFourCC.Calc("COM");
		public static readonly uint RESOURCE_TYPE_CPU_AI_CONDITION          = MakeFourCC.Calc("AIC");
		public static readonly uint RESOURCE_TYPE_CPU_AI_ACTION_CONDITION   = MakeFourCC.Calc("ACC");
		public static readonly uint RESOURCE_TYPE_CPU_AI_MANAGEMENT         = MakeFourCC.Calc("MGR");
		public static readonly uint RESOURCE_TYPE_CPU_AI_AI                 = MakeFourCC.Calc("AIA");
		public const uint RESOURCE_TYPE_PLAYEREYE                 = 0x4000000B;
		public const uint RESOURCE_TYPE_EXANIMATION_UVANIM        = 0x4000000C;
		public const uint RESOURCE_TYPE_ENERGY_GENERATE           = 0x4000000D;
		public const uint RESOURCE_TYPE_PLAYER_CHARACTER_WAZA     = 0x4000000E;
		public const uint RESOURCE_TYPE_WAZA_SET                  = 0x4000000F;
		public const uint RESOURCE_TYPE_TEXT_CPU_HEADER           = 0x40000010;
		public const uint RESOURCE_TYPE_ITEM_DATA                 = 0x40000011;
		public const uint RESOURCE_TYPE_TEXT_HEADER_ANALYSIS      = 0x40000012;
		public const uint RESOURCE_TYPE_TEXT_COMMAND_LIST         = 0x40000013;
		public const uint RESOURCE_TYPE_TEXT_PHASE_TABLE_LIST     = 0x40000014;
		public const uint RESOURCE_TYPE_TEXT_CPU_PARAMETER        = 0x40000015;
		public const uint RESOURCE_TYPE_JSON                      = 0x40000016;
		// ----------------------
		//	ＰＶに表情アニメーションを追加しました
		// ----------------------
		public const uint RESOURCE_TYPE_FACIAL_ANIMATION          = 0x40000017;
		public const uint RESOURCE_TYPE_PLAYER_BASE_PARAMETER     = 0x40000018;
		public const uint RESOURCE_TYPE_ATTACK_EFFECT_TABLE       = 0x40000019;
		public const uint RESOURCE_TYPE_KEY_COMMAND               = 0x4000001A;
		public const uint RESOURCE_TYPE_TEXT_CUT_SCENE            = 0x4000001B;
		/// <summary>
		/// Declaration order is not numeric order here: 0x40000052 and 0x40000053 appear before
		/// 0x4000001F.
		/// </summary>
		public const uint RESOURCE_TYPE_BINARY_TUTORIAL_SCRIPT    = 0x40000052;
		public const uint RESOURCE_TYPE_TEXT_TUTORIAL_SCRIPT      = 0x40000053;
		public const uint RESOURCE_TYPE_EVENT_LIST                = 0x4000001F;
		public const uint RESOURCE_TYPE_FONT                      = 0x40000020;
		public const uint RESOURCE_TYPE_TEXT                      = 0x40000021;
		public const uint RESOURCE_TYPE_BINARY_PHASE_TABLE_LIST   = 0x40000022;
		public const uint RESOURCE_TYPE_BINARY_CPU_PARAMETER      = 0x40000023;
		public const uint RESOURCE_TYPE_BINARY_CPU_HEADER         = 0x40000024;
		public const uint RESOURCE_TYPE_BINARY_HEADER_ANALYSIS    = 0x40000025;
		public const uint RESOURCE_TYPE_BINARY_COMMAND_LIST       = 0x40000026;
		public const uint RESOURCE_TYPE_BINARY_CUT_SCENE          = 0x40000027;
		public const uint RESOURCE_TYPE_TEXT_CUT_SCENE_STAGE_PARAMETER	= 0x40000028;
		public const uint RESOURCE_TYPE_BINARY_CUT_SCENE_STAGE_PARAMETER = 0x40000029;
		public static readonly uint RESOURCE_TYPE_BUFF_TABLE                = MakeFourCC.Calc("BFTB");
		//	追加
		public const uint RESOURCE_TYPE_SOUND_HASH_MAP            = 0x4000002D;
		public const uint RESOURCE_TYPE_CHARACTER_PARTS           = 0x4000002E;
		public const uint RESOURCE_TYPE_TEXT_LABEL_TABLE          = 0x4000002F;
		public static readonly uint RESOURCE_TYPE_GAME_PARAMETER            = MakeFourCC.Calc("GPRD");
		public const uint RESOURCE_TYPE_MISSION_DATA              = 0x40000033;
		public const uint RESOURCE_TYPE_NAVIBATTLEWORDS_DATA      = 0x40000034;
		public const uint RESOURCE_TYPE_NAVI_CHEER_DATA           = 0x40000035;
		public const uint RESOURCE_TYPE_PLAYER_RANK_TABLE_DATA    = 0x40000036;
		public const uint RESOURCE_TYPE_SHOGO_PRESET              = 0x40000037;
		public const uint RESOURCE_TYPE_GROWPOINT_DATA            = 0x40000038;
		//	カメラシーケンス
		public const uint RESOURCE_TYPE_TEXT_CAMERA_PARAM         = 0x40000041;
		public static readonly uint RESOURCE_TYPE_BINARY_CAMERA_PARAM       = MakeFourCC.Calc("CPRM");
		public const uint RESOURCE_TYPE_CAMERA_SEQUENCE           = 0x40000042;
		public const uint RESOURCE_TYPE_CAMERA_CORRECT            = 0x40000043;

		//	プレハブシステム追加
		public const uint RESOURCE_TYPE_AUTOMATION_SCRIPT         = 0x40000051;
		public const uint RESOURCE_TYPE_STAGE_RING_DATA           = 0x40000060;
		public const uint RESOURCE_TYPE_FIELD_SET                 = 0x40000061;
		public const uint RESOURCE_TYPE_FIELD_SET_LIST            = 0x40000062;
		public static readonly uint RESOURCE_TYPE_BINARY_EVENT_LIST         = MakeFourCC.Calc( "ESQ" );
		public const uint RESOURCE_TYPE_ENERGY_DATA               = 0x40000070;
		public const uint RESOURCE_TYPE_ENERGY_POP_CONDITION_DATA = 0x40000071;
		//	追加
		public const uint RESOURCE_TYPE_SOUND_HASH_MAP_BINARY     = 0x40000080;
		public const uint RESOURCE_TYPE_ENV_SOUND_POSITION_DATA   = 0x40000081;
		//	レンダリングコントロール追加
		public const uint RESOURCE_TYPE_RENDERING_COLOR_GRADING   = 0x40000090;
		public const uint RESOURCE_TYPE_MARKER                    = 0x400000A0;
		//	スウィングコントローラー追加
		public const uint RESOURCE_TYPE_SWING_BONE_RATE_DATA      = 0x400000B0;

		//	追加
		public const uint RESOURCE_TYPE_MODEL_INFO_DATA           = 0x400000C0;

		// NPC情報のフォーマットを追加
		public const uint RESOURCE_TYPE_TEXT_NPC 	             = 0x400000D0;
		public const uint RESOURCE_TYPE_BINARY_NPC	             = 0x400000D1;

		// アバター情報のフォーマットを追加
		public const uint RESOURCE_TYPE_TEXT_AVATAR_INTRODUCTION 	     = 0x400000E0;
		public const uint RESOURCE_TYPE_BINARY_AVATAR_INTRODUCTION	     = 0x400000E1;
		
	    // アバター報酬のフォーマットを追加
		public const uint RESOURCE_TYPE_REWARD_MASTER_DATA = 0x400000F0;

		// 実績のフォーマットを追加
		public const uint RESOURCE_TYPE_ACHIEVEMENT_DATA = 0x40000100;


		public const uint RESOURCE_TYPE_TEXT_COMMAND_ANALYZE         = 0x40000110;
        public const uint RESOURCE_TYPE_BINARY_COMMAND_ANALYZE       = 0x40000111;
		
		/// <summary>
		/// '#' is 0x23, so these two codes share the top byte 0x23 and differ only in their lower
		/// three bytes.
		/// </summary>
		public static readonly uint RESOURCE_TYPE_STAGE                     = MakeFourCC.Calc("#STG");
		public static readonly uint RESOURCE_TYPE_VOICE                     = MakeFourCC.Calc("#VOI");
		public static readonly uint RESOURCE_TYPE_CID_DATA                  = MakeFourCC.Calc("CID");
	};

	/// <summary>
	/// Because Default is -1, the following members take the implicit values 0, 1 and 2 in
	/// declaration order.
	/// </summary>
	public enum GameMainRule{
		Default = -1,//gameMode内で分岐させたくないときや、GameModeが複数にまたがるときにつかう
		Normal_CPU,
		Normal_LocalVS,
		Live_until_time_limit,
	}

	/// <summary>
	/// A default instance starts all seven unsigned counters at zero.
	/// </summary>
	public struct GamePlayLog{
		public uint attack_count;
		public uint hit_count;
		public uint max_combo;
		public uint guard_count;
		public uint throw_count;
		public uint max_chain;
		public uint max_waza_rush;
	}

	/// <summary>
	/// GAMEMODE_IDLE has the same value as GAMEMODE_UNDEFINED, -1, so the two cannot be separate
	/// case labels in one switch, and -1 formats as one of the two names. From GAMEMODE_SINGLE = 0
	/// the members count up, which makes GAMEMODE_LOCAL_2P equal to 6.
	/// </summary>
	public enum GameMode{
		GAMEMODE_UNDEFINED = -1,
		GAMEMODE_IDLE = GAMEMODE_UNDEFINED,
		GAMEMODE_SINGLE = 0,
		GAMEMODE_VIEWER,
		GAMEMODE_BLUETOOTH,
		GAMEMODE_TUTORIAL,
		GAMEMODE_INITIALIZE,
		GAMEMODE_MOTIONVIEWER,
		GAMEMODE_LOCAL_2P,
	};

		/// <summary>
		/// メインルールのバリエーションを決定する
		/// </summary>
	public enum GameSubRule:uint {
		/// <summary>
		/// Members are single bits combined with bitwise OR, for example TurboMode | QuickCoolDown
		/// is 0x20 | 0x80 = 0xA0. The enum has no Flags attribute, so ToString prints such a
		/// combination as the number 160.
		/// </summary>
		None = 0x00000000,
		InfiniteWaza = 0x1,		// 無限わざモード
		SlotMachine = 0x2,		// スロットマシンモード
		HiddenWaza = 0x4,		// ホワイトブレードを出さない
		SetDeckOrder = 0x8,		// わざデッキの順番を決める
		Juggle = 0x10,			// 技で相手をすくい上げられる
		TurboMode = 0x20,		// 高速モード
		AirborneMode = 0x40,	// 空中戦モード
		QuickCoolDown = 0x80,	// わざ回復をはやく
		/// <summary>
		/// An alias of AirborneMode, so testing either name checks the same 0x40 bit.
		/// </summary>
		AirbombMode = AirborneMode,
	};

	/// <summary>
	/// 色を表す型が複数定義されているので定義しておく
	/// </summary>
	public struct Color {
		/// <summary>
		/// The channels are floats with no range enforced here, and a default Color has alpha 0.
		/// </summary>
		public float r;
		public float g;
		public float b;
		public float a;
	};

	/// <summary>
	/// クォータニオンを表す型
	/// </summary>
	public struct Quaternion {
		/// <summary>
		/// A default Quaternion is all zeros, which is not the identity rotation; the identity
		/// needs w = 1.
		/// </summary>
		public float x;
		public float y;
		public float z;
		public float w;
	};

	/// <summary>
	/// 3次元の位置、回転、スケールを表現する
	/// </summary>
	public struct Transform {
		public Vector pos;
		public Quaternion rot;
		public Vector scale;
	};

	/// <summary>
	/// デバッグ色。内部的には０がα、１が青、２が緑、３が赤
	/// </summary>
	[Flags]
	public enum DebugColor:uint {
		/// <summary>
		/// As a uint, each value holds alpha in bits 24-31, blue in 16-23, green in 8-15 and red in
		/// 0-7, and every member has alpha 0xFF. Mixed colors are ORs of primaries: COLOR_MAGENTA
		/// 0xFFFF00FF is COLOR_RED 0xFF0000FF | COLOR_BLUE 0xFFFF0000.
		/// </summary>
		COLOR_BLACK		= 0xFF000000,
		COLOR_BLUE		= 0xFFFF0000,
		COLOR_RED		= 0xFF0000FF,
		COLOR_MAGENTA	= 0xFFFF00FF,
		COLOR_GREEN		= 0xFF00FF00,
		COLOR_CYAN		= 0xFFFFFF00,
		COLOR_YELLOW	= 0xFF00FFFF,
		COLOR_WHITE		= 0xFFFFFFFF,
	};

	/// <summary>
	/// デバッグフラグ
	/// </summary>
	[Flags]
	public enum DebugFlag :uint{
		/// <summary>
		/// NONE is zero, so HasFlag(NONE) returns true for every value. To test PRESEN_LOCK, use a
		/// bitwise AND against its 0x1 bit.
		/// </summary>
		NONE			= 0x00000000,
		PRESEN_LOCK		= 0x00000001,	//プレゼン用にデバッグを変更しにくくする
	};
}
