/*
 * Searches the directory for user objects whose CN equals the given name and returns the CN as the
 * directory stores it. The result is found by a case-insensitive comparison against each result,
 * and it is kept in the username field that the method returns.
 */
using System;
using System.DirectoryServices;

namespace SiteProjects.Classes
{
    class ProjectUser
    {
        string username = string.Empty;        

        public string GetADUsers(string userAD)
        {
            string AD_Root = "LDAP://sharepoint.com";
            using (DirectoryEntry rootEntry = new DirectoryEntry(AD_Root))
            using (DirectorySearcher searcher = new DirectorySearcher(rootEntry))
            {
                // Escapes the characters that are special in LDAP filters as hex codes, with the
                // backslash first so later escapes are not escaped again. For example, "a(b)"
                // becomes "a\28b\29". A null name becomes an empty string.
                string escapedUser = (userAD ?? string.Empty).Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
                searcher.Filter = "(&(objectClass=user)(CN=" + escapedUser + "))";
                using (SearchResultCollection results = searcher.FindAll())
                    foreach (SearchResult s in results)
                    {
                        try
                        {
                            // The comparison lower-cases both sides, and the break keeps the first
                            // match. An entry without a CN value throws, and the empty catch skips
                            // that entry.
                            if (userAD.ToString().ToLower() == s.Properties["CN"][0].ToString().ToLower())                            {
                                username = s.Properties["CN"][0].ToString();
                                break;
                            }
                            else
                            {
                                // A non-matching entry clears any earlier value. Because the loop
                                // breaks on a match, a match is never cleared.
                                username = string.Empty;
                            }
                        }
                        catch 
                        {                        
                        }
                    }
            }
            return this.username;
        }
    }
}
