/*
 * Lets only one instance run: a semaphore named after the assembly is opened at class load, and
 * the process exits if it already existed.
 */
using System;
using System.Windows;
using System.Reflection;
using System.Threading;

namespace SecureDeleteBackground
{
	public partial class App : Application
	{
		private static readonly Semaphore singleInstanceWatcher_;
		private static readonly bool       createdNew_;

		static App ()
		{
			// createdNew_ is false when another process already holds this name, so the second
			// instance exits with code -1.
			singleInstanceWatcher_ = new Semaphore (0, 1, Assembly.GetExecutingAssembly ().GetName ().Name, out createdNew_);
			if (!createdNew_)
				Environment.Exit (-1);
		}
	}
}
