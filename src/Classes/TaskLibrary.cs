/*
 * Loads the result sets of the proc_WebList stored procedure for the current SharePoint user into
 * a DataSet. The user is identified by the login name of the request context web's current user,
 * passed as @UserName.
 */
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Microsoft.SharePoint;

namespace SiteProjects.Classes
{
    public class TaskLibrary
    {
        SqlConnection connection;
        SqlCommand command;
        SqlDataAdapter da;
        DataSet ds;
        string UserID;       
      
        public DataSet FindWebList()
        {
            SPWeb webSite = SPContext.Current.Web;
            UserID = webSite.CurrentUser.LoginName.ToString();
          
            // A new DataSet is created on every call. Fill adds one table for each result set the
            // procedure returns.
            ds = new DataSet();
            
            connection = new SqlConnection(ConfigurationManager.ConnectionStrings["ASPNET_WSS_Content"].ConnectionString);
            command = new SqlCommand("proc_WebList", connection);
            command.Parameters.AddWithValue("@UserName", UserID.ToString());            

            command.CommandType = CommandType.StoredProcedure;
            try
            {
                // Because the connection is opened before Fill, the adapter leaves it open, and
                // the finally block closes it.
                connection.Open();
                da = new SqlDataAdapter();
                da.SelectCommand = command;
                da.Fill(ds);
            }
            finally
            {
                connection.Close();
            }

          
            return ds;
        }

    }
}
