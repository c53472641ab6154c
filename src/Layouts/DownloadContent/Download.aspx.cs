/*
 * Zips every file in the current web's document libraries whose author is the current user and
 * streams the zip as a download. Each matching item goes in as a file, or for a folder together
 * with its whole subtree, under a path that starts with the library title. AddFile sets the
 * checkoutStatus field when it meets a checked-out file. That stops both loops, and the page then
 * sends a script that alerts and closes the window instead of the zip. Any exception is reported
 * the same way, using its message.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.IO;
using SiteProjects.Classes;
using Microsoft.SharePoint.WebControls;

namespace SiteProjects.Layouts.DownloadContent
{
    public partial class Download : LayoutsPageBase
    {      
        /// <summary>
        /// 0 means no checked-out file has been met yet. AddFile sets it to 1, and nothing resets
        /// it during the request.
        /// </summary>
        private int checkoutStatus = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            
            string authorLogin;
           
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (ZipFileBuilder builder = new ZipFileBuilder(ms))
                    {
                        using (SPSite osite = new SPSite(SPContext.Current.Web.Url))
                        {
                            using (SPWeb webSite = osite.OpenWeb())
                            {
                                webSite.AllowUnsafeUpdates = true;
                                string username = webSite.CurrentUser.LoginName;

                                for (int p = 0; p < SPContext.Current.Web.Lists.Count; p++)
                                {
                                    // Only lists whose base type is DocumentLibrary are read.
                                    if (webSite.Lists[p].BaseType.ToString() == "DocumentLibrary")
                                    {
                                        SPDocumentLibrary library = (SPDocumentLibrary)webSite.Lists[p];
                                        
                                        foreach (SPListItem item in library.Items)
                                        {
                                            SPFile file = item.File;
                                            authorLogin = file.Author.LoginName;
                                            // Login names are compared exactly, so the comparison
                                            // is case-sensitive.
                                            if (username == authorLogin)
                                            {
                                                // Once AddFile has set the flag, this break ends the
                                                // item loop, and the check after the loop ends the
                                                // library loop.
                                                if (checkoutStatus == 0)
                                                {
                                                    if (item.IsFolder())
                                                    {
                                                        AddFolder(builder, item.Folder, library.Title);
                                                    }
                                                    else
                                                    {
                                                        AddFile(builder, item.File, library.Title);
                                                    }                                                    
                                                    
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        if (checkoutStatus != 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Finish is called on the builder before the stream's contents are copied
                        // to the response.
                        if (checkoutStatus == 0)
                        {
                            builder.Finish();
                            System.Threading.Thread.Sleep(10000);
                            WriteStreamToResponse(ms);
                        }
                        else
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("<script language='javascript'>");
                            sb.Append("alert('Please download the files later on. Currently one or more files are checked out by other users.');");
                            sb.Append("window.close();");
                            sb.Append("</script>");
                            // Only the first script registered under the "MyScript" key for this
                            // type is rendered.
                            Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", sb.ToString());                            
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
                // Single quotes are removed so the message cannot end the JavaScript string
                // literal; for example, "can't open" becomes "cant open".
                msg = msg.Replace("'","");
                StringBuilder sb = new StringBuilder();
                sb.Append("<script language='javascript'>");
                sb.Append("alert('" + msg + "');");
                sb.Append("window.close();");
                sb.Append("</script>");
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", sb.ToString());                
            }
        }

        /// <summary>
        /// A file with any checkout is not added, and it sets the flag that cancels the whole
        /// download. Read errors are swallowed, so that file is simply left out of the zip.
        /// </summary>
        public void AddFile(ZipFileBuilder builder, SPFile file, string folder)
        {            
            try
            {
                if (file.CheckOutStatus != SPFile.SPCheckOutStatus.None)
                {
                    checkoutStatus = 1;
                }
                else
                {
                    using (Stream fileStream = file.OpenBinaryStream())
                    {
                        // Entry paths join the folder and the file name with a backslash, for
                        // example "Documents\report.docx".
                        builder.Add(folder + "\\" + file.Name, fileStream);
                        fileStream.Close();
                    }
                }
            }
            catch 
            {
            }
        }

        public void AddFolder(ZipFileBuilder builder, SPFolder folder, string parentFolder)
        {            
            // An empty parent gives just the folder's own name. Otherwise the names nest, so
            // "Documents" and "Reports" give "Documents\Reports".
            string folderName = parentFolder == string.Empty ? folder.Name : parentFolder + "\\" + folder.Name;
            // The directory entry is added before its files and subfolders, which recurse with
            // this folder as their parent.
            builder.AddDirectory(folderName);

            foreach (SPFile file in folder.Files)
            {
                AddFile(builder, file, folderName);
            }

            foreach (SPFolder childFolder in folder.SubFolders)
            {
                AddFolder(builder, childFolder, folderName);
            }
        }
               
        private void WriteStreamToResponse(MemoryStream ms)
        {
            // An empty stream writes nothing, so the response is left as it is.
            if (ms.Length > 0)
            {
                // The file name is the current time as a Windows file time, for example
                // "133000000000000000.zip".
                string zipFileName = DateTime.Now.ToFileTime().ToString() + ".zip";
                Response.Clear();
                Response.ClearHeaders();
                Response.ClearContent();
                Response.AddHeader("Content-Length", ms.Length.ToString());
                Response.AddHeader("Content-Disposition", "attachment; filename=" + zipFileName);
                Response.ContentType = "application/octet-stream";
                // The buffer holds the whole stream, so the first Read copies everything. The next
                // Read returns 0 and ends the loop.
                byte[] buf = new byte[ms.Length];
                ms.Position = 0;
                int count;
                do
                {
                    count = ms.Read(buf, 0, buf.Length);
                    Response.OutputStream.Write(buf, 0, count);
                }
                while (count > 0);

                Response.Flush();
                Response.Clear();
                // Response.End stops further page processing, so no page markup follows the zip
                // bytes.
                Response.End();
            }
        }

    }
}
