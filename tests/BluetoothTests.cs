using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace ZalviDor.BattleCore.Tests
{
    public class BluetoothTests
    {
        private static readonly List<string> s_received = new List<string>();
        // Kept in static fields, since the engine keeps calling them after a test ends.
        private static readonly GameInfoInterface.onErrorDialogShownDelegate s_onError = code => s_received.Add("error " + code);
        private static readonly GameInfoInterface.onInvitationReceivedDelegate s_onInvitation = (name, size) => s_received.Add("invitation " + Marshal.PtrToStringAnsi(name, size));
        private static readonly GameInfoInterface.onRematchDialogShownDelegate s_onRematch = () => s_received.Add("rematch");
        private static readonly GameInfoInterface.onMenuFightClickedDelegate s_onMenuFight = () => s_received.Add("menu fight");
        private static readonly GameInfoInterface.onPrefighterInfoReceivedDelegate s_onPrefighter = info => s_received.Add(
            $"prefighter {info.m_chara_id} {info.m_chara_rarity} {info.m_attribute} {info.m_power} {info.m_life} {info.m_level} {string.Join(",", info.waza_type)}");

        private static void StartSession(string display_name)
        {
            GameInfoInterface.SetDelegate_OnErrorDialogShown(s_onError);
            GameInfoInterface.SetDelegate_OnInvitationReceived(s_onInvitation);
            GameInfoInterface.SetDelegate_OnRematchDialogShownDelegate(s_onRematch);
            GameInfoInterface.SetDelegate_OnMenuFightClickedDelegate(s_onMenuFight);
            GameInfoInterface.SetDelegate_OnPrefighterInfoReceivedDelegate(s_onPrefighter);
            s_received.Clear();
            GameInfoInterface.Bluetooth_Initialize();
            IntPtr name = Marshal.StringToHGlobalAnsi(display_name);
            GameInfoInterface.Bluetooth_SetDisplayName(name, display_name.Length);
            Marshal.FreeHGlobal(name);
            GameInfoInterface.Bluetooth_Search();
        }

        private static string DebugString()
        {
            IntPtr text = GameInfoInterface.Bluetooth_GetDebugString(0, out int size);
            return Marshal.PtrToStringAnsi(text, size);
        }

        [Fact]
        public void LoopbackSessionRunsFromInvitationToCleanup()
        {
            using (var ext = new RecordingInterface())
            {
                ext.SetFuncs(true);
                StartSession("RinPhone");
                IntPtr version = Marshal.StringToHGlobalAnsi("1.2.0");
                GameInfoInterface.Bluetooth_SetVersion(version);
                Marshal.FreeHGlobal(version);
                GameInfoInterface.Bluetooth_SetDelayFrame(4);
                GameInfoInterface.Bluetooth_SetMaxReservedFrames(8);
                GameInfoInterface.Bluetooth_SetRoomIndex(2);
                Engine.Set(-1, "stage_id", "12");

                GameInfoInterface.Bluetooth_GetChildDeviceList();
                Assert.Equal(1, GameInfoInterface.Bluetooth_GetDeviceInfoNum());
                IntPtr device = GameInfoInterface.Bluetooth_GetDeviceInfo(0, out int size);
                Assert.Equal("RinPhone", Marshal.PtrToStringAnsi(device, size));
                GameInfoInterface.Bluetooth_SendInvitationToChild(0);
                GameInfoInterface.Bluetooth_AcceptInvitation();
                Assert.Equal(new[] { 1, 1 }, new[] { GameInfoInterface.Bluetooth_IsConnected(), GameInfoInterface.Bluetooth_CheckAuth() });
                Assert.Equal(1, GameInfoInterface.Bluetooth_StopBrowsing());

                GameInfoInterface.Bluetooth_SendUserCheckPacket();
                Assert.Equal(1, GameInfoInterface.Bluetooth_CheckUser());
                GameInfoInterface.Bluetooth_ResetUserCheck();
                Assert.Equal(0, GameInfoInterface.Bluetooth_CheckUser());

                byte[] sent = Encoding.ASCII.GetBytes("frame 120: 6A");
                GCHandle pinned = GCHandle.Alloc(sent, GCHandleType.Pinned);
                GameInfoInterface.Bluetooth_SendPacket(pinned.AddrOfPinnedObject(), sent.Length);
                pinned.Free();
                GameInfoInterface.Bluetooth_Update();
                IntPtr packet = GameInfoInterface.Bluetooth_GetPacket(out int result, out size);
                var received = new byte[size];
                Marshal.Copy(packet, received, 0, size);
                Assert.Equal(1, result);
                Assert.Equal(sent, received);

                GameInfoInterface.Bluetooth_SendPrefighterInfo(1007, 5, 4, 1.5f, 100f, 42, new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
                GameInfoInterface.Bluetooth_SendMenuFightClickPacket(0);
                GameInfoInterface.Bluetooth_SendRematch(1);
                Assert.Equal(1, GameInfoInterface.Bluetooth_IsRematch());
                GameInfoInterface.Bluetooth_OnRematchEndClicked();
                Assert.Equal(0, GameInfoInterface.Bluetooth_IsRematch());

                GameInfoInterface.Bluetooth_Disconnect();
                Assert.Equal(0, GameInfoInterface.Bluetooth_IsConnected());
                Assert.Equal("delay 4, reserved frames 8, room 2, error 1", DebugString());
                GameInfoInterface.Bluetooth_OnErrorDialogClicked();
                Assert.EndsWith("error 0", DebugString());
                Assert.Equal(12, GameInfoInterface.Bluetooth_GetStageId());
                GameInfoInterface.Bluetooth_Cleanup();

                Assert.Equal(new[] { "invitation RinPhone", "prefighter 1007 5 4 1.5 100 42 1,2,3,4,5,6,7,8,9", "menu fight", "rematch", "error 1" }, s_received);
                Assert.Equal(new[] { "OutputTTY Bluetooth_Initialize", "OutputTTY Bluetooth_SetVersion: 1.2.0", "OutputTTY Bluetooth_Cleanup" }, ext.Calls);
            }
        }

        [Fact]
        public void DeniedOrCancelledInvitationLeavesItUnconnected()
        {
            StartSession("GaiPhone");
            GameInfoInterface.Bluetooth_SendInvitationToChild(0);
            GameInfoInterface.Bluetooth_DenayInvitation();
            GameInfoInterface.Bluetooth_AcceptInvitation();
            Assert.Equal(0, GameInfoInterface.Bluetooth_IsConnected());

            GameInfoInterface.Bluetooth_SendInvitationToChild(0);
            GameInfoInterface.Bluetooth_Cancel();
            GameInfoInterface.Bluetooth_AcceptInvitation();
            Assert.Equal(0, GameInfoInterface.Bluetooth_IsConnected());
            Assert.Equal(new[] { "invitation GaiPhone", "invitation GaiPhone" }, s_received);
        }

        [Fact]
        public void GetPacketGivesNothingUntilASentPacketIsUpdated()
        {
            StartSession("RinPhone");
            Assert.Equal(IntPtr.Zero, GameInfoInterface.Bluetooth_GetPacket(out int result, out int size));
            Assert.Equal(new[] { 0, 0 }, new[] { result, size });

            GCHandle pinned = GCHandle.Alloc(new byte[] { 7 }, GCHandleType.Pinned);
            GameInfoInterface.Bluetooth_SendPacket(pinned.AddrOfPinnedObject(), 1);
            pinned.Free();
            Assert.Equal(IntPtr.Zero, GameInfoInterface.Bluetooth_GetPacket(out result, out size));
            GameInfoInterface.Bluetooth_Update();
            Assert.NotEqual(IntPtr.Zero, GameInfoInterface.Bluetooth_GetPacket(out result, out size));
            Assert.Equal(IntPtr.Zero, GameInfoInterface.Bluetooth_GetPacket(out result, out size));
        }
    }
}
