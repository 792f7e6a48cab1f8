/*
 * Times repeated code sections with a Stopwatch. Begin restarts timing, End adds the elapsed span
 * to total and updates min and max, and Print logs all three in milliseconds before resetting min
 * and max. Reset leaves total unchanged. BasicProfilerTimer's constructor and Dispose do nothing.
 */
using System;
using System.Diagnostics;
using UnityEngine;

public class BasicProfiler
{
	Stopwatch timer;
	public TimeSpan total;

	TimeSpan max;
	TimeSpan min;
	string text;

	public BasicProfiler(string text)
	{
		this.text = text;
		timer = new Stopwatch();
		Reset();
	}

	public void Begin()
	{
		timer.Reset();
		timer.Start();
	}

	public TimeSpan End()
	{
		timer.Stop();
		TimeSpan time = timer.Elapsed;

		if (time > max)
		{
			max = time;
		}
		if (time < min)
		{
			min = time;
		}
		total += time;

		return time;
	}

	public void Print(String text)
	{
		// A null argument falls back to the label given to the constructor.
		UnityEngine.Debug.Log((text == null ? this.text : text) + String.Format(" min : {0}, max : {1}, total : {2}", min.TotalMilliseconds, max.TotalMilliseconds, total.TotalMilliseconds));
		Reset();

	}

	public void Reset()
	{
		// Extreme starting values ensure the first End sets both min and max.
		min = TimeSpan.MaxValue;
		max = TimeSpan.MinValue;
	}
}

public class BasicProfilerTimer : IDisposable
{
	public BasicProfilerTimer(string id)
	{
	}

	public void Dispose()
	{
	}
}
