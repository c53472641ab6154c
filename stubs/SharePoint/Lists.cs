// Stand-in for SharePoint lists and document libraries (Microsoft.SharePoint): items with fields found by
// display or internal name, user fields held as "ID;#Name", files and folders held in memory, and the part
// of CAML that SiteProjects sends (Where, Eq, FieldRef, Value, UserID).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SharePoint
{
    public class SPListCollection : IEnumerable
    {
        readonly SPWeb web;
        readonly List<SPList> items = new List<SPList>();

        internal SPListCollection(SPWeb web) { this.web = web; }

        public int Count { get { return items.Count; } }
        public SPList this[int index] { get { return items[index]; } }

        public SPList this[string strListName]
        {
            get
            {
                SPList list = items.FirstOrDefault(l => string.Equals(l.Title, strListName, StringComparison.OrdinalIgnoreCase));
                if (list == null) throw new ArgumentException("List '" + strListName + "' does not exist at site with URL '" + web.Url + "'.");
                return list;
            }
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = templateType == SPListTemplateType.DocumentLibrary ? new SPDocumentLibrary(web, title) : new SPList(web, title);
            items.Add(list);
            return list.ID;
        }

        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

        /// <summary>A seeded list: Item elements with field attributes, or for a library File and Folder elements.</summary>
        internal void Load(XElement seed)
        {
            string title = (string)seed.Attribute("Title");
            if ((string)seed.Attribute("Type") == "DocumentLibrary")
            {
                SPDocumentLibrary library = new SPDocumentLibrary(web, title);
                library.RootFolder.Load(seed);
                items.Add(library);
                return;
            }
            SPList list = new SPList(web, title);
            foreach (XElement i in seed.Elements("Item"))
            {
                SPListItem item = list.Items.Add();
                foreach (XAttribute a in i.Attributes())
                    item[a.Name.LocalName] = SPListItem.UserFields.Contains(a.Name.LocalName) ? SPListItem.UserValue(SPFarm.FindUser(a.Value)) : a.Value;
                item.SystemUpdate();
            }
            items.Add(list);
        }
    }

    public class SPList
    {
        internal readonly SPWeb ParentWeb;

        internal SPList(SPWeb web, string title)
        {
            ParentWeb = web;
            Title = title;
            ID = Guid.NewGuid();
            Items = new SPListItemCollection(this);
            Fields = new SPFieldCollection();
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public virtual SPBaseType BaseType { get { return SPBaseType.GenericList; } }
        public SPListItemCollection Items { get; private set; }
        public SPFieldCollection Fields { get; private set; }

        /// <summary>The items that the query's Where clause holds for; all items when it has none.</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement where = XElement.Parse("<Query>" + query.Query + "</Query>").Element("Where");
            SPListItemCollection result = new SPListItemCollection(this);
            // Only a Where holding exactly one Eq is evaluated; And, Or, Neq and the other CAML
            // operators that SharePoint accepts throw SPException here.
            result.Items.AddRange(Items.Items.Where(item => where == null || Matches(where.Elements().Single(), item)));
            return result;
        }

        /// <summary>
        /// Eq of a field and a value, UserID standing for the current user's ID. A user field holds "ID;#Name"
        /// pairs and is compared by its IDs, as SharePoint compares a lookup with an Integer value.
        /// </summary>
        static bool Matches(XElement condition, SPListItem item)
        {
            if (condition.Name.LocalName != "Eq") throw new SPException("Unsupported CAML element " + condition.Name.LocalName + ".");
            string field = (string)condition.Element("FieldRef").Attribute("Name");
            XElement value = condition.Element("Value");
            string wanted = value.Element("UserID") != null ? SPFarm.CurrentUser.ID.ToString() : value.Value;
            string text = Convert.ToString(item[field]) ?? "";
            if (!SPListItem.UserFields.Contains(field)) return text == wanted;
            return text.Split(new[] { ";#" }, StringSplitOptions.None).Where((p, i) => i % 2 == 0).Contains(wanted);
        }
    }

    public class SPDocumentLibrary : SPList
    {
        internal SPDocumentLibrary(SPWeb web, string title) : base(web, title)
        {
            RootFolder = new SPFolder(this, title);
        }

        public override SPBaseType BaseType { get { return SPBaseType.DocumentLibrary; } }
        public SPFolder RootFolder { get; private set; }
    }

    public class SPQuery
    {
        public string Query { get; set; }
    }

    public class SPField
    {
        public string InternalName { get; set; }
    }

    public class SPFieldCollection
    {
        readonly List<SPField> fields = new List<SPField>();

        /// <summary>
        /// A name with no matching field gives null in this stub, where SharePoint's GetField
        /// throws ArgumentException.
        /// </summary>
        public SPField GetField(string strName) { return fields.FirstOrDefault(f => f.InternalName == strName); }

        public string Add(SPField field)
        {
            fields.Add(field);
            return field.InternalName;
        }
    }

    /// <summary>The items of a list; a library's items are its files, from every folder, and not the folders.</summary>
    public class SPListItemCollection : IEnumerable
    {
        readonly SPList list;
        internal readonly List<SPListItem> Items = new List<SPListItem>();

        internal SPListItemCollection(SPList list) { this.list = list; }

        public int Count { get { return Items.Count; } }
        public SPListItem this[int index] { get { return Items[index]; } }
        /// <summary>
        /// An unknown ID throws InvalidOperationException from First here, where SharePoint throws
        /// ArgumentException.
        /// </summary>
        public SPListItem GetItemById(int id) { return Items.First(i => i.ID == id); }
        public SPListItem Add() { return new SPListItem(list); }
        public IEnumerator GetEnumerator() { return Items.ToList().GetEnumerator(); }
    }

    public class SPListItem
    {
        internal static readonly string[] UserFields = { "AssignedTo", "Author" };
        static readonly Dictionary<string, string> internalNames = new Dictionary<string, string>
        {
            { "Assigned To", "AssignedTo" }, { "Created By", "Author" },
        };

        readonly SPList list;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list) { this.list = list; }

        public int ID { get; private set; }
        public SPWeb Web { get { return list.ParentWeb; } }
        public SPFile File { get; internal set; }
        public SPFolder Folder { get; internal set; }

        public object this[string fieldName]
        {
            get
            {
                if (fieldName == "ID") return ID;
                object value;
                // A field name the item has never been given reads as null here, while SharePoint
                // throws ArgumentException for a field the list does not have.
                values.TryGetValue(internalNames.ContainsKey(fieldName) ? internalNames[fieldName] : fieldName, out value);
                return value;
            }
            set
            {
                values[internalNames.ContainsKey(fieldName) ? internalNames[fieldName] : fieldName] = value;
            }
        }

        public void SystemUpdate()
        {
            // Only the first call does anything: it gives the item the next ID (highest existing
            // ID plus one, so 1 in an empty list) and adds it to the list. Values set after that
            // are already live in memory, unlike SharePoint, where nothing is saved until an
            // update call.
            if (list.Items.Items.Contains(this)) return;
            ID = list.Items.Items.Count == 0 ? 1 : list.Items.Items.Max(i => i.ID) + 1;
            list.Items.Items.Add(this);
        }

        internal static string UserValue(SPUser user) { return user.ID + ";#" + user.Name; }
    }

    public class SPFieldUserValue
    {
        public SPUser User { get; private set; }

        public SPFieldUserValue(SPWeb web, string fieldValue)
        {
            // The web argument is ignored and the user is looked up by ID in SPFarm, whereas
            // SharePoint resolves the user through the given web.
            User = SPFarm.User(int.Parse(fieldValue.Substring(0, fieldValue.IndexOf(";#"))));
        }
    }

    public class SPFile
    {
        public enum SPCheckOutStatus { None, ShortTerm, LongTerm }

        internal byte[] Content;

        public string Name { get; internal set; }
        public SPUser Author { get; internal set; }
        public SPCheckOutStatus CheckOutStatus { get; internal set; }
        public SPListItem Item { get; internal set; }

        public Stream OpenBinaryStream() { return new MemoryStream(Content, false); }
    }

    public class SPFileCollection : IEnumerable
    {
        readonly SPFolder folder;
        internal readonly List<SPFile> Items = new List<SPFile>();

        internal SPFileCollection(SPFolder folder) { this.folder = folder; }

        public SPFile Add(string urlOfFile, byte[] file)
        {
            return Add(urlOfFile, file, SPFarm.CurrentUser, SPFile.SPCheckOutStatus.None);
        }

        /// <summary>
        /// The name is stored as given, and a second file with the same name is simply added
        /// alongside the first, where SharePoint refuses an existing name unless told to overwrite.
        /// </summary>
        internal SPFile Add(string name, byte[] content, SPUser author, SPFile.SPCheckOutStatus status)
        {
            SPListItem item = folder.Library.Items.Add();
            SPFile file = new SPFile { Name = name, Content = content, Author = author, CheckOutStatus = status, Item = item };
            item.File = file;
            item["Title"] = name;
            item["Author"] = SPListItem.UserValue(author);
            item.SystemUpdate();
            Items.Add(file);
            return file;
        }

        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class SPFolder
    {
        internal readonly SPDocumentLibrary Library;
        internal readonly List<SPFolder> Folders = new List<SPFolder>();

        internal SPFolder(SPDocumentLibrary library, string name)
        {
            Library = library;
            Name = name;
            Files = new SPFileCollection(this);
        }

        public string Name { get; private set; }
        public SPFileCollection Files { get; private set; }
        public IEnumerable SubFolders { get { return Folders; } }

        /// <summary>Seeded files (text content, Author, CheckedOut="true") and sub-folders.</summary>
        internal void Load(XElement seed)
        {
            foreach (XElement f in seed.Elements("File"))
                Files.Add((string)f.Attribute("Name"), System.Text.Encoding.UTF8.GetBytes(f.Value), SPFarm.FindUser((string)f.Attribute("Author")),
                    (bool?)f.Attribute("CheckedOut") == true ? SPFile.SPCheckOutStatus.LongTerm : SPFile.SPCheckOutStatus.None);
            foreach (XElement d in seed.Elements("Folder"))
            {
                SPFolder folder = new SPFolder(Library, (string)d.Attribute("Name"));
                folder.Load(d);
                Folders.Add(folder);
            }
        }
    }
}
