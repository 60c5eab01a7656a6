/*
 * Connects a native battle core to managed callbacks. The constructor wraps each overridable
 * handler in a delegate, holds it with a GCHandle, and files it under its DelegateType. SetFuncs
 * starts the external interface and passes each stored delegate to its matching registration call.
 * Dispose stops the interface and frees the handles. Subclasses override the protected virtual
 * handlers, whose base versions do nothing or return zero or default values. The expected order of
 * calls is constructor, then SetFuncs, then Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviDor.BattleCore {
	public class BattleCoreExtInterfaceCSharp : IDisposable{
	/// <summary>
	/// Keys into m_delegate_objs. The implicit values run from 0 to 15 in declaration order, one
	/// for each callback that the constructor registers.
	/// </summary>
	public enum DelegateType : int{
		TYPE_OUTPUTTTY = 0,
		TYPE_FREEMEMORY,
		TYPE_LOADRESOURCE,
		TYPE_RELEASERESOURCE,
		TYPE_GETPLAYERINPUT,//未使用予約
		TYPE_DRAWDEBUGLINE,
		TYPE_DRAWDEBUGSPHERE,
		TYPE_DRAWDEBUGCYLINDER,
		TYPE_DRAWDEBUGBOX,
		TYPE_DRAWDEBUGCAPSULE,
		TYPE_EXECBEFORE,
		TYPE_EXECAFTER,
		TYPE_DISPLAYDEBUGSTRINGONETIME,
		TYPE_DISPLAYDEBUGSTRING,
		TYPE_GETDEBUGINPUT,
		TYPE_REQUESTEVENT,
	};

	//解放してないメモリがないかの確認用
	private class HandleContainer : IDisposable {
		/// <summary>
		/// GCHandle.Alloc with the default handle type keeps the delegate reachable by the garbage
		/// collector until Free is called, even when no other managed reference to it exists.
		/// </summary>
		public HandleContainer(Delegate delegate_obj) {
			m_handle = GCHandle.Alloc(delegate_obj);
		}

		/// <summary>
		/// Runs only if Dispose was never called, and still releases the handle so the delegate
		/// does not stay rooted.
		/// </summary>
		~HandleContainer() {
			Dispose(false);
		}

		public void Dispose() { 
		    Dispose(true);
		    GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The m_disposed flag turns repeated calls into no-ops. The IsAllocated check skips Free
		/// on a handle that is already released. The disposing argument is not consulted, because
		/// freeing a handle is allowed on the finalizer path too.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!m_disposed) {
				if(m_handle.IsAllocated) {
					m_handle.Free();
				}
				m_disposed = true;
			}
		}

		/// <summary>
		/// Reads the delegate back through Target, which throws InvalidOperationException once the
		/// handle has been freed by Dispose.
		/// </summary>
		public Delegate GetDelegate() {
			return (Delegate)m_handle.Target;
		}

		private bool m_disposed;
		private GCHandle m_handle;
	}

	/// <summary>
	/// Each handler is bound to this instance, so an override in a derived class is the method the
	/// delegate invokes. Dictionary.Add throws ArgumentException on a repeated key, so each of the
	/// 16 DelegateType values gets exactly one entry here.
	/// </summary>
	public BattleCoreExtInterfaceCSharp() {
		m_delegate_objs.Add(DelegateType.TYPE_OUTPUTTTY, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.OutputTTYDelegate(this.OutputTTY)));
		m_delegate_objs.Add(DelegateType.TYPE_FREEMEMORY, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.FreeResourceMemoryDelegate(this.FreeMemory)));
		m_delegate_objs.Add(DelegateType.TYPE_LOADRESOURCE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.LoadResourceDelegate(this.LoadResource)));
		m_delegate_objs.Add(DelegateType.TYPE_RELEASERESOURCE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.ReleaseResourceDelegate(this.ReleaseResource)));
		m_delegate_objs.Add(DelegateType.TYPE_GETPLAYERINPUT, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.GetPlayerInputDelegate(this.GetPlayerInput)));
		m_delegate_objs.Add(DelegateType.TYPE_DRAWDEBUGLINE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DrawLineDelegate(this.DrawDebugLine)));
		m_delegate_objs.Add(DelegateType.TYPE_DRAWDEBUGSPHERE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DrawSphereDelegate(this.DrawDebugSphere)));
		m_delegate_objs.Add(DelegateType.TYPE_DRAWDEBUGCYLINDER, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DrawCylinderDelegate(this.DrawDebugCylinder)));
		m_delegate_objs.Add(DelegateType.TYPE_DRAWDEBUGBOX, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DrawBoxDelegate(this.DrawDebugBox)));
		m_delegate_objs.Add(DelegateType.TYPE_DRAWDEBUGCAPSULE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DrawCapsuleDelegate(this.DrawDebugCapsule)));
		m_delegate_objs.Add(DelegateType.TYPE_EXECBEFORE, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.ExecBeforeFrameProcDelegate(this.ExecBeforeProc)));
		m_delegate_objs.Add(DelegateType.TYPE_EXECAFTER, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.ExecAfterFrameProcDelegate(this.ExecAfterProc)));
		m_delegate_objs.Add(DelegateType.TYPE_DISPLAYDEBUGSTRINGONETIME, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DisplayDebugStringOneTimeDelegate(this.DisplayDebugStringOneTime)));
		m_delegate_objs.Add(DelegateType.TYPE_DISPLAYDEBUGSTRING, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.DisplayDebugStringDelegate(this.DisplayDebugString)));
		m_delegate_objs.Add(DelegateType.TYPE_GETDEBUGINPUT, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.GetDebugInputDelegate(this.GetDebugInput)));
		m_delegate_objs.Add(DelegateType.TYPE_REQUESTEVENT, new HandleContainer(new BattleCoreExtInterfaceDLLFuncs.ReqeustEventDelegate(this.RequestEvent)));
	}

	~BattleCoreExtInterfaceCSharp() {
		Dispose(false);
	}
	public void Dispose() { 
	    Dispose(true);
	    GC.SuppressFinalize(this);
	}
	
	/// <summary>
	/// StartExtInterface is called before any registration. Each cast must match the delegate type
	/// stored under that key in the constructor, or it throws InvalidCastException. After
	/// Dispose(true) the dictionary is empty, so any lookup here throws KeyNotFoundException.
	/// </summary>
	public virtual void SetFuncs(bool call_loadresource_in_mainthread){
		BattleCoreExtInterfaceDLLFuncs.StartExtInterface(call_loadresource_in_mainthread);
		BattleCoreExtInterfaceDLLFuncs.SetOutputTTYFunc((BattleCoreExtInterfaceDLLFuncs.OutputTTYDelegate)(m_delegate_objs[DelegateType.TYPE_OUTPUTTTY].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetFreeResourceMemoryFunc((BattleCoreExtInterfaceDLLFuncs.FreeResourceMemoryDelegate)(m_delegate_objs[DelegateType.TYPE_FREEMEMORY].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetLoadResourceFunc((BattleCoreExtInterfaceDLLFuncs.LoadResourceDelegate)(m_delegate_objs[DelegateType.TYPE_LOADRESOURCE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetReleaseResourceFunc((BattleCoreExtInterfaceDLLFuncs.ReleaseResourceDelegate)(m_delegate_objs[DelegateType.TYPE_RELEASERESOURCE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetGetPlayerInputFunc((BattleCoreExtInterfaceDLLFuncs.GetPlayerInputDelegate)(m_delegate_objs[DelegateType.TYPE_GETPLAYERINPUT].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDrawDebugLineFunc((BattleCoreExtInterfaceDLLFuncs.DrawLineDelegate)(m_delegate_objs[DelegateType.TYPE_DRAWDEBUGLINE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDrawDebugSphereFunc((BattleCoreExtInterfaceDLLFuncs.DrawSphereDelegate)(m_delegate_objs[DelegateType.TYPE_DRAWDEBUGSPHERE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDrawDebugCylinderFunc((BattleCoreExtInterfaceDLLFuncs.DrawCylinderDelegate)(m_delegate_objs[DelegateType.TYPE_DRAWDEBUGCYLINDER].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDrawDebugBoxFunc((BattleCoreExtInterfaceDLLFuncs.DrawBoxDelegate)(m_delegate_objs[DelegateType.TYPE_DRAWDEBUGBOX].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDrawDebugCapsuleFunc((BattleCoreExtInterfaceDLLFuncs.DrawCapsuleDelegate)(m_delegate_objs[DelegateType.TYPE_DRAWDEBUGCAPSULE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetExecBeforeFrameProc((BattleCoreExtInterfaceDLLFuncs.ExecBeforeFrameProcDelegate)(m_delegate_objs[DelegateType.TYPE_EXECBEFORE].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetExecAfterFrameProc((BattleCoreExtInterfaceDLLFuncs.ExecAfterFrameProcDelegate)(m_delegate_objs[DelegateType.TYPE_EXECAFTER].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDisplayDebugStringOneTimeFunc((BattleCoreExtInterfaceDLLFuncs.DisplayDebugStringOneTimeDelegate)(m_delegate_objs[DelegateType.TYPE_DISPLAYDEBUGSTRINGONETIME].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetDisplayDebugStringFunc((BattleCoreExtInterfaceDLLFuncs.DisplayDebugStringDelegate)(m_delegate_objs[DelegateType.TYPE_DISPLAYDEBUGSTRING].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetGetDebugInputFunc((BattleCoreExtInterfaceDLLFuncs.GetDebugInputDelegate)(m_delegate_objs[DelegateType.TYPE_GETDEBUGINPUT].GetDelegate()));
		BattleCoreExtInterfaceDLLFuncs.SetRequestEventFunc((BattleCoreExtInterfaceDLLFuncs.ReqeustEventDelegate)(m_delegate_objs[DelegateType.TYPE_REQUESTEVENT].GetDelegate()));
	}
	
	protected virtual void Dispose(bool disposing)
	{
		if (!m_disposed) {
			// Runs on both the explicit and the finalizer path, and before any handle is freed, so
			// every delegate is still held during this call.
			BattleCoreExtInterfaceDLLFuncs.StopExtInterface();
			// The containers are disposed only on explicit disposal. On the finalizer path they
			// may already be finalized, and each one's own finalizer frees its handle.
			if (disposing) {
				foreach (System.Collections.Generic.KeyValuePair<DelegateType, HandleContainer> kvp in m_delegate_objs) {
					kvp.Value.Dispose();
				}
				// After clearing, later lookups fail instead of returning containers whose handles
				// are freed.
				m_delegate_objs.Clear();
			}
			m_disposed = true;
		}
	}
	protected virtual void FreeMemory(IntPtr p){
	}
	/// <summary>
	/// The default reports success with a zero pointer and a size of 0. Because these are out
	/// parameters, an override must assign both memptr and size on every return path.
	/// </summary>
	protected virtual bool LoadResource(int type, string name, int priority, out IntPtr memptr, out uint size){
		memptr = IntPtr.Zero;
		size = 0;
		return true;
	}
	protected virtual void ReleaseResource(int handle){
	}
	protected virtual void DisplayDebugStringOneTime(float time, DebugColor color, string str){
	}
	protected virtual void DisplayDebugString(float x, float y, DebugColor color, string str){
	}
	protected virtual void OutputTTY(string str){
	}
	/// <summary>
	/// The default returns 0 for every player number. GetDebugInput below does the same for every
	/// index.
	/// </summary>
	protected virtual uint GetPlayerInput(int player_no){
		return 0;
	}
	/// <summary>
	/// The Vector arguments arrive by reference, which matches the delegate signatures these
	/// methods are bound to in the constructor. The same applies to the Transform arguments of the
	/// box and capsule methods.
	/// </summary>
	protected virtual void DrawDebugLine(ref Vector p0, ref Vector p1, DebugColor color){
	}
	protected virtual void DrawDebugSphere(ref Vector center, ref Vector scale, DebugColor color){
	}
	protected virtual void DrawDebugCylinder(ref Vector center, ref Vector scale, DebugColor color){
	}
	protected virtual void DrawDebugBox(ref Transform center, DebugColor color){
	}
	protected virtual void DrawDebugCapsule(ref Transform center, float height, DebugColor color){
	}
	protected virtual uint GetDebugInput(int index){
		return 0;
	}
	/// <summary>
	/// The base version ignores every argument, including the raw data pointer and its size.
	/// </summary>
	protected virtual void RequestEvent(string id, int request_player_no, IntPtr data, uint data_size, uint type, uint attribute){
	}
	/// <summary>
	/// ExecBeforeProc and ExecAfterProc are the hooks registered through SetExecBeforeFrameProc and
	/// SetExecAfterFrameProc. Both are empty here.
	/// </summary>
	protected virtual void ExecBeforeProc(){
	}
	protected virtual void ExecAfterProc(){
	}


	private bool m_disposed = false;
	/// <summary>
	/// Owns every HandleContainer. Entries exist from construction until Dispose(true) disposes and
	/// clears them.
	/// </summary>
	private Dictionary<DelegateType, HandleContainer> m_delegate_objs = new Dictionary<DelegateType, HandleContainer>();
	};
}
