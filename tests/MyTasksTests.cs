/*
 * Checks that the tasks page lists, across all projects, exactly the tasks assigned to the
 * signed-in user, and that a user with none sees the empty-view message.
 */
using System.Linq;
using System.Text.RegularExpressions;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class MyTasksTests
    {
        static string[] Tasks(string account)
        {
            Page page = new Browser(account).Get("/_layouts/MyTasks/My_Tasks.aspx");
            // Turns each row into link|title|three cells joined with '|'. The fourth cell's "id;#"
            // lookup prefix is dropped, so "3;#Bob" contributes "Bob".
            return Regex.Matches(page.Html, "<td><a href=\"([^\"]*)\">([^<]*)</a></td><td>([^<]*)</td><td>\\d+;#([^<]*)</td><td>([^<]*)</td>")
                .Cast<Match>().Select(m => string.Join("|", m.Groups.Cast<Group>().Skip(1).Select(g => g.Value))).ToArray();
        }

        [Test]
        public void Each_user_sees_exactly_the_tasks_assigned_to_him_in_every_project()
        {
            // The order of rows does not matter, but an extra or missing task fails the test.
            CollectionAssert.AreEquivalent(new[]
            {
                "/projects/apollo//Lists/Tasks/DispForm.aspx?ID=1|Draft the plan|Apollo|Bob Brown|Alice Adams",
                "/projects/borealis//Lists/Tasks/DispForm.aspx?ID=1|Order the sensors|Borealis|Bob Brown|Alice Adams",
            }, Tasks("bob"));
            CollectionAssert.AreEquivalent(new[] { "/projects/apollo//Lists/Tasks/DispForm.aspx?ID=2|Review the budget|Apollo|Alice Adams|Bob Brown" }, Tasks("alice"));
        }

        [Test]
        public void A_user_with_no_task_is_told_so()
        {
            StringAssert.Contains("There are no items to show in this view.", new Browser("carol").Get("/_layouts/MyTasks/My_Tasks.aspx").Html);
        }
    }
}
