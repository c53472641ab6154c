/*
 * Shows the distinct members of the current project site's groups and lets group owners add people
 * to one of the project's three groups, optionally mailing them a welcome message. Page_Load first
 * runs GetProjectUsers, which also parses the site URL into fields that later steps read:
 * projectName for the owner check and group dropdown, and the split URL whose host part builds
 * profile and mail links. The add flow goes from the people picker through claim-prefix cleanup
 * and an elevated group update, then an Active Directory lookup of each new user's mail address
 * before SPUtility sends the message.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Collections.Generic;
using System.Web.UI.WebControls.Expressions;
using Microsoft.SharePoint.WebPartPages.Communication;
using System.Drawing;
using System.DirectoryServices;
using System.Data.SqlClient;
using System.Net.Mail;


namespace SiteProjects.Project_Users
{
    public class Project_UsersUserControl : UserControl 
    {
        protected Panel pnlShowProjectUsers;
        protected Label lblMessage;
        protected GridView gvShowProjectUsers;
        protected LinkButton hlkAddLink;
        protected Panel pnlAddUser;
        protected PeopleEditor myPeoplePicker;
        protected DropDownList ddlProjectGroup;
        protected CheckBox chkIsMail;
        protected ImageButton imbSubmit;
        protected ImageButton imbBack;

        /// <summary>
        /// Site URL split on '/'; index 2 is the host and index 4 the project name, filled by
        /// GetProjectUsers and read by the link and mail builders.
        /// </summary>
        string[] arryUrlCurrent;
        string urlCurrent = string.Empty;
        string projectUrl = string.Empty;
        /// <summary>
        /// Taken from the request context when the control is constructed; elevated blocks reopen
        /// the site from oWeb's URL instead of using these objects.
        /// </summary>
        SPSite webSite = SPContext.Current.Site;
        SPWeb oWeb = SPContext.Current.Web;
        DataTable dtUsers;
        DataTable dtUniqueUser;
        /// <summary>
        /// Set by CurrentUserIsOwner on each load; only owners get the add-user link enabled.
        /// </summary>
        bool isOwner;
        string domain = string.Empty;
        string currentUserLogin = string.Empty;
        string currentUserName = string.Empty;
        string projectName = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The client function runs before the postback, and a false return from it cancels the
            // submit.
            imbSubmit.Attributes.Add("onclick", "return AddProjectUserValidate()");

            // Must run first: it fills projectName and arryUrlCurrent, which CurrentUserIsOwner,
            // BindDDLGroup and the link builders depend on.
            GetProjectUsers();
            CurrentUserIsOwner();
            if (!IsPostBack)
            {
                // Bound only on the first request; postbacks keep the items and the selection from
                // view state.
                BindDDLGroup(projectName);
            }
            if (isOwner)
            {
                hlkAddLink.Enabled = true;
            }
            // Fills currentUserLogin and currentUserName for the sender link in the welcome mail.
            GetCurrentUser();
        }
        protected void gvShowProjectUsers_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvShowProjectUsers.PageIndex = e.NewPageIndex;
            // Page_Load already rebound the grid's data source on this postback, so DataBind shows
            // the new page of that table.
            gvShowProjectUsers.DataBind();
        }
        protected void gvShowProjectUsers_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            HyperLink tmpHlkProjectUser;
            Label tmpLblProjectUser, tmpLblAccountName;
            string fullName = string.Empty;
            string accountName = string.Empty;
            string profileURL = string.Empty;
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Reads the display name and login from template labels in the first cell and
                // turns them into the text and profile URL of the hyperlink in the second cell.
                tmpLblProjectUser = (Label)e.Row.Cells[0].FindControl("lblProjectUser");
                tmpLblAccountName = (Label)e.Row.Cells[0].FindControl("lblProfileAccountName");
                tmpHlkProjectUser = (HyperLink)e.Row.Cells[1].FindControl("hlkProjectUser");
                tmpHlkProjectUser.Text = tmpLblProjectUser.Text;
                fullName = tmpLblProjectUser.Text;
                accountName = tmpLblAccountName.Text;
                profileURL = CreateProfileURL(accountName);
                tmpHlkProjectUser.NavigateUrl = profileURL;
            }
        }
        protected void GetProjectUsers()
        {
            dtUsers = new DataTable();
            dtUniqueUser = new DataTable();
            dtUniqueUser.Columns.Add("User Name", typeof(string));
            dtUniqueUser.Columns.Add("User LoginName", typeof(string));

            dtUsers.Columns.Add("User Name", typeof(string));
            dtUsers.Columns.Add("User LoginName", typeof(string));
            try
            {
                urlCurrent = webSite.Url;
                arryUrlCurrent = urlCurrent.Split('/');
                lblMessage.Visible = false;
                StringBuilder builder = new StringBuilder();
                for (int i = 3; i < arryUrlCurrent.Length; i++)
                {
                    builder.Append("/" + arryUrlCurrent[i]);
                }
                projectUrl = builder.ToString().Substring(1, builder.Length - 1);
                projectName = arryUrlCurrent[4];
                // Inside the elevated delegate the site is reopened from its URL, so group and
                // user enumeration runs with the elevated account and not the request user.
                SPSecurity.RunWithElevatedPrivileges(delegate
                {
                    using (SPSite siteCollection = new SPSite(oWeb.Site.Url))
                    {
                        using (SPWeb currentWeb = siteCollection.OpenWeb())
                        {
                            foreach (SPGroup group in currentWeb.Groups)
                            {
                                SPUserCollection users = group.Users;
                                foreach (SPUser user in users)
                                {
                                    DataRow dr = dtUsers.NewRow();
                                    dr["User Name"] = user.Name;
                                    dr["User LoginName"] = user.LoginName;
                                    dtUsers.Rows.Add(dr);
                                }
                            }
                        }
                    }
                });

                // A user in several groups yields identical rows; DataRowComparer compares all
                // column values, so Distinct keeps one row per name and login pair.
                var distinctRows = (from DataRow dRow in dtUsers.AsEnumerable()
                                    select dRow).Distinct(DataRowComparer.Default);

                //Loop through each row in the data table.
                foreach (DataRow rw in distinctRows)
                {
                    DataRow dr = dtUniqueUser.NewRow();
                    dr["User Name"] = rw["User Name"];
                    dr["User LoginName"] = rw["User LoginName"];
                    dtUniqueUser.Rows.Add(dr);
                }

                if (dtUniqueUser.Rows.Count > 0)
                {
                    gvShowProjectUsers.DataSource = dtUniqueUser;
                    gvShowProjectUsers.DataBind();
                }
                else
                {
                    lblMessage.Text = "There are no items to show in this view.";
                    lblMessage.Visible = true;
                }
            }
            catch (Exception e)
            {
                lblMessage.Visible = true;
                lblMessage.Text = e.Message;
                lblMessage.ForeColor = Color.Red;
            }
        }
        protected void hlkAddLink_Click(object sender, EventArgs e)
        {
            pnlShowProjectUsers.Visible = false;
            pnlAddUser.Visible = true;
        }

        protected void imbBack_Click(object sender, ImageClickEventArgs e)
        {
            ClearAfterAddUser();
            pnlShowProjectUsers.Visible = true;
            pnlAddUser.Visible = false;
        }
        protected void imbSubmit_Click(object sender, ImageClickEventArgs e)
        {
            string[] arrgroupName = null;
            string[] pickerLogin = null;
            string userGroupValue = string.Empty;
            string userGroupName = string.Empty;


            // Example: item text "alpha Members [Contribute]" splits at '[' into "alpha Members "
            // and "Contribute]", and trimming ']' leaves the permission "Contribute"; the selected
            // value is the group key "alpha Members".
            userGroupName = ddlProjectGroup.SelectedItem.ToString();
            userGroupValue = ddlProjectGroup.SelectedValue;
            arrgroupName = userGroupName.Split('[');
            userGroupName = arrgroupName[1];
            userGroupName = userGroupName.Trim(']');
            pickerLogin = GetPickerUserLogin();
            // A failed group update stops here, so no mail is sent and the add panel stays visible
            // with the error.
            if (!AddUserToAGroup(pickerLogin,userGroupValue))
                return;

            if (chkIsMail.Checked)
            {
                // The group key goes into the subject as the group name, and the bracketed
                // permission becomes the access wording in the body.
                SendWelcomeEmail(userGroupValue, userGroupName, pickerLogin);
            }
            ClearAfterAddUser();
        }
        protected bool SendWelcomeEmail(string groupName, string groupPermission, string[] pickerUser)
        {

            // The link to the adding user's profile relies on currentUserLogin having been set by
            // GetCurrentUser during Page_Load.
            string urlCurrentUserProfile = CreateProfileURL(currentUserLogin);
            string[] emailUser = pickerUser;


            string mailSubject;
            string mailBody = string.Empty;
            string urlMyMails;
            string urlMySite;
            string urlGroup;
            string mailTo;
            bool returnFlag;

            mailSubject = "Welcome to the SharePoint group:" + groupName + " for project site:" + projectName + ". ";
            // Links use arryUrlCurrent[2], the host part of the site URL, with the http scheme.
            urlMyMails = "http://" + arryUrlCurrent[2] + "/_layouts/editprofile.aspx?emailpref=1";
            urlMySite = "http://" + arryUrlCurrent[2] + "/default.aspx";
            mailBody += "<!DOCTYPE HTML PUBLIC \"-//W3C//DTD HTML 4.0 Transitional//EN\"> ";
            mailBody += "<html><head><title></title>";
            mailBody += "<style type=\"text/css\"> .tr1 {width: 100px; height:auto; } .tr2 {width: 400px; height:auto; } .tr3 {width: 500px; height:auto; }</style></head>";
            mailBody += "<body><table width= \"100%\" cellpadding=\"2\" cellspacing=\"2\" style=\"font-family:Tahoma; font-size:80%;\">";
            mailBody += "<p><a href=" + urlCurrentUserProfile + "> " + currentUserName + " </a> has added you as a project user to the Contoso project <a href=" + urlCurrent + "> " + projectName + " </a> which will allow you to " + groupPermission + " to the project and share information. </p>";
            mailBody += "<p>You can also choose to add <a href=" + urlCurrentUserProfile + "> " + currentUserName + " </a> as a colleague in your Contoso <a href= " + urlMySite + ">  My Site </a>.</p>";

            mailBody += "<p><h4>Why am I receiving this email?</h4><br/>By default, you will be notified by e-mail every time someone adds you as a colleague or includes you in a project on Contoso. You can choose not to receive such e-mails by<a href="+urlMyMails+"> unsubscribing here  </a> , although your activities may still appear on the MySites of users who add you as a colleague. </p>"; 
            mailBody += "<p>Why should I add colleagues?<br/>When you add people as colleagues to your <a href=" + urlCurrentUserProfile + "> My Site profile </a>, you can: </p>"; 
            mailBody += "<p><li> Follow their activities - such as profile updates, blog updates and tagging - in your MySite</li><li> Improve your search results through social distance </li><li> Display the people you work with to others. </li><li> Show some details in your profile to only your colleagues. </li></p>";
            mailBody += "<p>Please do not reply to this e-mail as it is sent from an unmonitored account.</p>";
            mailBody += "</tr></table></body></html>";

            urlGroup = CreateGroupUrl(groupPermission);
            // Recipients come from directory lookups of the picked logins, joined by semicolons.
            mailTo = WelcomeMailTo(emailUser);

            returnFlag = true;
            try
            {
                // Exceptions from sending turn into a false result.
                SPUtility.SendEmail(oWeb, false, false, mailTo, mailSubject, mailBody);
                returnFlag = true;
            }
            catch
            {
                returnFlag = false;
            }

            return returnFlag;
        }
        protected void BindDDLGroup(string projecttitle)
        {
            // Example: project "alpha" gives keys "alpha Visitors", "alpha Members" and "alpha
            // Owners", which must match the site's group names for AddUserToAGroup to find them.
            projecttitle = projecttitle + " ";
            try
            {
                //Important: You have to create a temp list in order to set ENABLE VIEW STATE false
                Dictionary<string, string> tList = new Dictionary<string, string>();
                tList.Add(projecttitle + "Visitors", projecttitle + "Visitors [Read]");
                tList.Add(projecttitle + "Members", projecttitle + "Members [Contribute]");
                tList.Add(projecttitle + "Owners", projecttitle + "Owners [Full Control]");
                ddlProjectGroup.DataSource = tList;
                ddlProjectGroup.DataValueField = "Key";
                ddlProjectGroup.DataTextField = "Value";
                ddlProjectGroup.DataBind();
            }
            catch (Exception exp)
            {
                lblMessage.Text = exp.Message;
            }
        }
        protected string[] GetPickerUserLogin()
        {
            // The array length equals the resolved entity count, and AddUserToAGroup indexes it by
            // that same count, so both must be read from the same picker state.
            string[] pickerUserLoginName = new string[myPeoplePicker.ResolvedEntities.Count];
            int counter = 0;
            if (myPeoplePicker.ResolvedEntities.Count > 0)
            {
                for (counter = 0; counter < myPeoplePicker.ResolvedEntities.Count; counter++)
                {
                    PickerEntity entity = (PickerEntity)myPeoplePicker.ResolvedEntities[counter];
                    string pickerLoginName = entity.Key;
                    // Forms-based claims keep only the text after the last '|':
                    // "i:0#.f|sqlmember|user1" becomes "user1"; other keys, such as Windows
                    // claims, are passed on whole.
                    if (pickerLoginName.Contains("f|sqlmember|"))
                    {
                        string tmpLoginName = pickerLoginName.Substring(pickerLoginName.LastIndexOf('|'));
                        pickerLoginName = tmpLoginName.Trim(new Char[] { '|' }).Trim();

                        pickerUserLoginName[counter] = pickerLoginName;
                    }
                    else
                    {
                        pickerUserLoginName[counter] = pickerLoginName;
                    }
                }
            }
            return pickerUserLoginName;
        }
        protected bool AddUserToAGroup(string[] pickerUserLoginName, string userGroupName)
        {
            bool added = false;
            // Each login is ensured on the web and added to the group named by the dropdown key;
            // an exception stops the rest, leaves earlier additions in place and returns false
            // with the message shown.
            SPSecurity.RunWithElevatedPrivileges(delegate
            {
                using (SPSite siteCollection = new SPSite(oWeb.Site.Url))
                {
                    using (SPWeb currentWeb = siteCollection.OpenWeb())
                    {
                        try
                        {
                            int counter = 0;
                            // Lets the updates pass SharePoint's form-digest check; the finally
                            // block resets it even when adding fails.
                            currentWeb.AllowUnsafeUpdates = true;
                            for (counter = 0; counter < myPeoplePicker.ResolvedEntities.Count; counter++)
                            {
                                // EnsureUser adds the login to the web's users when it is not
                                // there yet, so people new to the site can still be put into a
                                // group.
                                SPUser user = currentWeb.EnsureUser(pickerUserLoginName[counter]);
                                if (user != null)
                                {
                                    SPGroup group = currentWeb.Groups[userGroupName];
                                    if (group != null)
                                        group.AddUser(user);
                                }
                            }
                            added = true;
                        }
                        catch (Exception e)
                        {
                            lblMessage.Visible = true;
                            lblMessage.Text = e.Message;
                            lblMessage.ForeColor = Color.Red;
                        }
                        finally
                        {
                            currentWeb.AllowUnsafeUpdates = false;
                        }
                    }
                }
            });
            return added;
        }
        protected string CreateGroupUrl(string group)
        {
            int urlId = 0;
            string urlLink = string.Empty;
            switch (group)
            {
                case "Full Control":
                    urlId = oWeb.AssociatedOwnerGroup.ID;
                    urlLink = urlCurrent + "/_layouts/people.aspx?MembershipGroupId=" + urlId;
                    break;
                case "Read":
                    urlId = oWeb.AssociatedVisitorGroup.ID;
                    urlLink = urlCurrent + "/_layouts/people.aspx?MembershipGroupId=" + urlId;
                    break;
                default:
                    urlId = oWeb.AssociatedMemberGroup.ID;
                    urlLink = urlCurrent + "/_layouts/people.aspx?MembershipGroupId=" + urlId;
                    break;

            }
            return urlLink;
        }
        protected string WelcomeMailTo(string[] pickerUser)
        {
            string emailTo = string.Empty;
            string accountName = string.Empty;
            string currentUserLDAP = string.Empty;
            string[] arrgroupLDAPName;
            string tmpAccountName = string.Empty;
            try
            {
                foreach (string loginName in pickerUser)
                {
                    if (loginName.Contains("i:0#.w|") || loginName.Contains("0#.w|"))
                    {
                        tmpAccountName = loginName.Substring(loginName.LastIndexOf('|'));
                        tmpAccountName = tmpAccountName.Trim(new Char[] { '|' }).Trim();
                    }
                    else
                    {
                        tmpAccountName = loginName;
                    }

                    arrgroupLDAPName = tmpAccountName.Split('\\');
                    // Also overwrites the domain field. A login without a backslash, or a search
                    // with no result, throws and ends the loop; addresses gathered up to then are
                    // still returned.
                    domain = arrgroupLDAPName[0];
                    accountName = arrgroupLDAPName[1];
                    currentUserLDAP = "(userprincipalname=" + accountName + "@" + domain + ".com)";

                    string ldapPath = "LDAP://" + domain + ".com";
                    using (DirectoryEntry de = new DirectoryEntry(ldapPath))
                    {
                        using (DirectorySearcher ds = new DirectorySearcher(de))
                        {
                            ds.Filter = currentUserLDAP;
                            SearchResult result = ds.FindOne();
                            // Each found address gets a trailing ';', so the result is a
                            // semicolon-separated recipient list.
                            emailTo = emailTo + result.Properties["mail"][0].ToString() + ";";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                lblMessage.Text = ex.Message;
            }
            return emailTo;
        }
        protected bool CurrentUserIsOwner()
        {
            string[] tmpLDAPName;
            string domain = string.Empty;
            // Ownership means membership in the group named projectName plus " Owners"; that group
            // must exist on the current web, because the group indexer throws otherwise and
            // Page_Load does not catch it.
            string ownerGroupName = projectName + " Owners";
            string accountName = oWeb.CurrentUser.LoginName;
            // Also sets currentUserName for the welcome mail.
            currentUserName= oWeb.CurrentUser.Name;
            if (accountName.Contains("i:0#.w|"))
            {
                string tmpAccountName = accountName.Substring(accountName.LastIndexOf('|'));
                tmpAccountName = tmpAccountName.Trim(new Char[] { '|' }).Trim();
                tmpLDAPName = tmpAccountName.Split('\\');
                domain = tmpLDAPName[0];
                accountName = tmpLDAPName[1];
            }
            else
            {
                tmpLDAPName = accountName.Split('\\');
                domain = tmpLDAPName[0];
                accountName = tmpLDAPName[tmpLDAPName.Length - 1];
            }

            SPGroup oGroupOwner = oWeb.Groups[ownerGroupName];
            isOwner = oGroupOwner.ContainsCurrentUser;
            return isOwner;
        }
        protected void ClearAfterAddUser()
        {
            // Reloads the user list so newly added people appear, then returns to the list panel
            // and clears the mail checkbox and the picker.
            GetProjectUsers();
            pnlShowProjectUsers.Visible = true;
            pnlAddUser.Visible = false;
            chkIsMail.Checked = false;
            myPeoplePicker.Entities.Clear();
        }
        protected string CreateProfileURL(string accountName)
        {
            string url = string.Empty;
            string tmpValue = string.Empty;
            if (accountName.Contains("i:0#.f|sqlmember|"))
            {
                tmpValue = "%3A0%23";
                accountName = accountName.Replace(":0#", tmpValue);
                tmpValue = "%40";
                accountName = accountName.Replace("@", tmpValue);
            }
            else if (accountName.Contains("i:0#.w"))
            {
                tmpValue = "i%3A0%23.w";
                accountName = accountName.Replace("i:0#.w", tmpValue);
            }
            // The profile page is addressed on the host of the current site, arryUrlCurrent[2].
            url = "http://" + arryUrlCurrent[2] + "/person.aspx?accountname=" + accountName;
            return url;
        }
        protected void GetCurrentUser()
        {
            try
            {
                // On failure, currentUserLogin and currentUserName keep their earlier values.
                SPWeb myWeb = SPControl.GetContextWeb(Context);
                SPUser currentUser = myWeb.CurrentUser;
                currentUserLogin = currentUser.LoginName;
                currentUserName=currentUser.Name;
            }
            catch
            {

            }
        }
    }
}
