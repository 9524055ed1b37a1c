/*
 * Builds each coclass's event view the way the runtime would: the provider named by the _Event
 * interface's ComEventInterface attribute, constructed with a StandInComponent as its connection
 * point container. Handlers are added through reflection for the per-coclass theories and directly
 * on IBrilaViaFormEvents_Event for the rest. StandInComponent.Fire then raises a DispId, and the
 * tests check both the sinks it reports reaching and each Handler's call count. The component must
 * be made with the source interface's GUID before View, and View must run before Add.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Stubs;
using Xunit;

namespace BrilaVia.Tests
{
	public class EventTests
	{
		/// <summary>
		/// Counts its own calls, so one instance can back either event, and each test checks which
		/// DispId reached which handler.
		/// </summary>
		private sealed class Handler
		{
			public int Calls;

			public void Call()
			{
				Calls++;
			}
		}

		// The runtime's part: the provider that the _Event interface's ComEventInterface names,
		// made with the component as its connection point container.
		private static object View(Type coClassInterface, StandInComponent component, out Type eventInterface)
		{
			// Single throws unless exactly one implemented interface carries ComEventInterface.
			eventInterface = coClassInterface.GetInterfaces().Single(type => type.IsDefined(typeof(ComEventInterfaceAttribute)));
			ComEventInterfaceAttribute attribute = eventInterface.GetCustomAttribute<ComEventInterfaceAttribute>();
			return Activator.CreateInstance(attribute.EventProvider, component);
		}

		private static StandInComponent ComponentFor(Type sourceInterface)
		{
			// The only connection point is keyed by this GUID, and FindConnectionPoint throws for
			// any other IID.
			return new StandInComponent(sourceInterface.GUID);
		}

		private static Delegate Add(object view, Type eventInterface, string name, Handler handler)
		{
			EventInfo eventInfo = eventInterface.GetEvent(name);
			// Binds Call to the event's own delegate type, so the theories work for every coclass
			// without naming its handler types. The delegate is returned so that same instance can
			// be removed later.
			Delegate value = Delegate.CreateDelegate(eventInfo.EventHandlerType, handler, nameof(Handler.Call));
			eventInfo.AddEventHandler(view, value);
			return value;
		}

		// Each coclass interface with its source interface and the DispIds of OnActivate and OnDeactivate.
		public static TheoryData<Type, Type, int, int> EventSources = new TheoryData<Type, Type, int, int>
		{
			{ typeof(MMXVSToolWindow), typeof(ITMMXVSToolWindowEvents), 201, 206 },
			{ typeof(VSSourceIndexerForm), typeof(IVSSourceIndexerFormEvents), 201, 206 },
			{ typeof(BrilaViaForm), typeof(IBrilaViaFormEvents), 205, 207 },
		};

		[Theory]
		[MemberData(nameof(EventSources))]
		public void EachHandlerIsCalledByItsOwnDispIdOnly(Type coClassInterface, Type sourceInterface, int activate, int deactivate)
		{
			StandInComponent component = ComponentFor(sourceInterface);
			object view = View(coClassInterface, component, out Type eventInterface);
			Handler onActivate = new Handler();
			Handler onDeactivate = new Handler();
			Add(view, eventInterface, "OnActivate", onActivate);
			Add(view, eventInterface, "OnDeactivate", onDeactivate);

			// Each DispId must reach only its own handler: (1, 0) after activate, then (1, 1).
			component.Fire(activate);
			Assert.Equal((1, 0), (onActivate.Calls, onDeactivate.Calls));
			component.Fire(deactivate);
			Assert.Equal((1, 1), (onActivate.Calls, onDeactivate.Calls));
		}

		// Removing the last handler, and Dispose, release the connection point with
		// Marshal.ReleaseComObject, which only Windows COM does; here one handler stays.
		[Theory]
		[MemberData(nameof(EventSources))]
		public void RemoveUnadvisesItsSinkAndDisposeUnadvisesEverySink(Type coClassInterface, Type sourceInterface, int activate, int deactivate)
		{
			StandInComponent component = ComponentFor(sourceInterface);
			object view = View(coClassInterface, component, out Type eventInterface);
			Handler onActivate = new Handler();
			Handler onDeactivate = new Handler();
			Add(view, eventInterface, "OnActivate", onActivate);
			Delegate removed = Add(view, eventInterface, "OnDeactivate", onDeactivate);

			eventInterface.GetEvent("OnDeactivate").RemoveEventHandler(view, removed);
			// Fire counts sinks whose source interface has the DispId, not handlers run. The
			// OnActivate sink still answers 207 or 206, so this gives 1 even though onDeactivate
			// stays at 0.
			Assert.Equal(1, component.Fire(deactivate));
			Assert.Equal(0, onDeactivate.Calls);
			Assert.Equal(1, component.Fire(activate));
			Assert.Equal(1, onActivate.Calls);

			// Re-adding leaves two handlers, so Dispose has to drop both for the total to be 0.
			Add(view, eventInterface, "OnDeactivate", onDeactivate);
			((IDisposable)view).Dispose();
			Assert.Equal(0, component.Fire(activate) + component.Fire(deactivate));
		}

		[Fact]
		public void RemovingAHandlerThatWasNotAddedChangesNothing()
		{
			StandInComponent component = ComponentFor(typeof(IBrilaViaFormEvents));
			IBrilaViaFormEvents_Event view = (IBrilaViaFormEvents_Event)View(typeof(BrilaViaForm), component, out _);
			Handler added = new Handler();
			Handler neverAdded = new Handler();

			// Removing before any add, and removing from the other event, must neither throw nor
			// drop the one real handler.
			view.OnActivate -= neverAdded.Call;
			view.OnActivate += added.Call;
			view.OnActivate -= neverAdded.Call;
			view.OnDeactivate -= added.Call;

			Assert.Equal(1, component.Fire(205));
			Assert.Equal(1, added.Calls);
		}

		[Fact]
		public void AHandlerAddedTwiceIsCalledTwiceAndOnceAfterOneRemove()
		{
			StandInComponent component = ComponentFor(typeof(IBrilaViaFormEvents));
			IBrilaViaFormEvents_Event view = (IBrilaViaFormEvents_Event)View(typeof(BrilaViaForm), component, out _);
			Handler handler = new Handler();

			// Two adds make 205 call the handler twice. One remove leaves one call, so the count
			// goes 2 to 3.
			view.OnActivate += handler.Call;
			view.OnActivate += handler.Call;
			component.Fire(205);
			Assert.Equal(2, handler.Calls);

			view.OnActivate -= handler.Call;
			component.Fire(205);
			Assert.Equal(3, handler.Calls);
		}

		[Fact]
		public void AContainerWithoutThePointRefusesTheAddAndAdvisesNothing()
		{
			// This component has only the tool window's point, so adding to a BrilaViaForm view
			// throws StandInComponent's CONNECT_E_NOCONNECTION, and nothing gets advised.
			StandInComponent component = ComponentFor(typeof(ITMMXVSToolWindowEvents));
			IBrilaViaFormEvents_Event view = (IBrilaViaFormEvents_Event)View(typeof(BrilaViaForm), component, out _);
			Handler handler = new Handler();

			COMException refused = Assert.Throws<COMException>(() => view.OnActivate += handler.Call);
			Assert.Equal(unchecked((int)0x80040200), refused.HResult);
			Assert.Equal(0, component.Fire(201) + component.Fire(205));
		}
	}
}
