using System;

namespace ZalviDor.BattleCore
{
	namespace CharacterInput
	{
		/// <summary>
		/// トレジャートレックの入力コマンド定義
		/// </summary>
		[FlagsAttribute]
		public enum KeyValueEnum : uint {
			/// <summary>
			/// Each key is one bit, so a full input state is the OR of the keys that are held.
			/// </summary>
			KEY_8		= 0x00000001,	// 入力
			KEY_2		= 0x00000002,	// 入力
			KEY_4		= 0x00000004,	// 入力
			KEY_6		= 0x00000008,	// 入力

			KEY_LT		= 0x00000010,	// 入力
			KEY_RT		= 0x00000020,	// 入力

			KEY_R8		= 0x00000040,	// 入力判定
			KEY_R2		= 0x00000080,	// 入力判定
			KEY_R4		= 0x00000100,	// 入力判定
			KEY_R6		= 0x00000200,	// 入力判定
			KEY_RU		= 0x00000400,	// 入力判定
			KEY_RM		= 0x00000800,	// 入力判定
			KEY_RD		= 0x00001000,	// 入力判定
			KEY_G		= 0x00002000,	// 入力判定
			KEY_GU		= 0x00004000,	// 入力判定
			KEY_GD		= 0x00008000,	// 入力判定
			KEY_S1		= 0x00010000,	// 入力判定
			KEY_S2		= 0x00020000,	// 入力判定
			KEY_S3		= 0x00040000,	// 入力判定
			KEY_S4		= 0x00080000,	// 入力判定
			KEY_S5		= 0x00100000,	// 入力判定
			KEY_SP		= 0x00200000,	// 入力判定
			KEY_CH		= 0x00400000,	// 入力判定
			KEY_FW		= 0x00800000,	// 入力判定
			KEY_BW		= 0x01000000,	// 入力判定
			KEY_FO		= 0x02000000,	// 入力判定
			KEY_BO		= 0x04000000,	// 入力判定
			KEY_LO		= 0x08000000,	// 入力判定
			KEY_RO		= 0x10000000,	// 入力判定

			/// <summary>
			/// Diagonals are the OR of two directions. Testing with HasFlag(KEY_1) needs both bits
			/// to be set.
			/// </summary>
			KEY_1		= KEY_2 | KEY_4,	// 入力判定
			KEY_3		= KEY_2 | KEY_6,	// 入力判定
			KEY_7		= KEY_8 | KEY_4,	// 入力判定
			KEY_9		= KEY_8 | KEY_6,	// 入力判定
			/// <summary>
			/// A zero value means HasFlag(KEY_5) is always true. Compare against zero to find
			/// neutral.
			/// </summary>
			KEY_5		= 0x00000000,	// 入力判定（デフォルト値なのでなにもたてないときはこれも立っている）

			/// <summary>
			/// This mask covers FO, BO, LO and RO.
			/// </summary>
			KEYMASK_DIR		= 0x1E000000,
			/// <summary>
			/// This mask combines KEY_8 and KEY_2 with FO and BO.
			/// </summary>
			KEYMASK_UPDOWN	= 0x06000003,
			/// <summary>
			/// This mask covers the four directions plus FW and BW.
			/// </summary>
			KEYMASK_LEVER	= 0x0180000F,
			/// <summary>
			/// This mask spans bits 0x10 to 0x400000, so it includes LT and RT but not the lever or
			/// FO, BO, LO and RO.
			/// </summary>
			KEYMASK_BUTTON	= 0x007FFFF0,
		};
	}
}
