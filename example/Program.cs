// Receives a BrilaViaForm's OnActivate and OnDeactivate events. On Windows the caller casts the
// component to BrilaViaForm and the runtime makes the event view; here the example does the
// runtime's part, with the stand-in in stubs/ as the component.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using BrilaVia;
using Stubs;

Type eventInterface = typeof(BrilaViaForm).GetInterfaces().Single(type => type.IsDefined(typeof(ComEventInterfaceAttribute)));
ComEventInterfaceAttribute attribute = eventInterface.GetCustomAttribute<ComEventInterfaceAttribute>();
StandInComponent component = new StandInComponent(attribute.SourceInterface.GUID);
IBrilaViaFormEvents_Event view = (IBrilaViaFormEvents_Event)Activator.CreateInstance(attribute.EventProvider, component);
Console.WriteLine("event view: " + attribute.EventProvider.Name + " for " + attribute.SourceInterface.Name);

IBrilaViaFormEvents_OnActivateEventHandler onActivate = () => Console.WriteLine("  OnActivate handler called");
IBrilaViaFormEvents_OnDeactivateEventHandler onDeactivate = () => Console.WriteLine("  OnDeactivate handler called");
view.OnActivate += onActivate;
view.OnDeactivate += onDeactivate;
Console.WriteLine("added an OnActivate and an OnDeactivate handler");

Console.WriteLine("fire 205: reached " + component.Fire(205) + " sink(s)");
Console.WriteLine("fire 207: reached " + component.Fire(207) + " sink(s)");

view.OnDeactivate -= onDeactivate;
Console.WriteLine("removed the OnDeactivate handler");
Console.WriteLine("fire 207: reached " + component.Fire(207) + " sink(s)");

((IDisposable)view).Dispose();
Console.WriteLine("disposed of the event view");
Console.WriteLine("fire 205: reached " + component.Fire(205) + " sink(s)");
