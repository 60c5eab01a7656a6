using System;
using System.Runtime.InteropServices;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
    public class GameTests
    {
        private delegate void RenderEvent(int event_id);

        private static void SetUpCpuAI()
        {
            GameInfoInterface.CpuAI_SetupCommandDB(new[] { new GameInfoInterface.CommandData { id = 501, command = 8, waza_type = 2 } }, 1);
            GameInfoInterface.CpuAI_SetupAcitonDB(new[]
            {
                new GameInfoInterface.ActionData { id = 1, action_set_id = 10, action_group_id = 7, having_command_id = 500 },
                new GameInfoInterface.ActionData { id = 2, action_set_id = 20, action_group_id = 8, having_command_id = 501 },
                new GameInfoInterface.ActionData { id = 3, action_set_id = 20, action_group_id = 9, having_command_id = 502 },
            }, 3);
            GameInfoInterface.CpuAI_SetupCpuAIManagementDB(new[]
            {
                new GameInfoInterface.CpuAIManagementData { id = 1, cpu_management_group_id = 100 },
                new GameInfoInterface.CpuAIManagementData { id = 2, cpu_management_group_id = 200 },
            }, 2);
            GameInfoInterface.CpuAI_SetupCharacterDB(new[] { new GameInfoInterface.CpuAICharacterData { id = 1, character_id = 1007, near_distance = 1 } }, 1);
            var info = new GameInfoInterface.CpuAIInfo { distance = 2.5f, counter_card_delay_min = 3, counter_card_delay_max = 9, counter_right_back_percent = 40 };
            GameInfoInterface.CpuAI_SetupCpuAIInfo(ref info);
        }

        [Fact]
        public void ChangeAILooksUpTheTablesThatWereSetUp()
        {
            using (var ext = new RecordingInterface())
            {
                ext.SetFuncs(true);
                SetUpCpuAI();
                Assert.Equal(new[]
                {
                    "OutputTTY CpuAI_SetupCommandDB: 1 rows",
                    "OutputTTY CpuAI_SetupActionDB: 3 rows",
                    "OutputTTY CpuAI_SetupCpuAIManagementDB: 2 rows",
                    "OutputTTY CpuAI_SetupCharacterDB: 1 rows",
                    "OutputTTY CpuAI_SetupCpuAIInfo: distance 2.5, counter card delay 3-9, counter right back 40%",
                }, ext.Calls);
            }
            Engine.Set(0, "card", "101 0 4 2 0 1 0  102 0 4 3 0 1 0");
            Engine.Set(1, "card", "301 0 4 6 0 1 0  302 0 4 9 0 1 0");
            var cpu = new BattleCorePlayerInterface(1);
            cpu.setCpuPlayerInputValid(true);
            cpu.ChangeAI(2, 20);

            Assert.Equal(200, BattleCorePlayerInterface.getCurrentAIGroupId());
            Assert.Equal(8, BattleCorePlayerInterface.getCurrentActionGroupId());
            Assert.Equal(501, BattleCorePlayerInterface.getCurrentCommandId());
            Assert.True(BattleCorePlayerInterface.getActionPlaying());
            Assert.Equal(9, BattleCorePlayerInterface.getWazaCardType(1));
        }

        [Fact]
        public void ActionPlaysOnlyForAKnownActionSetWhileTheCpuInputIsValid()
        {
            SetUpCpuAI();
            var cpu = new BattleCorePlayerInterface(0);
            cpu.setCpuPlayerInputValid(false);
            cpu.ChangeAI(1, 10);
            Assert.Equal(7, BattleCorePlayerInterface.getCurrentActionGroupId());
            Assert.False(BattleCorePlayerInterface.getActionPlaying());

            cpu.setCpuPlayerInputValid(true);
            cpu.ChangeAI(3, 30);
            Assert.Equal(new[] { -1, -1, -1 }, new[] { BattleCorePlayerInterface.getCurrentAIGroupId(),
                BattleCorePlayerInterface.getCurrentActionGroupId(), BattleCorePlayerInterface.getCurrentCommandId() });
            Assert.False(BattleCorePlayerInterface.getActionPlaying());
        }

        [Fact]
        public void GameStateReadsWhatTheEngineHolds()
        {
            Engine.Set(-1, "battle_time", "12.5");
            Engine.Set(-1, "paused", "1");
            Engine.Set(-1, "can_pause", "1");
            Engine.Set(-1, "winner", "1");
            Engine.Set(-1, "round", "3");
            Engine.Set(-1, "play_log", "10 7 5 2 1 3 2");
            GameInfoInterface.SetGameSpeed(1.5f);

            Assert.Equal(new object[] { 12.5f, 1.5f, 1, 1, 1, 3 }, new object[] { GameInfoInterface.GetBattleTime(), GameInfoInterface.GetGameSpeed(),
                GameInfoInterface.IsGamePaused(), GameInfoInterface.CanGamePause(), GameInfoInterface.GetWinnerPlayerNo(), GameInfoInterface.GetRoundNo() });
            GameInfoInterface.GetGamePlayLog(out GamePlayLog log);
            Assert.Equal(new uint[] { 10, 7, 5, 2, 1, 3, 2 }, new[] { log.attack_count, log.hit_count, log.max_combo, log.guard_count,
                log.throw_count, log.max_chain, log.max_waza_rush });
            GameInfoInterface.SetGameSpeed(1.0f);
            Engine.Set(-1, "paused", "0");
        }

        [Fact]
        public void GLStringsAreReadableBetweenConstructAndDestruct()
        {
            Engine.Set(-1, "gl_vendor", "StubVendor");
            Engine.Set(-1, "gl_renderer", "StubRenderer");
            Engine.Set(-1, "gl_version", "OpenGL_ES_3.0");
            Engine.Set(-1, "gl_extensions", "GL_OES_depth24");
            var render = Marshal.GetDelegateForFunctionPointer<RenderEvent>(GameInfoInterface.GLES_RegisterEventFunc());
            Assert.Equal(IntPtr.Zero, GameInfoInterface.GLES_GetVendor());

            render((int)GameInfoInterface.GLES_EventID.Construct);
            Assert.Equal(new[] { "StubVendor", "StubRenderer", "OpenGL_ES_3.0", "GL_OES_depth24" }, Array.ConvertAll(new[]
            {
                GameInfoInterface.GLES_GetVendor(), GameInfoInterface.GLES_GetRenderer(), GameInfoInterface.GLES_GetVersion(), GameInfoInterface.GLES_GetExtensions(),
            }, Marshal.PtrToStringAnsi));

            render((int)GameInfoInterface.GLES_EventID.Destruct);
            Assert.Equal(IntPtr.Zero, GameInfoInterface.GLES_GetRenderer());
        }
    }
}
