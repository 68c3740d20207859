// Part of the stand-ins (see Ftd2xx.cs and VisaNS.cs): reads an environment variable of the form
// "name=device path;name=device path" that says which device path each stood-in device opens.
using System;
using System.Collections.Generic;

namespace Stubs
{
    internal static class DevicePaths
    {
        /// <summary>The entries as (name, device path), in order; none when the variable is unset.</summary>
        public static List<KeyValuePair<string, string>> Read(string variable)
        {
            var list = new List<KeyValuePair<string, string>>();
            string env = Environment.GetEnvironmentVariable(variable) ?? "";
            foreach (string entry in env.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.LastIndexOf('=');
                if (eq <= 0 || eq == entry.Length - 1)
                {
                    continue;
                }
                list.Add(new KeyValuePair<string, string>(entry.Substring(0, eq).Trim(), entry.Substring(eq + 1).Trim()));
            }
            return list;
        }
    }
}
