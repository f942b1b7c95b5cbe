/*
 * Tests ThreadProcessor's scheduling. Worker tasks run on a background thread, while their
 * callbacks and MainThread-priority tasks run only when Host advances a frame. The worker takes
 * higher priorities first. Each test builds a fresh processor through StartProcessor and polls
 * with WaitUntil, which fails the test after five seconds.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

public class ThreadingTests
{
	private static ThreadProcessor StartProcessor()
	{
		// The host is reset before the component is created and the new processor is cleared, so a
		// test starts without objects or queued tasks from an earlier one.
		Host.Reset();
		var processor = new GameObject("ThreadProcessor").AddComponent<ThreadProcessor>();
		processor.Clear();
		return processor;
	}

	private static void WaitUntil(Func<bool> condition)
	{
		var clock = Stopwatch.StartNew();
		while (!condition())
		{
			Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
			Thread.Sleep(5);
		}
	}

	[Fact]
	public void BackgroundTaskRunsOffTheMainThreadAndItsCallbackRunsInTheNextFrameOnTheMainThread()
	{
		var processor = StartProcessor();
		bool? taskOnMainThread = null;
		bool? callbackOnMainThread = null;

		ThreadProcessor.AddTask(() => taskOnMainThread = ThreadProcessor.IsMainThread, ThreadProcessor.Priority.Normal,
			() => callbackOnMainThread = ThreadProcessor.IsMainThread);
		// A count of 1 here is the pending callback: the task has finished, but its callback waits
		// for the next frame.
		WaitUntil(() => taskOnMainThread.HasValue && processor.QueuedTasksCount == 1);

		Assert.False(taskOnMainThread.Value);
		Assert.Null(callbackOnMainThread);
		Host.Frame();
		Assert.True(callbackOnMainThread);
		Assert.Equal(0, processor.QueuedTasksCount);
	}

	[Fact]
	public void WorkerTakesHigherPrioritiesFirstAndMainThreadTasksAddedInAFrameWaitForTheNext()
	{
		var processor = StartProcessor();
		var order = new List<string>();
		var gate = new ManualResetEventSlim();
		// The gate blocks the worker, so every later task is queued before any is picked and the
		// order depends on priority alone.
		ThreadProcessor.AddTask(() => gate.Wait());
		ThreadProcessor.AddTask(() => order.Add("low"), ThreadProcessor.Priority.Low);
		ThreadProcessor.AddTask(() => order.Add("autosave"), ThreadProcessor.Priority.BelowNormal, null, ThreadProcessor.TaskType.AutoSave);
		ThreadProcessor.AddTask(() => order.Add("high"), ThreadProcessor.Priority.High);
		ThreadProcessor.AddTask(() =>
		{
			order.Add("main");
			ThreadProcessor.AddTask(() => order.Add("main again"), ThreadProcessor.Priority.MainThread);
		}, ThreadProcessor.Priority.MainThread);

		// The AutoSave-typed task is removed before the gate opens, which is why "autosave" never
		// appears in order.
		processor.Clear(ThreadProcessor.TaskType.AutoSave);
		gate.Set();
		// The one task left is the MainThread task, which only a Host frame runs.
		WaitUntil(() => processor.QueuedTasksCount == 1);
		Assert.Equal(new[] { "high", "low" }, order);

		Host.Frame();
		Assert.Equal(new[] { "high", "low", "main" }, order);
		// "main again" was added during the frame that ran "main", so it waits for this second
		// frame.
		Host.Frame();
		Assert.Equal(new[] { "high", "low", "main", "main again" }, order);
	}
}
