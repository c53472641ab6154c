/*
 * Runs two status-check stored procedures against the database named by the ASPNET_WSS_Content
 * connection string. Each takes a user name and a site URL and returns an integer through the
 * @Status output parameter. Both methods follow the same order: build the connection and command,
 * add the inputs and the output parameter, execute, close, then read the output. The connection
 * and command fields are replaced on every call, so one instance must not serve concurrent calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;

namespace SiteProjects.Classes
{
    public class SiteProjectsUtility
    {
        SqlConnection connection;
        SqlCommand command;
        /// <summary>
        /// A null currentUser or siteUrl throws from ToString before any connection is opened.
        /// </summary>
        public int GetSiteAdminStatus(string currentUser,string siteUrl)        
        {

            connection = new SqlConnection(ConfigurationManager.ConnectionStrings["ASPNET_WSS_Content"].ConnectionString);
            command = new SqlCommand("proc_GetSiteAdmin", connection);
            command.Parameters.AddWithValue("@UserName", currentUser.ToString());
            command.Parameters.AddWithValue("@URL", siteUrl.ToString());

            // The output parameter gets its value only once ExecuteNonQuery has completed, so it
            // is read after the try block.
            SqlParameter paramStatus = new SqlParameter("@Status", SqlDbType.Int);
            paramStatus.Direction = ParameterDirection.Output;
            command.Parameters.Add(paramStatus);
            command.CommandType = CommandType.StoredProcedure;
            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            finally
            {
                // The finally block closes the connection even when execution throws. The
                // exception still propagates to the caller.
                connection.Close();
            }

            // A DBNull output turns into "" through ToString, and Convert.ToInt32("") throws a
            // FormatException.
            int result = Convert.ToInt32(paramStatus.Value.ToString());
            
            return result;
            
        }

        /// <summary>
        /// Same sequence as GetSiteAdminStatus, but it calls proc_CheckSiteOwner.
        /// </summary>
        public int GetSiteOwnerStatus(string currentUser, string siteUrl)
        {

            connection = new SqlConnection(ConfigurationManager.ConnectionStrings["ASPNET_WSS_Content"].ConnectionString);
            command = new SqlCommand("proc_CheckSiteOwner", connection);
            command.Parameters.AddWithValue("@UserName", currentUser.ToString());
            command.Parameters.AddWithValue("@URL", siteUrl.ToString());

            SqlParameter paramStatus = new SqlParameter("@Status", SqlDbType.Int);
            paramStatus.Direction = ParameterDirection.Output;
            command.Parameters.Add(paramStatus);
            command.CommandType = CommandType.StoredProcedure;
            try
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }

            int result = Convert.ToInt32(paramStatus.Value.ToString());

            return result;
            
        }
    }
}
