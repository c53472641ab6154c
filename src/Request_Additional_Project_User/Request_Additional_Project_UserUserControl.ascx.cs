/*
 * Lets a project administrator email a request to add users to the current project, using two
 * forms on one user control. One form takes a typed name and email address for a new user, and the
 * other takes existing accounts from a people picker. Both submit handlers follow the same path:
 * derive the project path from the site collection URL, reduce the current login to a bare account
 * name, and require a positive GetSiteAdminStatus result. They then fill an HTML template from the
 * layouts folder and send it through Email.SendMail to the RicAdmin address. AddRequest clears the
 * role radios on first load and from both back buttons.
 */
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
    public class Request_Additional_Project_UserUserControl : UserControl
    {
        /// <summary>
        /// The Ric-suffixed radios, myPeoplePicker and imbRicSubmit serve the existing-user form.
        /// The unsuffixed radios, both text boxes and imbSendMail serve the new-user form, although
        /// the Ric handler also reads txtusername.
        /// </summary>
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
                if (!IsPostBack)
                {
                    AddRequest();
                    // Each submit button's client click returns the named script function's
                    // result, so a false result cancels the postback and the server handler never
                    // runs.
                    imbSendMail.Attributes.Add("onclick", "return RBNewValidate()");
                    imbRicSubmit.Attributes.Add("onclick", "return  RBRicValidate()");
                }
            }
            catch
            {
            }
        }

        protected void imbSendMail_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                // At least one of the two boxes must be non-empty; when both are empty the click
                // does nothing and shows no message.
                if ((txtEmail.Text != "") || (txtusername.Text != ""))
                {
                    int status = 0;
                    string sUrl = string.Empty;
                    string UserLogin = string.Empty;
                    string fullName = string.Empty;
                    string firstName = string.Empty;
                    string[] arrTo = null;
                    SPSite thisSite = Microsoft.SharePoint.SPContext.Current.Site;

                    // Every request goes to the single recipient in the RicAdmin app setting; if
                    // that key is absent, ToString throws and the catch below shows the exception
                    // message.
                    arrTo = new string[] { ConfigurationManager.AppSettings["RicAdmin"].ToString() };
                    sUrl = thisSite.Url;

                    string[] urlParts = sUrl.Split('/');
                    if (urlParts.Length >= 5)
                    {
                        SPWeb currentWeb = Microsoft.SharePoint.SPContext.Current.Web;
                        UserLogin = currentWeb.CurrentUser.LoginName;
                        fullName = txtusername.Text.Trim();
                        // firstName holds the text before the first space; an entry with no
                        // space, or starting with a space, is kept whole.
                        if (fullName.IndexOf(" ") > 0)
                            firstName = fullName.Substring(0, fullName.IndexOf(" "));
                        else
                            firstName = fullName;

                        string CategoryOfNewUser = FindNewUserType();

                        // A login containing "f|sqlmember|" is cut to the text after its last
                        // pipe, so "...f|sqlmember|user1" becomes "user1". Any other login is used
                        // unchanged, and this value feeds both the admin check and the
                        // @@@@ProjectOwner placeholder.
                        if (UserLogin.Contains("f|sqlmember|"))
                        {
                            string getUserLogin = UserLogin.Substring(UserLogin.LastIndexOf('|'));
                            UserLogin = getUserLogin.Trim('|').Trim();
                        }
                        else
                        {
                            UserLogin = currentWeb.CurrentUser.LoginName;
                        }
                        string sTopWebUrl = urlParts[3] + "/" + urlParts[4];
                        SiteProjectsUtility siteProjectsUtility = new SiteProjectsUtility();
                        // Only a positive status allows the request; zero or a negative value
                        // shows the privileges message.
                        status = siteProjectsUtility.GetSiteAdminStatus(UserLogin, sTopWebUrl);
                        if (status > 0)
                        {
                            // The link is rebuilt from the host and the two path parts with an
                            // http prefix, so anything past the fifth URL segment is dropped.
                            string projectUrl = "http://" + urlParts[2] + "/" + urlParts[3] + "/" + urlParts[4];
                            string sFilePath = Server.MapPath("~/_layouts/RequestToAddUser/AddUserRequestMailFormat.htm");

                            NewUserMailSent(arrTo, sFilePath, projectUrl, firstName, UserLogin, CategoryOfNewUser, urlParts[4]);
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
        /// Loads the new-user template, fills its placeholders and sends it. The typed name and
        /// email are read directly from the text boxes and HTML-encoded, as is the first name.
        /// String.Replace swaps every occurrence of each placeholder.
        /// </summary>
        public void NewUserMailSent(string[] arrMail, string filePath, string projectUrl, string firstName, string currentUser, string userCategory, string projectName)
        {
            string sBody = string.Empty;

            // When the template file is missing, the body stays empty and the mail is still sent
            // with only a subject.
            if (File.Exists(filePath))
            {
                StreamReader sr = new StreamReader(filePath);
                sBody = sr.ReadToEnd();
                sr.Dispose();

                sBody = sBody.Replace("@@@@User", SPHttpUtility.HtmlEncode(txtusername.Text.Trim()));
                sBody = sBody.Replace("@@@@Email", SPHttpUtility.HtmlEncode(txtEmail.Text.Trim()));
                sBody = sBody.Replace("@@@@AddUserCategory", userCategory.Trim());
                sBody = sBody.Replace("@@@@ProjectName", projectName);
                sBody = sBody.Replace("@@@@Projecturl", projectUrl);
                sBody = sBody.Replace("@@@@ProjectOwner", currentUser);
                sBody = sBody.Replace("@@@@FirstName", SPHttpUtility.HtmlEncode(firstName.Trim()));

            }

            string subject = "New User Added to: " + projectName;

            Email mail = new Email();


            // On success, a script block registered as "MyScript" shows an alert and assigns
            // window.location to itself, which reloads the page; the boxes are cleared for this
            // render. On failure, the entered values stay in place for a retry.
            if (mail.SendMail(arrMail, string.Empty, string.Empty, subject, sBody))
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<script language='javascript'>");
                sb.Append("alert('Your request has been successfully sent');");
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
        /// Sends one request covering every account resolved in the picker, and reports the outcome
        /// through a JavaScript alert collected in sb. Because sb is opened before the branches and
        /// closed after them, every path that does not throw registers one script that ends in a
        /// reload.
        /// </summary>
        protected void imbRicSubmit_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<script language='javascript'>");
                // The rows are built before the count check; when nothing is resolved, the prompt
                // text returned here goes unused because the branch is skipped.
                string pickerUserRows = GetPickerUserLogin();
                if (myPeoplePicker.ResolvedEntities.Count > 0)
                {
                    int status = 0;
                    string sUrl = string.Empty;
                    string UserLogin = string.Empty;
                    string fullName = string.Empty;
                    string firstName = string.Empty;
                    string bodyNewUser = string.Empty;
                    string[] arrTo = null;

                    SPSite thisSite = Microsoft.SharePoint.SPContext.Current.Site;

                    arrTo = new string[] { ConfigurationManager.AppSettings["RicAdmin"].ToString() };

                    sUrl = thisSite.Url;
                    string[] urlParts = sUrl.Split('/');
                    if (urlParts.Length >= 5)
                    {
                        SPWeb currentWeb = Microsoft.SharePoint.SPContext.Current.Web;
                        UserLogin = currentWeb.CurrentUser.LoginName;
                        // The first name comes from the new-user form's name box rather than from
                        // the picker, so it is empty when that box is blank.
                        fullName = txtusername.Text.Trim();
                        if (fullName.IndexOf(" ") > 0)
                            firstName = fullName.Substring(0, fullName.IndexOf(" "));
                        else
                            firstName = fullName;

                        string CategoryOfNewUser = FindRicUserType();

                        if (UserLogin.Contains("f|sqlmember|"))
                        {
                            string getUserLogin = UserLogin.Substring(UserLogin.LastIndexOf('|'));
                            UserLogin = getUserLogin.Trim('|').Trim();
                        }
                        else
                        {
                            UserLogin = currentWeb.CurrentUser.LoginName;
                        }
                        string sTopWebUrl = urlParts[3] + "/" + urlParts[4];
                        SiteProjectsUtility siteProjectsUtility = new SiteProjectsUtility();
                        status = siteProjectsUtility.GetSiteAdminStatus(UserLogin, sTopWebUrl);

                        if (status > 0)
                        {
                            string hyperLinkProjectUrl = "http://" + urlParts[2] + "/" + urlParts[3] + "/" + urlParts[4];
                            string sFilePath = Server.MapPath("~/_layouts/RequestToAddUser/AddUserOfRicMail.htm");

                            if (File.Exists(sFilePath))
                            {
                                StreamReader sr = new StreamReader(sFilePath);
                                bodyNewUser = sr.ReadToEnd();
                                sr.Dispose();

                                // @@@@Email receives the whole block of table rows from
                                // GetPickerUserLogin, which has already encoded each account name.
                                bodyNewUser = bodyNewUser.Replace("@@@@Email", pickerUserRows);
                                bodyNewUser = bodyNewUser.Replace("@@@@AddUserCategory", CategoryOfNewUser.Trim());
                                bodyNewUser = bodyNewUser.Replace("@@@@ProjectName", urlParts[4]);
                                bodyNewUser = bodyNewUser.Replace("@@@@Projecturl", hyperLinkProjectUrl);
                                bodyNewUser = bodyNewUser.Replace("@@@@ProjectOwner", UserLogin);
                                bodyNewUser = bodyNewUser.Replace("@@@@FirstName", SPHttpUtility.HtmlEncode(firstName.Trim()));
                            }

                            string subject = "New User Added to: " + urlParts[4];

                            Email mail = new Email();
                            if (mail.SendMail(arrTo, string.Empty, string.Empty, subject, bodyNewUser))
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
                    // This branch adds its own alert through MessageBox, while the shared script
                    // block is still emitted below with the reload.
                    MessageBox("Please select at least one user from people picker");
                }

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

        /// <summary>
        /// Produces an alert by adding a Label to the page's control tree whose text is a raw
        /// script element wrapping the message in single quotes.
        /// </summary>
        private void MessageBox(string message)
        {
            System.Web.UI.WebControls.Label lbl = new System.Web.UI.WebControls.Label();
            lbl.Text = @"<script language='javascript'>" + Environment.NewLine + "window.alert('" + message + "')</script>";
            Page.Controls.Add(lbl);
        }

        /// <summary>
        /// Returns "Collaborator" only when rdoCollaborator is checked; any other state, including
        /// neither radio checked after AddRequest, yields "Owner".
        /// </summary>
        public string FindNewUserType()
        {
            string UserType;

            if (rdoCollaborator.Checked)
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
        /// Applies the same rule to the existing-user radios: "Owner" unless rdoCollaboratorRic is
        /// checked.
        /// </summary>
        public string FindRicUserType()
        {
            string UserType;
            if (rdoCollaboratorRic.Checked)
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
                    PickerEntity entity = (PickerEntity)myPeoplePicker.ResolvedEntities[i];
                    userName = entity.Key;
                    if (userName.Contains("f|sqlmember|"))
                    {
                        string getUserLogin = userName.Substring(userName.LastIndexOf('|'));
                        userName = getUserLogin.Trim('|').Trim();
                    }
                    else
                    {
                        userName = entity.Key;
                    }
                    s = s + "<tr><td class=\"style1\"></td>";
                    s = s + "<td class=\"style2\">" + SPHttpUtility.HtmlEncode(userName) + "</td></tr>";
                }
                sPickerUser = "<tr><td class=\"style1\">Requested users of RIC:</td>" + s + "</tr>";
                return sPickerUser;
            }
            return "Please select at least one user from people picker";
        }

        /// <summary>
        /// Both back handlers clear the role radios; this one also empties the picker, while the
        /// other empties the two text boxes.
        /// </summary>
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
        /// Unchecks all four role radios, so FindNewUserType and FindRicUserType return "Owner"
        /// until a role is picked.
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
