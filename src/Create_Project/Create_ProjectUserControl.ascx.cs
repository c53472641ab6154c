/*
 * Handles the project-creation form. From the entered name it derives a lower-case,
 * underscore-joined path under /projects/ and checks that no site collection already uses it.
 * Under elevated privileges it then creates the site collection, uploads and activates a solution
 * package read from the layouts folder, applies that package's web template and creates the
 * default groups. A long-operation page is shown while this runs and ends by redirecting to the
 * new site. SendMail fills an HTML template file and mails it to the address captured in
 * Page_Load. Errors are shown in lblMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using System.Collections;
using Microsoft.SharePoint.Administration;
using SPSecurity = Microsoft.SharePoint.SPSecurity;
using System.Drawing;
using System.IO;
using SiteProjects.Classes;
using Microsoft.SharePoint.Utilities;
namespace SiteProjects.Create_Project
{
    public partial class Create_ProjectUserControl : UserControl
    {

        
        SPWeb webSite = null;
        
        string CurrentUserEmail;
        protected void Page_Load(object sender, EventArgs e)
        {

            // Captured on every load, including postbacks, so SendMail has the address when the
            // button handler runs.
            CurrentUserEmail = SPContext.Current.Web.CurrentUser.Email;
              
        }

        protected void imbCancel_Click(object sender, ImageClickEventArgs e)
        {
           
                // Passing false lets the page finish normally instead of aborting the thread.
                Response.Redirect(SPContext.Current.Site.Url + "/default.aspx", false);
        }
                
        protected void imbCreateProject_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                string userName = string.Empty;
                string displayName = string.Empty;                               
                string title = string.Empty;
                string physicalPath = string.Empty;
                string TemplateName = string.Empty;
                string urlPage = Request.Url.ToString();
                                                
                // Example: " My Project " becomes "my_project", giving the url
                // /projects/my_project. Only spaces are replaced; other characters pass through
                // unchanged.
                title = txtCreateProjectName.Text.ToLower().Trim();
                title = title.Replace(" ", "_");
                
                            
           
                
                string titlePath = title;
                // The package file is read later, inside the elevated block. If it is missing,
                // ReadAllBytes throws there and the outer catch reports the error.
                physicalPath = Server.MapPath("/_layouts/CreateProject/LorreTraProjectV6.wsp");
                TemplateName = "LorreTraProjectV6.wsp";

                
                string url = "/projects/" + titlePath;
                string accountName = string.Empty;

                SPSite site = SPContext.Current.Site;
                webSite = SPContext.Current.Web;

                SPWeb contextWeb = Microsoft.SharePoint.WebControls.SPControl.GetContextWeb(Context);
                SPUser contextUser = contextWeb.CurrentUser;

                displayName = contextUser.Name;
                // urlPage is overwritten with the context web's URL.
                urlPage = webSite.Url;

                userName = Context.User.Identity.Name;
                                
                    
                    accountName = userName;

                    // For a forms identity, the part after the last '|' is kept. For example,
                    // "i:0#.f|sqlmember|user1" gives "|user1" from Substring, and the Trim reduces
                    // it to "user1".
                    if (userName.Contains("f|sqlmember|"))
                    {
                        userName = userName.Substring(userName.LastIndexOf('|')).Trim(new char[] { '|' }).Trim();
                    }
                    else
                    {
                        if(userName.Contains("0#.w|"))
                        {
                            accountName = "i:" + userName;
                            userName = userName.Replace("0#.w|", "");
                        }
                        else
                        {
                            userName = userName.Replace("i:0#.w|", "");
                        }
                    }
                    int slashIndex = userName.IndexOf("\\");
                    if (slashIndex > 0)
                        userName = userName.Substring(slashIndex + 1);
                



                SPWebApplication webApp = SPContext.Current.Site.WebApplication;

              
                // SiteExists rebuilds the same path from the text box instead of using title.
                bool checkSites = SiteExists(); 

                
                if (checkSites == false)
                {
                    // Begin must come before the slow work so the leading and trailing HTML is
                    // shown while it runs. End later sends the browser on.
                    SPLongOperation longOperation = new SPLongOperation(this.Page);
                    longOperation.LeadingHTML = "<DIV><H3>Creating project site</H3></DIV>";
                    longOperation.TrailingHTML = "<DIV><H5>Your project site is being created  and will be mounted to the Research Data Store directory share.The directory will be created shortly, please try to mount in 1 hour.</H4></DIV>";
                    longOperation.Begin();
                   
                        SPSecurity.RunWithElevatedPrivileges(delegate()
                        {
                            // Creates the collection with LCID 1033 and a null template, so the
                            // template is applied after the package is activated. userName is used
                            // as both owner login and owner name. The title is the raw text box
                            // text, not the normalized path.
                            using (SPSite oSPSite = webApp.Sites.Add("/projects/" + title, txtCreateProjectName.Text, txtDescription.Text, 1033, null, userName, userName, null))
                            {                                
                                SPWeb rootWeb = oSPSite.RootWeb;
                                rootWeb.Created = DateTime.UtcNow.ToLocalTime();

                                // Uploading the package to the solution gallery and adding it by
                                // its gallery item ID must happen first: its features and
                                // templates only then appear in FeatureDefinitions and
                                // GetAvailableWebTemplates.
                                SPDocumentLibrary solutionGallery = (SPDocumentLibrary)oSPSite.GetCatalog(SPListTemplateType.SolutionCatalog);
                                SPFile solution = solutionGallery.RootFolder.Files.Add(TemplateName, System.IO.File.ReadAllBytes(physicalPath));
                                SPUserSolution userSolution = oSPSite.Solutions.Add(solution.Item.ID);

                                Guid solutionId = userSolution.SolutionId;

                                SPFeatureDefinitionCollection featureDefinitions = oSPSite.FeatureDefinitions;

                               
                           
                                // Only site-scoped features that belong to this solution are
                                // activated here. Web-scoped ones are not activated by this loop.
                                IEnumerable<SPFeatureDefinition> featuresForSolution = from SPFeatureDefinition f in featureDefinitions
                                                                                       where f.SolutionId.Equals(solutionId)
                                                                                        && f.Scope == SPFeatureScope.Site
                                                                                       select f;

                                foreach (SPFeatureDefinition featureDefinition in featuresForSolution)
                                {
                                    oSPSite.Features.Add(featureDefinition.Id, false, SPFeatureDefinitionScope.Site);
                                }
                                
                                SPWebTemplateCollection templates = oSPSite.RootWeb.GetAvailableWebTemplates(1033);
                                         // The template is matched by its title. If none matches,
                                         // ApplyWebTemplate is skipped without an error.
                                         SPWebTemplate template = (from SPWebTemplate t in templates
                                                                     where t.Title == "LorreTraProjectV6"
                                                                    select t).FirstOrDefault();


                                if (template != null)
                                {
                                    oSPSite.RootWeb.ApplyWebTemplate(template.Name);
                                }

                                // accountName is passed as both the primary and the secondary
                                // owner login, and title seeds the group names.
                                oSPSite.RootWeb.CreateDefaultAssociatedGroups(accountName, accountName, title);
                            } 
                        });
                        string MailDescription = "Your Project site is created successfully the url is:   ";
                        MailDescription = MailDescription + urlPage + url;

                        // The mail greets the user by display name rather than by login.
                        bool isSuccessMail = SendMail(displayName);

                        string Siteurl = SPContext.Current.Site.Url + url + "/default.aspx";

                       
                        longOperation.End(Siteurl, SPRedirectFlags.Default, this.Context, "");

                        Response.Redirect(Siteurl, false);
                        
                      
                    }
                    else
                    {
                        // When the name is taken, nothing is created and the message appears on
                        // the same page.
                        lblMessage.Text = "Your Project name is already used for another project, please change the name and try again";
                        lblMessage.ForeColor = Color.Red;
                    }
                
            }
            catch (Exception ex)
            {
                lblMessage.Text = "Your Project site could not be created successfully, please try again later!";

                // The user sees the exception's own message, because it overwrites the generic
                // text set just above.
                lblMessage.ForeColor = Color.Red;
                lblMessage.Text = ex.Message;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Matches the lower-cased, underscore-joined name against every site collection in the web
        /// application. Each collection name is lower-cased and trimmed before the exact
        /// comparison, so a site at "Projects/My_Project" still counts as taken.
        /// </summary>
        public bool SiteExists()
        {
            string title = txtCreateProjectName.Text.ToLower().Trim();
            title = title.Replace(" ", "_");
            bool IsExist = false;
            string site = "projects/" + title;

            try
            {
                // Elevation runs the enumeration as the application pool account, so it does not
                // depend on the caller's rights over other site collections.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    SPWebApplication webApp = SPContext.Current.Site.WebApplication;
                    SPSiteCollection sites = webApp.Sites;
                    for (int i = 0; i < sites.Count; i++)
                    {
                        if (site == sites.Names[i].ToLower().Trim())
                        {
                            IsExist = true;
                            break;
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                // On failure the message is shown and false is returned, so the caller proceeds as
                // though the name were free.
                lblMessage.Text = ex.Message;
            }
            return IsExist;
        }

        public bool SendMail(string userName)
        {
            bool IsSuccess = false;
            string subjectEmail = "Project -" + txtCreateProjectName.Text + " Created Successfully";
            string Description = string.Empty;
            string mailBody = string.Empty;
            string path = Server.MapPath("~/_layouts/CreateProject/CreateProjectMail.htm");
            
                // An empty address skips sending and returns false with a message.
                if (CurrentUserEmail != "")
                {
                   
                    // If the template file is missing, Description stays empty and an empty body
                    // is still sent.
                    if (File.Exists(path))
                    {
                        StreamReader sr = new StreamReader(path);
                        Description = sr.ReadToEnd();

                        sr.Dispose();
                        // Values are HTML-encoded before insertion because the template is HTML
                        // and is sent unencoded below.
                        Description = Description.Replace("@@@@user", HttpUtility.HtmlEncode(userName.Trim()));
                        Description = Description.Replace("@@@@email", HttpUtility.HtmlEncode(CurrentUserEmail.Trim()));
                        Description = Description.Replace("@@@@projectName", HttpUtility.HtmlEncode(txtCreateProjectName.Text));
                    }
                    mailBody = Description;                    
                    try
                    {
                        SPSecurity.RunWithElevatedPrivileges(delegate()
                        {                            
                            // The site and web are reopened by ID inside the elevated block so
                            // that they carry the elevated identity; objects taken from SPContext
                            // keep the caller's identity.
                            using (SPSite site = new SPSite(SPContext.Current.Site.ID, SPContext.Current.Site.Zone))
                            {
                                using (SPWeb sweb = site.OpenWeb(SPContext.Current.Web.ID))
                                {
                                    // The arguments ask SendEmail to add HTML tags and not to
                                    // encode the body again, since the inserted values are already
                                    // encoded.
                                    IsSuccess = SPUtility.SendEmail(sweb, true, false, CurrentUserEmail, subjectEmail, mailBody);
                                }
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        lblMessage.Text = ex.Message;
                        IsSuccess = false;
                    }
                }
                else
                {
                    lblMessage.Text = "The Author have not mentioned his Email";
                    IsSuccess = false;
                }
           
            return IsSuccess;
        }

    }
}
