using System.Reflection;
using Xunit;
using Xunit.Sdk;

// The engine stand-in keeps its objects, time and scenes in static state, as the engine does: one test at a time,
// and no test's objects are left to the next.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: ResetEngineAfterTest]

public class ResetEngineAfterTestAttribute : BeforeAfterTestAttribute
{
	public override void After(MethodInfo methodUnderTest)
	{
		// The worker's queues are static: what a test's world left queued would hold up the next one's loading.
		new UnityEngine.GameObject("ThreadProcessor").AddComponent<ThreadProcessor>().Clear();
		UnityEngine.Host.Reset();
		UnityEngine.Host.Shaping = null;
	}
}
