using System;
using System.Linq;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Serialization;
using SiteProjects.Classes;
using System.IO;
using System.Configuration;

namespace SiteProjects.Request_Additional_Project_User
{
    /// <summary>
    /// Lets a project site administrator ask the addresses in the RicAdmin app setting to add a
    /// person, either new (name and e-mail) or picked from the directory, as collaborator or owner.
    /// </summary>
    public class Request_Additional_Project_UserUserControl : UserControl
    {
        protected RadioButton rdoOwnerRic;
        protected RadioButton rdoCollaboratorRic;
        protected PeopleEditor myPeoplePicker;
        protected ImageButton imbRicSubmit;
        protected ImageButton imbBack;
        protected System.Web.UI.WebControls.Label lblmessage;
        protected RadioButton rdoOwner;
        protected RadioButton rdoCollaborator;
        protected TextBox txtusername;
        protected TextBox txtEmail;
        protected ImageButton imbSendMail;
        protected ImageButton imbBackNew;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Roles are cleared and client validation is wired only on the first load;
                // postbacks keep the user's choices.
                if (!IsPostBack)
                {
                    AddRequest();
                    imbSendMail.Attributes.Add("onclick", "return RBNewValidate()");
                    imbRicSubmit.Attributes.Add("onclick", "return  RBRicValidate()");
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends the request for a new user; if both name and e-mail are empty nothing happens and
        /// no message is shown.
        /// </summary>
        protected void imbSendMail_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                if ((txtEmail.Text != "") || (txtusername.Text != ""))
                {
                    int status = 0;
                    string sUrl = string.Empty;
                    string UserLogin = string.Empty;
                    string fName = string.Empty;
                    string lName = string.Empty;
                    string[] arrTo = null;
                    SPSite thisSite = Microsoft.SharePoint.SPContext.Current.Site;

                    // A missing RicAdmin setting throws here and the message reaches lblmessage
                    // through the catch below.
                    string[] psRICAdminsMail = new string[] { ConfigurationManager.AppSettings["RicAdmin"].ToString() };
                    arrTo = psRICAdminsMail;
                    sUrl = thisSite.Url;

                    string[] arrMember = sUrl.Split('/');
                    if (arrMember.Length >= 5)
                    {
                        SPWeb TopWeb = Microsoft.SharePoint.SPContext.Current.Web;
                        UserLogin = TopWeb.CurrentUser.LoginName.ToString();
                        fName = txtusername.Text.Trim();
                        // Despite the names, lName holds the text before the first space, the
                        // first word of the name; an entry with no space, or starting with a
                        // space, is kept whole.
                        if (fName.IndexOf(" ") > 0)
                            lName = fName.Substring(0, fName.IndexOf(" "));
                        else
                            lName = fName;

                        string CategoryOfNewUser = FindNewUserType();

                        // Forms logins contain "f|sqlmember|"; only the part after the last '|' is
                        // kept so the admin lookup gets the bare user name, e.g.
                        // "i:0#.f|sqlmember|jdoe" becomes "jdoe".
                        if (UserLogin.ToString().Contains("f|sqlmember|"))
                        {
                            string getUserLogin = UserLogin.ToString().Substring(UserLogin.ToString().LastIndexOf('|'));
                            UserLogin = getUserLogin.Trim('|').Trim().ToString();
                        }
                        else
                        {
                            UserLogin = TopWeb.CurrentUser.LoginName.ToString();
                        }
                        // Managed path and project name, e.g. "sites/proj", identify the project
                        // for the admin check.
                        string sTopWebUrl = arrMember[3].ToString() + "/" + arrMember[4].ToString();
                        SiteProjectsUtility ssUtility = new SiteProjectsUtility();
                        // A positive status means the caller administers this project; zero or
                        // less blocks the request.
                        status = ssUtility.GetSiteAdminStatus(UserLogin, sTopWebUrl);
                        if (status > 0)
                        {
                            string projectUrl = "http://" + arrMember[2].ToString() + "/" + arrMember[3].ToString() + "/" + arrMember[4].ToString();
                            string sFilePath = Server.MapPath("~/_layouts/RequestToAddUser/AddUserRequestMailFormat.htm");

                            NewUserMailSent(arrTo, sFilePath, projectUrl, lName, UserLogin, CategoryOfNewUser, arrMember[4].ToString());
                        }
                        else
                        {
                            lblmessage.Text = "You don't have sufficient priviledges to send request.";
                            lblmessage.ForeColor = System.Drawing.Color.Red;
                        }
                    }
                    else
                    {
                        lblmessage.Text = "Invalid URL";
                        lblmessage.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }
            catch (Exception ex)
            {
                lblmessage.Text = ex.Message;
                lblmessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        /// <summary>
        /// If the template file is missing the body stays empty and an empty mail is still sent.
        /// </summary>
        public void NewUserMailSent(string[] arrMail, string filePath, string projectUrl, string firstName, string currentUser, string userCategory, string projectName)
        {
            string sBody = string.Empty;

            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                sBody = sr.ReadToEnd();
                sr.Dispose();

                // Typed values are HTML-encoded because the template is an HTML mail body.
                sBody = sBody.Replace("@@@@User", SPHttpUtility.HtmlEncode(txtusername.Text.Trim()));
                sBody = sBody.Replace("@@@@Email", SPHttpUtility.HtmlEncode(txtEmail.Text.Trim()));
                sBody = sBody.Replace("@@@@AddUserCategory", userCategory.Trim());
                sBody = sBody.Replace("@@@@ProjectName", projectName.ToString());
                sBody = sBody.Replace("@@@@Projecturl", projectUrl.ToString());
                sBody = sBody.Replace("@@@@ProjectOwner", currentUser.ToString());
                sBody = sBody.Replace("@@@@FirstName", SPHttpUtility.HtmlEncode(firstName.ToString().Trim()));

            }

            string subject = "New User Added to: " + projectName.ToString();

            Email mail = new Email();


            if (mail.SendMail(arrMail, string.Empty, string.Empty, subject, sBody) == true)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<script language='javascript'>");
                sb.Append("alert('Your request has been successfully sent');");
                // Reassigning the location reloads the page after the alert so the form starts
                // fresh.
                sb.Append("window.location=window.location;");
                sb.Append("</script>");
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", sb.ToString());
                txtusername.Text = "";
                txtEmail.Text = "";
            }
            else
            {
                lblmessage.Text = "Your request could not be submitted, Please try again.";
                lblmessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        /// <summary>
        /// Sends the request for directory users chosen in the people picker; all outcomes are
        /// shown by alert and followed by a page reload.
        /// </summary>
        protected void imbRicSubmit_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<script language='javascript'>");
                // Called before the count check; with nothing resolved it returns the prompt text,
                // which is then not used.
                string newUserPCAdd = GetPickerUserLogin();
                if (myPeoplePicker.ResolvedEntities.Count > 0)
                {
                    int status = 0;
                    string sUrl = string.Empty;
                    string UserLogin = string.Empty;
                    string fName = string.Empty;
                    string lName = string.Empty;
                    string bodyNewUser = string.Empty;
                    string[] arrTo = null;

                    SPSite thisSite = Microsoft.SharePoint.SPContext.Current.Site;

                    string[] psRICAdminsMail = new string[] { ConfigurationManager.AppSettings["RicAdmin"].ToString() };
                    arrTo = psRICAdminsMail;

                    sUrl = thisSite.Url;
                    string[] arrMember = sUrl.Split('/');
                    if (arrMember.Length >= 5)
                    {
                        SPWeb TopWeb = Microsoft.SharePoint.SPContext.Current.Web;
                        UserLogin = TopWeb.CurrentUser.LoginName.ToString();
                        // The new-user name box is read here too, so the FirstName placeholder
                        // gets whatever is in that box.
                        fName = txtusername.Text.Trim();
                        if (fName.IndexOf(" ") > 0)
                            lName = fName.Substring(0, fName.IndexOf(" "));
                        else
                            lName = fName;

                        string CategoryOfNewUser = FindRicUserType();

                        if (UserLogin.ToString().Contains("f|sqlmember|"))
                        {
                            string getUserLogin = UserLogin.ToString().Substring(UserLogin.ToString().LastIndexOf('|'));
                            UserLogin = getUserLogin.Trim('|').Trim().ToString();
                        }
                        else
                        {
                            UserLogin = TopWeb.CurrentUser.LoginName.ToString();
                        }
                        string sTopWebUrl = arrMember[3].ToString() + "/" + arrMember[4].ToString();
                        SiteProjectsUtility ssUtility = new SiteProjectsUtility();
                        status = ssUtility.GetSiteAdminStatus(UserLogin, sTopWebUrl);

                        if (status > 0)
                        {
                            string hyperLinkProjectUrl = "http://" + arrMember[2].ToString() + "/" + arrMember[3].ToString() + "/" + arrMember[4].ToString();
                            string sFilePath = Server.MapPath("~/_layouts/RequestToAddUser/AddUserOfRicMail.htm");

                            if (File.Exists(sFilePath))
                            {
                                StreamReader sr = new StreamReader(sFilePath);
                                bodyNewUser = sr.ReadToEnd();
                                sr.Dispose();

                                // Already HTML built and encoded by GetPickerUserLogin, so it is
                                // inserted as is.
                                bodyNewUser = bodyNewUser.Replace("@@@@Email", newUserPCAdd);
                                bodyNewUser = bodyNewUser.Replace("@@@@AddUserCategory", CategoryOfNewUser.Trim());
                                bodyNewUser = bodyNewUser.Replace("@@@@ProjectName", arrMember[4].ToString());
                                bodyNewUser = bodyNewUser.Replace("@@@@Projecturl", hyperLinkProjectUrl.ToString());
                                bodyNewUser = bodyNewUser.Replace("@@@@ProjectOwner", UserLogin.ToString());
                                bodyNewUser = bodyNewUser.Replace("@@@@FirstName", SPHttpUtility.HtmlEncode(lName.ToString().Trim()));
                            }

                            string subject = "New User Added to: " + arrMember[4].ToString();

                            Email mail = new Email();
                            if (mail.SendMail(arrTo, string.Empty, string.Empty, subject, bodyNewUser) == true)
                            {
                                sb.Append("alert('Your request has been successfully sent.');");
                            }
                            else
                            {
                                sb.Append("alert('Your request could not be submitted, Please try again.');");
                            }
                        }
                        else
                        {
                            sb.Append("alert('You do not have sufficient priviledges to send request.');");
                        }
                    }
                    else
                    {
                        sb.Append("alert('Invalid URL');");
                    }
                }
                else
                {
                    MessageBox("Please select at least one user from people picker");
                }

                // Runs on every path, including no selection, so the page always reloads after
                // this handler.
                sb.Append("window.location=window.location;");
                sb.Append("</script>");
                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "MyScript", sb.ToString());
                myPeoplePicker.ErrorMessage = "Please select at least one user from people picker";
            }
            catch (Exception ex)
            {
                lblmessage.Text = ex.Message;
                lblmessage.ForeColor = System.Drawing.Color.Red;
            }
        }

