using EVLAZA.Testing;
using EVLAZA.Tests;
using Xunit;

// The tests share the program's single PDMApplicationCoordinator, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EVLAZA.Tests.Xunit
{
    /// <summary>
    /// Expert Mode > Run Unit Tests: the program's own TestRunner suite, built as
    /// MainForm.testToolStripMenuItem_Click builds it.
    /// </summary>
    public class BuiltInSuiteTests
    {
        [Fact]
        public void RunUnitTestsSuitePasses()
        {
            // PDMApplicationCoordinator primes Capability at startup, before Run Unit Tests can be reached.
            EVLAZA.PDMObjects.Capability.Initialise(typeof(EVLAZA.PDMObjects.PDMobjBaseClass).Assembly);
            var summary = new TestRunner()
                .AddTestClass<VersioningTestsComprehensive>()
                .AddTestClass<CANIDPrecisionTests>()
                .AddTestClass<SimulationTests>()
                .AddTestClass<TutorialValidationTests>()
                .RunAll();

            var failed = summary.Results.Where(r => !r.Passed).Select(r => $"{r.TestName}: {r.ErrorMessage}");
            global::Xunit.Assert.True(summary.TotalTests > 0, "The suite ran no test.");
            global::Xunit.Assert.True(summary.FailedTests == 0, string.Join("\n", failed));
        }
    }
}
