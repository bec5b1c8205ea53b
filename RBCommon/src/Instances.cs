// The product's SQL Server instance list (rbInstances.Instances), written from its callers: 008 LoadInstances and
// 026 LoadSQLInstances (sqlinstances.GetInstances()); the lookup is 017's processValueNames: the value names under
// Instance Names\SQL in the 64- and 32-bit registry views, MSSQLSERVER as the machine name, others as MACHINE\name.
using System;
using System.Collections.Generic;

namespace rbInstances
{
    public class Instances
    {
        public string[] GetInstances()
        {
            List<string> list = new List<string>();
            string mcname = Environment.MachineName;
            foreach (string[] names in new[] {
                RegistryUtility.GetValueNames64(rbRegWizard.RegistryConst.HKEY_LOCAL_MACHINE, @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL"),
                RegistryUtility.GetValueNames32(rbRegWizard.RegistryConst.HKEY_LOCAL_MACHINE, @"SOFTWARE\Wow6432Node\Microsoft\Microsoft SQL Server\Instance Names\SQL") })
            {
                foreach (string valuename in names)
                {
                    string s = valuename == "MSSQLSERVER" ? mcname : mcname + "\\" + valuename;
                    if (!list.Contains(s)) list.Add(s);
                }
            }
            return list.ToArray();
        }
    }
}
