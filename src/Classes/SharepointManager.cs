/*
 * Static helpers around the current SharePoint request: opening the context site's web with unsafe
 * updates allowed, creating and fetching lists by title, adding a missing field, reading an item,
 * adding a calendar entry, and testing whether a list or subweb exists. GetList builds on
 * GetCurrentWeb, and ManageList and GetListItem build on GetList, so each call opens a fresh
 * SPWeb. Errors in list creation and lookup are swallowed and show up as Guid.Empty or null.
 */
using System;
using System.Linq;
using Microsoft.SharePoint;

namespace SiteProjects.Classes
{
    public class SharepointManager
    {
        /// <summary>
        /// Returns a new SPWeb that the caller owns. AllowUnsafeUpdates is set so that later writes
        /// are not rejected by the form-digest check on GET requests.
        /// </summary>
        public static SPWeb GetCurrentWeb()
        {
            SPSite site = SPContext.Current.Site;
            SPWeb web = site.OpenWeb();
            web.AllowUnsafeUpdates = true;

            return web;
        }

        public static Guid CreateNewList(string listName, string listDescription, SPListTemplateType type)
        {
            Guid result = Guid.Empty;

            try
            {
                SPWeb oWebsite = GetCurrentWeb();
               
               // Lists.Add returns the new list's ID. When it fails, for example on a duplicate
               // title, the catch leaves result at Guid.Empty.
               result = oWebsite.Lists.Add(listName, listDescription, type);

                oWebsite.Close();
                
            }
            catch { }

            return result;
        }

        public static SPList GetList(string listName)
        {
            SPList result = null;
           
            try
            {
                SPWeb oWebsite = GetCurrentWeb();
             
              // The title indexer throws when no list has that title, and the catch turns that
              // into a null result.
              result = oWebsite.Lists[listName];
              // The web stays open for the list's callers; the context site closes it with the request.
            }
            catch { }

            return result;
        }

        public static bool ManageList(string listName, SPField field)
        {
           
            bool result =false;
            SPList list = GetList(listName);

            // The field is added only when the lookup by its internal name returns null. A missing
            // list or an existing field leaves the result false.
            if (list != null && list.Fields.GetField(field.InternalName) == null)
            {
                list.Fields.Add(field);
                result = true;
            }

            return result;
           
        }

        public static SPListItem GetListItem(int itemId, string listName)
        {
            SPList list = GetList(listName);

            if (list != null)
                return list.Items.GetItemById(itemId);

            return null;
        }

        public static void UpdateItem(SPListItem listItem, string listName)
        {
            SPList list = GetList(listName);
         
        }

        /// <summary>
        /// Opens its own site and web and writes to the list titled "Calendar", addressing fields
        /// by display name. The current user is set as Assigned To.
        /// </summary>
        public static void AddCalendarEvent(string title, DateTime start, DateTime end, string description,string location)
        {
            using (SPSite oSite = new SPSite("http://localhost:48/"))
            using (SPWeb oWeb = oSite.OpenWeb())
            {
                oWeb.AllowUnsafeUpdates = true;
                SPList oList = oWeb.Lists["Calendar"];
                SPListItem oListItem = oList.Items.Add();
                oListItem["Location"] = location;
                oListItem["Start Time"] = start;
                oListItem["End Time"] = end;
                oListItem["Description"] = description;
                oListItem["Title"] = title;
            

                SPUser user = oWeb.SiteUsers.GetByID(oWeb.CurrentUser.ID);
                if(user != null)
                    oListItem["Assigned To"] = user.ID;

                // SystemUpdate saves the item without changing its Modified and Modified By
                // values.
                oListItem.SystemUpdate();

                oWeb.Close();
            }
        }

        public static bool ListExists(SPWeb web, string listName)
        {
            // Titles are compared ordinally, so the match is case-sensitive.
            return web.Lists.Cast<SPList>().Any(list => string.Equals(list.Title, listName));
        }

        public static bool WebExists(SPSite site, string webName)
        {
            // Each SPWeb enumerated from AllWebs is disposed inside the predicate. Any stops at
            // the first web whose Name matches exactly.
            return site.AllWebs.Cast<SPWeb>().Any(web => { using (web) return string.Equals(web.Name, webName); });
        }

    }
}
