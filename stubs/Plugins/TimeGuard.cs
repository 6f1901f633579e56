// Stand-in for VeldeNia's Common.TimeGuard: Block times a block of code and reports one that runs
// longer than its budget.
using System;
using System.Diagnostics;

namespace VeldeNia
{
	public static class Common
	{
		public static class TimeGuard
		{
			private sealed class Guard : IDisposable
			{
				internal float budget;
				internal string label;
				internal readonly Stopwatch watch = Stopwatch.StartNew();

				public void Dispose()
				{
					if(watch.Elapsed.TotalSeconds > budget)
						UnityEngine.Debug.Log("TimeGuard: " + label + " took " + watch.Elapsed.TotalSeconds + " s");
				}
			}

			public static IDisposable Block(float seconds, string label) { return new Guard { budget = seconds, label = label }; }
		}
	}
}