        private void MessageBox(string message)
        {
            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
            // The message is placed inside single quotes in script, so it must not contain a quote
            // or line break.
            lbl.Text = @"<script language='javascript'>" + Environment.NewLine + "window.alert('" + message + "')</script>";
            Page.Controls.Add(lbl);
        }

        /// <summary>
        /// Any state other than Collaborator checked, including nothing checked, yields "Owner";
        /// client validation is expected to force a choice.
        /// </summary>
        public string FindNewUserType()
        {
            string UserType;

            if (rdoCollaborator.Checked == true)
            {
                UserType = "Collaborator";
                return UserType;
            }
            else
            {
                UserType = "Owner";
                return UserType;
            }
        }

        public string FindRicUserType()
        {
            string UserType;
            if (rdoCollaboratorRic.Checked == true)
            {
                UserType = "Collaborator";
                return UserType;
            }
            else
            {
                UserType = "Owner";
                return UserType;
            }
        }

        /// <summary>
        /// Builds HTML table rows listing every resolved picker user, with forms prefixes stripped
        /// as for the caller's login.
        /// </summary>
        private string GetPickerUserLogin()
        {
            String sPickerUser = string.Empty;
            string s = string.Empty;
            int i;
            if (myPeoplePicker.ResolvedEntities.Count > 0)
            {
                for (i = 0; i < myPeoplePicker.ResolvedEntities.Count; i++)
                {
                    string userName = string.Empty;
                    PickerEntity ue = (PickerEntity)myPeoplePicker.ResolvedEntities[i];
                    SPUserInfo objInfo = new SPUserInfo();
                    objInfo.LoginName = ue.Key;
                    userName = objInfo.LoginName;
                    if (userName.ToString().Contains("f|sqlmember|"))
                    {
                        string getUserLogin = userName.ToString().Substring(objInfo.LoginName.ToString().LastIndexOf('|'));
                        userName = getUserLogin.Trim('|').Trim().ToString();
                    }
                    else
                    {
                        userName = ue.Key;
                    }
                    s = s + "<tr><td class=\"style1\"></td>";
                    s = s + "<td class=\"style2\">" + SPHttpUtility.HtmlEncode(userName) + "</td></tr>";
                }
                // Returned as table markup so the RIC template can drop it in as a block.
                sPickerUser = "<tr><td class=\"style1\">Requested users of RIC:</td>" + s + "</tr>";
                return sPickerUser;
            }
            return sPickerUser = "Please select at least one user from people picker";
        }

        protected void imbBack_Click(object sender, ImageClickEventArgs e)
        {
            AddRequest();
            myPeoplePicker.Entities.Clear();
        }

        protected void imbBackNew_Click(object sender, ImageClickEventArgs e)
        {
            AddRequest();
            txtEmail.Text = "";
            txtusername.Text = "";
        }

        protected void rdoRicUser_CheckedChanged(object sender, EventArgs e)
        {

        }

        protected void rdoNewUser_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clears both role groups so no role is preselected after load or going back.
        /// </summary>
        protected void AddRequest()
        {
            rdoCollaboratorRic.Checked = false;
            rdoCollaborator.Checked = false;
            rdoOwner.Checked = false;
            rdoOwnerRic.Checked = false;
        }
    }
}
