/*
 * Declares managed COM interop wrappers for three windowed components and one editor-command
 * object so managed code can create them, call their methods and handle their activation events.
 * Each component is described by a dual interface carrying its calls, a dispatch-only source
 * interface carrying its events, a coclass interface linked through CoClass, and a ComImport class
 * whose extern members the runtime forwards to the COM object. Events reach managed handlers
 * through the ComVisible(false) delegates below.
 */
namespace BrilaVia {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The class Guid is the CLSID used for creation. ComSourceInterfaces takes a
    /// double-null-terminated list of source interface names, here one, which the runtime uses to
    /// wire the extern events to the object's connection point.
    /// </summary>
    [Guid("74BD2A3F-BB2F-45E0-AFB5-3784DFDC5833")]
    [ComSourceInterfaces("BrilaVia.ITMMXVSToolWindowEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComImport]
    public class MMXVSToolWindowClass: ITMMXVSToolWindow, MMXVSToolWindow, ITMMXVSToolWindowEvents_Event {
        // Methods

        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Connect();
        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        /// <summary>
        /// The order of attributes on a member has no effect; only the DispId value matters for
        /// dispatch calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        public virtual extern void Command([In] int Cmd);
        /// <summary>
        /// Subscribing or unsubscribing these extern events is handled by the runtime through the
        /// object's connection point rather than by a managed backing field.
        /// </summary>
        public virtual extern event ITMMXVSToolWindowEvents_OnActivateEventHandler OnActivate;
        public virtual extern event ITMMXVSToolWindowEvents_OnDeactivateEventHandler OnDeactivate;
    }
    
    /// <summary>
    /// Same shape as the tool window class, with its own CLSID and its own event source interface.
    /// </summary>
    [Guid("3414FCE6-E031-4601-B4FF-50B79D4A511A")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComSourceInterfaces("BrilaVia.IVSSourceIndexerFormEvents\0\0")]
    [ComImport]
    public class VSSourceIndexerFormClass : IVSSourceIndexerForm,
                                            VSSourceIndexerForm,
                                            IVSSourceIndexerFormEvents_Event {
        // Methods
        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Connect();
        [DispId(203)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        public virtual extern void Command([In] int Cmd);
        public virtual extern event IVSSourceIndexerFormEvents_OnActivateEventHandler OnActivate;
        public virtual extern event IVSSourceIndexerFormEvents_OnDeactivateEventHandler OnDeactivate;
    }
    
    /// <summary>
    /// Unlike the other two windows, Connect here takes a client interface pointer, and the class
    /// adds module and application notifications with dispatch IDs 204 to 212.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    [ComSourceInterfaces("BrilaVia.IBrilaViaFormEvents\0\0")]
    [Guid("6F575657-7EA1-42B5-BBC0-9944937E0CBA")]
    [ComImport]
    public class BrilaViaFormClass : IBrilaViaForm, BrilaViaForm, IBrilaViaFormEvents_Event {
        // Methods
        [DispId(202)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Connect([In, MarshalAs(UnmanagedType.Interface)] IMMXVSClient Client);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        public virtual extern void Disconnect();
        /// <summary>
        /// The file name is passed as a BSTR, so the runtime converts it to and from a managed
        /// string at the call boundary.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        public virtual extern void TopModuleChange([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [DispId(205)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ModuleModified([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [DispId(206)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ModuleOpened([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(207)]
        public virtual extern void ModuleClosed([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [DispId(208)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void EditorCommand([In] int Cmd);
        [DispId(210)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ApplicationIdle();
        [DispId(211)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ApplicationActivate();
        /// <summary>
        /// Returns a bool from the COM object; the key code arrives as a plain int.
        /// </summary>
        [DispId(212)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool SpecialKeyDown([In] int WParam);
        public virtual extern event IBrilaViaFormEvents_OnActivateEventHandler OnActivate;
        public virtual extern event IBrilaViaFormEvents_OnDeactivateEventHandler OnDeactivate;
    }

    /// <summary>
    /// Not marked FControl and has no event source, so it offers only plain calls through a vtable
    /// interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("35714796-2928-433D-BEF3-54DEE1EBB316")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ComImport]
    public class MMXVSEditorCommandsClass : IMMXVSEditorCommands, MMXVSEditorCommands {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ExecuteCommand([In] int Command);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Passivate();
    }
    
    /// <summary>
    /// These delegates are not exposed to COM; they only give managed handlers a type for the
    /// extern events.
    /// </summary>
    [ComVisible(false)]
    public delegate void ITMMXVSToolWindowEvents_OnActivateEventHandler();
    [ComVisible(false)]
    public delegate void ITMMXVSToolWindowEvents_OnDeactivateEventHandler();
    [ComVisible(false)]
    public delegate void IVSSourceIndexerFormEvents_OnActivateEventHandler();
    [ComVisible(false)]
    public delegate void IVSSourceIndexerFormEvents_OnDeactivateEventHandler();
    [ComVisible(false)]
    public delegate void IBrilaViaFormEvents_OnActivateEventHandler();
    [ComVisible(false)]
    public delegate void IBrilaViaFormEvents_OnDeactivateEventHandler();
    
    /// <summary>
    /// Without an InterfaceType attribute this is treated as dual, so callers may bind through the
    /// vtable, where declaration order fixes the slots, or through IDispatch by DispId; changing
    /// either breaks calls into the existing COM object.
    /// </summary>
    [Guid("A9EAED3E-0002-4EFA-978C-9885E851FC6D")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [ComImport]
    public interface ITMMXVSToolWindow {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(202)]
        void Connect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        void Command([In] int Cmd);
    }
    
    /// <summary>
    /// Shares the IID of the interface above, and CoClass lets code write new MMXVSToolWindow() to
    /// create MMXVSToolWindowClass and get this interface back.
    /// </summary>
    [Guid("A9EAED3E-0002-4EFA-978C-9885E851FC6D")]
    [CoClass(typeof(MMXVSToolWindowClass))]
    [ComImport]
    public interface MMXVSToolWindow : ITMMXVSToolWindow, ITMMXVSToolWindowEvents_Event {
    }
    
    /// <summary>
    /// Dispatch-only, so the COM object raises these events by DispId (201 and 206) and the
    /// declaration order does not matter.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("B5C88CCC-D616-49B6-B52A-05A95E795D33")]
    [ComImport]
    public interface ITMMXVSToolWindowEvents {
        [DispId(201)]
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall)]
        void OnActivate();
        [DispId(206)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        void OnDeactivate();
    }
    
    /// <summary>
    /// Same three methods and dispatch IDs as the tool window interface but under a different IID,
    /// so neither can be cast to the other.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("B2036691-D635-4461-8BE7-76BD4352F3AA")]
    [ComImport]
    public interface IVSSourceIndexerForm {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(202)]
        void Connect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        void Command([In] int Cmd);
    }
    
    /// <summary>
    /// Binds new VSSourceIndexerForm() to VSSourceIndexerFormClass.
    /// </summary>
    [Guid("B2036691-D635-4461-8BE7-76BD4352F3AA")]
    [CoClass(typeof(VSSourceIndexerFormClass))]
    [ComImport]
    public interface VSSourceIndexerForm : IVSSourceIndexerForm, IVSSourceIndexerFormEvents_Event {
    }
    
    /// <summary>
    /// Uses DispIds 201 and 206 for activate and deactivate, matching the tool window events.
    /// </summary>
    [Guid("BAB34D0C-C3A4-4F22-9BCC-04E7FE8483A3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IVSSourceIndexerFormEvents {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        [DispId(201)]
        void OnActivate();
        [DispId(206)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        void OnDeactivate();
    }
    
    /// <summary>
    /// Declared IUnknown-only with no DispIds, so calls go purely through the vtable and the
    /// declaration order below decides which method each slot reaches.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FOleAutomation)]
    [Guid("7DAE47CB-219A-4877-9670-521D17D9749E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IMMXVSEditorCommands {
        /// <summary>
        /// Without PreserveSig, a failing HRESULT from the COM object is raised as a managed
        /// exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        void ExecuteCommand([In] int Command);
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Passivate();
    }
    
    /// <summary>
    /// Binds new MMXVSEditorCommands() to MMXVSEditorCommandsClass.
    /// </summary>
    [Guid("7DAE47CB-219A-4877-9670-521D17D9749E")]
    [CoClass(typeof(MMXVSEditorCommandsClass))]
    [ComImport]
    public interface MMXVSEditorCommands : IMMXVSEditorCommands {
    }
    
    /// <summary>
    /// Dual like the other form interfaces; DispId 209 is not used by any member here.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("FAA6A867-58B1-4EB7-AE97-8BD55C002EF5")]
    [ComImport]
    public interface IBrilaViaForm {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(202)]
        void Connect([In, MarshalAs(UnmanagedType.Interface)] IMMXVSClient Client);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(203)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(204)]
        void TopModuleChange([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(205)]
        void ModuleModified([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(206)]
        void ModuleOpened([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(207)]
        void ModuleClosed([In, MarshalAs(UnmanagedType.BStr)] String FileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(208)]
        void EditorCommand([In] int Cmd);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(210)]
        void ApplicationIdle();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(211)]
        void ApplicationActivate();
        /// <summary>
        /// The boolean return uses the runtime's default COM marshaling for bool.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(212)]
        bool SpecialKeyDown([In] int WParam);
    }
    
    /// <summary>
    /// Binds new BrilaViaForm() to BrilaViaFormClass and exposes both the calls and the events.
    /// </summary>
    [Guid("FAA6A867-58B1-4EB7-AE97-8BD55C002EF5")]
    [CoClass(typeof(BrilaViaFormClass))]
    [ComImport]
    public interface BrilaViaForm : IBrilaViaForm, IBrilaViaFormEvents_Event {
    }
    
    /// <summary>
    /// The events here are identified by DispIds 205 and 207 instead of the 201 and 206 used by the
    /// other two event interfaces, so each sink is matched to its own source by these values.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("50B1E613-6762-48F1-A861-E85BCFE165C8")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IBrilaViaFormEvents {
        /// <summary>
        /// PreserveSig keeps the method signature as declared, so no HRESULT is added to it or
        /// checked when the event is dispatched.
        /// </summary>
        [DispId(205)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        void OnActivate();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [PreserveSig]
        [DispId(207)]
        void OnDeactivate();
    }
}
