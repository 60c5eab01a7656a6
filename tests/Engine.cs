using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Xunit;

// The engine stand-in keeps one state for the whole process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalviDor.BattleCore.Tests
{
    /// <summary>
    /// The host's part of the engine stand-in.
    /// </summary>
    internal static class Engine
    {
        [DllImport("BattleCore")]
        private static extern int BattleCoreStub_Set(int player_no, string field, string values);
        [DllImport("BattleCore", EntryPoint = "BattleCoreStub_Frame")]
        public static extern void Frame();

        public static void Set(int player_no, string field, string values)
        {
            Assert.Equal(1, BattleCoreStub_Set(player_no, field, values));
        }

        /// <summary>
        /// Sets each "field values" line.
        /// </summary>
        public static void SetEach(int player_no, string[] lines)
        {
            foreach (string line in lines)
            {
                int space = line.IndexOf(' ');
                Set(player_no, line[..space], line[(space + 1)..]);
            }
        }
    }

    /// <summary>
    /// Records each engine callback as a line; LoadResource hands over the bytes of Resources.
    /// </summary>
    internal class RecordingInterface : BattleCoreExtInterfaceCSharp
    {
        public readonly List<string> Calls = new List<string>();
        public readonly Dictionary<string, byte[]> Resources = new Dictionary<string, byte[]>();
        public uint DebugInput;
        private readonly HashSet<IntPtr> m_loaded = new HashSet<IntPtr>();

        private static string Text(Vector v)
        {
            return $"({v.x} {v.y} {v.z})";
        }

        protected override void OutputTTY(string str) { Calls.Add("OutputTTY " + str); }
        protected override void FreeMemory(IntPtr p)
        {
            Calls.Add("FreeMemory " + (m_loaded.Remove(p) ? "loaded" : "unknown"));
            Marshal.FreeHGlobal(p);
        }
        protected override bool LoadResource(int type, string name, int priority, out IntPtr memptr, out uint size)
        {
            Calls.Add($"LoadResource {type:X} {name} {priority}");
            memptr = IntPtr.Zero;
            size = 0;
            if (!Resources.TryGetValue(name, out byte[] bytes))
                return false;
            memptr = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, memptr, bytes.Length);
            m_loaded.Add(memptr);
            size = (uint)bytes.Length;
            return true;
        }
        protected override void ReleaseResource(int handle) { Calls.Add("ReleaseResource " + handle); }
        protected override void DisplayDebugStringOneTime(float time, DebugColor color, string str) { Calls.Add($"DisplayDebugStringOneTime {color} {str}"); }
        protected override void DisplayDebugString(float x, float y, DebugColor color, string str) { Calls.Add($"DisplayDebugString {str}"); }
        protected override uint GetPlayerInput(int player_no) { Calls.Add("GetPlayerInput"); return 0; }
        protected override void DrawDebugLine(ref Vector p0, ref Vector p1, DebugColor color) { Calls.Add($"DrawDebugLine {Text(p0)} {Text(p1)}"); }
        protected override void DrawDebugSphere(ref Vector center, ref Vector scale, DebugColor color) { Calls.Add($"DrawDebugSphere {Text(center)} {Text(scale)} {color}"); }
        protected override void DrawDebugCylinder(ref Vector center, ref Vector scale, DebugColor color) { Calls.Add($"DrawDebugCylinder {Text(center)} {Text(scale)}"); }
        protected override void DrawDebugBox(ref Transform center, DebugColor color) { Calls.Add($"DrawDebugBox {Text(center.pos)} {Text(center.scale)} {color}"); }
        protected override void DrawDebugCapsule(ref Transform center, float height, DebugColor color) { Calls.Add($"DrawDebugCapsule {Text(center.pos)} {height}"); }
        protected override uint GetDebugInput(int index) { Calls.Add("GetDebugInput " + index); return DebugInput; }
        protected override void RequestEvent(string id, int request_player_no, IntPtr data, uint data_size, uint type, uint attribute)
        {
            Calls.Add($"RequestEvent {id} {request_player_no} {Marshal.PtrToStringAnsi(data, (int)data_size)} {type} {attribute}");
        }
        protected override void ExecBeforeProc() { Calls.Add("ExecBeforeProc"); }
        protected override void ExecAfterProc() { Calls.Add("ExecAfterProc"); }
    }
}
