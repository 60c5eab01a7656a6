using System;

namespace ZalviDor.BattleCore
{
	namespace DebugInput
	{
		/// <summary>
		/// デバッグ入力コマンド定義
		/// </summary>

		[FlagsAttribute]
		public enum KeyValueEnum : uint {
			/// <summary>
			/// Each key is one bit, so a frame's state is the OR of every key held. The remaining
			/// bits are still free for new keys.
			/// </summary>
			KEY_UP		= 0x00000001,	// 方向キー上
			KEY_DOWN	= 0x00000002,	// 方向キー下
			KEY_LEFT	= 0x00000004,	// 方向キー左
			KEY_RIGHT	= 0x00000008,	// 方向キー右

			KEY_DECIDE	= 0x00000010,	// 決定
			KEY_CANCEL	= 0x00000020,	// キャンセル

			KEY_MONITOR	= 0x00000040,	// モニター表示ボタン
			KEY_PAUSE	= 0x00000080,	// ポーズ
			KEY_STEP	= 0x00000100,	// ステップ

			/// <summary>
			/// The nine numbered buttons take consecutive bits. Adding a tenth should use
			/// 0x00040000.
			/// </summary>
			KEY_BUTTON1 = 0x00000200,	// ユーザーポジションボタン１
			KEY_BUTTON2 = 0x00000400,	// ユーザーポジションボタン２
			KEY_BUTTON3 = 0x00000800,	// ユーザーポジションボタン３
			KEY_BUTTON4 = 0x00001000,	// ユーザーポジションボタン４
			KEY_BUTTON5 = 0x00002000,	// ユーザーポジションボタン５
			KEY_BUTTON6 = 0x00004000,	// ユーザーポジションボタン６
			KEY_BUTTON7 = 0x00008000,	// ユーザーポジションボタン７
			KEY_BUTTON8 = 0x00010000,	// ユーザーポジションボタン８
			KEY_BUTTON9 = 0x00020000,	// ユーザーポジションボタン９
		};

	}
}
