/*
 * Runs this assembly's NUnit tests in process. It loads the assembly, optionally keeps only tests
 * whose full name matches the first argument, and runs them. It prints each test case's status,
 * with message and stack trace for failures, and then the totals.
 */
using System;
using System.Linq;
using System.Reflection;
using NUnit.Framework.Api;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;

namespace SiteProjects.Tests
{
    /// <summary>Runs the tests of this assembly (those whose full name matches the pattern given, if any) with NUnit's own runner and prints each failure and the totals.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            NUnitTestAssemblyRunner runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
            runner.Load(Assembly.GetExecutingAssembly(), new System.Collections.Generic.Dictionary<string, object>());
            // re='1' makes the escaped argument a regular expression on full names, so "MyTasks"
            // runs only MyTasksTests.
            TestFilter filter = args.Length > 0 ? TestFilter.FromXml("<filter><test re='1'>" + System.Security.SecurityElement.Escape(args[0]) + "</test></filter>") : TestFilter.Empty;
            ITestResult result = runner.Run(TestListener.NULL, filter);
            foreach (ITestResult test in Leaves(result))
                Console.WriteLine("{0}: {1}{2}", test.ResultState.Status, test.FullName,
                    test.ResultState.Status == TestStatus.Failed ? Environment.NewLine + test.Message + Environment.NewLine + test.StackTrace : "");
            Console.WriteLine("{0} passed, {1} failed", result.PassCount, result.FailCount);
            // A filter that matches nothing still returns 1, so an empty run is not counted as
            // success.
            return result.FailCount == 0 && result.PassCount > 0 ? 0 : 1;
        }

        static System.Collections.Generic.IEnumerable<ITestResult> Leaves(ITestResult result)
        {
            // Assembly and fixture results are suites with children; only the test cases at the
            // bottom are returned.
            return result.HasChildren ? result.Children.SelectMany(Leaves) : new[] { result };
        }
    }
}
