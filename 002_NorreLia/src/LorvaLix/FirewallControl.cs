/*
 * Manages Windows Firewall rules through the HNetCfg COM objects. Add replaces any rule with the
 * same name by a new allow rule for a program, optionally limited to one local TCP port, and
 * Remove deletes a rule by name. Each call creates its own policy object and reports any exception
 * as false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using NetFwTypeLib;

namespace LorvaLix {
    class FirewallControl {
        /// <summary>
        /// Private constructor; the class is used only through its static methods.
        /// </summary>
        private FirewallControl() {
        }

        /// <summary>
        /// The description defaults to the assembly title and filename to the running executable;
        /// port 0 leaves the rule without a protocol or port limit.
        /// </summary>
        public static bool Add(string name, int port = 0, string filename = null, string description = null) {
            try {
                if (description == null) {
                    description = Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyTitleAttribute>().Title;
                }

                if (filename == null) {
                    filename = Process.GetCurrentProcess().MainModule.FileName;
                }

                // Retrieve the firewall interface.
                INetFwPolicy2 fwPolicy2 = System.Activator.CreateInstance(System.Type.GetTypeFromProgID("HNetCfg.FwPolicy2")) as INetFwPolicy2;
                // Deleting any same-named rule first stops repeated calls from stacking duplicate
                // rules under one name.
                var existingRule = fwPolicy2.Rules.OfType<INetFwRule>().Where(x => x.Name == name).FirstOrDefault();
                if (existingRule != null) {
                    fwPolicy2.Rules.Remove(existingRule.Name);
                }

                INetFwRule firewallRule = System.Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule")) as INetFwRule;
                firewallRule.ApplicationName = filename;
                firewallRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                firewallRule.Description = description;
                firewallRule.Enabled = true;
                firewallRule.InterfaceTypes = "All";
                if (port != 0) {
                    // The protocol (6, TCP) must be set before the port.
                    firewallRule.Protocol = 6;
                    firewallRule.LocalPorts = port.ToString();
                }
                firewallRule.Name = name;

                fwPolicy2.Rules.Add(firewallRule);
                return true;
            } catch {
                return false;
            }
        }

        public static bool Remove(string name) {
            try {
                // Retrieve the firewall interface.
                INetFwPolicy2 fwPolicy2 = System.Activator.CreateInstance(System.Type.GetTypeFromProgID("HNetCfg.FwPolicy2")) as INetFwPolicy2;
                fwPolicy2.Rules.Remove(name);
                return true;
            } catch {
                return false;
            }
        }
    }
}
