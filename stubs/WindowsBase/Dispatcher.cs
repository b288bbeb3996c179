/*
 * Stand-in for WPF's System.Windows.Threading.Dispatcher (assembly WindowsBase 4.0.0.0) for runs
 * under Mono, whose own WindowsBase lacks BeginInvoke and Invoke and whose FromThread is not
 * thread-safe. It holds only the members the trainer calls: each thread gets one dispatcher,
 * whose Run executes the queued calls in order on that thread until InvokeShutdown.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace System.Windows.Threading
{
	public enum DispatcherOperationStatus
	{
		Pending,
		Aborted,
		Completed,
		Executing
	}

	public sealed class DispatcherOperation
	{
		internal Delegate m_oMethod;
		internal object[] m_aArgs;
		internal Exception m_oException;
		internal bool m_bAwaited;
		private volatile DispatcherOperationStatus m_eStatus = DispatcherOperationStatus.Pending;

		public DispatcherOperationStatus Status
		{
			get { return m_eStatus; }
			internal set { m_eStatus = value; }
		}

		public object Result { get; internal set; }
	}

	public sealed class Dispatcher
	{
		private static readonly Dictionary<Thread, Dispatcher> ms_oDispatchers = new Dictionary<Thread, Dispatcher>();
		private readonly Queue<DispatcherOperation> m_oQueue = new Queue<DispatcherOperation>();
		private bool m_bShutdown;

		public static Dispatcher CurrentDispatcher
		{
			get
			{
				lock (ms_oDispatchers)
				{
					Dispatcher oDispatcher;
					if (!ms_oDispatchers.TryGetValue(Thread.CurrentThread, out oDispatcher))
					{
						oDispatcher = new Dispatcher();
						ms_oDispatchers[Thread.CurrentThread] = oDispatcher;
					}
					return oDispatcher;
				}
			}
		}

		public static Dispatcher FromThread(Thread a_oThread)
		{
			lock (ms_oDispatchers)
			{
				Dispatcher oDispatcher;
				ms_oDispatchers.TryGetValue(a_oThread, out oDispatcher);
				return oDispatcher;
			}
		}

		/// <summary>
		/// Executes the current thread's queued calls until InvokeShutdown; what is still queued
		/// then is aborted. An exception from a call that no Invoke waits for ends the loop.
		/// </summary>
		public static void Run()
		{
			Dispatcher oDispatcher = CurrentDispatcher;
			try
			{
				while (true)
				{
					DispatcherOperation oOperation;
					lock (oDispatcher.m_oQueue)
					{
						while (oDispatcher.m_oQueue.Count == 0 && !oDispatcher.m_bShutdown)
						{
							Monitor.Wait(oDispatcher.m_oQueue);
						}
						if (oDispatcher.m_bShutdown)
						{
							return;
						}
						oOperation = oDispatcher.m_oQueue.Dequeue();
					}
					oDispatcher.Execute(oOperation);
				}
			}
			finally
			{
				lock (oDispatcher.m_oQueue)
				{
					oDispatcher.m_bShutdown = true;
					foreach (DispatcherOperation oOperation in oDispatcher.m_oQueue)
					{
						oOperation.Status = DispatcherOperationStatus.Aborted;
					}
					oDispatcher.m_oQueue.Clear();
					Monitor.PulseAll(oDispatcher.m_oQueue);
				}
				lock (ms_oDispatchers)
				{
					ms_oDispatchers.Remove(Thread.CurrentThread);
				}
			}
		}

		private void Execute(DispatcherOperation a_oOperation)
		{
			a_oOperation.Status = DispatcherOperationStatus.Executing;
			try
			{
				a_oOperation.Result = a_oOperation.m_oMethod.DynamicInvoke(a_oOperation.m_aArgs);
			}
			catch (TargetInvocationException e)
			{
				a_oOperation.m_oException = e.InnerException;
			}
			lock (m_oQueue)
			{
				a_oOperation.Status = DispatcherOperationStatus.Completed;
				Monitor.PulseAll(m_oQueue);
			}
			if (a_oOperation.m_oException != null && !a_oOperation.m_bAwaited)
			{
				throw a_oOperation.m_oException;
			}
		}

		/// <summary>
		/// Queues the call; after InvokeShutdown the returned operation is Aborted at once.
		/// </summary>
		public DispatcherOperation BeginInvoke(Delegate a_oMethod, params object[] a_aArgs)
		{
			DispatcherOperation oOperation = new DispatcherOperation();
			oOperation.m_oMethod = a_oMethod;
			oOperation.m_aArgs = a_aArgs;
			lock (m_oQueue)
			{
				if (m_bShutdown)
				{
					oOperation.Status = DispatcherOperationStatus.Aborted;
				}
				else
				{
					m_oQueue.Enqueue(oOperation);
					Monitor.PulseAll(m_oQueue);
				}
			}
			return oOperation;
		}

		/// <summary>
		/// Queues the call and waits until the dispatcher's thread has run it; its exception is
		/// thrown here. Returns null when the call was aborted.
		/// </summary>
		public object Invoke(Delegate a_oMethod, params object[] a_aArgs)
		{
			DispatcherOperation oOperation;
			lock (m_oQueue)
			{
				oOperation = BeginInvoke(a_oMethod, a_aArgs);
				oOperation.m_bAwaited = true;
				while (oOperation.Status == DispatcherOperationStatus.Pending
					|| oOperation.Status == DispatcherOperationStatus.Executing)
				{
					Monitor.Wait(m_oQueue);
				}
			}
			if (oOperation.m_oException != null)
			{
				throw oOperation.m_oException;
			}
			return oOperation.Result;
		}

		public void InvokeShutdown()
		{
			lock (m_oQueue)
			{
				m_bShutdown = true;
				Monitor.PulseAll(m_oQueue);
			}
		}
	}
}
