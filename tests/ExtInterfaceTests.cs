using System;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
    public class ExtInterfaceTests
    {
        [Fact]
        public void FrameCallsTheOverriddenHandlers()
        {
            using (var ext = new RecordingInterface())
            {
                ext.SetFuncs(true);
                Engine.Set(0, "name", "Alpha");
                Engine.Set(0, "life", "80");
                Engine.Set(0, "pos", "1 0 0 1");
                // group index attr type parent offset(3) len(3) radius radius_min rate height
                Engine.Set(0, "hit", "0 0 0 1 0 0 1 0 0 0 0 0.5 0 0 0  0 1 2 5 0 0 0 0 1 2 3 0 0 0 0");
                Engine.Set(1, "name", "Beta");
                Engine.Set(1, "life", "60");
                Engine.Set(1, "pos", "3 0 0 1");
                Engine.Set(1, "hit", "1 0 2 2 0 0 0 0 0 0 0 0.4 0 0 1.5  1 1 2 8 0 0 1 0 0 0 0 0.3 0 0 2");
                Engine.Frame();
                Assert.Equal(new[]
                {
                    "ExecBeforeProc",
                    "GetDebugInput 0",
                    "DrawDebugSphere (1 1 0) (0.5 0.5 0.5) COLOR_RED",
                    "DrawDebugBox (1 0 0) (1 2 3) COLOR_BLUE",
                    "DrawDebugCylinder (3 0 0) (0.4 1.5 0.4)",
                    "DrawDebugCapsule (3 1 0) 2",
                    "DrawDebugLine (1 0 0) (3 0 0)",
                    "DisplayDebugString Alpha life 80",
                    "DisplayDebugString Beta life 60",
                    "ExecAfterProc",
                }, ext.Calls);
                Engine.Set(0, "hit", "");
                Engine.Set(1, "hit", "");
            }
        }

        [Fact]
        public void PauseKeyTogglesThePauseOnlyWhileTheGameCanPause()
        {
            using (var ext = new RecordingInterface())
            {
                ext.SetFuncs(true);
                Engine.Set(-1, "battle_time", "0");
                Engine.Set(-1, "paused", "0");
                Engine.Set(-1, "can_pause", "0");
                GameInfoInterface.SetGameSpeed(2.0f);
                ext.DebugInput = (uint)DebugInput.KeyValueEnum.KEY_PAUSE;
                Engine.Frame();
                Assert.Equal(0, GameInfoInterface.IsGamePaused());
                Assert.Equal(2.0f / 60, GameInfoInterface.GetBattleTime(), 5);

                Engine.Set(-1, "can_pause", "1");
                Engine.Frame();
                Assert.Equal(1, GameInfoInterface.IsGamePaused());
                ext.DebugInput = (uint)DebugInput.KeyValueEnum.KEY_STEP;
                Engine.Frame();
                Assert.Equal(1, GameInfoInterface.IsGamePaused());
                Assert.Equal(2.0f / 60, GameInfoInterface.GetBattleTime(), 5);

                ext.DebugInput = (uint)DebugInput.KeyValueEnum.KEY_PAUSE;
                Engine.Frame();
                Assert.Equal(0, GameInfoInterface.IsGamePaused());
                Assert.Equal(4.0f / 60, GameInfoInterface.GetBattleTime(), 5);
                GameInfoInterface.SetGameSpeed(1.0f);
            }
        }

        [Fact]
        public void FrameMakesTheLoadsReleasesAndEventsPutIn()
        {
            using (var ext = new RecordingInterface())
            {
                ext.SetFuncs(false);
                ext.Resources["stage.bin"] = new byte[] { 1, 2, 3 };
                Engine.Set(-1, "load", "0x40000021 stage.bin 2  0x40000016 missing.json 1");
                Engine.Set(-1, "release", "7");
                Engine.Set(-1, "event", "hit_spark 1 3 4 sparks");
                Engine.Frame();
                Engine.Frame();
                string[] kinds = { "LoadResource", "FreeMemory", "OutputTTY", "DisplayDebugStringOneTime", "ReleaseResource", "RequestEvent" };
                Assert.Equal(new[]
                {
                    "LoadResource 40000021 stage.bin 2",
                    "FreeMemory loaded",
                    "OutputTTY loaded stage.bin (3 bytes)",
                    "LoadResource 40000016 missing.json 1",
                    "DisplayDebugStringOneTime COLOR_RED LoadResource failed: missing.json",
                    "ReleaseResource 7",
                    "RequestEvent hit_spark 1 sparks 3 4",
                }, ext.Calls.FindAll(call => Array.Exists(kinds, kind => call.StartsWith(kind + " "))));
                Assert.DoesNotContain("GetPlayerInput", ext.Calls);
            }
        }

        [Fact]
        public void NothingIsCalledAfterDispose()
        {
            var ext = new RecordingInterface();
            ext.SetFuncs(true);
            ext.Dispose();
            Engine.Set(-1, "load", "1 stage.bin 0");
            Engine.Set(-1, "event", "hit_spark 0 0 0 sparks");
            Engine.Frame();
            Assert.Empty(ext.Calls);
        }
    }
}
