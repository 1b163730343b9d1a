/*
 * Provides a small reflection-based test harness: attributes mark test classes and methods, the
 * Assert helpers signal failure by throwing AssertionException, and TestRunner finds and invokes
 * the marked methods. Test classes reach the runner through AddTestClass or DiscoverTests. RunAll
 * then creates one instance per class, runs each [Test] method on it through RunSingleTest, and
 * records one TestResult per method in a TestRunSummary. Any exception a test throws marks that
 * result failed with its message, so a failed assertion and an unexpected error are reported the
 * same way. GetSummaryText renders the collected results grouped by category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EVLAZA.Testing
{
    /// <summary>
    /// Attribute to mark a method as a test.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class TestAttribute : Attribute
    {
        /// <summary>
        /// Free-text label copied into TestResult.Description and shown after the test name in the
        /// summary; an empty value adds no suffix.
        /// </summary>
        public string Description { get; set; }
        
        public TestAttribute(string description = "")
        {
            Description = description;
        }
    }

    /// <summary>
    /// Attribute to mark a class as containing test methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TestClassAttribute : Attribute
    {
        /// <summary>
        /// RunAll uses this as-is whenever the attribute is present, so the default empty string is
        /// grouped under General rather than under the class name.
        /// </summary>
        public string Category { get; set; }
        
        public TestClassAttribute(string category = "")
        {
            Category = category;
        }
    }

    /// <summary>
    /// Exception thrown when an assertion fails.
    /// </summary>
    public class AssertionException : Exception
    {
        /// <summary>
        /// Every Assert helper throws this type, but the runner handles it like any other exception
        /// and only uses its message.
        /// </summary>
        public AssertionException(string message) : base(message) { }
    }

    /// <summary>
    /// Assertion helper class with common assertion methods.
    /// </summary>
    public static class Assert
    {
        /// <summary>
        /// Compares through EqualityComparer&lt;T&gt;.Default, so IEquatable&lt;T&gt; or an Equals
        /// override decides equality and two nulls count as equal; a supplied message replaces the
        /// generated Expected/Actual text instead of adding to it.
        /// </summary>
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual))
            {
                throw new AssertionException(message ?? $"Expected: {expected}, Actual: {actual}");
            }
        }

        public static void AreNotEqual<T>(T notExpected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(notExpected, actual))
            {
                throw new AssertionException(message ?? $"Expected value to differ from: {notExpected}");
            }
        }

        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
            {
                throw new AssertionException(message ?? "Expected: True, Actual: False");
            }
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
            {
                throw new AssertionException(message ?? "Expected: False, Actual: True");
            }
        }

        public static void IsNull(object obj, string message = null)
        {
            if (obj != null)
            {
                throw new AssertionException(message ?? $"Expected null, but got: {obj}");
            }
        }

        public static void IsNotNull(object obj, string message = null)
        {
            if (obj == null)
            {
                throw new AssertionException(message ?? "Expected non-null value, but got null");
            }
        }

        /// <summary>
        /// Returns at the first equal item, so an empty sequence always fails; a null sequence
        /// throws NullReferenceException from foreach rather than an AssertionException.
        /// </summary>
        public static void Contains<T>(T expected, IEnumerable<T> collection, string message = null)
        {
            foreach (var item in collection)
            {
                if (EqualityComparer<T>.Default.Equals(expected, item))
                {
                    return;
                }
            }
            throw new AssertionException(message ?? $"Collection does not contain: {expected}");
        }

        /// <summary>
        /// Fails at the first matching item; an empty sequence passes.
        /// </summary>
        public static void DoesNotContain<T>(T notExpected, IEnumerable<T> collection, string message = null)
        {
            foreach (var item in collection)
            {
                if (EqualityComparer<T>.Default.Equals(notExpected, item))
                {
                    throw new AssertionException(message ?? $"Collection should not contain: {notExpected}");
                }
            }
        }

        /// <summary>
        /// Strict comparison on int only: Greater(5, 5) fails because 5 &lt;= 5.
        /// </summary>
        public static void Greater(int value, int threshold, string message = null)
        {
            if (value <= threshold)
            {
                throw new AssertionException(message ?? $"Expected {value} to be greater than {threshold}");
            }
        }

        public static void Less(int value, int threshold, string message = null)
        {
            if (value >= threshold)
            {
                throw new AssertionException(message ?? $"Expected {value} to be less than {threshold}");
            }
        }

        /// <summary>
        /// Inclusive bound: GreaterOrEqual(5, 5) passes and GreaterOrEqual(4, 5) fails.
        /// </summary>
        public static void GreaterOrEqual(int value, int threshold, string message = null)
        {
            if (value < threshold)
            {
                throw new AssertionException(message ?? $"Expected {value} to be greater than or equal to {threshold}");
            }
        }

        /// <summary>
        /// Any exception from the action, including an AssertionException raised inside it, is
        /// rewrapped, so the original type survives only in the message text.
        /// </summary>
        public static void DoesNotThrow(Action action, string message = null)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                throw new AssertionException(message ?? $"Expected no exception, but got {ex.GetType().Name}: {ex.Message}");
            }
        }

        /// <summary>
        /// The first catch accepts TException and any subclass of it, so Throws&lt;Exception&gt;
        /// passes for every exception. Other exception types fail and report their type name, and a
        /// normal return reaches the final throw after the try block.
        /// </summary>
        public static void Throws<TException>(Action action, string message = null) where TException : Exception
        {
            try
            {
                action();
            }
            catch (TException)
            {
                return;
            }
            catch (Exception ex)
            {
                throw new AssertionException(message ?? $"Expected {typeof(TException).Name}, but got {ex.GetType().Name}: {ex.Message}");
            }
            throw new AssertionException(message ?? $"Expected {typeof(TException).Name}, but no exception was thrown");
        }
    }

    /// <summary>
    /// Represents a single test result.
    /// </summary>
    public class TestResult
    {
        public string TestName { get; set; }
        public string Description { get; set; }
        public bool Passed { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Wall-clock time taken from DateTime.Now around the invocation; it stays zero for
        /// constructor-failure results, which never set it.
        /// </summary>
        public TimeSpan Duration { get; set; }
        public string Category { get; set; }
    }

    /// <summary>
    /// Collects and reports test results.
    /// </summary>
    public class TestRunSummary
    {
        public List<TestResult> Results { get; } = new List<TestResult>();
        
        public int TotalTests => Results.Count;
        /// <summary>
        /// Both counts rescan Results on every read, so they include results added after the
        /// summary was created.
        /// </summary>
        public int PassedTests => Results.FindAll(r => r.Passed).Count;
        public int FailedTests => Results.FindAll(r => !r.Passed).Count;
        /// <summary>
        /// RunAll sets this to the span across all classes, including instance creation, so it can
        /// exceed the sum of the per-test durations.
        /// </summary>
        public TimeSpan TotalDuration { get; set; }

        public string GetSummaryText()
        {
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("═══════════════════════════════════════════════════════════");
            sb.AppendLine("                      TEST RUN SUMMARY                      ");
            sb.AppendLine("═══════════════════════════════════════════════════════════");
            sb.AppendLine($"Total: {TotalTests} | Passed: {PassedTests} | Failed: {FailedTests}");
            sb.AppendLine($"Duration: {TotalDuration.TotalMilliseconds:F0}ms");
            sb.AppendLine("───────────────────────────────────────────────────────────");
            
            // Results are bucketed by category before printing, with null or empty categories
            // merged into General; within a bucket they keep the order in which they were added.
            var categories = new Dictionary<string, List<TestResult>>();
            foreach (var result in Results)
            {
                var cat = string.IsNullOrEmpty(result.Category) ? "General" : result.Category;
                if (!categories.ContainsKey(cat))
                    categories[cat] = new List<TestResult>();
                categories[cat].Add(result);
            }

            foreach (var cat in categories)
            {
                sb.AppendLine($"\n📁 {cat.Key}");
                foreach (var test in cat.Value)
                {
                    var status = test.Passed ? "✅ PASS" : "❌ FAIL";
                    var desc = string.IsNullOrEmpty(test.Description) ? "" : $" - {test.Description}";
                    sb.AppendLine($"   {status} | {test.TestName}{desc} ({test.Duration.TotalMilliseconds:F0}ms)");
                    // Error text is printed only for failures, and only when a message exists.
                    if (!test.Passed && !string.IsNullOrEmpty(test.ErrorMessage))
                    {
                        sb.AppendLine($"           └─ {test.ErrorMessage}");
                    }
                }
            }
            sb.AppendLine("\n═══════════════════════════════════════════════════════════");
            return sb.ToString();
        }
    }

    /// <summary>
    /// Discovers and runs all test methods marked with [Test] attribute.
    /// </summary>
    public class TestRunner
    {
        /// <summary>
        /// Classes are visited by RunAll and RunTest in registration order; nothing removes
        /// duplicates, so a type added both by AddTestClass and by DiscoverTests runs twice.
        /// </summary>
        private readonly List<Type> _testClasses = new List<Type>();

        /// <summary>
        /// Returns this so that registrations and DiscoverTests can be chained before RunAll.
        /// </summary>
        public TestRunner AddTestClass<T>() where T : class
        {
            _testClasses.Add(typeof(T));
            return this;
        }

        public TestRunner AddTestClass(Type testClassType)
        {
            _testClasses.Add(testClassType);
            return this;
        }

        public TestRunner DiscoverTests(System.Reflection.Assembly assembly = null)
        {
            // Without an argument, it scans the assembly that contains TestRunner, not the
            // caller's assembly.
            assembly = assembly ?? System.Reflection.Assembly.GetExecutingAssembly();
            
            foreach (var type in assembly.GetTypes())
            {
                var attr = type.GetCustomAttribute<TestClassAttribute>();
                if (attr != null)
                {
                    _testClasses.Add(type);
                }
            }
            return this;
        }

        public TestRunSummary RunAll()
        {
            var summary = new TestRunSummary();
            var startTime = DateTime.Now;
            
            foreach (var testClass in _testClasses)
            {
                var classAttr = testClass.GetCustomAttribute<TestClassAttribute>();
                var category = classAttr?.Category ?? testClass.Name;
                
                object instance;
                try
                {
                    // Needs a public parameterless constructor; if creation throws, a single
                    // failed "(Constructor)" result is recorded for the class and none of its
                    // tests run.
                    instance = Activator.CreateInstance(testClass);
                }
                catch (Exception ex)
                {
                    summary.Results.Add(new TestResult
                    {
                        TestName = testClass.Name + " (Constructor)",
                        Category = category,
                        Passed = false,
                        ErrorMessage = "Failed to create test class instance: " + ex.Message
                    });
                    continue;
                }

                // GetMethods returns public methods, inherited ones included, and only those
                // carrying [Test] run. They all share the one instance created above, so state
                // left by one test is visible to the next.
                foreach (var method in testClass.GetMethods())
                {
                    var testAttr = method.GetCustomAttribute<TestAttribute>();
                    if (testAttr == null) continue;

                    var result = RunSingleTest(instance, method, category, testAttr.Description);
                    summary.Results.Add(result);
                }
            }
            
            summary.TotalDuration = DateTime.Now - startTime;
            return summary;
        }

        /// <summary>
        /// Returns the first public [Test] method with this name, checking the registered classes
        /// in order, and runs it on a fresh instance; a same-named method without [Test] is passed
        /// over and the search continues.
        /// </summary>
        public TestResult RunTest(string testName)
        {
            foreach (var testClass in _testClasses)
            {
                var classAttr = testClass.GetCustomAttribute<TestClassAttribute>();
                var category = classAttr?.Category ?? testClass.Name;
                
                var method = testClass.GetMethod(testName);
                if (method != null)
                {
                    var testAttr = method.GetCustomAttribute<TestAttribute>();
                    if (testAttr != null)
                    {
                        var instance = Activator.CreateInstance(testClass);
                        return RunSingleTest(instance, method, category, testAttr.Description);
                    }
                }
            }
            
            // The not-found result has no category, so it would print under General.
            return new TestResult
            {
                TestName = testName,
                Passed = false,
                ErrorMessage = $"Test '{testName}' not found"
            };
        }

        /// <summary>
        /// Invokes with no arguments, so a test method that declares parameters fails with the
        /// message of the invocation error.
        /// </summary>
        private TestResult RunSingleTest(object instance, System.Reflection.MethodInfo method, string category, string description)
        {
            var startTime = DateTime.Now;
            var result = new TestResult
            {
                TestName = method.Name,
                Description = description,
                Category = category
            };

            try
            {
                method.Invoke(instance, null);
                result.Passed = true;
            }
            catch (System.Reflection.TargetInvocationException tie)
            {
                result.Passed = false;
                result.ErrorMessage = tie.InnerException?.Message ?? tie.Message;
            }
            catch (Exception ex)
            {
                result.Passed = false;
                result.ErrorMessage = ex.Message;
            }

            // Duration is recorded on both the pass path and the fail path.
            result.Duration = DateTime.Now - startTime;
            return result;
        }
    }
}
