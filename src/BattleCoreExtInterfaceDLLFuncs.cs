namespace ZalviDor.BattleCore
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The engine's external interface: the callback types that BattleCoreExtInterfaceCSharp builds
    /// from its handlers, and the entry points that start, stop and register them.
    /// </summary>
    internal class BattleCoreExtInterfaceDLLFuncs
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void OutputTTYDelegate(string str);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FreeResourceMemoryDelegate(IntPtr p);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool LoadResourceDelegate(int type, string name, int priority, out IntPtr memptr, out uint size);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ReleaseResourceDelegate(int handle);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetPlayerInputDelegate(int player_no);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DrawLineDelegate(ref Vector p0, ref Vector p1, DebugColor color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DrawSphereDelegate(ref Vector center, ref Vector scale, DebugColor color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DrawCylinderDelegate(ref Vector center, ref Vector scale, DebugColor color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DrawBoxDelegate(ref Transform center, DebugColor color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DrawCapsuleDelegate(ref Transform center, float height, DebugColor color);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ExecBeforeFrameProcDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ExecAfterFrameProcDelegate();
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DisplayDebugStringOneTimeDelegate(float time, DebugColor color, string str);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void DisplayDebugStringDelegate(float x, float y, DebugColor color, string str);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint GetDebugInputDelegate(int index);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void ReqeustEventDelegate(string id, int request_player_no, IntPtr data, uint data_size, uint type, uint attribute);

        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_StartExtInterface")]
        public static extern void StartExtInterface(bool call_loadresource_in_mainthread);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_StopExtInterface")]
        public static extern void StopExtInterface();
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetOutputTTYFunc")]
        public static extern void SetOutputTTYFunc(OutputTTYDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetFreeResourceMemoryFunc")]
        public static extern void SetFreeResourceMemoryFunc(FreeResourceMemoryDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetLoadResourceFunc")]
        public static extern void SetLoadResourceFunc(LoadResourceDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetReleaseResourceFunc")]
        public static extern void SetReleaseResourceFunc(ReleaseResourceDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetGetPlayerInputFunc")]
        public static extern void SetGetPlayerInputFunc(GetPlayerInputDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDrawDebugLineFunc")]
        public static extern void SetDrawDebugLineFunc(DrawLineDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDrawDebugSphereFunc")]
        public static extern void SetDrawDebugSphereFunc(DrawSphereDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDrawDebugCylinderFunc")]
        public static extern void SetDrawDebugCylinderFunc(DrawCylinderDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDrawDebugBoxFunc")]
        public static extern void SetDrawDebugBoxFunc(DrawBoxDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDrawDebugCapsuleFunc")]
        public static extern void SetDrawDebugCapsuleFunc(DrawCapsuleDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetExecBeforeFrameProc")]
        public static extern void SetExecBeforeFrameProc(ExecBeforeFrameProcDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetExecAfterFrameProc")]
        public static extern void SetExecAfterFrameProc(ExecAfterFrameProcDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDisplayDebugStringOneTimeFunc")]
        public static extern void SetDisplayDebugStringOneTimeFunc(DisplayDebugStringOneTimeDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetDisplayDebugStringFunc")]
        public static extern void SetDisplayDebugStringFunc(DisplayDebugStringDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetGetDebugInputFunc")]
        public static extern void SetGetDebugInputFunc(GetDebugInputDelegate func);
        [DllImport("BattleCore", EntryPoint = "BattleCoreExtInterface_SetRequestEventFunc")]
        public static extern void SetRequestEventFunc(ReqeustEventDelegate func);
    }
}
