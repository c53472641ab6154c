/*
 * Collects a project name and description and emails a creation request to the address in the
 * RicAdmin app setting. The send handler normalises the user's login, fills an HTML template from
 * the layouts folder by replacing @@@@ placeholders with encoded values, and sends it through
 * Email.SendMail. On success it clears the form and registers an alert that reloads the page; a
 * false result or any exception shows the same red error text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Text;
using SiteProjects.Classes;

namespace SiteProjects.Request_Project
{

    /// <summary>
    /// This is class for Request_ProjectUserControl User Control used to manage all functionality.
    /// </summary>
    public class Request_ProjectUserControl : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Label lblMessage;
        protected System.Web.UI.WebControls.TextBox txtProjectName;
        protected System.Web.UI.WebControls.RequiredFieldValidator rfvProjectName;
        protected System.Web.UI.WebControls.TextBox txtDescription;
        protected System.Web.UI.WebControls.ImageButton imbSendProjectRequest;
        protected System.Web.UI.WebControls.ImageButton imbCancel;

        /// <summary>
        /// Common Page_Load Handler.
        /// </summary>
        /// <param name="sender">Object that has sent the event request.</param>
        /// <param name="e">Event Parameter that has some information regarding the event has occurred on the webpage.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Cancel only clears the inputs and the message; nothing is sent.
        /// </summary>
        protected void imbCancel_Click(object sender, ImageClickEventArgs e)
        {
            txtProjectName.Text = "";
            txtDescription.Text = "";
            lblMessage.Text = "";
        }

        /// <summary>
        /// Send Project Request button click Event Handler.
        /// </summary>
        /// <param name="sender">Object that has sent the event request.</param>
        /// <param name="e">Event Parameter that has some information regarding the event has occurred on the webpage.</param>
        protected void imbSendProjectRequest_Click(object sender, ImageClickEventArgs e)
        {
            try
            {
                Microsoft.SharePoint.SPSite site = Microsoft.SharePoint.SPContext.Current.Site;
                string projectRequestUrl = string.Empty;
                string emailSubject = string.Empty;
                string fromName = string.Empty;
                
                string[] To;
                // A missing RicAdmin setting throws here, and the catch below turns that into the
                // error message.
                string admin = ConfigurationManager.AppSettings["RicAdmin"].ToString();
                To = new string[] { admin };

                Microsoft.SharePoint.SPWeb web = Microsoft.SharePoint.SPContext.Current.Web;
                string currentUser = web.CurrentUser.LoginName;
                // Claim logins are cut to the part after the last pipe, e.g. "i:0#.w|domain\name"
                // becomes "|domain\name" and then "domain\name" after trimming; other logins are
                // used unchanged.
                if (currentUser.Contains("f|sqlmember|") || currentUser.Contains("i:0#.w|"))
                {
                    currentUser = currentUser.Substring(currentUser.LastIndexOf('|'));
                    currentUser = currentUser.Trim(new char[] { '|' }).Trim();
                }
                else
                {
                    currentUser = web.CurrentUser.LoginName;
                }


                string mailBodyFilePath = Server.MapPath("~/" +
                   "_layouts/RequestProject/RequestProject.htm");
                string strMailBody = string.Empty;

                // If the template file is absent the body stays empty and the mail is still sent
                // with only its subject.
                if (System.IO.File.Exists(mailBodyFilePath))
                {
                    // The full URL of the page that raised the request and the user's display name
                    // fill the @@@@url and @@@@firstName placeholders.
                    projectRequestUrl = Request.Url.ToString();
                    fromName = web.CurrentUser.Name;

                    // The reader is disposed right after the whole template is read; an error
                    // while reading is caught below like any other.
                    System.IO.StreamReader reader = new System.IO.StreamReader(mailBodyFilePath);
                    strMailBody = reader.ReadToEnd();
                    reader.Dispose();
                    // Each value is HTML-encoded before insertion so text typed by the user cannot
                    // add markup to the mail body.
                    strMailBody = strMailBody.Replace("@@@@projectName", HttpUtility.HtmlEncode(txtProjectName.Text.Trim()));
                    strMailBody = strMailBody.Replace("@@@@description", HttpUtility.HtmlEncode(txtDescription.Text.Trim()));
                    strMailBody = strMailBody.Replace("@@@@url", HttpUtility.HtmlEncode(projectRequestUrl.Trim()));
                    strMailBody = strMailBody.Replace("@@@@userId", HttpUtility.HtmlEncode(currentUser.Trim()));
                    strMailBody = strMailBody.Replace("@@@@firstName", HttpUtility.HtmlEncode(fromName.Trim()));
                }
                emailSubject = "Creation of New Contoso Project: " + txtProjectName.Text.Trim();
                Email objEmail = new Email();
                if (objEmail.SendMail(To, string.Empty, string.Empty,
                    emailSubject, strMailBody))
                {
                    txtDescription.Text = "";
                    txtProjectName.Text = "";

                    //Code for displaying alert message
                    StringBuilder scriptDiv = new StringBuilder();
                    scriptDiv.Append("<script language='javascript'>");
                    scriptDiv.Append("alert('Your request for project has been registered. You will receive email confirmation once the project has been created. Click OK to return to your Home page.');");
                    // Assigning window.location to itself reloads the current address with a fresh
                    // GET request once the alert is closed.
                    scriptDiv.Append("window.location=window.location;");
                    scriptDiv.Append("</script>");
                    // The script is registered against this control's type under the key
                    // "MyScript", so it is written once into the response.
                    this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
                    "MyScript", scriptDiv.ToString());
                    //Code for displaying alert message
                }
                else
                {
                    // A false result from SendMail shows the same message as an exception does.
                    lblMessage.Text = "Your request could not be submitted successfully, please try again later!";
                    lblMessage.ForeColor = System.Drawing.Color.Red;
                }

            }
            catch 
            {
                lblMessage.Text = "Your request could not be submitted successfully, please try again later!";
                lblMessage.ForeColor = System.Drawing.Color.Red;
            }
        }

    }


}
