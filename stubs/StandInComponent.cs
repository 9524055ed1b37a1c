// Stand-in for the COM object behind a coclass, as far as its connection points go. COM is not
// on Linux, so the example and the tests hand this to an event provider as the component's
// connection point container, and Fire raises an event the way the component would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Stubs
{
	public sealed class StandInComponent : IConnectionPointContainer
	{
		private const int CONNECT_E_NOCONNECTION = unchecked((int)0x80040200);

		private readonly Dictionary<Guid, Point> m_Points = new Dictionary<Guid, Point>();

		public StandInComponent(params Guid[] sourceInterfaceIids)
		{
			foreach (Guid iid in sourceInterfaceIids)
			{
				m_Points[iid] = new Point(this, iid);
			}
		}

		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP)
		{
			if (!m_Points.TryGetValue(riid, out Point point))
			{
				throw new COMException("No connection point for " + riid, CONNECT_E_NOCONNECTION);
			}
			ppCP = point;
		}

		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Calls the method with this DispId on every advised sink and returns how many sinks it reached.
		/// </summary>
		public int Fire(int dispId)
		{
			return m_Points.Values.Sum(point => point.Fire(dispId));
		}

		private sealed class Point : IConnectionPoint
		{
			private readonly StandInComponent m_Container;
			private readonly Guid m_Iid;
			private readonly Dictionary<int, object> m_Sinks = new Dictionary<int, object>();
			private int m_LastCookie;

			internal Point(StandInComponent container, Guid iid)
			{
				m_Container = container;
				m_Iid = iid;
			}

			public void Advise(object pUnkSink, out int pdwCookie)
			{
				pdwCookie = ++m_LastCookie;
				m_Sinks.Add(pdwCookie, pUnkSink);
			}

			public void Unadvise(int dwCookie)
			{
				if (!m_Sinks.Remove(dwCookie))
				{
					throw new COMException("No sink with cookie " + dwCookie, CONNECT_E_NOCONNECTION);
				}
			}

			public void GetConnectionInterface(out Guid pIID)
			{
				pIID = m_Iid;
			}

			public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC)
			{
				ppCPC = m_Container;
			}

			public void EnumConnections(out IEnumConnections ppEnum)
			{
				throw new NotImplementedException();
			}

			// What IDispatch::Invoke does on the sink: find the member with that DispId on the
			// sink's interface whose IID is this point's, and call it.
			internal int Fire(int dispId)
			{
				int reached = 0;
				foreach (object sink in m_Sinks.Values.ToList())
				{
					Type sourceInterface = sink.GetType().GetInterfaces().FirstOrDefault(type => type.GUID == m_Iid);
					MethodInfo method = sourceInterface?.GetMethods().FirstOrDefault(m => m.GetCustomAttribute<DispIdAttribute>()?.Value == dispId);
					if (method != null)
					{
						method.Invoke(sink, null);
						reached++;
					}
				}
				return reached;
			}
		}
	}
}
