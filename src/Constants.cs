/*
 * Holds shared numeric limits and enumerations for the battle core, as compile-time constants and
 * int-backed enums whose values follow declaration order.
 */
namespace ZalviDor.BattleCore
{
    public class Constants
    {
        /// <summary>
        /// Const values are copied into calling assemblies when they are compiled, so changing one
        /// requires recompiling those callers.
        /// </summary>
        public const int CARD_MAX = 9; 	//3(SS)+3(OD)+3(AO)
        public const int BUFF_NUM = 4;
        public const int ITEM_SOCKET_MAX = 17; // item6(6)+kihon3+jyanpu3+weapon5

        /// <summary>
        /// MAX is 7, one past REGENERATION at 6, so it equals the number of members before it, NONE
        /// included.
        /// </summary>
        public enum BuffType : int
        {
            NONE = 0,
            HP_STEAL,	//	吸血
            DAMAGE,		//攻撃力
            POWER_UP,	//操作攻撃力変化
            DEFENSE_UP,	//防御
            RECOVERY,	//自動回復
            REGENERATION,	//SP自動回復
            MAX,
        };

        /// <summary>
        /// キャラ属性
        /// </summary>
        public enum PlayerCharacterAttribute : int{
            NONE,
            EARTH,
            WATER,
            LIGHTNING,
            FIRE,
            DARKNESS,
            LIGHT,
        };
		
		/// <summary>
		/// キャラフラグ
		/// </summary>
		public enum PlayerCharacterFlag : int {
			/// <summary>
			/// The values start implicitly at 0 (FREEZE 0, AIR 1, LAND 2), so inserting or
			/// reordering a member shifts every later value.
			/// </summary>
			FREEZE,
			AIR,
			LAND,
			DOWN,
			KAOMUKE,
			FALL,
			AIM,
			FRICTION,
			WYARARE,
			SYARARE,
			AYARARE,
			GYARARE,
			TYARARE,
			THROW,
			TYARARE_NEXT,
			USE_THROW_NULL,
			GUARD_ENABLE,
			AUTOGUARD,
			EXCLUSIVE,
			BACKSTEP,
			STAND,
			MOVE_FORWARD,
			MOVE_BACKWARD,
			ATTACK_TAP_SHORT,
			ATTACK_TAP_LONG,
			ATTACK_HOLD_HOLD,
			ATTACK_HOLD_DASH,
			ATTACK_HOLD_ATTACK,
			ATTACK_CARD_LAUNCHER,
			ATTACK_CARD_STRIKE,
			ATTACK_CARD_BREAK,
			ATTACK_CARD_STUN,
			ATTACK_CARD_THROW,
			ATTACK_WEAPON_SWORD,
			ATTACK_WEAPON_SHOOT,
			ATTACK_SPECIAL,
			ATTACK_CARD_SPECIAL,
			ATTACK_CARD_REVERSAL,
			ATTACK_CARD_STANCE,
		}

        public enum WinningInfo : int
        {
            /// <summary>
            /// The values are Normal 0, Perfect 1 and Great 2.
            /// </summary>
            Normal = 0,
            Perfect,
            Great,
        };
    }
}
