/*
 * Covers deleting a project site. The author follows the site's delete button to the delete page,
 * downloads the site's documents as a zip and deletes the site, after which it leaves another
 * member's list. A checked-out file stops the download. A non-author sees a disabled button, is
 * sent away from the delete page and cannot delete by posting.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using NUnit.Framework;

namespace SiteProjects.Tests
{
    public class DeleteProjectTests
    {
        [Test]
        public void The_author_downloads_her_documents_then_deletes_the_project()
        {
            Browser erin = new Browser("erin");
            Page toDelete = erin.Post(erin.Get("/projects/gemini/default.aspx"), "DeleteProject$ctl00$imgDeleteProject");
            Assert.AreEqual(Browser.Site + "/projects/gemini/_layouts/DeleteProject/deleteProject.aspx", toDelete.Location);
            Page deletePage = erin.Get(toDelete.Location);
            // "&#39;" is the encoded apostrophe around the download URL in the rendered script.
            StringAssert.Contains("openCenteredWindow(&#39;" + Browser.Site + "/projects/gemini/_layouts/DownloadContent/Download.aspx&#39;)", deletePage.Html);

            Page download = erin.Get("/projects/gemini/_layouts/DownloadContent/Download.aspx");
            using (ZipArchive zip = new ZipArchive(new MemoryStream(download.Body)))
            {
                // Entry paths are relative to the site and are compared without regard to order.
                CollectionAssert.AreEquivalent(new[] { "Shared Documents/plan.txt", "Shared Documents/spec.txt" }, zip.Entries.Select(e => e.FullName));
                using (StreamReader reader = new StreamReader(zip.GetEntry("Shared Documents/spec.txt").Open()))
                    Assert.AreEqual("Gemini specification", reader.ReadToEnd());
            }

            Page deleted = erin.Post(deletePage, "btnDel");
            Assert.AreEqual(Browser.Site + "/", deleted.Location);
            StringAssert.DoesNotContain(">Gemini</a>", new Browser("bob").Get("/_layouts/MyProjects/MyProjects.aspx").Html);
        }

        [Test]
        public void A_checked_out_file_stops_the_download()
        {
            Page page = new Browser("erin").Get("/projects/hydra/_layouts/DownloadContent/Download.aspx");
            StringAssert.Contains("Currently one or more files are checked out by other users.", page.Html);
        }

        [Test]
        public void Nobody_but_the_author_may_delete_the_project()
        {
            Browser bob = new Browser("bob");
            // aspNetDisabled is the class ASP.NET adds to a disabled control.
            StringAssert.IsMatch("id=\"DeleteProject_ctl00_imgDeleteProject\"[^>]* class=\"aspNetDisabled\"", bob.Get("/projects/hydra/default.aspx").Html);
            Page page = bob.Get("/projects/hydra/_layouts/DeleteProject/deleteProject.aspx");
            Assert.AreEqual(Browser.Site + "/projects/hydra", page.Location);
            // With no form action in the redirect's body, Post sends btnDel straight to the delete
            // page's URL.
            bob.Post(page, "btnDel");
            // The site still serves its home page, so the post deleted nothing.
            StringAssert.Contains("<h1>Hydra</h1>", bob.Get("/projects/hydra/default.aspx").Html);
        }
    }
}
