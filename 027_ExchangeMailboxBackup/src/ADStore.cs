/*
 * Wraps System.DirectoryServices access to the Active Directory forest the process runs in. It can
 * list the forest's domains, collect child entries of a given schema class either one level deep
 * or across a whole subtree, make sure an organizational unit exists under the first domain,
 * resolve a user's memberOf groups, and locate a user by account name. FirstDomain is computed
 * again from EnumerateDomains on every read, so the OU methods query the forest each time they
 * touch it. UserBulkCreator uses the shared static instance Intance, and the class keeps no state
 * of its own.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Text;

namespace Exchange.Mailbox.Backup
{
    public class ADStore
    {
        public ADStore()
        {
        }
        /// <summary>
        /// Builds one DirectoryEntry for each domain of the current forest, in the order the
        /// forest's Domains collection yields them; FirstDomain depends on that order.
        /// </summary>
        public static List<DirectoryEntry> EnumerateDomains()
        {
            List<DirectoryEntry> domains = new List<DirectoryEntry>();
            Forest currentForest = Forest.GetCurrentForest();
            DomainCollection myDomainCollection = currentForest.Domains;
            foreach (Domain objDomain in myDomainCollection)
            {
                domains.Add(objDomain.GetDirectoryEntry());
            }
            return domains;
        }
        /// <summary>
        /// Adds the OU as a direct child of the first domain and commits it, with no existence
        /// check and no exception handling.
        /// </summary>
        public void AddOUToRoot(string name)
        {
            DirectoryEntry topMost = FirstDomain;
            DirectoryEntry newOU = topMost.Children.Add("OU=" + name, "OrganizationalUnit");
            newOU.CommitChanges();
        }
        /// <summary>
        /// Returns only the immediate children of the entry at LdapPath whose SchemaClassName
        /// matches schemaClassName regardless of case, so "organizationalUnit" matches
        /// "OrganizationalUnit". A null path returns null rather than an empty list. The ref
        /// overload below walks the whole subtree instead.
        /// </summary>
        public List<DirectoryEntry> AllADObjectsByClassType(string LdapPath, string schemaClassName)
        {
            if (LdapPath != null)
            {
                List<DirectoryEntry> objectList = new List<DirectoryEntry>();
                DirectoryEntry domain = new DirectoryEntry(LdapPath);
                foreach (DirectoryEntry child in domain.Children)
                {
                    string s = child.SchemaClassName;
                    if (s.ToLower().Equals(schemaClassName.ToLower()))
                    {
                        objectList.Add(child);
                    }
                }
                return objectList;
            }
            return null;
        }
        /// <summary>
        /// Returns the first entry from EnumerateDomains, or null when the forest yields no
        /// domains.
        /// </summary>
        public DirectoryEntry FirstDomain
        {
            get
            {
                var domains = EnumerateDomains();
                if (domains.Count == 0)
                {
                    return null;
                }
                return domains[0];
            }
        }

        /// <summary>
        /// Shared instance that UserBulkCreator.CreateUsers calls.
        /// </summary>
        public static readonly ADStore Intance = new ADStore();
        /// <summary>
        /// Returns true once an OU with this name can be found directly under the first domain, and
        /// false when there is no domain. If the first Find succeeds, the OU already exists and the
        /// method returns true. If Find throws a DirectoryServicesCOMException with the one error
        /// code checked below, the OU is added and committed. A second Find then confirms the
        /// result.
        /// </summary>
        public bool CreateOUInRoot(string name)
        {
            try
            {
                if (FirstDomain == null)
                {
                    return false;
                }
                FirstDomain.Children.Find("OU=" + name, "OrganizationalUnit");
                return true;
            }
            catch(DirectoryServicesCOMException comEx)
            {
                // Only this error code leads to creation; any other COM error skips creation and
                // leaves the outcome to the verification Find below.
                if (comEx.ErrorCode == -2147016656)
                {
                    DirectoryEntry newOU = FirstDomain.Children.Add("OU=" + name, "OrganizationalUnit");
                    newOU.CommitChanges();
                }
            }
            try
            {
                // Verification step: any exception here, including one caused by a failed
                // creation, makes the method return false.
                FirstDomain.Children.Find("OU=" + name, "OrganizationalUnit");
            }
            catch (Exception)
            {
                return false;
            }
            return true;            
        }
        /// <summary>
        /// Depth-first walk over every descendant of de that appends each entry whose schema class
        /// matches regardless of case; the children of a match are searched too. The caller
        /// supplies and owns objectList, so repeated calls keep adding to the same list.
        /// </summary>
        public void AllADObjectsByClassType(DirectoryEntry de, string schemaClassName, ref List<DirectoryEntry> objectList)
        {
            if (de.Children != null)
            {
                foreach (DirectoryEntry child in de.Children)
                {
                    string s = child.SchemaClassName;
                    if (s.ToLower().Equals(schemaClassName.ToLower()))
                    {
                        objectList.Add(child);
                    }
                    AllADObjectsByClassType(child, schemaClassName, ref objectList);
                }
            }
        }
        /// <summary>
        /// Returns the values of userDn's memberOf attribute. With recursive set, it also follows
        /// each group's own memberOf, which gives nested memberships. userDn is passed to
        /// DirectoryEntry as it is, so it must already be a usable path.
        /// </summary>
        public System.Collections.ArrayList Groups(string userDn, bool recursive)
        {
            System.Collections.ArrayList groupCollection = new System.Collections.ArrayList();
            return AttributeValuesMultiString("memberOf", userDn, groupCollection, recursive);
        }
        private string AttributeValuesSingleString(string attributeName, string objectDn)
        {
            string singleString;
            DirectoryEntry obDirEntry = new DirectoryEntry(objectDn);
            singleString = obDirEntry.Properties[attributeName].Value.ToString();
            obDirEntry.Close();
            obDirEntry.Dispose();
            return singleString;
        }
        private System.Collections.ArrayList AttributeValuesMultiString(string attributeName, string objectDn, System.Collections.ArrayList valuesCollection, bool recursive)
        {
            DirectoryEntry obDirEntry = new DirectoryEntry(objectDn);
            PropertyValueCollection ptrValueCollection = obDirEntry.Properties[attributeName];
            System.Collections.IEnumerator ptrEnum = ptrValueCollection.GetEnumerator();
            while (ptrEnum.MoveNext())
            {
                if (ptrEnum.Current != null)
                    if (!valuesCollection.Contains(ptrEnum.Current.ToString()))
                    {
                        valuesCollection.Add(ptrEnum.Current.ToString());
                        if (recursive)
                            AttributeValuesMultiString(attributeName, "LDAP://" + ptrEnum.Current.ToString(), valuesCollection, true);
                    }
            }
            obDirEntry.Close();
            obDirEntry.Dispose();
            return valuesCollection;
        }
        /// <summary>
        /// Replaces backslash, asterisk, parentheses and NUL with a backslash and two hex digits so
        /// the value is matched literally inside a filter; for example "a*b" becomes "a\2ab". All
        /// other characters are copied unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(ch); break;
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Searches below root for an object whose sAMAccountName equals the account part of
        /// userAccount. It returns an LDAP URI made of root's scheme and host followed by the
        /// match's distinguishedName, or null when nothing matches. IndexOf returns -1 when there
        /// is no backslash, so Substring(0) keeps the whole name, while "DOMAIN\jdoe" becomes
        /// "jdoe".
        /// </summary>
        public Uri FindUser(string userAccount, DirectoryEntry root)
        {
            DirectorySearcher searcher = new DirectorySearcher(root);
            string accountname = userAccount.Substring(userAccount.IndexOf("\\") + 1);
            searcher.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(accountname) + ")";
            searcher.PropertiesToLoad.Add("distinguishedName");
            SearchResult result = searcher.FindOne();
            if (result != null)
            {
                string dn = result.Properties["distinguishedName"][0].ToString();
                Uri uri=new Uri( root.Path);
                string fromPath = root.Path.Replace(Uri.UnescapeDataString(uri.PathAndQuery), "");
                return new Uri(fromPath + "/" + dn);
            }
            return null;
        }
    }    
}
