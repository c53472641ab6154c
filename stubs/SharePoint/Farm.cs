// Stand-in for the SharePoint server object model (Microsoft.SharePoint): sites, webs, users, groups and
// lists of an in-memory farm, loaded once per process from the seed file App_Data/farm.xml of the site.
// Only the members that SiteProjects calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint
{
    /// <summary>
    /// SPContext, SPSite and SPWeb all read the in-memory farm that SPFarm.EnsureLoaded fills, and
    /// each site's root web serves as its only web.
    /// </summary>
    public enum SPBasePermissions { ViewPages }
    public enum SPUrlZone { Default }
    public enum SPBaseType { GenericList, DocumentLibrary }
    public enum SPListTemplateType { GenericList, DocumentLibrary, Tasks, SolutionCatalog }
    public enum SPFeatureScope { Web, Site }
    public enum SPFeatureDefinitionScope { Farm, Site }

    /// <summary>The farm: its users and its one web application, read from the seed file.</summary>
    internal static class SPFarm
    {
        internal static readonly List<SPUser> Users = new List<SPUser>();
        internal static readonly List<SPFeatureDefinition> FeatureDefinitions = new List<SPFeatureDefinition>();
        internal static readonly SPWebApplication WebApplication = new SPWebApplication();
        static readonly object gate = new object();
        static bool loaded;

        internal static void EnsureLoaded()
        {
            lock (gate)
            {
                if (loaded) return;
                loaded = true;
                XElement seed = XElement.Load(Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data", "farm.xml"));
                foreach (XElement u in seed.Elements("User"))
                {
                    // A Windows user is seeded as "domain\account", a forms user as "provider|account".
                    string login = (string)u.Attribute("Login");
                    Users.Add(new SPUser { ID = Users.Count + 1, LoginName = (login.Contains("|") ? "i:0#.f|" : "i:0#.w|") + login, Name = (string)u.Attribute("Name"), Email = (string)u.Attribute("Email") });
                }
                foreach (XElement s in seed.Elements("Site"))
                    WebApplication.Sites.Load(s);
                Microsoft.SharePoint.Data.TdsListener.Start();
            }
        }

        /// <summary>A user by claims login, Windows account ("contoso\bob") or bare account name ("bob").</summary>
        internal static SPUser FindUser(string login)
        {
            string account = login.Substring(login.LastIndexOf('|') + 1);
            return Users.FirstOrDefault(u => string.Equals(u.LoginName, login, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Account, account, StringComparison.OrdinalIgnoreCase)
                || string.Equals(u.Account.Substring(u.Account.IndexOf('\\') + 1), account, StringComparison.OrdinalIgnoreCase));
        }

        internal static SPUser User(int id) { return Users.First(u => u.ID == id); }

        /// <summary>The signed-in user of the current request; an account the farm does not know yet is added.</summary>
        internal static SPUser CurrentUser
        {
            get
            {
                string login = "i:" + HttpContext.Current.User.Identity.Name;
                lock (gate)
                {
                    SPUser user = Users.FirstOrDefault(u => u.LoginName == login);
                    if (user == null)
                    {
                        user = new SPUser { ID = Users.Count + 1, LoginName = login, Name = login.Substring(login.LastIndexOf('\\') + 1), Email = "" };
                        Users.Add(user);
                    }
                    return user;
                }
            }
        }

        internal static string HostUrl
        {
            get { return HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority); }
        }
    }

    public class SPContext
    {
        public SPSite Site { get; private set; }
        /// <summary>
        /// In this stub Web is always the site's root web, whereas in SharePoint it is the web the
        /// request URL points to, which can be a subsite.
        /// </summary>
        public SPWeb Web { get { return Site.RootWeb; } }

        internal SPContext(SPSite site) { Site = site; }

        public static SPContext Current
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[typeof(SPContext)] as SPContext; }
        }
    }

    public static class SPSecurity
    {
        public delegate void CodeToRunElevated();

        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            // The delegate runs under the caller's own identity in this stub, whereas SharePoint
            // runs it with the rights of the application pool account.
            secureCode();
        }
    }

    public class SPUser
    {
        public int ID { get; internal set; }
        public string LoginName { get; internal set; }
        public string Name { get; internal set; }
        public string Email { get; internal set; }
        internal string Account { get { return LoginName.Substring(LoginName.LastIndexOf('|') + 1); } }

        public override string ToString() { return LoginName; }
    }

    public class SPUserCollection : IEnumerable
    {
        internal readonly List<SPUser> Items = new List<SPUser>();

        public SPUser GetByID(int id) { return Items.First(u => u.ID == id); }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPGroup
    {
        public int ID { get; internal set; }
        public string Name { get; internal set; }
        public SPUserCollection Users { get; private set; }

        internal SPGroup(int id, string name) { ID = id; Name = name; Users = new SPUserCollection(); }

        public bool ContainsCurrentUser { get { return Users.Items.Contains(SPFarm.CurrentUser); } }

        public void AddUser(SPUser user)
        {
            if (!Users.Items.Contains(user)) Users.Items.Add(user);
        }
    }

    public class SPGroupCollection : IEnumerable
    {
        internal readonly List<SPGroup> Items = new List<SPGroup>();

        public SPGroup this[string name]
        {
            get
            {
                SPGroup group = Items.FirstOrDefault(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
                if (group == null) throw new SPException("Group cannot be found.");
                return group;
            }
        }

        internal SPGroup Add(string name)
        {
            SPGroup group = new SPGroup(Items.Count + 1, name);
            Items.Add(group);
            return group;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    /// <summary>
    /// A site collection. Each SPSite object opened on the same URL shares one store, so a change made
    /// through one is seen through every other, as in the content database.
    /// </summary>
    public class SPSite : IDisposable
    {
        internal class Store
        {
            internal Guid ID = Guid.NewGuid();
            internal string Path;
            internal SPUser Owner, SecondaryOwner;
            internal SPWeb RootWeb;
            internal SPDocumentLibrary SolutionCatalog;
            internal readonly SPUserSolutionCollection Solutions = new SPUserSolutionCollection();
            internal readonly SPFeatureCollection Features = new SPFeatureCollection();
        }

        internal readonly Store Data;

        internal SPSite(Store data) { Data = data; }

        /// <summary>
        /// Only the URL's path is used here; SharePoint also uses the host to pick the web
        /// application.
        /// </summary>
        public SPSite(string requestUrl) : this(SPFarm.WebApplication.Sites.Find(new Uri(requestUrl).AbsolutePath).Data) { }

        /// <summary>
        /// The zone argument is ignored in this stub.
        /// </summary>
        public SPSite(Guid id, SPUrlZone zone) : this(SPFarm.WebApplication.Sites.Stores.First(s => s.ID == id)) { }

        public Guid ID { get { return Data.ID; } }
        public SPUrlZone Zone { get { return SPUrlZone.Default; } }
        public string ServerRelativeUrl { get { return Data.Path; } }
        public string Url { get { return SPFarm.HostUrl + (Data.Path == "/" ? "" : Data.Path); } }
        public SPWebApplication WebApplication { get { return SPFarm.WebApplication; } }
        public SPWeb RootWeb { get { return Data.RootWeb; } }
        public SPWebCollection AllWebs { get { return new SPWebCollection(Data.RootWeb); } }
        public SPUserSolutionCollection Solutions { get { return Data.Solutions; } }
        public SPFeatureCollection Features { get { return Data.Features; } }
        public SPFeatureDefinitionCollection FeatureDefinitions { get { return new SPFeatureDefinitionCollection(); } }
        internal bool IsAdministrator(string login)
        {
            return new[] { Data.Owner, Data.SecondaryOwner }.Any(u => u != null && string.Equals(u.LoginName, login, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Both overloads return the one shared root web object and ignore any subsite in the URL
        /// and the id, whereas SharePoint opens a new SPWeb on each call for the caller to dispose.
        /// </summary>
        public SPWeb OpenWeb() { return Data.RootWeb; }
        public SPWeb OpenWeb(Guid id) { return Data.RootWeb; }

        public SPList GetCatalog(SPListTemplateType typeCatalog)
        {
            if (Data.SolutionCatalog == null)
                Data.SolutionCatalog = new SPDocumentLibrary(Data.RootWeb, "Solution Gallery");
            return Data.SolutionCatalog;
        }

        /// <summary>
        /// Disposing does nothing in this stub; in SharePoint it releases the object's resources.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>A site collection's root web, the only web of a project site.</summary>
    public class SPWeb : IDisposable
    {
        internal readonly SPSite.Store SiteData;

        internal SPWeb(SPSite.Store site)
        {
            SiteData = site;
            ID = Guid.NewGuid();
            Lists = new SPListCollection(this);
            Groups = new SPGroupCollection();
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Created { get; set; }
        public SPUser Author { get; internal set; }
        public bool AllowUnsafeUpdates { get; set; }
        public string Name { get { return ""; } }
        public string ServerRelativeUrl { get { return SiteData.Path; } }
        public string Url { get { return Site.Url; } }
        public SPSite Site { get { return new SPSite(SiteData); } }
        public SPListCollection Lists { get; private set; }
        public SPGroupCollection Groups { get; private set; }
        public SPGroup AssociatedOwnerGroup { get; private set; }
        public SPGroup AssociatedMemberGroup { get; private set; }
        public SPGroup AssociatedVisitorGroup { get; private set; }
        public SPUser CurrentUser { get { return SPFarm.CurrentUser; } }
        internal string WebTemplate { get; private set; }

        public SPUserCollection SiteUsers
        {
            get
            {
                SPUserCollection users = new SPUserCollection();
                // Every farm user is listed here, not only the users added to this site as in
                // SharePoint.
                users.Items.AddRange(SPFarm.Users);
                return users;
            }
        }

        /// <summary>A site collection administrator, or a member of any of the web's groups, may view it.</summary>
        public bool DoesUserHavePermissions(string login, SPBasePermissions permissionMask)
        {
            // The permission mask is ignored, so any administrator or group member passes, whereas
            // SharePoint checks the mask against the user's rights.
            return Site.IsAdministrator(login)
                || Groups.Items.Any(g => g.Users.Items.Any(u => string.Equals(u.LoginName, login, StringComparison.OrdinalIgnoreCase)));
        }

        public SPUser EnsureUser(string logonName)
        {
            // This stub only looks the user up among farm users and throws when none matches,
            // whereas SharePoint also adds a resolved user to the site.
            SPUser user = SPFarm.FindUser(logonName);
            if (user == null) throw new SPException("The user does not exist or is not unique.");
            return user;
        }

        public SPWebTemplateCollection GetAvailableWebTemplates(uint lcid) { return new SPWebTemplateCollection(); }

        /// <summary>
        /// Only the template name is recorded here; unlike SharePoint, no lists, pages or features
        /// are created.
        /// </summary>
        public void ApplyWebTemplate(string strWebTemplate) { WebTemplate = strWebTemplate; }

        /// <summary>Makes the groups "name Owners", "name Members" and "name Visitors", the owners in the first.</summary>
        public void CreateDefaultAssociatedGroups(string userLogin1, string userLogin2, string groupNameSeed)
        {
            AssociatedOwnerGroup = Groups.Add(groupNameSeed + " Owners");
            AssociatedMemberGroup = Groups.Add(groupNameSeed + " Members");
            AssociatedVisitorGroup = Groups.Add(groupNameSeed + " Visitors");
            foreach (string login in new[] { userLogin1, userLogin2 })
                if (!string.IsNullOrEmpty(login)) AssociatedOwnerGroup.AddUser(EnsureUser(login));
        }

        internal void Associate()
        {
            AssociatedOwnerGroup = Groups.Items.FirstOrDefault(g => g.Name.EndsWith(" Owners"));
            AssociatedMemberGroup = Groups.Items.FirstOrDefault(g => g.Name.EndsWith(" Members"));
            AssociatedVisitorGroup = Groups.Items.FirstOrDefault(g => g.Name.EndsWith(" Visitors"));
        }

        public void Close() { }
        public void Dispose() { }
    }

    public class SPWebCollection : IEnumerable
    {
        readonly SPWeb[] webs;

        internal SPWebCollection(params SPWeb[] webs) { this.webs = webs; }

        public IEnumerator GetEnumerator() { return webs.GetEnumerator(); }
    }

    public class SPWebTemplate
    {
        public string Title { get; internal set; }
        public string Name { get; internal set; }
    }

    /// <summary>The farm holds no web template of its own: a template exists only where one is installed.</summary>
    public class SPWebTemplateCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() { return new SPWebTemplate[0].GetEnumerator(); }
    }

    public class SPUserSolution
    {
        public Guid SolutionId { get; internal set; }
    }

    public class SPUserSolutionCollection
    {
        readonly List<SPUserSolution> items = new List<SPUserSolution>();

        /// <summary>
        /// The gallery item id is ignored, and no feature definitions are added to the farm.
        /// </summary>
        public SPUserSolution Add(int solutionGalleryItemId)
        {
            SPUserSolution solution = new SPUserSolution { SolutionId = Guid.NewGuid() };
            items.Add(solution);
            return solution;
        }
    }

    public class SPFeatureDefinition
    {
        public Guid Id { get; internal set; }
        public Guid SolutionId { get; internal set; }
        public SPFeatureScope Scope { get; internal set; }
    }

    /// <summary>The feature definitions installed in the farm; none are until a solution brings them.</summary>
    public class SPFeatureDefinitionCollection : IEnumerable
    {
        public IEnumerator GetEnumerator() { return SPFarm.FeatureDefinitions.GetEnumerator(); }
    }

    public class SPFeatureCollection
    {
        internal readonly List<Guid> Active = new List<Guid>();

        /// <summary>
        /// The force and scope arguments are ignored in this stub.
        /// </summary>
        public void Add(Guid featureId, bool force, SPFeatureDefinitionScope featdefScope)
        {
            if (!SPFarm.FeatureDefinitions.Any(f => f.Id == featureId)) throw new SPException("Feature '" + featureId + "' is not installed in this farm.");
            Active.Add(featureId);
        }
    }
}

namespace Microsoft.SharePoint.Administration
{
    public class SPWebApplication
    {
        public SPSiteCollection Sites { get; private set; }

        internal SPWebApplication() { Sites = new SPSiteCollection(); }
    }

    /// <summary>The site collections of the web application; Names are their paths without the leading slash.</summary>
    public class SPSiteCollection : IEnumerable
    {
        internal readonly List<SPSite.Store> Stores = new List<SPSite.Store>();

        public int Count { get { return Stores.Count; } }
        public string[] Names { get { return Stores.Select(s => s.Path.TrimStart('/')).ToArray(); } }

        /// <summary>The site collection that holds a server-relative path: the longest site path it starts with.</summary>
        internal SPSite Find(string path)
        {
            path = path.TrimEnd('/') + "/";
            SPSite.Store store = Stores.Where(s => path.StartsWith(s.Path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(s => s.Path.Length).FirstOrDefault();
            if (store == null) throw new FileNotFoundException("The site " + path + " could not be found in the Web application.");
            return new SPSite(store);
        }

        /// <summary>Whether a login is an administrator of the site collection at a path without its leading slash.</summary>
        internal bool IsSiteAdministrator(string login, string path)
        {
            SPSite.Store store = Stores.FirstOrDefault(s => string.Equals(s.Path.TrimStart('/'), path, StringComparison.OrdinalIgnoreCase));
            return store != null && new SPSite(store).IsAdministrator(login);
        }

        /// <summary>
        /// The locale, template, owner name and owner e-mail are ignored here, and unlike
        /// SharePoint the new root web gets no template applied and no groups.
        /// </summary>
        public SPSite Add(string siteUrl, string title, string description, uint nLCID, string webTemplate,
            string ownerLogin, string ownerName, string ownerEmail)
        {
            if (Stores.Any(s => string.Equals(s.Path, siteUrl, StringComparison.OrdinalIgnoreCase)))
                throw new SPException("Another site already exists at " + siteUrl + ".");
            SPUser owner = SPFarm.FindUser(ownerLogin);
            if (owner == null) throw new SPException("User cannot be found.");
            SPSite.Store store = new SPSite.Store { Path = siteUrl, Owner = owner };
            store.RootWeb = new SPWeb(store) { Title = title, Description = description, Created = DateTime.Now, Author = owner };
            Stores.Add(store);
            return new SPSite(store);
        }

        public void Delete(string strSiteUrl)
        {
            Stores.RemoveAll(s => string.Equals(s.Path, strSiteUrl, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator() { return Stores.Select(s => new SPSite(s)).ToList().GetEnumerator(); }

        internal void Load(XElement seed)
        {
            SPSite.Store store = new SPSite.Store
            {
                Path = (string)seed.Attribute("Path"),
                Owner = SPFarm.FindUser((string)seed.Attribute("Owner")),
            };
            if (seed.Attribute("SecondaryOwner") != null) store.SecondaryOwner = SPFarm.FindUser((string)seed.Attribute("SecondaryOwner"));
            SPWeb web = store.RootWeb = new SPWeb(store)
            {
                Title = (string)seed.Attribute("Title"),
                Description = (string)seed.Attribute("Description") ?? "",
                Created = (DateTime?)seed.Attribute("Created") ?? DateTime.Now,
                Author = SPFarm.FindUser((string)seed.Attribute("Author") ?? (string)seed.Attribute("Owner")),
            };
            foreach (XElement g in seed.Elements("Group"))
            {
                SPGroup group = web.Groups.Add((string)g.Attribute("Name"));
                foreach (XElement m in g.Elements("Member")) group.AddUser(SPFarm.FindUser((string)m.Attribute("Login")));
            }
            web.Associate();
            foreach (XElement l in seed.Elements("List")) web.Lists.Load(l);
            Stores.Add(store);
        }
    }
}
