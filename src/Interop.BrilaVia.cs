/*
 * Declares managed COM bindings for one client interface and for three event sources, each source
 * having an event interface, a sink class and a provider class. When code subscribes to an event
 * on one of the _Event interfaces, ComEventInterface routes the add or remove to the matching
 * provider. On the first add, the provider finds the connection point for that event interface on
 * the COM object, and it then advises one new sink per handler. Each sink keeps its handler
 * delegate and its Advise cookie, and it forwards calls from the COM object to that delegate when
 * the delegate is set. Removing the last sink, or calling Dispose, unadvises the sinks and
 * releases the connection point, so the next add starts with a fresh lookup.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace BrilaVia
{
	/// <summary>
	/// Imported dual interface. Late-bound callers reach members through their DispId values, but
	/// early-bound calls use vtable slots taken from declaration order. The members must therefore
	/// keep this order even though the DispIds run 201, 101, 108, 102 and so on, because inserting
	/// or moving a member would shift every later slot.
	/// </summary>
	[ComImport]
	[Guid("829BCF54-4412-43F1-8A87-9795A6476959")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface IMMXVSClient
	{
		/// <summary>
		/// Strings cross as BSTR, and the return attribute turns the returned BSTR into a managed
		/// string.
		/// </summary>
		[DispId(201)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetTopModule();

		[DispId(101)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CloseCurModule();

		/// <summary>
		/// No member is marked PreserveSig, so a failing HRESULT from any call here surfaces as an
		/// exception, and the bool is the method's own result.
		/// </summary>
		[DispId(108)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool OpenModule([In][MarshalAs(UnmanagedType.BStr)] string FileName);

		[DispId(102)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FocusEditor();

		[DispId(103)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetCodeLines([In] int StartLine, [In] int EndLine);

		/// <summary>
		/// Both coordinates come back through out parameters, alongside the bool return value.
		/// </summary>
		[DispId(104)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetCursorPos(out int LineNr, out int Column);

		/// <summary>
		/// The four out parameters come in the same order that SetSelRect below takes as input:
		/// start line, start column, end line, end column.
		/// </summary>
		[DispId(105)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetSelRect(out int StartLine, out int StartColumn, out int EndLine, out int EndColumn);

		[DispId(106)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool SetSelRect([In] int StartLine, [In] int StartColumn, [In] int EndLine, [In] int EndColumn);

		[DispId(107)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetSelText();

		[DispId(202)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SelectLines([In] int StartLine, [In] int EndLine);

		[DispId(203)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetCursorPos([In] int Line, [In] int Column);

		[DispId(204)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetScrollPos([In] int TopLine, [In] int CursorLine, [In] int CursorColumn);

		[DispId(205)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DropBookMark([In] int LineNr, [In] int BookmarkID);

		[DispId(206)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CopySelection();

		[DispId(207)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CutSelection();

		[DispId(208)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void PasteSelection();

		[DispId(209)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ShowError([In][MarshalAs(UnmanagedType.BStr)] string Msg);

		[DispId(210)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool IsBufferedModule([In][MarshalAs(UnmanagedType.BStr)] string FileName);

		/// <summary>
		/// Code is an out BSTR, so the callee allocates it and the marshaler copies it into a
		/// managed string and frees the native copy.
		/// </summary>
		[DispId(211)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetModuleCode([In][MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.BStr)] out string Code);

		[DispId(212)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteLines([In] int StartLine, [In] int Count);

		[DispId(213)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void InsertLines([In] int InsPos, [In][MarshalAs(UnmanagedType.BStr)] string Code);

		[DispId(214)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void InsertText([In] int Line, [In] int Column, [In][MarshalAs(UnmanagedType.BStr)] string Text);

		[DispId(215)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ReplaceCode([In][MarshalAs(UnmanagedType.BStr)] string Code);

		/// <summary>
		/// Takes a bool flag and a file name, and returns text through an out BSTR as well as a
		/// bool result.
		/// </summary>
		[DispId(216)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool BeginEdit([In] bool AllowReadOnly, [In][MarshalAs(UnmanagedType.BStr)] string FileName, [MarshalAs(UnmanagedType.BStr)] out string Code);

		[DispId(217)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddOutputMessage([In][MarshalAs(UnmanagedType.BStr)] string Msg);

		[DispId(218)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ShowOutputMessages();

		[DispId(219)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetProjectFiles();

		/// <summary>
		/// GetClientData and SetClientData take the same int index; one returns a BSTR value and
		/// the other takes one.
		/// </summary>
		[DispId(220)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetClientData([In] int Index);

		[DispId(221)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetClientData([In] int Index, [In][MarshalAs(UnmanagedType.BStr)] string Value);

		/// <summary>
		/// The members at DispIds 222 to 226 repeat the parameter shapes of GetCursorPos,
		/// SetCursorPos, SetScrollPos, GetSelRect and SetSelRect.
		/// </summary>
		[DispId(222)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetVirtualCursorPos(out int Line, out int Column);

		[DispId(223)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetVirtualCursorPos([In] int Line, [In] int Column);

		[DispId(224)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetVirtualScrollPos([In] int TopLine, [In] int CursorLine, [In] int CursorColumn);

		[DispId(225)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool GetVirtualSelRect(out int StartLine, out int StartColumn, out int EndLine, out int EndColumn);

		[DispId(226)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool SetVirtualSelRect([In] int StartLine, [In] int StartColumn, [In] int EndLine, [In] int EndColumn);

		[DispId(227)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ForceSynchronization();

		/// <summary>
		/// Returns a plain 32-bit int rather than an IntPtr.
		/// </summary>
		[DispId(228)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetParentWnd();

		[DispId(229)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ForceVisible([In] int ToolID);
	}

	/// <summary>
	/// Managed view of this event source. ComEventInterface makes the runtime send event add and
	/// remove to IVSSourceIndexerFormEvents_EventProvider, which it constructs with the COM object
	/// as the container.
	/// </summary>
	[Guid("E64F9C31-6487-11D2-A261-00105A9F09F2")]

	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	[ComEventInterface(typeof(IVSSourceIndexerFormEvents), typeof(IVSSourceIndexerFormEvents_EventProvider))]
	public interface IVSSourceIndexerFormEvents_Event
	{
		/// <summary>
		/// DispIds 10000 and 20000 are the same on all three event interfaces in this file.
		/// </summary>
		[DispId(10000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event IVSSourceIndexerFormEvents_OnActivateEventHandler OnActivate;

		[DispId(20000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event IVSSourceIndexerFormEvents_OnDeactivateEventHandler OnDeactivate;
	}

	/// <summary>
	/// Object passed to Advise. ClassInterfaceType.None exposes only the implemented event
	/// interface to COM, so the connection point reaches OnActivate and OnDeactivate through that
	/// interface, and FHidden keeps the class out of type library browsers.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	[ClassInterface(ClassInterfaceType.None)]
	public sealed class IVSSourceIndexerFormEvents_SinkHelper : IVSSourceIndexerFormEvents
	{
		/// <summary>
		/// The delegate fields and cookie are public so the provider can set them when it advises.
		/// At most one delegate is set per helper.
		/// </summary>
		public IVSSourceIndexerFormEvents_OnActivateEventHandler m_OnActivateDelegate;
		public IVSSourceIndexerFormEvents_OnDeactivateEventHandler m_OnDeactivateDelegate;
		/// <summary>
		/// Zero until Advise writes the real value during the provider's add.
		/// </summary>
		public int m_dwCookie;

		public void OnActivate()
		{
			// The COM object may call either method on any sink, and this null check is what lets
			// a sink holding only an OnDeactivate handler ignore OnActivate calls.
			if (m_OnActivateDelegate != null)
			{
				m_OnActivateDelegate();
			}
		}

		public void OnDeactivate()
		{
			if (m_OnDeactivateDelegate != null)
			{
				m_OnDeactivateDelegate();
			}
		}

		/// <summary>
		/// The constructor is internal, so only code in this assembly, such as the provider,
		/// creates sinks.
		/// </summary>
		internal IVSSourceIndexerFormEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnActivateDelegate = null;
			m_OnDeactivateDelegate = null;
		}
	}

	internal sealed partial class IVSSourceIndexerFormEvents_EventProvider : IVSSourceIndexerFormEvents_Event, IDisposable
	{
		/// <summary>
		/// One list holds every advised sink for both events. It is null until Init runs, and it
		/// becomes null again after the last sink is removed or Finalize runs.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		/// <summary>
		/// The COM object given to the constructor, kept for the lookup in Init.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		/// <summary>
		/// A null value here means "not connected"; add checks it to decide whether to call Init,
		/// and Finalize checks it to decide whether to do anything.
		/// </summary>
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Looks up the connection point by the GUID of the event interface. If the lookup throws,
		/// m_ConnectionPoint and the list stay as they were, so the next add calls Init again.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
			Guid riid = typeof(IVSSourceIndexerFormEvents).GUID;
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out pCP);
			m_ConnectionPoint = pCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event IVSSourceIndexerFormEvents_OnActivateEventHandler OnActivate
		{
			add
			{
				// lock(this) serializes add, remove and Finalize on this provider, so the sink
				// list and the connection point always change together.
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					IVSSourceIndexerFormEvents_SinkHelper iVSSourceIndexerFormEvents_SinkHelper = new IVSSourceIndexerFormEvents_SinkHelper();
					// Every add advises a new sink with its own cookie, even for the same
					// delegate. The host then calls each sink once per event.
					// The cookie is kept on the helper because Unadvise in remove needs this exact
					// value to detach this sink.
					m_ConnectionPoint.Advise(iVSSourceIndexerFormEvents_SinkHelper, out iVSSourceIndexerFormEvents_SinkHelper.m_dwCookie);
					// The delegate is stored only after Advise returns, so an event that arrives
					// in between finds it null and does nothing.
					iVSSourceIndexerFormEvents_SinkHelper.m_OnActivateDelegate = value;
					m_aEventSinkHelpers.Add(iVSSourceIndexerFormEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					// A null list means nothing is connected, so this remove does nothing;
					// removing a delegate that was never added also changes nothing.
					if (m_aEventSinkHelpers != null)
					{
						// count is read before RemoveAt, so count == 1 below means the list has
						// just become empty. For example, with one OnActivate sink and one
						// OnDeactivate sink, removing either sees count 2 and keeps the connection
						// point; removing the other later sees count 1 and releases it.
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IVSSourceIndexerFormEvents_SinkHelper iVSSourceIndexerFormEvents_SinkHelper = (IVSSourceIndexerFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							// Delegate equality compares target and method, so a fresh delegate
							// for the same method on the same object matches. Only the first
							// matching sink is removed, so a handler added twice needs two
							// removes.
							if (iVSSourceIndexerFormEvents_SinkHelper.m_OnActivateDelegate != null && iVSSourceIndexerFormEvents_SinkHelper.m_OnActivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								// The sink has already left the list when Unadvise is called, so
								// if this call throws, nothing later retries that cookie.
								m_ConnectionPoint.Unadvise(iVSSourceIndexerFormEvents_SinkHelper.m_dwCookie);
								if (count == 1)
								{
									// Nulling both fields after the release makes the next add run
									// Init and get a fresh connection point.
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								// The break is required: the loop bound is the old count, and
								// carrying on after RemoveAt would index past the shortened list.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Follows the same pattern as OnActivate but fills m_OnDeactivateDelegate. Both events
		/// share one connection point and one sink list, so the connection point is released only
		/// when neither event has a handler.
		/// </summary>
		public event IVSSourceIndexerFormEvents_OnDeactivateEventHandler OnDeactivate
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					IVSSourceIndexerFormEvents_SinkHelper iVSSourceIndexerFormEvents_SinkHelper = new IVSSourceIndexerFormEvents_SinkHelper();
					m_ConnectionPoint.Advise(iVSSourceIndexerFormEvents_SinkHelper, out iVSSourceIndexerFormEvents_SinkHelper.m_dwCookie);
					iVSSourceIndexerFormEvents_SinkHelper.m_OnDeactivateDelegate = value;
					m_aEventSinkHelpers.Add(iVSSourceIndexerFormEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IVSSourceIndexerFormEvents_SinkHelper iVSSourceIndexerFormEvents_SinkHelper = (IVSSourceIndexerFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							// Matches only sinks that hold a deactivate delegate, so an OnActivate
							// sink whose delegate equals value is left alone.
							if (iVSSourceIndexerFormEvents_SinkHelper.m_OnDeactivateDelegate != null && iVSSourceIndexerFormEvents_SinkHelper.m_OnDeactivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(iVSSourceIndexerFormEvents_SinkHelper.m_dwCookie);
								if (count == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The cast throws InvalidCastException if the object is not a connection point container.
		/// No COM call is made until the first add.
		/// </summary>
		public IVSSourceIndexerFormEvents_EventProvider(object pContainer)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
		}

		/// <summary>
		/// Unhooks every sink first, then tells the GC not to finalize this object.
		/// </summary>
		public void Dispose()
		{
			Finalize();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Despite its name, this is an ordinary public method called from Dispose. It unadvises
		/// each sink and then releases the connection point, swallowing any exception, so an
		/// Unadvise that throws ends the loop and leaves the later sinks, the list and
		/// m_ConnectionPoint as they were.
		/// </summary>
		public void Finalize()
		{
			lock (this)
			{
				try
				{
					// Skipped when nothing was added or every sink has been removed, so a second
					// Dispose does nothing.
					if (m_ConnectionPoint != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IVSSourceIndexerFormEvents_SinkHelper iVSSourceIndexerFormEvents_SinkHelper = (IVSSourceIndexerFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							m_ConnectionPoint.Unadvise(iVSSourceIndexerFormEvents_SinkHelper.m_dwCookie);
						}
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// ComEventInterface sends event add and remove to IBrilaViaFormEvents_EventProvider.
	/// </summary>
	[Guid("13E6B150-6267-F148-A861-E85BCFE165C8")]
	[ComEventInterface(typeof(IBrilaViaFormEvents), typeof(IBrilaViaFormEvents_EventProvider))]
	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	public interface IBrilaViaFormEvents_Event
	{
		[DispId(10000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event IBrilaViaFormEvents_OnActivateEventHandler OnActivate;

		[DispId(20000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event IBrilaViaFormEvents_OnDeactivateEventHandler OnDeactivate;
	}

	/// <summary>
	/// Same sink shape as above, for the IBrilaViaFormEvents source; the provider sets only one of
	/// its two delegates.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class IBrilaViaFormEvents_SinkHelper : IBrilaViaFormEvents
	{
		public IBrilaViaFormEvents_OnActivateEventHandler m_OnActivateDelegate;
		public IBrilaViaFormEvents_OnDeactivateEventHandler m_OnDeactivateDelegate;
		/// <summary>
		/// Filled in by Advise inside the provider's add and passed to Unadvise on removal.
		/// </summary>
		public int m_dwCookie;

		public void OnActivate()
		{
			if (m_OnActivateDelegate != null)
			{
				m_OnActivateDelegate();
			}
		}

		public void OnDeactivate()
		{
			if (m_OnDeactivateDelegate != null)
			{
				m_OnDeactivateDelegate();
			}
		}

		internal IBrilaViaFormEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnActivateDelegate = null;
			m_OnDeactivateDelegate = null;
		}
	}

	internal sealed partial class IBrilaViaFormEvents_EventProvider : IBrilaViaFormEvents_Event, IDisposable
	{
		/// <summary>
		/// Sink list for this source only; each provider keeps its own list and cookies because
		/// each one talks to a different connection point.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Asks the same container for the connection point identified by the IBrilaViaFormEvents
		/// GUID. This lookup runs again after every full teardown.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
			Guid riid = typeof(IBrilaViaFormEvents).GUID;
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out pCP);
			m_ConnectionPoint = pCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event IBrilaViaFormEvents_OnActivateEventHandler OnActivate
		{
			add
			{
				// The same lock guards Init, Advise and the list update, so two concurrent first
				// adds cannot both create a connection point.
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					IBrilaViaFormEvents_SinkHelper iBrilaViaFormEvents_SinkHelper = new IBrilaViaFormEvents_SinkHelper();
					// The cookie returned by Advise is the only handle that Unadvise accepts for
					// this sink later.
					m_ConnectionPoint.Advise(iBrilaViaFormEvents_SinkHelper, out iBrilaViaFormEvents_SinkHelper.m_dwCookie);
					iBrilaViaFormEvents_SinkHelper.m_OnActivateDelegate = value;
					m_aEventSinkHelpers.Add(iBrilaViaFormEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers != null)
					{
						// This is the length before removal; only a value of 1 leads to releasing
						// the connection point.
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IBrilaViaFormEvents_SinkHelper iBrilaViaFormEvents_SinkHelper = (IBrilaViaFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							// The null check skips sinks that carry only an OnDeactivate handler,
							// because their m_OnActivateDelegate is null.
							if (iBrilaViaFormEvents_SinkHelper.m_OnActivateDelegate != null && iBrilaViaFormEvents_SinkHelper.m_OnActivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(iBrilaViaFormEvents_SinkHelper.m_dwCookie);
								if (count == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								// Stops after the first match, because the captured count no
								// longer matches the list.
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Deactivate handlers go into the same list as activate handlers, each in its own sink
		/// with its own cookie.
		/// </summary>
		public event IBrilaViaFormEvents_OnDeactivateEventHandler OnDeactivate
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					IBrilaViaFormEvents_SinkHelper iBrilaViaFormEvents_SinkHelper = new IBrilaViaFormEvents_SinkHelper();
					m_ConnectionPoint.Advise(iBrilaViaFormEvents_SinkHelper, out iBrilaViaFormEvents_SinkHelper.m_dwCookie);
					iBrilaViaFormEvents_SinkHelper.m_OnDeactivateDelegate = value;
					m_aEventSinkHelpers.Add(iBrilaViaFormEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IBrilaViaFormEvents_SinkHelper iBrilaViaFormEvents_SinkHelper = (IBrilaViaFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							// Compares only deactivate delegates, mirroring the check in
							// OnActivate's remove.
							if (iBrilaViaFormEvents_SinkHelper.m_OnDeactivateDelegate != null && iBrilaViaFormEvents_SinkHelper.m_OnDeactivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(iBrilaViaFormEvents_SinkHelper.m_dwCookie);
								if (count == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only stores the container; the connection point is looked up lazily in Init.
		/// </summary>
		public IBrilaViaFormEvents_EventProvider(object pContainer)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
		}

		public void Dispose()
		{
			Finalize();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// An ordinary public method despite its name, reached through Dispose. The lock keeps it
		/// from interleaving with an add or a remove.
		/// </summary>
		public void Finalize()
		{
			lock (this)
			{
				try
				{
					if (m_ConnectionPoint != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							IBrilaViaFormEvents_SinkHelper iBrilaViaFormEvents_SinkHelper = (IBrilaViaFormEvents_SinkHelper)m_aEventSinkHelpers[i];
							m_ConnectionPoint.Unadvise(iBrilaViaFormEvents_SinkHelper.m_dwCookie);
						}
						// Released only after every cookie has been unadvised, because Unadvise
						// needs the connection point.
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}

	/// <summary>
	/// Event interface for the ITMMXVSToolWindowEvents source. Adds and removes on it are routed to
	/// ITMMXVSToolWindowEvents_EventProvider in the same way as for the other two sources.
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FNonExtensible)]
	[Guid("7D188F6D-D28C-47CF-98BE-CE68174CBB4B")]
	[ComEventInterface(typeof(ITMMXVSToolWindowEvents), typeof(ITMMXVSToolWindowEvents_EventProvider))]
	public interface ITMMXVSToolWindowEvents_Event
	{
		[DispId(10000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event ITMMXVSToolWindowEvents_OnActivateEventHandler OnActivate;

		[DispId(20000)]
		[method: MethodImpl(MethodImplOptions.InternalCall)]
		event ITMMXVSToolWindowEvents_OnDeactivateEventHandler OnDeactivate;
	}

	/// <summary>
	/// Sink for the ITMMXVSToolWindowEvents source; COM calls it through that interface only.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class ITMMXVSToolWindowEvents_SinkHelper : ITMMXVSToolWindowEvents
	{
		public ITMMXVSToolWindowEvents_OnActivateEventHandler m_OnActivateDelegate;
		public ITMMXVSToolWindowEvents_OnDeactivateEventHandler m_OnDeactivateDelegate;
		/// <summary>
		/// Zero until Advise writes the real value.
		/// </summary>
		public int m_dwCookie;

		public void OnActivate()
		{
			if (m_OnActivateDelegate != null)
			{
				m_OnActivateDelegate();
			}
		}

		public void OnDeactivate()
		{
			if (m_OnDeactivateDelegate != null)
			{
				m_OnDeactivateDelegate();
			}
		}

		internal ITMMXVSToolWindowEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnActivateDelegate = null;
			m_OnDeactivateDelegate = null;
		}
	}

	internal sealed partial class ITMMXVSToolWindowEvents_EventProvider : ITMMXVSToolWindowEvents_Event, IDisposable
	{
		/// <summary>
		/// All sinks of this provider, for both events, in the order they were added; remove
		/// searches it from the front.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;

		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;

		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Each call to Init replaces m_aEventSinkHelpers with a new empty list, which matches the
		/// state left when the last sink was removed.
		/// </summary>
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
			Guid riid = typeof(ITMMXVSToolWindowEvents).GUID;
			m_ConnectionPointContainer.FindConnectionPoint(ref riid, out pCP);
			m_ConnectionPoint = pCP;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}

		public event ITMMXVSToolWindowEvents_OnActivateEventHandler OnActivate
		{
			add
			{
				// Takes the lock on the provider instance, the same object that remove and
				// Finalize lock on.
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					ITMMXVSToolWindowEvents_SinkHelper iTMMXVSToolWindowEvents_SinkHelper = new ITMMXVSToolWindowEvents_SinkHelper();
					// Advise hands the sink to the COM object; from here until the next line, a
					// call into the sink finds no delegate.
					m_ConnectionPoint.Advise(iTMMXVSToolWindowEvents_SinkHelper, out iTMMXVSToolWindowEvents_SinkHelper.m_dwCookie);
					iTMMXVSToolWindowEvents_SinkHelper.m_OnActivateDelegate = value;
					m_aEventSinkHelpers.Add(iTMMXVSToolWindowEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							ITMMXVSToolWindowEvents_SinkHelper iTMMXVSToolWindowEvents_SinkHelper = (ITMMXVSToolWindowEvents_SinkHelper)m_aEventSinkHelpers[i];
							// Delegate equality decides the match, so removing requires an equal
							// delegate, not the sink or the cookie.
							if (iTMMXVSToolWindowEvents_SinkHelper.m_OnActivateDelegate != null && iTMMXVSToolWindowEvents_SinkHelper.m_OnActivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(iTMMXVSToolWindowEvents_SinkHelper.m_dwCookie);
								// count here is the list length before RemoveAt, so this branch
								// runs only when the removed sink was the last one of either
								// event.
								if (count == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
						}
					}
				}
			}
		}

		public event ITMMXVSToolWindowEvents_OnDeactivateEventHandler OnDeactivate
		{
			add
			{
				lock (this)
				{
					if (m_ConnectionPoint == null)
					{
						Init();
					}
					ITMMXVSToolWindowEvents_SinkHelper iTMMXVSToolWindowEvents_SinkHelper = new ITMMXVSToolWindowEvents_SinkHelper();
					// Every add creates a separate advise, so the same handler added twice is
					// called twice per event.
					m_ConnectionPoint.Advise(iTMMXVSToolWindowEvents_SinkHelper, out iTMMXVSToolWindowEvents_SinkHelper.m_dwCookie);
					iTMMXVSToolWindowEvents_SinkHelper.m_OnDeactivateDelegate = value;
					m_aEventSinkHelpers.Add(iTMMXVSToolWindowEvents_SinkHelper);
				}
			}
			remove
			{
				lock (this)
				{
					if (m_aEventSinkHelpers != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							ITMMXVSToolWindowEvents_SinkHelper iTMMXVSToolWindowEvents_SinkHelper = (ITMMXVSToolWindowEvents_SinkHelper)m_aEventSinkHelpers[i];
							if (iTMMXVSToolWindowEvents_SinkHelper.m_OnDeactivateDelegate != null && iTMMXVSToolWindowEvents_SinkHelper.m_OnDeactivateDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(iTMMXVSToolWindowEvents_SinkHelper.m_dwCookie);
								// Once the list is empty, the connection point reference is
								// released and nulled so that a later add reconnects.
								if (count == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Construction does no COM work; the first add performs the connection point lookup.
		/// </summary>
		public ITMMXVSToolWindowEvents_EventProvider(object pContainer)
		{
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pContainer;
		}

		public void Dispose()
		{
			Finalize();
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Unadvises every remaining sink under the lock, and on success leaves the provider in the
		/// same state as one that was never subscribed to.
		/// </summary>
		public void Finalize()
		{
			lock (this)
			{
				try
				{
					if (m_ConnectionPoint != null)
					{
						int count = m_aEventSinkHelpers.Count;

						for (int i = 0; i < count; i++)
						{
							ITMMXVSToolWindowEvents_SinkHelper iTMMXVSToolWindowEvents_SinkHelper = (ITMMXVSToolWindowEvents_SinkHelper)m_aEventSinkHelpers[i];
							m_ConnectionPoint.Unadvise(iTMMXVSToolWindowEvents_SinkHelper.m_dwCookie);
						}
						// Releases the runtime wrapper's reference to the connection point after
						// all sinks are detached.
						Marshal.ReleaseComObject(m_ConnectionPoint);
						m_ConnectionPoint = null;
						m_aEventSinkHelpers = null;
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
